// STAND-IN in part: the maker's registration service and its upgrade-offer service can't be had.
// CheckRegistration stands in for the registration service and always refuses, so the licence check
// stays in force; CheckUpgradeNotifier stands in for the upgrade-offer service and offers nothing.
// The update check is real: it reads the newest version number from the setting UpdateUrl, for
// which stubs/update/version.txt stands in for the maker's update server.
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using PhotoLite;
using Ralbevel.ApplicationUtils;

namespace Ralbevel.ApplicationAssembly
{
    /// <summary>
    /// Registration, updates and the about box of the program that owns the given window.
    /// </summary>
    public class EMApplicationAssembly
    {
        /// <summary>
        /// The owner window's dispatcher, which shows the background check's message on the UI
        /// thread.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// The program passes 2 and 5 as iParam1 and iParam2; no caller tells what they mean.
        /// </summary>
        public EMApplicationAssembly(Window owner, int iParam1, int iParam2)
        {
            this.dispatcher = owner.Dispatcher;
        }

        /// <summary>
        /// The licence check. No registration service answers, so the program is never registered.
        /// </summary>
        public bool CheckRegistration()
        {
            return false;
        }

        public void ShowRegistrationDialog()
        {
            MessageWindow.Show("The registration of " + AppHelper.Title + " was refused.");
        }

        /// <summary>
        /// No upgrade-offer service answers, so no upgrade is offered.
        /// </summary>
        public void CheckUpgradeNotifier()
        {
        }

        /// <summary>
        /// Checks for a newer version and tells the result either way.
        /// </summary>
        public void ShowUpdateDialog()
        {
            string message;
            try
            {
                Version newer = GetNewerVersion(PhotoLite.Properties.Settings.Default.UpdateUrl);
                message = (newer != null)
                    ? NewVersionMessage(newer)
                    : "You have the newest version of " + AppHelper.Title + " (" + CurrentVersion + ").";
            }
            catch (Exception ex)
            {
                message = "The check for updates failed: " + ex.Message;
            }
            MessageWindow.Show(message);
        }

        /// <summary>
        /// Checks for a newer version off the UI thread and tells the user only when one exists.
        /// </summary>
        public void CheckUpdateAsync()
        {
            string updateUrl = PhotoLite.Properties.Settings.Default.UpdateUrl;
            new Thread(() =>
            {
                try
                {
                    Version newer = GetNewerVersion(updateUrl);
                    if (newer != null)
                    {
                        this.dispatcher.Invoke(new Action(() => MessageWindow.Show(NewVersionMessage(newer))));
                    }
                }
                catch (Exception)
                {
                    // The background check stays silent when the update source can't be read.
                }
            }) { IsBackground = true }.Start();
        }

        public void ShowAboutDialogEx(bool bParam1, bool bParam2, bool bParam3)
        {
            MessageWindow.Show(AppHelper.Title + "\nVersion " + CurrentVersion + "\n" + AppHelper.Company);
        }

        private static Version CurrentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        private static string NewVersionMessage(Version newer)
        {
            return "Version " + newer + " of " + AppHelper.Title + " is available. You have version " + CurrentVersion + ".";
        }

        /// <summary>
        /// The version number that the update source (a file or http URL) holds when it is newer
        /// than the running program's, else null.
        /// </summary>
        internal static Version GetNewerVersion(string updateUrl)
        {
            using (WebClient client = new WebClient())
            {
                Version newest = new Version(client.DownloadString(updateUrl).Trim());
                return (newest > CurrentVersion) ? newest : null;
            }
        }
    }
}
