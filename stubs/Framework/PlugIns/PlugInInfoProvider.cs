// Replacement for the launcher framework's plug-in information: the name and icon named by a
// plug-in type's CareSuiteUIAttribute, read from the resources of the type's assembly.
using System;
using System.Drawing;
using System.Resources;
using Nokia.RD.PlugIn.Attributes;

namespace Nokia.CareSuite.PlugIns
{
    /// <summary>
    /// Reads the name and icon of a plug-in type.
    /// </summary>
    public class PlugInInfoProvider
    {
        private readonly Type m_PlugInType;

        public PlugInInfoProvider(Type plugInType)
        {
            m_PlugInType = plugInType;
        }

        /// <summary>
        /// Gets the name and icon from the resources the type's CareSuiteUIAttribute names.
        /// </summary>
        public PlugInInfo GetPlugInInfo()
        {
            var ui = (CareSuiteUIAttribute)Attribute.GetCustomAttribute(m_PlugInType, typeof(CareSuiteUIAttribute));
            if (ui == null)
            {
                return new PlugInInfo(m_PlugInType.Name, null);
            }
            var resources = new ResourceManager(ui.ResourceBaseName, m_PlugInType.Assembly);
            return new PlugInInfo(resources.GetString(ui.NameResourceName), resources.GetObject(ui.IconResourceName) as Icon);
        }
    }

    /// <summary>
    /// The name and icon of a plug-in.
    /// </summary>
    public class PlugInInfo
    {
        internal PlugInInfo(string name, Icon icon)
        {
            PlugInName = name;
            PlugInIcon = icon;
        }

        public string PlugInName { get; private set; }

        public Icon PlugInIcon { get; private set; }
    }
}
