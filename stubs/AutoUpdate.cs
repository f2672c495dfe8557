// Stand-in for Tools.AutoUpdate, the maker's update library, which can't be had here.
// Only the three members that Program.NewVersion calls. The update location (an http
// address or a folder) holds two files for a program named <name>:
//   <name>.version     the published version, e.g. 1.0.1
//   <name>Setup.exe    the update that Execute downloads and Program then starts
using System;
using System.IO;
using System.Net;

namespace Tools
{
    public static class AutoUpdate
    {
        private static Uri Fil(string unc, string navn)
        {
            return new Uri(new Uri(unc.TrimEnd('/', '\\') + "/"), navn);
        }

        /// <summary>True when the version published at unc is newer than currversion; an
        /// unreachable location or a missing file is no new version when silent.</summary>
        public static bool IsNewVersionAvailable(string currversion, string unc, bool silent, string program)
        {
            try
            {
                using (var wc = new WebClient())
                {
                    var udgivet = wc.DownloadString(Fil(unc, program + ".version")).Trim();
                    return new Version(udgivet) > new Version(currversion);
                }
            }
            catch (Exception) when (silent)
            {
                return false;
            }
        }

        /// <summary>Downloads the update file to GetUpdateFile's path; it does not start it.</summary>
        public static void Execute(string currversion, string unc, bool silent, string program)
        {
            using (var wc = new WebClient())
                wc.DownloadFile(Fil(unc, program + "Setup.exe"), GetUpdateFile(unc, program));
        }

        public static string GetUpdateFile(string unc, string program)
        {
            return Path.Combine(Path.GetTempPath(), program + "Setup.exe");
        }
    }
}
