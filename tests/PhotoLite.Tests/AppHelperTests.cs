/*
 * Tests AppHelper's folder and registry helpers and the IsValidPath extension against the real
 * user environment. Each test works under a fresh GUID-named subfolder or registry key and removes
 * it afterwards, so runs neither collide nor leave traces. The expected names are the assembly's
 * company and title.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Ralbevel.ApplicationUtils;
using Xunit;

namespace PhotoLite.Tests
{
    public class AppHelperTests
    {
        [Fact]
        public void TheProgramDataFolderIsTheCompanyAndTitleFolderAndIsCreatedOnlyWhenAsked()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // The "N" format gives 32 hex digits without hyphens, which makes a unique name that
            // is valid both as a folder name and as a registry key name.
            string subFolder = "test-" + Guid.NewGuid().ToString("N");

            string folder = AppHelper.Instance.GetUserProgramDataFolder(subFolder, false);
            Assert.Equal(Path.Combine(appData, "Ralbevel", "PhotoLite", subFolder), folder);
            // With create false the folder must not exist yet, which shows that the call has no
            // side effect on disk.
            Assert.False(Directory.Exists(folder));

            Assert.Equal(folder, AppHelper.Instance.GetUserProgramDataFolder(subFolder, true));
            Assert.True(Directory.Exists(folder));
            // Directory.Delete removes only this empty subfolder. The company and title folders
            // above it remain.
            Directory.Delete(folder);

            // A null subFolder fails the IsNullOrEmpty check, so the base company/title folder is
            // returned unchanged.
            Assert.Equal(Path.Combine(appData, "Ralbevel", "PhotoLite"), AppHelper.Instance.GetUserProgramDataFolder(null, false));
        }

        [Fact]
        public void ARegistryStringComesFromTheFirstRootThatHasIt()
        {
            string subKey = "Test" + Guid.NewGuid().ToString("N");
            string keyName = @"Software\Ralbevel\PhotoLite\" + subKey;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                key.SetValue("InstallVersion", "1.2.3");
            }
            try
            {
                // The fresh key exists only under CurrentUser. OpenSubKey on LocalMachine
                // therefore returns null, and the loop falls through to the second root.
                RegistryKey[] roots = new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser };
                Assert.Equal("1.2.3", AppHelper.Instance.GetRegistryString(subKey, "InstallVersion", "unknown", roots));
                // The key exists but the value does not, so every root is tried and the default
                // comes back.
                Assert.Equal("unknown", AppHelper.Instance.GetRegistryString(subKey, "Missing", "unknown", roots));
                Assert.Equal("unknown", AppHelper.Instance.GetRegistryString(subKey, "InstallVersion", "unknown", new RegistryKey[] { Registry.LocalMachine }));
            }
            finally
            {
                // Placing the cleanup in finally removes the key even when an assertion fails.
                Registry.CurrentUser.DeleteSubKeyTree(keyName);
            }
        }

        [Fact]
        public void OnlyARootedPathWithoutInvalidCharactersIsValid()
        {
            Assert.True(Path.Combine(Path.GetTempPath(), "Settings.dat").IsValidPath());
            // An extension method can be called on null, and IsNullOrWhiteSpace rejects it before
            // any path check runs.
            Assert.False(((string)null).IsValidPath());
            Assert.False("  ".IsValidPath());
            Assert.False("Settings.dat".IsValidPath());
            // '\0' is among the invalid path characters, so IndexOfAny finds it even though the
            // path is rooted.
            Assert.False((Path.GetTempPath() + "Sett\0ings.dat").IsValidPath());
        }
    }
}
