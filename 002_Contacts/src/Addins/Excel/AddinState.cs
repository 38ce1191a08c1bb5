using System;
using System.Collections.Generic;
using System.IO;
using App.Client;

namespace Addins.Excel
{
    /// <summary>
    /// The add-in's name, version, web pages and the message service's hosts. The environment
    /// variable MUNJA_SERVICE_URL (e.g. http://127.0.0.1:8089) replaces the hosts with that one URL.
    /// </summary>
    public class AddinState : IAppInfo
    {
        private const string ServiceUrlVariable = "MUNJA_SERVICE_URL";
        private const string WebHost = "www.smsvendor.example";
        private static readonly string[] ServiceHosts = { "www.smsvendor.example", "api.smsvendor.example" };
        // SetPort(1) and SetPort(2) (the DEBUG registry value) move the service hosts to these ports.
        private static readonly PortNumber[] DebugPorts = { PortNumber.Port0, PortNumber.Port8000, PortNumber.Port9999 };
        private readonly bool fromSetting;

        public AddinState()
        {
            string url = Environment.GetEnvironmentVariable(ServiceUrlVariable);
            if (!string.IsNullOrEmpty(url))
            {
                Uri uri = new Uri(url.Trim());
                HostList = new List<HostEntry> { new HostEntry { IsActive = true, Host = uri.Authority, Url = uri.GetLeftPart(UriPartial.Path).TrimEnd('/') } };
                fromSetting = true;
            }
            else
            {
                SetPort(0);
            }
        }

        public string AppName => "BririnorExcel";
        public string AppVersion => typeof(AddinState).Assembly.GetName().Version.ToString();
        public string AppPath => Path.GetDirectoryName(typeof(AddinState).Assembly.Location);
        public string AppRegistryName => "ExcelAddIn";

        public List<HostEntry> HostList { get; set; }
        public string MainHostName => HostList.Count > 0 ? HostList[0].Host : WebHost;

        public string BasePath => "/excel";

        public string HomePage => "https://" + WebHost + "/";
        public string HomePageAddressBook => "https://" + WebHost + "/address/";

        public string HelpUrl => "http://" + WebHost + "/PROGRAM/excel.htm";
        public string NoticeUrl => "https://" + WebHost + BasePath + "/html/notice.htm";
        public string RegisterUrl => "https://" + WebHost + "/member/join.htm";
        public string FindIDUrl => "https://" + WebHost + "/member/findid.htm";
        public string FindPWUrl => "https://" + WebHost + "/member/findpw.htm";

        public string GetHostAddress()
        {
            HostEntry host = HostList.Find(h => h.IsActive);
            return host == null ? null : (string.IsNullOrEmpty(host.Url) ? "https://" + host.Host : host.Url);
        }

        public void SetPort(int portIndex)
        {
            // A host named by the setting keeps its own port.
            if (fromSetting || portIndex < 0 || portIndex >= DebugPorts.Length) return;
            HostList = new List<HostEntry>();
            foreach (string host in ServiceHosts)
            {
                HostList.Add(new HostEntry { IsActive = true, Host = portIndex == 0 ? host : host + ":" + (int)DebugPorts[portIndex] });
            }
        }

        public string GetStatus()
        {
            return string.Format("{0} {1} : {2}", AppName, AppVersion, GetHostAddress());
        }
    }
}
