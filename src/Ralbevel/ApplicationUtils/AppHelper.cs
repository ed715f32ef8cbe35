using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Ralbevel.ApplicationUtils
{
    /// <summary>
    /// The program's folders, help and registry values. Company and title come from the program's
    /// assembly, which this framework is compiled into.
    /// </summary>
    public class AppHelper
    {
        private static readonly AppHelper instance = new AppHelper();

        public static AppHelper Instance
        {
            get { return instance; }
        }

        internal static string Company
        {
            get { return ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company; }
        }

        internal static string Title
        {
            get { return ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title; }
        }

        /// <summary>
        /// The program's folder in the user's application data, with subFolder when one is given.
        /// The folder is created only when create is true.
        /// </summary>
        public string GetUserProgramDataFolder(string subFolder, bool create)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Company, Title);
            if (!string.IsNullOrEmpty(subFolder))
                folder = Path.Combine(folder, subFolder);

            if (create)
                Directory.CreateDirectory(folder);

            return folder;
        }

        /// <summary>
        /// Opens the help page topic.html that lies beside the program with the shell.
        /// </summary>
        public void CallHelp(CultureInfo culture, string topic)
        {
            string helpFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, topic + ".html");
            Process.Start(new ProcessStartInfo(helpFile) { UseShellExecute = true });
        }

        /// <summary>
        /// Reads valueName under Software\company\title[\subKey] from the first of roots that has
        /// it, else returns defaultValue.
        /// </summary>
        public string GetRegistryString(string subKey, string valueName, string defaultValue, RegistryKey[] roots)
        {
            string keyName = @"Software\" + Company + @"\" + Title;
            if (!string.IsNullOrEmpty(subKey))
                keyName += @"\" + subKey;

            foreach (RegistryKey root in roots)
            {
                using (RegistryKey key = root.OpenSubKey(keyName))
                {
                    string value = (key == null) ? null : key.GetValue(valueName) as string;
                    if (value != null)
                        return value;
                }
            }
            return defaultValue;
        }
    }
}
