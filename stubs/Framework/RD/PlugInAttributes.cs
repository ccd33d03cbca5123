// Replacement for the launcher framework's plug-in attributes.
using System;

namespace Nokia.RD.PlugIn.Attributes
{
    public enum PlugInCreationMode
    {
        OnDemand,
        OncePerAppInstance,
        SingleInstance,
        BackgroundSingleton
    }

    public enum PlugInVisibility
    {
        Named,
        Visible,
        Hidden,
        Invisible
    }

    public enum PlugInVisualStyle
    {
        Default,
        Standalone,
        Fixed,
        NoVisualStyle
    }

    /// <summary>
    /// Describes a plug-in class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PlugInAttribute : Attribute
    {
        public PlugInAttribute()
        {
        }

        public PlugInAttribute(string name, string description, string menuText)
        {
            Name = name;
            Description = description;
            MenuText = menuText;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string MenuText { get; set; }

        public bool CanAutoStart { get; set; }

        public PlugInCreationMode CreationMode { get; set; }

        public PlugInVisibility Visibility { get; set; }

        public PlugInVisualStyle VisualStyle { get; set; }
    }

    /// <summary>
    /// Names the resources holding a plug-in's displayed name and icon.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CareSuiteUIAttribute : Attribute
    {
        public CareSuiteUIAttribute(string resourceBaseName)
        {
            ResourceBaseName = resourceBaseName;
        }

        public string ResourceBaseName { get; private set; }

        public string NameResourceName { get; set; }

        public string IconResourceName { get; set; }
    }
}
