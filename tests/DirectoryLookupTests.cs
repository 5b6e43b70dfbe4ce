/*
 * Checks that ApplicationDirectory returns the Intel\Extreme Tuning Utility folder under
 * CommonApplicationData and creates it on disk.
 */
using System;
using System.IO;
using Intel.Utilities;
using Xunit;

namespace Intel.Utilities.Tests
{
    public class DirectoryLookupTests
    {
        [Fact]
        public void ApplicationDirectoryIsCreatedUnderCommonApplicationData()
        {
            string expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Intel", "Extreme Tuning Utility");
            // The folder is removed only when it is empty, so creation is tested without losing
            // files.
            if (Directory.Exists(expected) && Directory.GetFileSystemEntries(expected).Length == 0)
            {
                Directory.Delete(expected);
            }

            Assert.Equal(expected, DirectoryLookup.ApplicationDirectory());
            Assert.True(Directory.Exists(expected));
            // A second call, made while the folder already exists, must return the same path.
            Assert.Equal(expected, DirectoryLookup.ApplicationDirectory());
        }
    }
}
