using System;
using Intel.Utilities;
using System.IO;

namespace Intel.Utilities
{
    // This class provides a centralized location for resolving file paths in such a way that
    // they are consistent across components.
    static public class DirectoryLookup
    {
        // We will cache the location of the application data directory here for performance purposes
        static private string commonAppData;

        // Shared location to the application data directory
        static public string ApplicationDirectory()
        {
            // The path is built and the directory created only on the first call. Later calls
            // return the cached string even if the directory has since been removed. No lock
            // guards the cache, so concurrent first calls may each build it.
            if (commonAppData == null)
            {
                // Locate the common application data directory.
                commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                // Append core part of the application data path.
                commonAppData = Path.Combine(commonAppData, Intel.Utilities.Properties.Resources.Directory_AppDataCoreDirectory);

                // Append player-specific part of the application data path.
                commonAppData = Path.Combine(commonAppData, Intel.Utilities.Properties.Resources.Directory_AppDataSpecificDirectory);

                //Check and create necessary subdirectories
                if (!Directory.Exists(commonAppData))
                {
                    Directory.CreateDirectory(commonAppData);
                }
            }

            return commonAppData;
        }
    }
}
