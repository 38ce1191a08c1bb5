using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

namespace App.Client
{
    /// <summary>
    /// Lists the installed web browsers and opens pages with the one the user chose.
    /// </summary>
    public static class BrowserLauncher
    {
        public class BrowserInfo
        {
            public bool IsDefault { get; set; }
            public string Name { get; set; }
            // The browser program; empty for the system default.
            public string Command { get; set; }
        }

        /// <summary>
        /// Browsers registered under Software\Clients\StartMenuInternet (HKLM, then HKCU). The
        /// "기본 브라우저" entry is not included: AppState.LoadBrowsers puts it first.
        /// </summary>
        public static List<BrowserInfo> ListBrowsers()
        {
            List<BrowserInfo> list = new List<BrowserInfo>();
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                try
                {
                    using (RegistryKey clients = root.OpenSubKey(@"Software\Clients\StartMenuInternet"))
                    {
                        if (clients == null) continue;
                        foreach (string keyName in clients.GetSubKeyNames())
                        {
                            using (RegistryKey key = clients.OpenSubKey(keyName))
                            using (RegistryKey cmd = key?.OpenSubKey(@"shell\open\command"))
                            {
                                string command = ProgramOf(cmd?.GetValue("") as string);
                                if (string.IsNullOrEmpty(command)) continue;
                                string name = key.GetValue("") as string;
                                if (string.IsNullOrEmpty(name)) name = keyName;
                                if (list.Exists(b => b.Name == name)) continue;
                                list.Add(new BrowserInfo() { Name = name, Command = command });
                            }
                        }
                    }
                }
                catch
                {
                    // an unreadable hive leaves its browsers out
                }
            }
            return list;
        }

        public static void Launch(BrowserInfo browser, string url)
        {
            try
            {
                if (browser == null || browser.IsDefault || string.IsNullOrEmpty(browser.Command))
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
                else
                    Process.Start(new ProcessStartInfo(browser.Command, "\"" + url + "\"") { UseShellExecute = false })?.Dispose();
            }
            catch (Exception e)
            {
                AppState.LogError("BrowserLauncher : " + url + " : " + e.Message);
            }
        }

        // The program part of a command line such as "C:\...\chrome.exe" --single-argument %1.
        static string ProgramOf(string commandLine)
        {
            if (string.IsNullOrWhiteSpace(commandLine)) return null;
            string s = commandLine.Trim();
            if (s.StartsWith("\""))
            {
                int end = s.IndexOf('"', 1);
                return end > 1 ? s.Substring(1, end - 1) : s.Trim('"');
            }
            int exe = s.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            if (exe >= 0) return s.Substring(0, exe + 4);
            int space = s.IndexOf(' ');
            return space > 0 ? s.Substring(0, space) : s;
        }
    }
}
