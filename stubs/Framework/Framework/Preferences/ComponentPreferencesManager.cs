// Replacement for the launcher framework's preferences managers: an XML document whose element
// paths are the preference names, built from the defaults overlaid by the user file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Nokia.CareSuite.Framework.Preferences
{
    /// <summary>
    /// Serves the preferences of one component.
    /// </summary>
    public class ComponentPreferencesManager
    {
        private readonly XmlDocument m_Document = new XmlDocument();
        private readonly string m_UserFile;

        /// <summary>
        /// Builds the preferences from the default documents, overlaid by the user file when it exists.
        /// </summary>
        /// <param name="defaults">Default documents; later ones override earlier ones.</param>
        /// <param name="userFile">The user preferences file that SavePreferences writes.</param>
        public ComponentPreferencesManager(IEnumerable<XmlDocument> defaults, string userFile)
        {
            m_UserFile = userFile;
            m_Document.AppendChild(m_Document.CreateElement("Preferences"));
            if (defaults != null)
            {
                foreach (XmlDocument document in defaults)
                {
                    Overlay(document.DocumentElement, string.Empty);
                }
            }
            if (File.Exists(userFile))
            {
                var user = new XmlDocument();
                user.Load(userFile);
                Overlay(user.DocumentElement, string.Empty);
            }
        }

        /// <summary>
        /// Gets the preference at the path, such as "ProxyServer/Mode".
        /// </summary>
        public Preference<T> GetPreference<T>(string path)
        {
            lock (m_Document)
            {
                XmlNode node = m_Document.DocumentElement.SelectSingleNode(path);
                if (node == null)
                {
                    throw new ArgumentException("The preference '" + path + "' does not exist.", "path");
                }
                return new Preference<T>(path, ConvertFromText<T>(node.InnerText));
            }
        }

        /// <summary>
        /// Gets an edit object for the preference; its Commit stores the new value.
        /// </summary>
        public PreferenceEditObject<T> RequestPreferenceForEditing<T>(Preference<T> preference)
        {
            return new PreferenceEditObject<T>(this, new Preference<T>(preference.Path, preference.Value));
        }

        /// <summary>
        /// Writes the preferences to the user file.
        /// </summary>
        public void SavePreferences()
        {
            lock (m_Document)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_UserFile));
                m_Document.Save(m_UserFile);
            }
        }

        internal void Store<T>(Preference<T> preference)
        {
            lock (m_Document)
            {
                SetText(preference.Path, Convert.ToString(preference.Value, CultureInfo.InvariantCulture));
            }
        }

        private void Overlay(XmlElement element, string path)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                var childElement = child as XmlElement;
                if (childElement == null)
                {
                    continue;
                }
                string childPath = path.Length == 0 ? childElement.Name : path + "/" + childElement.Name;
                if (childElement.HasChildNodes && childElement.FirstChild is XmlElement)
                {
                    Overlay(childElement, childPath);
                }
                else
                {
                    SetText(childPath, childElement.InnerText);
                }
            }
        }

        private void SetText(string path, string text)
        {
            XmlNode node = m_Document.DocumentElement;
            foreach (string name in path.Split('/'))
            {
                node = node.SelectSingleNode(name) ?? node.AppendChild(m_Document.CreateElement(name));
            }
            node.InnerText = text ?? string.Empty;
        }

        private static T ConvertFromText<T>(string text)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)text;
            }
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }
    }

    /// <summary>
    /// The preferences of the application, registered with the service manager by the core.
    /// </summary>
    public class ApplicationPreferencesManager : ComponentPreferencesManager
    {
        public ApplicationPreferencesManager(IEnumerable<XmlDocument> defaults, string userFile)
            : base(defaults, userFile)
        {
        }
    }

    /// <summary>
    /// One preference value.
    /// </summary>
    public class Preference<T>
    {
        internal Preference(string path, T value)
        {
            Path = path;
            Value = value;
        }

        /// <summary>
        /// Gets the path of the preference.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public T Value { get; set; }
    }

    /// <summary>
    /// A preference being edited.
    /// </summary>
    public class PreferenceEditObject<T>
    {
        private readonly ComponentPreferencesManager m_Manager;

        internal PreferenceEditObject(ComponentPreferencesManager manager, Preference<T> preference)
        {
            m_Manager = manager;
            Preference = preference;
        }

        /// <summary>
        /// Gets the edited preference.
        /// </summary>
        public Preference<T> Preference { get; private set; }

        /// <summary>
        /// Stores the edited value in the preferences (in memory; SavePreferences writes it).
        /// </summary>
        public void Commit()
        {
            m_Manager.Store(Preference);
        }
    }

    /// <summary>
    /// Tells where the user preferences are kept.
    /// </summary>
    public static class PreferencesLocationPolicy
    {
        /// <summary>
        /// Gets the preferences folder.
        /// </summary>
        public static string PreferencesLocationFolder { get; private set; } = Environment.CurrentDirectory;

        /// <summary>
        /// Sets the preferences folder.
        /// </summary>
        public static void SetPreferencesLocationFolder(string folder)
        {
            PreferencesLocationFolder = folder;
        }
    }
}
