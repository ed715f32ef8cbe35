/*
 * Checks that GetNewerVersion reads a version from a URI and returns it only when it exceeds the
 * running assembly's version, returning null for an equal one, and that a missing source or
 * unparsable text throws.
 */
using System;
using System.IO;
using System.Net;
using Ralbevel.ApplicationAssembly;
using Xunit;

namespace PhotoLite.Tests
{
    public class UpdateCheckTests
    {
        private static string VersionFile(string content)
        {
            // A random file name keeps separate runs from reading each other's files.
            string file = Path.Combine(Path.GetTempPath(), "version-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, content);
            return new Uri(file).AbsoluteUri;
        }

        [Fact]
        public void OnlyANewerVersionThanTheProgramsIsOffered()
        {
            Version running = typeof(EMApplicationAssembly).Assembly.GetName().Version;
            Version newer = new Version(running.Major, running.Minor, running.Build, running.Revision + 1);

            // The trailing newline tests that the method accepts a file ending in whitespace.
            Assert.Equal(newer, EMApplicationAssembly.GetNewerVersion(VersionFile(newer + "\n")));
            Assert.Null(EMApplicationAssembly.GetNewerVersion(VersionFile(running.ToString())));
        }

        [Fact]
        public void AnUnreadableUpdateSourceFails()
        {
            // A missing file must surface as WebException, not as null.
            Assert.Throws<WebException>(() => EMApplicationAssembly.GetNewerVersion(new Uri(Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid().ToString("N"))).AbsoluteUri));
            Assert.Throws<ArgumentException>(() => EMApplicationAssembly.GetNewerVersion(VersionFile("not a version")));
        }
    }
}
