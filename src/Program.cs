/*
 * Stores and opens up an images data folder. With a "-registry:" argument it first records the
 * path as DataFolder under HKLM\Software\Derm Mapper, then grants the Everyone SID full control,
 * inherited by subfolders and files; Main returns SetPermissions' 0 or -1.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SetupDermExpertImagesFolder
{
    class Program
    {
        static int Main(string[] args)
        {
            // With no arguments nothing is done and -1 is returned.
            if (args.Length == 0)
                return -1;
            if (args[0].StartsWith("-registry:"))
            {
                // Strips the prefix and quotes, so -registry:"C:\Images" becomes C:\Images, both
                // stored and passed on.
                args[0] = args[0].Substring("-registry:".Length);
                args[0] = args[0].Replace("\"", "");

                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine;
                key = key.OpenSubKey(@"Software\Derm Mapper", true);
                // The key is missing on first run; it is created, closed, then reopened writable.
                if (key == null)
                {
                    Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Derm Mapper").Close();
                    key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Derm Mapper", true);
                }
                key.SetValue("DataFolder", args[0]);
                key.Close();
                
            }
            return SetPermissions(args[0]);
        }
        public static int SetPermissions(string dir)
        {
            try
            {
                // Quotes are also stripped here for paths passed without the prefix.
                dir = dir.Replace("\"", "");
                DirectoryInfo directory = new DirectoryInfo(dir);
                DirectorySecurity security = directory.GetAccessControl();
                SecurityIdentifier everyone = new SecurityIdentifier(
                    WellKnownSidType.WorldSid, null);
                bool modified;
                FileSystemAccessRule everyoneFileSystemAccessRule =
                    new FileSystemAccessRule(
                        everyone,
                        FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.None,
                        AccessControlType.Allow);

                // Set replaces existing allow rules for Everyone rather than adding another.
                security.ModifyAccessRule(AccessControlModification.Set, everyoneFileSystemAccessRule, out modified);
                // The change applies only once written back here.
                directory.SetAccessControl(security);
            
                return 0;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing folder or no rights, is printed and reported as
                // -1.
                System.Console.WriteLine(ex.ToString());
                return -1;
            }
        }
    }
}
