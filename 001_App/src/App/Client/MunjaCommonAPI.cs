using Bririnor;
using System.Collections.Generic;
using System.Net;

namespace App.Client
{
	/// <summary>
	/// Per-session state: host list, last working URL, cookies, and a token source for cancelling
	/// calls.
	/// </summary>
	public class SessionState
	{
		internal string AppName { get; set; }
		internal List<HostEntry> Hosts { get; set; }
		internal string LastSuccessUrl { get; set; }
		internal CookieContainer Cookies { get; set; }
		internal System.Threading.CancellationTokenSource CancelTS { get; set; }
	}

	/// <summary>
	/// One server endpoint. IsReachable marks an entry that answered when last probed.
	/// </summary>
	public class HostEntry
	{
		public bool IsActive;
		public string Host;
		public string Url;
		public bool IsReachable;
	}
}
