using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using App.Client;
using App.Responses;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    // AppState is static: every test that changes it belongs to this collection.
    [Collection("AppState")]
    public class ClientLibraryTests
    {
        class TestAppInfo : IAppInfo
        {
            public string AppName => "TestApp";
            public string AppVersion => "1.0";
            public string AppPath => "";
            public string AppRegistryName => "TestApp";
            public List<HostEntry> HostList { get; set; } = new List<HostEntry>();
            public string MainHostName => "localhost";
            public string BasePath => "";
            public string HomePage => "";
            public string HomePageAddressBook => "";
            public string HelpUrl => "";
            public string NoticeUrl => "";
            public string RegisterUrl => "";
            public string FindIDUrl => "";
            public string FindPWUrl => "";
            public string GetHostAddress() => "";
            public void SetPort(int portIndex) { }
            public string GetStatus() => "";
        }

        [Fact]
        public void AppStateEncodingsAreKorean()
        {
            Assert.Equal(4, AppState.EucKrEncoding.GetByteCount("한글"));
            Assert.Equal("한글", AppState.Ksc5601Encoding.GetString(AppState.EucKrEncoding.GetBytes("한글")));
        }

        [Fact]
        public void SavedOptionsAreReadBackByLoadOptions()
        {
            string keyPath = @"Software\Bririnor\Test" + Guid.NewGuid().ToString("N");
            AppState.RegistryKeyPath = keyPath;
            AppState.Comm = new SmsApiClient(new TestAppInfo()); // no hosts: the connection probe fails at once
            AppState.Browsers = null;
            AppState.SelectedBrowser = null;
            AppState.LoadBrowsers();
            try
            {
                AppState.ClientOptions = new BririnorOptions { FontSize = 2, IdleLogoutTime = 5, SavedMessage = "안녕 {0}" };
                AppState.ClientOptions.SavePosition("PictureEditorForm", new Rectangle(10, 20, 300, 200));
                AppState.SaveOptions();

                AppState.ClientOptions = null;
                AppState.OptionsLoaded = false;
                AppState.LoadOptions(null);

                BririnorOptions o = AppState.ClientOptions;
                Assert.Equal(2, o.FontSize);
                Assert.Equal(5, o.IdleLogoutTime);
                Assert.Equal("안녕 {0}", o.SavedMessage);
                Assert.Equal(new Rectangle(10, 20, 300, 200), o.GetPosition("PictureEditorForm"));
                Assert.True(AppState.SelectedBrowser.IsDefault);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
                AppState.ClientOptions = null;
                AppState.OptionsLoaded = false;
            }
        }

        [Fact]
        public void ErrorReportsAreLimitedToThreeADay()
        {
            AppState.ClientOptions = new BririnorOptions();
            try
            {
                Assert.True(AppState.CanReportError());
                AppState.ClientOptions.LastErrorReportInfo = new ErrorReportInfo { ReportTime = DateTime.Now, Count = 3 };
                Assert.False(AppState.CanReportError());
                AppState.ClientOptions.LastErrorReportInfo.ReportTime = DateTime.Now.AddDays(-1);
                Assert.True(AppState.CanReportError());
            }
            finally
            {
                AppState.ClientOptions = null;
            }
        }

        [Fact]
        public void LogWriterRollsOverAndKeepsBraces()
        {
            string dir = Path.Combine(Path.GetTempPath(), "logtest" + Guid.NewGuid().ToString("N"));
            try
            {
                LogWriter log = new LogWriter(dir, "App.log", 300, 3);
                log.Write(ChoiceOption.Fifth, "count {0}", 7);
                for (int i = 0; i < 20; i++)
                    log.Write(ChoiceOption.Third, "reply <DATA>{\"a\":" + i + "}</DATA>");
                log.Close();

                string[] names = Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "App.log", "App.log.1", "App.log.2" }, names);
                string last = File.ReadAllText(Path.Combine(dir, "App.log"));
                Assert.Contains("[WARN] reply <DATA>{\"a\":19}</DATA>", last);
                Assert.True(new FileInfo(Path.Combine(dir, "App.log.1")).Length <= 300);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PhoneUtilAcceptsKoreanNumbersOnly()
        {
            var good = new Dictionary<string, string>
            {
                { "01012345678", "010-1234-5678" }, { "011-123-4567", "011-123-4567" }, { "021234567", "02-123-4567" },
                { "02-1234-5678", "02-1234-5678" }, { "0311234567", "031-123-4567" }, { "07012345678", "070-1234-5678" },
                { "050512345678", "0505-1234-5678" }, { "0801234567", "080-123-4567" },
            };
            foreach (var kv in good)
            {
                string p = kv.Key;
                Assert.True(PhoneUtil.TryNormalize(ref p, true, true), kv.Key);
                Assert.Equal(kv.Value, p);
            }
            foreach (string bad in new[] { "", "0101234567", "010123456789", "0351234567", "15881234", "010 1234 5678", "0501234567" })
            {
                string p = bad;
                Assert.False(PhoneUtil.TryNormalize(ref p, true, true), bad);
            }
            string hyphen = "010-1234-5678", partial = "010-12", wrong = "0901";
            Assert.False(PhoneUtil.TryNormalize(ref hyphen, false, true));
            Assert.True(PhoneUtil.TryNormalize(ref partial, true, false));
            Assert.False(PhoneUtil.TryNormalize(ref wrong, true, false));
        }

        [Fact]
        public async Task PostFormSendsTheBodyAndReturnsTheReply()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port;
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url + "/");
                listener.Start();
                Task server = Task.Run(async () =>
                {
                    for (int i = 0; i < 4; i++)
                    {
                        HttpListenerContext ctx = await listener.GetContextAsync();
                        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        byte[] reply = Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + ":" + ctx.Request.ContentType + ":" + body);
                        if (i < 2) ctx.Response.ContentType = "text/plain"; // the last two replies carry no Content-Type
                        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                        ctx.Response.Close();
                    }
                });
                using (CookieSession session = new CookieSession("T", new List<HostEntry> { new HostEntry { Url = url } }, "T/1"))
                {
                    Assert.True(await session.ProbeHostsAsync(true, ""));
                    StringResponse r = await session.PostFormAsync("/form.php", "munja=a%3Cb");
                    Assert.True(r.Success);
                    Assert.StartsWith("POST:application/x-www-form-urlencoded", r.ResponseResult);
                    Assert.EndsWith(":munja=a%3Cb", r.ResponseResult);
                    Assert.False(File.Exists("munja=a%3Cb"));

                    // Cancelling the session's requests leaves it usable for the next ones.
                    session.CancelRequests();
                    r = await session.PostFormAsync("/form.php", "munja=again");
                    Assert.True(r.Success, r.HttpException?.ToString());
                    Assert.EndsWith(":munja=again", r.ResponseResult);
                }
                string file = Path.GetTempFileName();
                using (var client = new System.Net.Http.HttpClient())
                {
                    StringResponse d = await ApiClient.DownloadAsync(client, new HttpRequestOptions("GET", url + "/file", "T/1"), file);
                    Assert.True(d.Success, d.ErrorBody);
                    Assert.Equal("GET::", File.ReadAllText(file));
                }
                File.Delete(file);
                await server;
            }
        }
    }
}
