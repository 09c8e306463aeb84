/*
 * Returns the per-user application data folder named after the running program's product name,
 * creating it on first use.
 */
using System;

namespace HotkeysToolsLib
{
    public class ToolHelpers
    {
        /// <summary>
        /// The constructor is private, so no instances can be created from outside.
        /// </summary>
        private ToolHelpers()
        {
        }

        public static String GetApplicationDataPath()
        {
            String progDataPath = (System.IO.Path.Combine(
                    Environment.GetFolderPath(
                        Environment.SpecialFolder.ApplicationData),
                    System.Windows.Forms.Application.ProductName));

            if (System.IO.Directory.Exists(progDataPath) == false)
            {
                System.IO.Directory.CreateDirectory(progDataPath);
            }

            return progDataPath;
        }
    }
}
