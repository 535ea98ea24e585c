/*
 * Process-wide settings, read on first use: the program folder with no trailing slash, and three
 * AWACS values from appSettings, null where a key is missing.
 */
using System;
using System.Configuration;

namespace SystemClass
{
    public static class General
    {
        public static string gblstrExecutableDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        public static string AWACSDevID = ConfigurationManager.AppSettings["AWACSDevID"];
        public static string AWACSUserID = ConfigurationManager.AppSettings["AWACSUserID"];
        public static string AWACSPWD = ConfigurationManager.AppSettings["AWACSPWD"];
    }
}
