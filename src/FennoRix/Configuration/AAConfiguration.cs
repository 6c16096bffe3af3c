using System.IO;
using System.Xml;

namespace FennoRix.Configuration
{
    /// <summary>
    /// Keys of the configuration.
    /// </summary>
    public static class AAConfigurationKeys
    {
        public const string Setup = "Setup";
    }

    /// <summary>
    /// Sub keys of the configuration.
    /// </summary>
    public static class AAConfigurationSubKeys
    {
        public const string Main_StartPlayerInElevatedMode = "StartPlayerInElevatedMode";
    }

    public static class GeneralSection
    {
        public const string GENERAL_SECTION = "General";
    }

    /// <summary>
    /// Settings of each component, one XML file per component (&lt;Component&gt;.config) in the
    /// working folder, laid out as
    /// configuration/ApplicationSettings/FennoRix.Configuration.&lt;Component&gt;/&lt;section&gt;/&lt;key&gt;.
    /// </summary>
    public static class AAConfiguration
    {
        /// <summary>
        /// A missing file, section or key gives defaultValue.
        /// </summary>
        public static string GetValue(AAComponents component, string section, string key, string defaultValue)
        {
            string file = ConfigFile(component);
            if (!File.Exists(file))
                return defaultValue;

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(file);
            XmlNode node = document.SelectSingleNode(SectionPath(component) + "/" + section + "/" + key);
            return node == null ? defaultValue : node.InnerText;
        }

        /// <summary>
        /// Makes the file, the folder and the elements that are missing.
        /// </summary>
        public static void SetValue(AAComponents component, string section, string key, string value)
        {
            string file = ConfigFile(component);
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            if (File.Exists(file))
                document.Load(file);
            else
                Directory.CreateDirectory(Path.GetDirectoryName(file));

            XmlNode node = document;
            foreach (string name in (SectionPath(component) + "/" + section + "/" + key).Split('/'))
            {
                XmlNode child = node.SelectSingleNode(name);
                if (child == null)
                    child = node.AppendChild(document.CreateElement(name));
                node = child;
            }
            node.InnerText = value;
            document.Save(file);
        }

        private static string ConfigFile(AAComponents component)
        {
            return Path.Combine(JavaAPI.GetApplicationPath(), component.ToString() + ".config");
        }

        private static string SectionPath(AAComponents component)
        {
            return "configuration/ApplicationSettings/FennoRix.Configuration." + component.ToString();
        }
    }
}
