// Stands in for the message service: HTTP + XML ("MUNJA" documents) on 127.0.0.1, with accounts, sessions, fees and records kept in a state folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json;

namespace MunjaServer
{
	class Favorite { public string Name; public string Phone; public int Priority; }
	class Reject { public string Phone; public string Date; }
	class Guide { public string Top; public string Bottom; public string Free080; }
	class Saved { public string Time; public string Kind; public string Msg; public string Image; }
	class Row { public string Phone; public string Name; }
	class Group { public string Name; public string Time; public List<Row> Rows = new List<Row>(); }
	class Report { public string Time; public string Account; public string Id; public string Phone; public string Content; public List<string> Files = new List<string>(); }

	class Account
	{
		public string Id, Password, Name, Phone, Free080;
		public int SaveMoney, FreeCount, Point, SmsFee, LmsFee, MmsFee, Mms2Fee, Mms3Fee;
		public bool FavoriteReadOnly;
		public List<Favorite> Favorites = new List<Favorite>();
		public Dictionary<string, List<Reject>> Rejects = new Dictionary<string, List<Reject>>();
		public Dictionary<string, Guide> Guides = new Dictionary<string, Guide>();
		public List<Saved> SavedMessages = new List<Saved>();
		public List<Group> Groups = new List<Group>();
	}

	class State
	{
		public List<Account> Accounts = new List<Account>();
		public Dictionary<string, string> Sessions = new Dictionary<string, string>();
		public Dictionary<string, string> Reservations = new Dictionary<string, string>();
		public List<Report> Reports = new List<Report>();
	}

	class Part { public string Name, FileName, Charset; public byte[] Data; }

	static class Program
	{
		const string PwdKey = "BRIRINORExcel AddInProgrammed ByBRIRINOR";
		static readonly Dictionary<string, string> Commands = new Dictionary<string, string> {
			{ "login", "LOGIN_REQ" }, { "islogin", "ISLOGIN_REQ" }, { "logout", "LOGOUT_REQ" }, { "readfavoritephone", "FAVORITE_PHONELIST_REQ" },
			{ "read080guide", "READ080GUIDE_REQ" }, { "checkupdate", "CHECK_UPDATE_REQ" }, { "sendtime", "SENDTIME_REQ" }, { "savemsg", "SAVEMSG_REQ" },
			{ "savemms", "SAVEMMS_REQ" }, { "isgroup", "ISGROUP_REQ" }, { "savejuso", "SAVEJUSO_REQ" }, { "readrejecttime", "_CHECKREJECT_REQ" },
			{ "readrejectphone", "_REJECTLIST_REQ" }, { "read080", "READ080_REQ" }, { "sendsms", "SENDSMS_REQ" }, { "sendlms", "SENDLMS_REQ" },
			{ "sendtms", "SENDTMS_REQ" }, { "senderror", "SENDERROR_REQ" } };
		static readonly Encoding Cp949 = Encoding.GetEncoding(949);
		static readonly Encoding EucKr = Encoding.GetEncoding(51949);
		static readonly Encoding Utf8 = new UTF8Encoding(false);
		static State state;
		static string stateDir;

		static int Main(string[] args)
		{
			int port = 8089;
			string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "munja-data.json");
			stateDir = "munja-state";
			for (int i = 0; i < args.Length; i += 2)
			{
				string v = i + 1 < args.Length ? args[i + 1] : null;
				if (args[i] == "--port" && v != null) port = int.Parse(v);
				else if (args[i] == "--data" && v != null) data = v;
				else if (args[i] == "--state" && v != null) stateDir = v;
				else { Console.Error.WriteLine("usage: MunjaServer.exe --port N --data munja-data.json --state <folder>"); return 2; }
			}
			Directory.CreateDirectory(stateDir);
			string saved = Path.Combine(stateDir, "state.json");
			state = JsonConvert.DeserializeObject<State>(File.ReadAllText(File.Exists(saved) ? saved : data, Encoding.UTF8));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
			Console.Out.Flush();
			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				try { Serve(ctx); }
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
				}
			}
		}

		static void Serve(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			string path = req.Url.AbsolutePath, body, type = "text/xml; charset=utf-8";
			int status = 200;
			if (req.HttpMethod == "GET" && path == "/")
			{
				body = "<html><body>message service stand-in</body></html>";
				type = "text/html; charset=utf-8";
			}
			else if (req.HttpMethod == "POST" && path.EndsWith(".php"))
			{
				byte[] raw;
				using (MemoryStream ms = new MemoryStream()) { req.InputStream.CopyTo(ms); raw = ms.ToArray(); }
				Dictionary<string, Part> files = new Dictionary<string, Part>();
				string munja = null, ct = req.ContentType ?? "";
				if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
				{
					foreach (Part p in Multipart(raw, Regex.Match(ct, "boundary=\"?([^\";]+)\"?").Groups[1].Value))
					{
						if (p.Name == "munja") munja = (p.Charset != null && p.Charset.ToLowerInvariant().Contains("utf") ? Encoding.UTF8 : Cp949).GetString(p.Data);
						else files[p.Name] = p;
					}
				}
				else
				{
					foreach (string kv in Encoding.ASCII.GetString(raw).Split('&'))
					{
						int i = kv.IndexOf('=');
						if (i > 0 && Unescape(kv.Substring(0, i)) == "munja") munja = Unescape(kv.Substring(i + 1));
					}
				}
				string name = Path.GetFileNameWithoutExtension(path).ToLowerInvariant();
				Dictionary<string, string> f = munja == null ? null : Fields(munja);
				body = f == null ? Fail(100, "요청 형식이 올바르지 않습니다.") : Dispatch(name, f, files);
				Console.WriteLine("{0} {1} {2} -> {3}", DateTime.Now.ToString("HH:mm:ss"), path, f != null ? Get(f, "COMMAND") : "-", Regex.Match(body, "<RESULT>(\\w+)</RESULT>").Groups[1].Value);
			}
			else
			{
				status = 404;
				body = "<html><body>not found</body></html>";
				type = "text/html; charset=utf-8";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		static string Dispatch(string name, Dictionary<string, string> f, Dictionary<string, Part> files)
		{
			string command = Get(f, "COMMAND"), expected;
			if (!Commands.TryGetValue(name, out expected)) return Fail(102, "알 수 없는 요청입니다: " + name);
			if (expected.StartsWith("_") ? !Regex.IsMatch(command, "^(SMS|LMS|MMS)" + expected + "$") : command != expected)
				return Fail(103, "요청 명령이 올바르지 않습니다: " + command);
			if (name == "login") return Login(f);
			if (name == "checkupdate") return Ok("");
			string key = Get(f, "KEY"), id;
			Account a = null;
			if (state.Sessions.TryGetValue(key, out id)) a = state.Accounts.Find(x => x.Id == id);
			bool keyOnly = name == "logout" || name == "senderror";
			if ((name != "senderror" || key != "") && (a == null || (!keyOnly && Get(f, "ID") != a.Id)))
				return Fail(201, "로그인 정보가 없습니다. 다시 로그인해 주세요.");
			switch (name)
			{
				case "islogin": return Ok(AccountData(key, a));
				case "logout":
					state.Sessions.Remove(key);
					state.Reservations.Remove(key);
					Save();
					return Ok("");
				case "readfavoritephone":
					return Ok(string.Concat(a.Favorites.Select(x => "<FPLIST>" + T("NAME", x.Name) + T("PHONE", x.Phone) + T("PRIORITY", x.Priority) + "</FPLIST>")) + T("READONLY", a.FavoriteReadOnly ? "true" : "false"));
				case "read080guide":
					return Ok(string.Concat(new[] { "AD", "ELECTION" }.Select(k =>
					{
						Guide g;
						a.Guides.TryGetValue(k, out g);
						g = g ?? new Guide();
						return "<" + k + ">" + T("TOP", g.Top) + T("BOTTOM", g.Bottom) + T("FREE080", g.Free080) + "</" + k + ">";
					})));
				case "read080": return Ok(T("FREE080", a.Free080));
				case "readrejecttime":
				{
					List<Reject> list = Rejects(a, command);
					return Ok("<CHECKREJECT>" + T("COUNT", list.Count) + T("DATETIME", list.Select(x => x.Date).DefaultIfEmpty("").Max()) + "</CHECKREJECT>");
				}
				case "readrejectphone":
					return Ok("<REJECTLIST>" + string.Concat(Rejects(a, command).Select(x => "<REJECT PHONE=\"" + X(x.Phone) + "\">" + X(x.Date) + "</REJECT>")) + "</REJECTLIST>");
				case "sendtime":
				{
					string error = CheckTime(Get(f, "SENDTIME"));
					if (error != null) return Fail(301, error);
					state.Reservations[key] = Get(f, "SENDTIME");
					Save();
					return Ok("");
				}
				case "sendsms": return Send("SMS", a, key, f, files);
				case "sendlms": return Send("LMS", a, key, f, files);
				case "sendtms": return Send("MMS", a, key, f, files);
				case "savemsg":
				case "savemms":
				{
					string msg = Get(f, "MSG"), image = null;
					Part part;
					if (name == "savemms")
					{
						if (!files.TryGetValue("image", out part)) return Fail(601, "저장할 그림이 없습니다.");
						image = Store("saved", a.Id, part);
					}
					else if (msg.Trim() == "") return Fail(602, "저장할 내용이 없습니다.");
					a.SavedMessages.Add(new Saved { Time = Now(), Kind = name == "savemms" ? "MMS" : Get(f, "LMS") == "1" ? "LMS" : "SMS", Msg = msg, Image = image });
					Save();
					return Ok("");
				}
				case "isgroup":
				case "savejuso":
				{
					string group = Get(f, "GROUPNAME").Trim();
					if (group == "") return Fail(501, "그룹명을 입력해 주세요.");
					if (a.Groups.Any(g => g.Name == group)) return Fail(502, "이미 있는 그룹명입니다: " + group);
					if (name == "isgroup") return Ok("");
					Part part;
					if (!files.TryGetValue("senddata", out part)) return Fail(503, "주소 목록이 없습니다.");
					List<string[]> items = ReadList(part.Data);
					if (items == null || items.Count == 0) return Fail(504, "주소 목록을 읽을 수 없습니다.");
					if (Get(f, "COUNT") != items.Count.ToString()) return Fail(505, string.Format("주소 건수({0})가 목록({1}건)과 다릅니다.", Get(f, "COUNT"), items.Count));
					a.Groups.Add(new Group { Name = group, Time = Now(), Rows = items.Select(x => new Row { Phone = x[0], Name = x[1] }).ToList() });
					Save();
					return Ok("");
				}
				case "senderror":
				{
					Report r = new Report { Time = Now(), Account = a?.Id, Id = Get(f, "ID"), Phone = Get(f, "PHONE"), Content = Get(f, "CONTENT") };
					foreach (Part p in files.Values) r.Files.Add(Store("reports", a?.Id ?? "guest", p));
					state.Reports.Add(r);
					Save();
					return Ok("");
				}
			}
			return Fail(102, "알 수 없는 요청입니다: " + name);
		}

		static string Login(Dictionary<string, string> f)
		{
			Account a = state.Accounts.Find(x => x.Id == Get(f, "ID"));
			if (a == null) return Fail(110, "등록되지 않은 아이디입니다.", T("KEY", ""));
			if (EncodePassword(a.Password) != Uri.UnescapeDataString(Get(f, "PWD"))) return Fail(111, "비밀번호가 일치하지 않습니다.", T("KEY", ""));
			byte[] rnd = new byte[16];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(rnd);
			string key = BitConverter.ToString(rnd).Replace("-", "");
			state.Sessions[key] = a.Id;
			Save();
			return Ok(AccountData(key, a));
		}

		static string Send(string kind, Account a, string key, Dictionary<string, string> f, Dictionary<string, Part> files)
		{
			Part list;
			if (!files.TryGetValue("senddata", out list)) return Fail(401, "발송 목록이 없습니다.");
			List<string[]> items = ReadList(list.Data);
			if (items == null || items.Count == 0) return Fail(402, "발송 목록을 읽을 수 없거나 받는 사람이 없습니다.");
			if (Get(f, "COUNT") != items.Count.ToString()) return Fail(403, string.Format("발송 건수({0})가 목록({1}건)과 다릅니다.", Get(f, "COUNT"), items.Count));
			string sender = Get(f, "SENDER").Replace("-", "");
			if (sender != a.Phone.Replace("-", "") && !a.Favorites.Any(x => x.Phone.Replace("-", "") == sender))
				return Fail(404, "등록되지 않은 발신번호입니다: " + Get(f, "SENDER"));
			foreach (string[] item in items)
			{
				if (item[2] == null) item[2] = Get(f, "MSG");
				if (!Regex.IsMatch(item[0].Replace("-", ""), "^0[0-9]{8,10}$")) return Fail(405, "받는 번호가 올바르지 않습니다: " + item[0]);
				if (item[2].Trim() == "") return Fail(406, "보낼 내용이 없습니다: " + item[0]);
				if (kind == "SMS" && Cp949.GetByteCount(item[2]) > 90) return Fail(407, "단문(SMS)은 90바이트까지 보낼 수 있습니다: " + item[0]);
			}
			int fee = kind == "SMS" ? a.SmsFee : kind == "LMS" ? a.LmsFee : 0;
			List<Part> images = new List<Part>();
			if (kind == "MMS")
			{
				int count;
				int.TryParse(Get(f, "IMGCOUNT"), out count);
				if (count < 1 || count > 3) return Fail(408, "그림은 1~3장이어야 합니다.");
				foreach (string n in new[] { "image", "image2", "image3" }.Take(count))
				{
					Part p;
					if (!files.TryGetValue(n, out p) || p.Data.Length == 0) return Fail(409, "그림 파일이 없습니다: " + n);
					images.Add(p);
				}
				fee = count == 1 ? a.MmsFee : count == 2 ? a.Mms2Fee : a.Mms3Fee;
			}
			string when = Get(f, "SENDTIME").Trim(), pending;
			if (when == "" || when == "0")
			{
				when = state.Reservations.TryGetValue(key, out pending) ? pending : "";
				if (when != "" && CheckTime(when) != null) return Fail(302, "예약 시간이 지났습니다. 예약 시간을 다시 정해 주세요.");
			}
			else if (CheckTime(when) != null) return Fail(301, CheckTime(when));
			int free = kind == "SMS" ? Math.Min(a.FreeCount, items.Count) : 0, paid = items.Count - free;
			long money = (long)paid * fee;
			if (money > a.SaveMoney) return Fail(410, string.Format("잔액이 부족합니다. (필요 {0}원, 잔액 {1}원)", money, a.SaveMoney));
			a.FreeCount -= free;
			a.SaveMoney -= (int)money;
			state.Reservations.Remove(key);
			List<string> names = images.Select(p => Store("images", a.Id, p)).ToList();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < items.Count; i++)
			{
				sb.AppendFormat("[{0}] {1} account {2}  from {3}  to {4}{5}{6}\r\n", Now(), kind, a.Id, Get(f, "SENDER"), items[i][0],
					string.IsNullOrEmpty(items[i][1]) ? "" : " (" + items[i][1] + ")",
					when == "" ? "" : "  reserved " + DateTime.ParseExact(when, "yyyyMMddHHmmss", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm"));
				foreach (string line in items[i][2].Replace("\r\n", "\n").Split('\n')) sb.Append("    ").Append(line).Append("\r\n");
				if (names.Count > 0) sb.Append("    images: ").Append(string.Join(", ", names)).Append("\r\n");
				sb.Append("    charge: ").Append(i < free ? "free" : fee + " won").Append("\r\n\r\n");
			}
			File.AppendAllText(Path.Combine(stateDir, "sent.txt"), sb.ToString(), Utf8);
			Save();
			return Ok(T("SAVEMONEY", a.SaveMoney) + T("FREECOUNT", a.FreeCount) + T("USEDSAVEMONEY", money) + T("USEDSAVECOUNT", paid) + T("USEDFREECOUNT", free));
		}

		static string CheckTime(string s)
		{
			DateTime t;
			if (!DateTime.TryParseExact(s, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) return "예약 시간 형식이 올바르지 않습니다: " + s;
			return t <= DateTime.Now ? "예약 시간은 지금 이후여야 합니다." : null;
		}

		static List<Reject> Rejects(Account a, string command)
		{
			List<Reject> list;
			return a.Rejects.TryGetValue(command.Substring(0, 3), out list) ? list : new List<Reject>();
		}

		// The list file: gzip of UTF-8 XML <SMSLIST><ITEM><PHONE/><NAME/><MSG/></ITEM>...</SMSLIST>; rows are {phone, name, msg or null}.
		static List<string[]> ReadList(byte[] gz)
		{
			string xml;
			try
			{
				using (GZipStream z = new GZipStream(new MemoryStream(gz), CompressionMode.Decompress))
				using (StreamReader r = new StreamReader(z, Encoding.UTF8)) xml = r.ReadToEnd();
			}
			catch (InvalidDataException) { return null; }
			List<string[]> rows = new List<string[]>();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);
				foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("ITEM"))
					rows.Add(new[] { e["PHONE"]?.InnerText ?? "", e["NAME"]?.InnerText ?? "", e["MSG"]?.InnerText });
			}
			catch (XmlException)
			{
				foreach (Match m in Regex.Matches(xml, "<ITEM>(.*?)</ITEM>", RegexOptions.Singleline))
				{
					Match msg = Regex.Match(m.Groups[1].Value, "<MSG>(.*?)</MSG>", RegexOptions.Singleline);
					rows.Add(new[] { Tag(m.Groups[1].Value, "PHONE") ?? "", Tag(m.Groups[1].Value, "NAME") ?? "", msg.Success ? msg.Groups[1].Value : null });
				}
			}
			return rows;
		}

		static Dictionary<string, string> Fields(string xml)
		{
			Dictionary<string, string> d = new Dictionary<string, string>();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml.Trim());
				foreach (XmlNode section in doc.DocumentElement.ChildNodes)
					foreach (XmlNode n in section.ChildNodes)
						if (n is XmlElement) d[n.Name] = n.InnerText;
			}
			catch (XmlException)
			{
				return null;
			}
			return d.ContainsKey("COMMAND") ? d : null;
		}

		static string Tag(string xml, string tag)
		{
			Match m = Regex.Match(xml, "<" + tag + ">(.*?)</" + tag + ">", RegexOptions.Singleline);
			return m.Success ? m.Groups[1].Value : null;
		}

		static List<Part> Multipart(byte[] raw, string boundary)
		{
			List<Part> parts = new List<Part>();
			byte[] mark = Encoding.ASCII.GetBytes("--" + boundary), crlf2 = Encoding.ASCII.GetBytes("\r\n\r\n");
			int pos = IndexOf(raw, mark, 0);
			while (pos >= 0)
			{
				int start = pos + mark.Length + 2, next = IndexOf(raw, mark, start), head = IndexOf(raw, crlf2, start);
				if (next < 0 || head < 0 || head > next) break;
				string headers = Encoding.UTF8.GetString(raw, start, head - start);
				byte[] data = new byte[Math.Max(0, next - 2 - (head + 4))];
				Array.Copy(raw, head + 4, data, 0, data.Length);
				Match charset = Regex.Match(headers, "charset=\"?([^\";\\s]+)", RegexOptions.IgnoreCase);
				parts.Add(new Part
				{
					Name = Regex.Match(headers, "(?<=[;\\s])name=\"?([^\";\\r\\n]+)", RegexOptions.IgnoreCase).Groups[1].Value,
					FileName = Regex.Match(headers, "(?<=[;\\s])filename=\"?([^\";\\r\\n]+)", RegexOptions.IgnoreCase).Groups[1].Value,
					Charset = charset.Success ? charset.Groups[1].Value : null,
					Data = data
				});
				pos = next;
			}
			return parts;
		}

		static int IndexOf(byte[] hay, byte[] needle, int from)
		{
			for (int i = from; i <= hay.Length - needle.Length; i++)
			{
				int j = 0;
				while (j < needle.Length && hay[i + j] == needle[j]) j++;
				if (j == needle.Length) return i;
			}
			return -1;
		}

		static string Store(string folder, string owner, Part p)
		{
			string dir = Path.Combine(stateDir, folder);
			Directory.CreateDirectory(dir);
			string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + owner + "_" + Path.GetFileName(p.FileName == "" ? p.Name : p.FileName);
			File.WriteAllBytes(Path.Combine(dir, name), p.Data);
			return folder + "/" + name;
		}

		static string EncodePassword(string password)
		{
			byte[] b = EucKr.GetBytes(password), k = EucKr.GetBytes(PwdKey);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < b.Length; i++)
			{
				int x = (byte)(b[i] ^ k[i % PwdKey.Length]);
				sb.Append((char)(x / 24 + 65)).Append((char)(x % 24 + 66));
			}
			return sb.ToString();
		}

		static string AccountData(string key, Account a)
		{
			return T("KEY", key) + T("NAME", a.Name) + T("PHONE", a.Phone) + T("SAVEMONEY", a.SaveMoney) + T("FREECOUNT", a.FreeCount) + T("POINT", a.Point)
				+ T("SMSFEE", a.SmsFee) + T("LMSFEE", a.LmsFee) + T("MMSFEE", a.MmsFee) + T("MMS2FEE", a.Mms2Fee) + T("MMS3FEE", a.Mms3Fee);
		}

		static void Save()
		{
			string path = Path.Combine(stateDir, "state.json");
			File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(state, Newtonsoft.Json.Formatting.Indented), Utf8);
			if (File.Exists(path)) File.Delete(path);
			File.Move(path + ".tmp", path);
		}

		static string Reply(bool ok, int code, string msg, string data)
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<MUNJA><HEAD><RESULT>" + (ok ? "SUCCESS" : "FAIL") + "</RESULT><CODE>" + code + "</CODE><MSG>" + X(msg) + "</MSG></HEAD><DATA>" + data + "</DATA></MUNJA>";
		}

		static string Ok(string data) { return Reply(true, 0, "", data); }
		static string Fail(int code, string msg, string data = "") { return Reply(false, code, msg, data); }
		static string T(string tag, object v) { return "<" + tag + ">" + X(Convert.ToString(v, CultureInfo.InvariantCulture)) + "</" + tag + ">"; }
		static string X(string s) { return SecurityElement.Escape(s ?? ""); }
		static string Get(Dictionary<string, string> f, string name) { string v; return f.TryGetValue(name, out v) ? v : ""; }
		static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }
		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}
}
