// Replacement for the launcher framework's application base: prepares the application context
// that the launcher's own Run fills.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Nokia.CareSuite.Framework;

namespace Nokia.CareSuite.ApplicationUI
{
    /// <summary>
    /// Base of an application with a core and a mainframe.
    /// </summary>
    public abstract class CareSuiteApplication
    {
        /// <summary>
        /// Gets the application context, made by <see cref="Run"/>.
        /// </summary>
        public CareSuiteApplicationContext ApplicationContext { get; private set; }

        /// <summary>
        /// Gets the kind of service layer the application runs on.
        /// </summary>
        public string ServiceLayerType
        {
            get { return "None"; }
        }

        /// <summary>
        /// Gets the product name of the application's assembly.
        /// </summary>
        public string ProductSupportToolName
        {
            get
            {
                var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyProductAttribute));
                return product != null ? product.Product : GetType().Assembly.GetName().Name;
            }
        }

        /// <summary>
        /// Gets the copyright of the assembly, or an empty string.
        /// </summary>
        public static string GetAssemblyCopyright(Assembly assembly)
        {
            var copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            return copyright != null ? copyright.Copyright : string.Empty;
        }

        /// <summary>
        /// Prepares the application context; the derived class does the rest.
        /// </summary>
        protected virtual int Run(string[] args)
        {
            ApplicationContext = new CareSuiteApplicationContext(GetType().Assembly.GetName().Name);
            return 0;
        }

        protected abstract void SetMainframeResources(Mainframe mainframe);

        protected abstract void SetAboutDialog(Mainframe mainframe);

        protected abstract void SetApplicationResources(CareSuiteApplicationContext appContext);

        protected abstract ReadOnlyCollection<XmlDocument> LoadDefaultPreferences();

        protected abstract void InitializeApplicationCore(CareSuiteApplicationContext appContext);
    }

    /// <summary>
    /// The context the application's message loop runs in.
    /// </summary>
    public class CareSuiteApplicationContext : ApplicationContext
    {
        public CareSuiteApplicationContext(string applicationName)
        {
            CoreServicesSettings = new CoreServicesSettings(applicationName);
        }

        public ApplicationCore ApplicationCore { get; set; }

        public CoreServicesSettings CoreServicesSettings { get; private set; }

        public Mainframe Mainframe { get; set; }
    }

    /// <summary>
    /// Where the core services keep their data.
    /// </summary>
    public class CoreServicesSettings
    {
        internal CoreServicesSettings(string applicationName)
        {
            ApplicationPreferenceStorageFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), applicationName);
        }

        /// <summary>
        /// Gets the per-user folder of the application's preferences.
        /// </summary>
        public string ApplicationPreferenceStorageFolder { get; private set; }
    }
}
