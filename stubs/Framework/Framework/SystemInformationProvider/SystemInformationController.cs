// Replacement for the launcher framework's system information provider: writes a small system
// information file beside the diagnostic log and notes the process exit in it.
using System;
using System.Globalization;
using System.IO;

namespace Nokia.CareSuite.Framework.SystemInformationProvider
{
    /// <summary>
    /// Writes the system information file.
    /// </summary>
    public class SystemInformationController
    {
        private static readonly SystemInformationController s_Instance = new SystemInformationController();

        private SystemInformationController()
        {
            Model = new SystemInformationModel();
        }

        public static SystemInformationController Instance()
        {
            return s_Instance;
        }

        public string ServiceLayerType { get; set; }

        public string ProductSupportToolName { get; set; }

        public SystemInformationModel Model { get; private set; }

        /// <summary>
        /// Gets or sets the folder of the file, the diagnostic log's folder once a log is opened; the
        /// working folder when unset.
        /// </summary>
        public static string Folder { get; set; }

        /// <summary>
        /// Writes the system information file.
        /// </summary>
        public void CreateSystemInfoFile()
        {
            Model.Write(string.Format(CultureInfo.InvariantCulture,
                "Tool: {0}{5}Service layer: {1}{5}OS: {2}{5}CLR: {3}{5}Started: {4:u}{5}",
                ProductSupportToolName, ServiceLayerType, Environment.OSVersion, Environment.Version, DateTime.Now, Environment.NewLine), false);
        }
    }

    /// <summary>
    /// The system information file.
    /// </summary>
    public class SystemInformationModel
    {
        private bool m_Created;

        internal void Write(string text, bool append)
        {
            string folder = SystemInformationController.Folder ?? Environment.CurrentDirectory;
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "SystemInformation.txt");
            if (append)
            {
                File.AppendAllText(file, text);
            }
            else
            {
                File.WriteAllText(file, text);
                m_Created = true;
            }
        }

        /// <summary>
        /// Notes the process exit in the file, when this process created it.
        /// </summary>
        public void OnProcessExit(object sender, EventArgs e)
        {
            if (!m_Created)
            {
                return;
            }
            try
            {
                Write(string.Format(CultureInfo.InvariantCulture, "Exited: {0:u}{1}", DateTime.Now, Environment.NewLine), true);
            }
            catch (IOException)
            {
            }
        }
    }
}
