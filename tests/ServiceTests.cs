using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Addins.Excel;
using App.Client;
using Bririnor;
using Xunit;

namespace Tests
{
	/// <summary>Starts the message service stand-in on a free port with an empty state folder and sets up AppState as the add-in does.</summary>
	public sealed class ServiceFixture : IDisposable
	{
		public readonly string StateDir = Path.Combine(Path.GetTempPath(), "munja-test-" + Guid.NewGuid().ToString("N"));
		readonly Process server;

		public ServiceFixture()
		{
			Directory.CreateDirectory(StateDir);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string exe = FindServer();
			server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1} --data \"{2}\" --state \"{3}\"", exe, port, Path.Combine(Path.GetDirectoryName(exe), "munja-data.json"), StateDir))
			{
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			});
			string ready = server.StandardOutput.ReadLine();
			if (ready == null || !ready.StartsWith("listening on")) throw new InvalidOperationException("stand-in did not start: " + server.StandardError.ReadToEnd());
			Task.Run(() => server.StandardOutput.ReadToEnd());
			Task.Run(() => server.StandardError.ReadToEnd());

			Environment.SetEnvironmentVariable("MUNJA_SERVICE_URL", "http://127.0.0.1:" + port);
			AppState.Initialize(new AddinState(), typeof(AddinState).Assembly.GetName().Version.ToString());
			AppState.LoadBrowsers();
			AppState.LoadOptions(null);
		}

		static string FindServer()
		{
			DirectoryInfo bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
			string config = bin.Parent.Name;
			foreach (DirectoryInfo start in new[] { bin, new DirectoryInfo(Environment.CurrentDirectory) })
				for (DirectoryInfo d = start; d != null; d = d.Parent)
				{
					string exe = Path.Combine(d.FullName, "stubs", "MunjaServer", "bin", config, "net48", "MunjaServer.exe");
					if (File.Exists(exe)) return exe;
				}
			throw new FileNotFoundException("MunjaServer.exe not built (tests/Tests.csproj builds it)");
		}

		public string Sent => File.ReadAllText(Path.Combine(StateDir, "sent.txt"));
		public string State => File.ReadAllText(Path.Combine(StateDir, "state.json"));

		/// <summary>The add-in's list file: gzip of UTF-8 XML, one ITEM per row (PHONE, NAME, MSG when the row has its own text).</summary>
		public string ListFile(params string[][] rows)
		{
			string path = Path.Combine(StateDir, "list-" + Guid.NewGuid().ToString("N") + ".xml.gz");
			XElement list = new XElement("SMSLIST", rows.Select(r => new XElement("ITEM", new XElement("PHONE", r[0]), new XElement("NAME", r[1]), r.Length > 2 ? new XElement("MSG", r[2]) : null)));
			using (GZipStream gz = new GZipStream(File.Create(path), CompressionMode.Compress))
			{
				byte[] bytes = new UTF8Encoding(false).GetBytes(list.ToString());
				gz.Write(bytes, 0, bytes.Length);
			}
			return path;
		}

		public string FileWith(string name, string text)
		{
			string path = Path.Combine(StateDir, name);
			File.WriteAllText(path, text);
			return path;
		}

		public static async Task<ItemSetting> Login(string id = "demo", string password = "demo1234")
		{
			if (AppState.IsLogin) await AppState.LogoutAsync();
			return await AppState.LoginAsync(id, password);
		}

		/// <summary>CheckLoginState answers from a 20 s cache; clear it so the call reaches the service.</summary>
		public static void ForgetLoginCheck()
		{
			typeof(AppState).GetField("lastLoginCheck", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
		}

		public void Dispose()
		{
			try { server.Kill(); } catch { }
			try { Directory.Delete(StateDir, true); } catch { }
		}
	}

	[CollectionDefinition("Service", DisableParallelization = true)]
	public class ServiceCollection : ICollectionFixture<ServiceFixture> { }

	[Collection("Service")]
	public class LoginTests
	{
		readonly ServiceFixture svc;
		public LoginTests(ServiceFixture svc) { this.svc = svc; }

		[Fact]
		public async Task RightPasswordLogsInAndSessionCheckReachesService()
		{
			ItemSetting result = await ServiceFixture.Login();
			Assert.True(result.Success);
			Assert.True(AppState.IsLogin);
			Assert.Equal("홍길동", AppState.User.Name);
			Assert.Equal(new[] { 20, 50, 100, 150, 200 }, new[] { AppState.User.LoginData.SmsFee, AppState.User.LoginData.LmsFee, AppState.User.LoginData.MmsFee, AppState.User.LoginData.Mms2Fee, AppState.User.LoginData.Mms3Fee });
			string key = AppState.User.Key;
			ServiceFixture.ForgetLoginCheck();
			Assert.True(await AppState.CheckLoginState());
			Assert.Equal(key, AppState.User.Key);
		}

		[Fact]
		public async Task WrongPasswordShowsServiceMessage()
		{
			ItemSetting result = await ServiceFixture.Login("demo", "wrong-pw");
			Assert.False(result.Success);
			Assert.Equal("비밀번호가 일치하지 않습니다.", result.Message);
			Assert.False(AppState.IsLogin);
		}

		[Fact]
		public async Task SessionEndedAtServiceFailsCheck()
		{
			await ServiceFixture.Login();
			await AppState.Comm.LogoutAsync(AppState.User.LoginData);
			ServiceFixture.ForgetLoginCheck();
			Assert.False(await AppState.CheckLoginState());
		}

		[Fact]
		public async Task LogoutEndsKeyAndStaleKeyIsRefused()
		{
			await ServiceFixture.Login();
			string key = AppState.User.Key;
			await AppState.LogoutAsync();
			Assert.False(AppState.IsLogin);
			HttpException e = await Assert.ThrowsAsync<HttpException>(() => AppState.Comm.GetFree080Async(key, "demo"));
			Assert.Contains("080 정보 오류", e.Message);
			Assert.Contains("로그인 정보가 없습니다", e.Message);
		}
	}

	[Collection("Service")]
	public class AccountDataTests
	{
		readonly ServiceFixture svc;
		public AccountDataTests(ServiceFixture svc) { this.svc = svc; }

		[Fact]
		public async Task FavouriteNumbersLoad()
		{
			await ServiceFixture.Login();
			Assert.True(await AppState.LoadFavoritePhonesAsync());
			Assert.Equal(new[] { "0212345678:1", "01012345678:2" }, AppState.FavoritePhones.Phones.Select(p => p.Phone + ":" + p.Priority));
			Assert.Equal("대표번호", AppState.FavoritePhones.Phones[0].Name);
			Assert.False(AppState.FavoritePhones.IsReadOnly);
		}

		[Fact]
		public async Task GuideAnd080NumberLoad()
		{
			await ServiceFixture.Login();
			Assert.True(await AppState.LoadSmsGuideAsync());
			Assert.Equal("(광고)", AppState.Guide.AdTop);
			Assert.Equal("무료거부", AppState.Guide.AdBottom);
			Assert.Equal("(선거운동정보)", AppState.Guide.ElectionTop);
			Free080Response free = await AppState.Comm.GetFree080Async(AppState.User.Key, AppState.User.UserID);
			Assert.Equal("0801234567", free.Data.Phone);
		}

		[Fact]
		public async Task RejectNumbersPerKind()
		{
			await ServiceFixture.Login();
			Assert.Equal(new[] { "01011112222", "01033334444" }, AppState.LoadRejectPhones(SyncOption.Disabled).OrderBy(p => p));
			Assert.Equal(new[] { "01055556666" }, AppState.LoadRejectPhones(SyncOption.Enabled));
			Assert.Empty(AppState.LoadRejectPhones(SyncOption.Forced));
		}

		[Fact]
		public void UpdateCheckAnswers()
		{
			UpdateResponse update = AppState.CheckForUpdate();
			Assert.True(update.IsDataSuccess);
		}
	}

	[Collection("Service")]
	public class SendTests
	{
		readonly ServiceFixture svc;
		public SendTests(ServiceFixture svc) { this.svc = svc; }

		// AppState.SendSms takes SmsApiClient's parameters in SmsApiClient's order:
		// list file, count, send time, original text, sender, receiver, message.
		[Fact]
		public async Task SmsUsesFreeCountThenBalance()
		{
			await ServiceFixture.Login();
			int money = AppState.User.LoginData.SaveMoney, free = AppState.User.LoginData.FreeCount;
			string list = svc.ListFile(new[] { "01020001111", "김일", "김일님 SMS 안녕하세요" }, new[] { "010-2000-2222", "이이" }, new[] { "01020003333", "" });
			SMSSendResponse r = AppState.SendSms(SyncOption.Disabled, list, 3, "", "《이름》님 안녕하세요", "0212345678", "", "공통 SMS 본문");
			int usedFree = Math.Min(free, 3);
			Assert.Equal(usedFree, r.Data.UsedFreeCount);
			Assert.Equal(3 - usedFree, r.Data.UsedSaveCount);
			Assert.Equal(money - (3 - usedFree) * 20, r.Data.SaveMoney);
			Assert.Equal(free - usedFree, r.Data.FreeCount);
			string sent = svc.Sent;
			Assert.Contains("to 01020001111 (김일)", sent);
			Assert.Contains("김일님 SMS 안녕하세요", sent);
			Assert.Contains("to 010-2000-2222 (이이)", sent);
			Assert.Contains("to 01020003333", sent);
			Assert.Contains("공통 SMS 본문", sent);
		}

		[Fact]
		public async Task LmsChargesLmsFee()
		{
			await ServiceFixture.Login();
			int money = AppState.User.LoginData.SaveMoney;
			string list = svc.ListFile(new[] { "01030001111", "박일" }, new[] { "01030002222", "박이" });
			SMSSendResponse r = AppState.SendSms(SyncOption.Enabled, list, 2, "", "", "0212345678", "", "장문 LMS 본문 첫 줄\r\n둘째 줄");
			Assert.Equal(money - 2 * 50, r.Data.SaveMoney);
			Assert.Equal(100, r.Data.UsedSaveMoney);
			Assert.Contains("LMS account demo  from 0212345678  to 01030002222 (박이)", svc.Sent);
			Assert.Contains("    둘째 줄", svc.Sent);
		}

		[Fact]
		public async Task MmsChargesByPictureCount()
		{
			await ServiceFixture.Login();
			int money = AppState.User.LoginData.SaveMoney;
			string list = svc.ListFile(new[] { "01040001111", "최일" });
			List<string> pictures = new List<string> { svc.FileWith("p1.jpg", "picture one"), svc.FileWith("p2.jpg", "picture two") };
			SMSSendResponse r = AppState.SendSms(SyncOption.Forced, list, 1, "", "", "01012345678", "", "MMS 사진 두 장", pictures);
			Assert.Equal(money - 150, r.Data.SaveMoney);
			Assert.Contains("MMS 사진 두 장", svc.Sent);
			string[] saved = Directory.GetFiles(Path.Combine(svc.StateDir, "images"));
			Assert.Contains(saved, f => f.EndsWith("sendimage2.jpg") && File.ReadAllText(f) == "picture two");
		}

		[Fact]
		public async Task ReservedSendKeepsTimeAndPastTimeIsRefused()
		{
			await ServiceFixture.Login();
			HttpException e = Assert.Throws<HttpException>(() => AppState.SetSendTime(DateTime.Now.AddHours(-1)));
			Assert.StartsWith("예약시간 정보 오류 : ", e.Message);
			DateTime when = DateTime.Now.AddDays(1);
			Assert.True(AppState.SetSendTime(when).IsDataSuccess);
			string list = svc.ListFile(new[] { "01050001111", "정일" });
			AppState.SendSms(SyncOption.Enabled, list, 1, "", "", "0212345678", "", "예약 LMS 본문");
			Assert.Contains("to 01050001111 (정일)  reserved " + when.ToString("yyyy-MM-dd HH:mm"), svc.Sent);
		}

		[Fact]
		public async Task ShortBalanceIsRefusedAndNothingCharged()
		{
			await ServiceFixture.Login("small", "small99");
			int money = AppState.User.LoginData.SaveMoney;
			string list = svc.ListFile(new[] { "01060001111", "한일" });
			HttpException e = Assert.Throws<HttpException>(() => AppState.SendSms(SyncOption.Enabled, list, 1, "", "", "01099998888", "", "잔액 부족 LMS"));
			Assert.StartsWith("문자 발송 오류 : 잔액이 부족합니다.", e.Message);
			ServiceFixture.ForgetLoginCheck();
			Assert.True(await AppState.CheckLoginState());
			Assert.Equal(money, AppState.User.LoginData.SaveMoney);
			Assert.DoesNotContain("잔액 부족 LMS", File.Exists(Path.Combine(svc.StateDir, "sent.txt")) ? svc.Sent : "");
		}
	}

	[Collection("Service")]
	public class StoredDataTests
	{
		readonly ServiceFixture svc;
		public StoredDataTests(ServiceFixture svc) { this.svc = svc; }

		[Fact]
		public async Task MessageAndPictureMessageAreSaved()
		{
			await ServiceFixture.Login();
			Assert.True(await AppState.SaveMessageAsync("저장한 장문 메시지", true));
			Assert.True(await AppState.SaveMmsAsync("저장한 그림 메시지", svc.FileWith("saved.jpg", "saved picture")));
			string state = svc.State;
			Assert.Contains("저장한 장문 메시지", state);
			Assert.Contains("저장한 그림 메시지", state);
			Assert.Contains(Directory.GetFiles(Path.Combine(svc.StateDir, "saved")), f => File.ReadAllText(f) == "saved picture");
		}

		[Fact]
		public async Task GroupNameCheckedThenAddressesSavedAndNameTaken()
		{
			await ServiceFixture.Login();
			Assert.True(AppState.CheckGroup("거래처", 2).IsDataSuccess);
			string list = svc.ListFile(new[] { "01070001111", "거래처일" }, new[] { "01070002222", "거래처이" });
			Assert.True(AppState.SaveAddress("거래처", 2, list).IsDataSuccess);
			Assert.Contains("거래처이", svc.State);
			HttpException e = Assert.Throws<HttpException>(() => AppState.CheckGroup("거래처", 1));
			Assert.StartsWith("그룹명 검사 오류 : 이미 있는 그룹명입니다", e.Message);
		}

		[Fact]
		public async Task ErrorReportReachesServiceWithLogsAndImage()
		{
			await ServiceFixture.Login();
			string image = svc.FileWith("screen.png", "screen shot");
			Assert.True(AppState.SendErrorReport("발송 화면 오류", "01012345678", "보내기 누르면 멈춤 <확인>", image, true));
			Assert.Contains("보내기 누르면 멈춤 <확인>", svc.State);
			// On Linux AppState finds no logs (backslash paths), so the log archive goes through SmsApiClient directly.
			string zip = Path.Combine(svc.StateDir, "logs.zip");
			using (ZipArchive archive = new ZipArchive(File.Create(zip), ZipArchiveMode.Create)) archive.CreateEntry("BririnorExcel.log");
			Assert.True(await AppState.Comm.ReportErrorAsync(AppState.User.Key, "로그 첨부", "01012345678", "로그 첨부 보고", image, zip));
			string[] reports = Directory.GetFiles(Path.Combine(svc.StateDir, "reports")).Select(Path.GetFileName).ToArray();
			Assert.Contains(reports, f => f.EndsWith("_demo_attachimage.png"));
			Assert.Contains(reports, f => f.EndsWith("_demo_logfiles.zip"));
		}
	}
}
