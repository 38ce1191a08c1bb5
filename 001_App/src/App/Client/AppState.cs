/*
 * Holds process-wide client state for a messaging app in static fields and routes UI requests to
 * the SmsApiClient. Initialize must run first: it builds the registry key path, creates Comm and
 * creates the log writer. LoadOptions then needs Browsers filled by LoadBrowsers before it picks
 * the selected browser and forces a connection check. Login, favorite phones, guide, send and
 * reject-list calls read the key and user id from User.LoginData, so they rely on a successful
 * LoginAsync. Synchronous wrappers block on async client calls through TaskRunner.RunSync.
 * Shutdown deletes registered temp files, disconnects and closes the logger; after it, the session
 * cookie helpers return null or false.
 */
namespace App.Client
{
    using App.Responses;
    using Bririnor;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net.Http;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml.Linq;

    /// <summary>
    /// Every member is static, so one copy of the session, options, client and logger serves the
    /// whole process.
    /// </summary>
    public static class AppState
    {
        public const int RetryLimit = 3;
        public const string RegistryBasePath = @"Software\Bririnor";
        public const int DefaultLogLevel = 1;
        public const int RetentionDays = 90;
        public const int DelayMilliseconds = 2000;
        public const int MinutesPerDay = 0x5a0;
        /// <summary>
        /// 0x5a0 is 1440, that is 24 × 60, the same value as MinutesPerDay.
        /// </summary>
        public const int CacheMinutes = 0x5a0;
        /// <summary>
        /// 0x4b000 is 307200 bytes, which is 300 × 1024.
        /// </summary>
        public const long MaxAttachmentBytes = 0x4b000L;
        /// <summary>
        /// Set by Initialize when it creates the logger; SendErrorReport reads it to find the log
        /// files to archive.
        /// </summary>
        internal static string LogDirectory;
        public const string SessionCookieName = "PHPSESSID";

        public static IAppInfo AppConfig { get => appConfig; set => appConfig = value; }
        public static LoginSession User { get => user; set => user = value; }
        public static SmsGuide Guide { get => guide; set => guide = value; }
        public static FavoritePhoneCache FavoritePhones { get => favoritePhones; set => favoritePhones = value; }
        public static SmsApiClient Comm { get => comm; set => comm = value; }

        public static string MyVersion { get => myVersion; set => myVersion = value; }

        /// <summary>
        /// Both encodings are resolved during static initialization, so if a code page or name
        /// cannot be found, the first use of AppState throws a TypeInitializationException.
        /// </summary>
        public static Encoding EucKrEncoding = Encoding.GetEncoding(51949);
        public static Encoding Ksc5601Encoding = Encoding.GetEncoding("ksc_5601");
        private static IAppInfo appConfig = null;
        static LoginSession user = new LoginSession();
        static SmsGuide guide = new SmsGuide();
        static FavoritePhoneCache favoritePhones = new FavoritePhoneCache();
        private static SmsApiClient comm = null;
        private static string myVersion = string.Empty;
        /// <summary>
        /// Set only at the end of LoadOptions; once true, later LoadOptions calls return at once.
        /// </summary>
        public static bool OptionsLoaded = false;
        /// <summary>
        /// Set inside CheckForUpdate as soon as the update task is obtained, so later calls return
        /// null.
        /// </summary>
        public static bool UpdateChecked = false;

        public static bool IsInitialized = false;

        public static BririnorOptions ClientOptions = null;

        public static AppOptions StartupOptions = null;
        public static String RegistryKeyPath = null; // 레지스트리 경로

        public static LogWriter Logger = null;

        public static List<BrowserLauncher.BrowserInfo> Browsers = null;
        public static BrowserLauncher.BrowserInfo SelectedBrowser = null;

        public static List<TempImage> SavedImages = new List<TempImage>();
        /// <summary>
        /// Paths added by RegisterTempFile, without duplicates; Shutdown tries to delete each one.
        /// </summary>
        private static readonly List<string> tempFiles = new List<string>();
        /// <summary>
        /// Set only by Shutdown and never reset here; GetSessionId and SetSessionId return early
        /// once it is true.
        /// </summary>
        static bool isShuttingDown = false;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first CheckLoginState for a logged-in user always
        /// queries the server.
        /// </summary>
        static DateTime lastLoginCheck = DateTime.MinValue;

        public static void Initialize(IAppInfo appInfo, string version)
        {
            // All steps share one catch-all. A failure at any step ends Initialize silently, and
            // the later steps stay undone, so Comm or Logger may still be null.
            try
            {
                // A fresh session replaces any earlier one, so calling Initialize again drops a
                // prior login.
                User = new LoginSession();

                AppConfig = appInfo;
                MyVersion = version;

                // RegistryBasePath, a backslash and AppRegistryName; every encrypted setting and
                // the options blob are stored under this key.
                RegistryKeyPath = RegistryBasePath + @"\" + AppConfig.AppRegistryName;

                // Registry.GetValue returns the "" default when the DEBUG value is absent and null
                // when the key itself does not exist.
                object oValue = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\" + RegistryKeyPath, @"DEBUG", "");
                if (oValue != null)
                {
                    String value = oValue.ToString();
                    // Only these two exact strings change the port through SetPort; any other
                    // value leaves the config untouched.
                    if (value == "bririnor")
                    {
                        AppConfig.SetPort(1);
                    }
                    else if (value == "munja999")
                    {
                        AppConfig.SetPort(2);
                    }
                }

                // The client is built after any SetPort call, so it receives the config in its
                // adjusted state.
                Comm = new SmsApiClient(AppConfig);

                // The writer is created only once; a second Initialize keeps the existing Logger
                // and LogDirectory.
                if (Logger == null)
                {
                    string logDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Bririnor" + @"\" + AppConfig.AppName + @"\log";
                    LogDirectory = logDir;

                    if (!Directory.Exists(logDir))
                    {
                        try
                        {
                            Directory.CreateDirectory(logDir);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                    // SendErrorReport gathers the base log plus .log.1 through .log.4, five names
                    // in all.
                    Logger = new LogWriter(logDir, AppConfig.AppName + ".log", 100 * 1024 * 1024, 5);
                }

                LogWarning("== $\"" + AppConfig.AppName + " : Starting : Version : " + MyVersion);

                string pcName = string.Empty;
                string osNameVer = string.Empty;
                try
                {
                    // If the key is missing, GetValue returns null and ToString throws; the catch
                    // then leaves osNameVer empty, and the OS line is still logged.
                    pcName = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\", "ProductName", "").ToString();
                    osNameVer = $"{pcName} ({Environment.OSVersion})";
                }
                catch
                {
                    // ignored
                }

                LogWarning($"OS : {osNameVer} : CPU : {RuntimeInformation.ProcessArchitecture}:{RuntimeInformation.OSArchitecture}");
                LogWarning($"DotNet Version : {Environment.Version}, Language : {System.Globalization.CultureInfo.InstalledUICulture.DisplayName}");

                String progName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                // Executables whose file name begins with "adx", in any letter case, are not
                // registered.
                if (!progName.StartsWith("adx", StringComparison.InvariantCultureIgnoreCase))
                {
                    // 랭킹 등록
                    RankingPackageName.Register(progName);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Runs only while Browsers is null, so the list is built once. Entry 0 is always a
        /// placeholder marked IsDefault. For example, two detected browsers give a list of three,
        /// with the placeholder first; LoadOptions falls back to that first entry.
        /// </summary>
        public static void LoadBrowsers()
        {
            if (Browsers == null)
            {
                Browsers = BrowserLauncher.ListBrowsers();
                // A null result from ListBrowsers becomes an empty list, so the placeholder is
                // still inserted.
                if (Browsers == null)
                {
                    Browsers = new List<BrowserLauncher.BrowserInfo>();
                }

                Browsers.Insert(0, new BrowserLauncher.BrowserInfo() { IsDefault = true, Name = "기본 브라우저" });
            }
        }

        /// <summary>
        /// Comm must be non-null here; after ResetSession or a failed Initialize, this call throws.
        /// </summary>
        public static bool TryConnect(bool force)
        {
            return Comm.CheckConnection(force);
        }

        public static void Shutdown()
        {
            isShuttingDown = true;
            GC.Collect();

            // Each path is handled on its own, so a locked or missing file does not stop the
            // others from being deleted.
            foreach (string item in tempFiles)
            {
                try
                {
                    if (File.Exists(item))
                    {
                        File.Delete(item);
                    }
                }
                catch
                {
                    // ignored
                }
            }

            // Disconnect runs before the final log line and before the logger closes.
            Comm?.Disconnect();
            LogWarning("BYE");
            // Logger is cleared before Close, so any WriteLog call made after this point returns
            // early instead of reaching a closed writer.
            LogWriter temp = Logger;
            Logger = null;
            temp?.Close();
        }

        /// <summary>
        /// After this, IsLogin reports false through its null checks. Methods that dereference
        /// Comm, User or AppConfig throw until Initialize runs again.
        /// </summary>
        public static void ResetSession()
        {
            if (Comm != null)
            {
                Comm.Dispose();
                Comm = null;
            }
            AppConfig = null;
            User = null;
        }

        public static void RegisterTempFile(string path)
        {
            // List.Contains compares strings ordinally, so one path written in two letter cases is
            // stored twice.
            if (!tempFiles.Contains(path)) tempFiles.Add(path);
        }

        public static T LoadSetting<T>(String name)
        {
            // Reads from RegistryKeyPath, so Initialize must have set that path first.
            return SecureRegistry.LoadEncrypted<T>(RegistryKeyPath, name);
        }

        public static void LoadOptions(AppOptions options)
        {
            // Runs once per process. If options are already present, the options passed in are
            // ignored and no connection check happens.
            if ((OptionsLoaded == true) || (ClientOptions != null)) return;

            if (options == null)
            {
                options = new AppOptions();
            }
            StartupOptions = options;

            // A missing or unreadable "Options" value yields null, which is replaced by defaults
            // below.
            ClientOptions = SecureRegistry.LoadEncrypted<BririnorOptions>(RegistryKeyPath, "Options");
            if (ClientOptions == null)
            {
                ClientOptions = new BririnorOptions();
            }

            /* 사용할 브라우저 초기화 */
            string useBrowser = ClientOptions.UseBrowserName;
            // The browser is matched by exact Name. An empty saved name skips matching, and that
            // case and a name with no match both end at the fallback below.
            if (!String.IsNullOrEmpty(useBrowser))
            {
                foreach (BrowserLauncher.BrowserInfo data in Browsers)
                {
                    if (data.Name == useBrowser)
                    {
                        SelectedBrowser = data;
                        break;
                    }
                }
            }
            // With the list built by LoadBrowsers, Browsers.First() is the default-browser
            // placeholder. An empty Browsers list makes First throw.
            if (SelectedBrowser == null)
            {
                SelectedBrowser = Browsers.First();
            }

            // The flag is set before the connection check, so an exception from TryConnect still
            // leaves the options marked as loaded.
            OptionsLoaded = true;

            // The result of the forced check is not used here.
            TryConnect(true);
        }

        public static void SaveOptions()
        {
            // Saved under "Options", the value name LoadOptions reads (Mono's registry is case-sensitive).
            if (ClientOptions != null)
                SecureRegistry.SaveEncrypted<BririnorOptions>(RegistryKeyPath, "Options", ClientOptions);
        }

        public static void SaveSetting<T>(String name, T value)
        {
            // A null value is skipped, so this method cannot clear a setting; whatever was stored
            // earlier stays.
            if (value != null)
            {
                SecureRegistry.SaveEncrypted<T>(RegistryKeyPath, name, value);
            }
        }

        public static UpdateResponse CheckForUpdate()
        {
            // Returns null both when the check has already run and when it fails, so callers
            // cannot tell these two cases apart.
            if (UpdateChecked)
            {
                return null;
            }

            try
            {
                return TaskRunner.RunSync(() =>
                {
                    Task<UpdateResponse> task = Comm.CheckUpdateAsync();
                    // The flag is set when the request starts, before its outcome is known, so a
                    // check that fails is not repeated in this process.
                    UpdateChecked = true;

                    return task;
                });
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false at once when not logged in. A positive result is cached for 20 seconds: a
        /// check 15 s after the last success returns true with no request, while one after 25 s
        /// asks the server again.
        /// </summary>
        public static async Task<bool> CheckLoginState()
        {
            if (IsLogin == true)
            {
                if ((DateTime.Now - lastLoginCheck).TotalMilliseconds < 20000)
                {
                    return true;
                }
                try
                {
                    LoginResponse resp = await Comm.IsLoggedInAsync(User.LoginData.Key, User.UserID);
                    if (resp != null && resp.Data != null)
                    {
                        // Only a successful reply refreshes the login data and moves
                        // lastLoginCheck; failures return false without logging the user out.
                        User.UpdateLoginData(resp.Data);
                        lastLoginCheck = DateTime.Now;
                        return true;
                    }
                    else
                    {
                        LogError("CheckLoginState : Failed : No Result");
                    }
                }
                catch (Exception e)
                {
                    LogError("CheckLoginState : Failed : " + e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// On success the user is logged in and ItemSetting(true, 0, null, null) is returned. A
        /// rejected login logs out and returns the server code, the Data.Key and a text: Data.Name
        /// for code 901, Head.Msg for any other code.
        /// </summary>
        public static async Task<ItemSetting> LoginAsync(String loginId, String password)
        {
            try
            {
                LoginResponse resp = await Comm.LoginAsync(loginId, password);
                if (resp?.IsDataSuccess == true)
                {
                    User.Login(loginId, password, resp.Data);
                    return new ItemSetting(true, 0, null, null);
                }
                else
                {
                    User.Logout();
                    if (resp != null)
                    {
                        // Both branches dereference resp.Data. A null Data throws, and the catch
                        // below logs out and rethrows.
                        if (resp.Head.Code == 901)
                            return new ItemSetting(false, resp.Head.Code, resp.Data.Key, resp.Data.Name);
                        else
                            return new ItemSetting(false, resp.Head.Code, resp.Data.Key, resp.Head.Msg);
                    }
                    else
                    {
                        // A missing response is an error. The catch below logs out again and
                        // passes the exception on.
                        throw new InvalidDataException("No Login Result");
                    }
                }
            }
            catch
            {
                User.Logout();
                throw;
            }
        }

        public static async Task LogoutAsync()
        {
            try
            {
                // Server-side logout errors are swallowed, so local logout always proceeds.
                try
                {
                    await Comm.LogoutAsync(User.LoginData);
                }
                catch
                {
                }
            }
            finally
            {
                // The finally block clears the local login and replaces the favorites cache, so
                // the next user starts with a new cache; Guide is left as it is.
                User.Logout();
                FavoritePhones = new FavoritePhoneCache();
                LogWarning("User Logout");
            }
        }

        public static LoginResponseData GetLoginData()
        {
            return User.LoginData;
        }

        /// <summary>
        /// Returns true with no request once the cache reports IsLoaded. An empty reply or any
        /// exception calls ResetToUser and returns false; no exception reaches the caller.
        /// </summary>
        public static async Task<bool> LoadFavoritePhonesAsync()
        {
            try
            {
                if (FavoritePhones.IsLoaded == true)
                {
                    return await Task.FromResult<bool>(true);
                }
                else
                {
                    FavoritePhonesResponse resp = await Comm.GetFavoritePhonesAsync(User.LoginData.Key, User.UserID);
                    if (resp != null && resp.Data != null)
                    {
                        FavoritePhones.LoadFrom(resp.Data);
                        return true;
                    }
                    else
                    {
                        FavoritePhones.ResetToUser();
                        return false;
                    }
                }
            }
            catch
            {
                FavoritePhones.ResetToUser();
                return false;
            }
        }

        /// <summary>
        /// Returns true with no request once the guide reports IsLoaded. Unlike the favorites
        /// loader, a failure leaves the guide as it was and returns false.
        /// </summary>
        public static async Task<bool> LoadSmsGuideAsync()
        {
            try
            {
                if (Guide.IsLoaded == true)
                {
                    return await Task.FromResult<bool>(true);
                }
                else
                {
                    SmsGuideResponse resp = await Comm.GetSmsGuideAsync(User.LoginData.Key, User.UserID);
                    if (resp != null && resp.Data != null)
                    {
                        Guide.ApplyGuide(resp.Data);
                        return true;
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True only when both the response and its Data are present. Exceptions from the client
        /// reach the caller unchanged.
        /// </summary>
        public static async Task<bool> SaveMessageAsync(string message, bool isLms)
        {
            try
            {
                EmptyResponse response = await Comm.SaveMessageAsync(User.LoginData.Key, User.UserID, message, isLms);
                if (response != null && response.Data != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same result rule as SaveMessageAsync, with the image path passed along for the upload.
        /// </summary>
        public static async Task<bool> SaveMmsAsync(string message, string imagePath)
        {
            try
            {
                EmptyResponse response = await Comm.SaveMmsAsync(User.LoginData.Key, User.UserID, message, imagePath);
                if (response != null && response.Data != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Blocks the calling thread until the request finishes and returns the raw response;
        /// checking Data is left to the caller.
        /// </summary>
        public static EmptyResponse SetSendTime(DateTime sendTime)
        {
            return TaskRunner.RunSync(() =>
            {
                return Comm.SetSendTimeAsync(User.LoginData.Key, User.UserID, sendTime);
            });
        }

        public static EmptyResponse CheckGroup(string groupName, int count)
        {
            return TaskRunner.RunSync(() =>
            {
                return Comm.CheckGroupAsync(User.LoginData.Key, User.UserID, groupName, count);
            });
        }

        public static EmptyResponse SaveAddress(string groupName, int count, string listFilePath)
        {
            return TaskRunner.RunSync(() =>
            {
                return Comm.SaveAddressAsync(User.LoginData.Key, User.UserID, groupName, count, listFilePath);
            });
        }

        /// <summary>
        /// Makes two requests. The count comes first, and the list is fetched only when the count
        /// has at least one entry; otherwise an empty set is returned. Errors from either request
        /// propagate.
        /// </summary>
        public static HashSet<string> LoadRejectPhones(SyncOption smsType)
        {
            HashSet<string> retSet = new HashSet<string>();

            try
            {
                RejectCountResponse countResp = TaskRunner.RunSync(() =>
                {
                    return Comm.GetRejectCountAsync(smsType, User.LoginData.Key, User.UserID);
                });

                if (countResp != null && countResp.Data != null)
                {
                    if (countResp.Data.RejectCount != null && countResp.Data.RejectCount.Count > 0)
                    {
                        try
                        {
                            RejectListResponse listResp = TaskRunner.RunSync(() =>
                            {
                                return Comm.GetRejectListAsync(smsType, User.LoginData.Key, User.UserID);
                            });

                            if (listResp != null && listResp.Data != null)
                            {
                                if (listResp.Data.RejectList != null && listResp.Data.RejectList.Rejects != null)
                                {
                                    foreach (var item in listResp.Data.RejectList.Rejects)
                                    {
                                        if (item.Phone != null)
                                        {
                                            // Hyphens are removed so that "010-1234-5678" and
                                            // "01012345678" collapse into one entry.
                                            string phone = item.Phone.Replace("-", "");
                                            if (retSet.Contains(phone) == false)
                                            {
                                                retSet.Add(phone);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
                return retSet;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The SyncOption value selects the endpoint: Disabled sends through SendSmsAsync, Enabled
        /// through SendLmsAsync and Forced through SendMmsAsync, the only one that receives
        /// imagePaths. Any other value throws inside the delegate.
        /// </summary>
        public static SMSSendResponse SendSms(SyncOption smsType, string listFilePath, long count, string sendTime, string orgMessage, string sender, string receiver, string message, List<string> imagePaths = null)
        {
            return TaskRunner.RunSync(() =>
            {
                switch (smsType)
                {
                    case SyncOption.Disabled:
                        return Comm.SendSmsAsync(User.LoginData.Key, User.UserID, listFilePath, count, sendTime, orgMessage, sender, receiver, message);
                    case SyncOption.Enabled:
                        return Comm.SendLmsAsync(User.LoginData.Key, User.UserID, listFilePath, count, sendTime, orgMessage, sender, receiver, message);
                    case SyncOption.Forced:
                        return Comm.SendMmsAsync(User.LoginData.Key, User.UserID, listFilePath, count, sendTime, orgMessage, sender, receiver, message, imagePaths);
                    default:
                        throw new InvalidDataException("잘못된 문자 타입입니다.");
                }

            });
        }

        /// <summary>
        /// Needs ClientOptions to be loaded, and creates an empty report record if none exists.
        /// True when the last report was on another day or fewer than three were sent today; for
        /// example, three reports today give false, while tomorrow gives true even though Count is
        /// still 3.
        /// </summary>
        public static Boolean CanReportError()
        {
            if (ClientOptions.LastErrorReportInfo == null)
            {
                ClientOptions.LastErrorReportInfo = new ErrorReportInfo();
            }

            if ((ClientOptions.LastErrorReportInfo.ReportTime.Date != DateTime.Now.Date) || (ClientOptions.LastErrorReportInfo.Count < 3))
            {
                return true;
            }

            return false;
        }

        public static Boolean SendErrorReport(string reporterId, string reporterPhone, string reportContent, string attachedImagePath, bool attachLogs)
        {
            if (ClientOptions.LastErrorReportInfo == null)
            {
                ClientOptions.LastErrorReportInfo = new ErrorReportInfo();
            }

            // On the first report of a new calendar day, the counter resets to 0 and the time is
            // stamped.
            if (ClientOptions.LastErrorReportInfo.ReportTime.Date != DateTime.Now.Date)
            {
                ClientOptions.LastErrorReportInfo.ReportTime = DateTime.Now;
                ClientOptions.LastErrorReportInfo.Count = 0;
            }

            // Three reports per calendar day are allowed; a fourth shows a message box and returns
            // false without sending.
            if (ClientOptions.LastErrorReportInfo.Count >= 3)
            {
                MessageBox.Show("이미 오류 보고를 하였습니다.\r\n오류 보고는 하루 3회만 가능합니다.", "오류보고", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            Boolean ret = TaskRunner.RunSync(async () =>
            {
                // The content is trimmed and a fixed header line is prepended before XML escaping,
                // so the header is escaped along with it.
                reportContent = reportContent.Trim();
                reportContent = reportContent.Insert(0, "문자나라 오류 보고 내용입니다.\r\n");
                string content = TextHelper.EscapeXml(reportContent);
                string escapedId = TextHelper.EscapeXml(reporterId);
                string escapedPhone = TextHelper.EscapeXml(reporterPhone);
                string logZipFilePath = null;
                if (attachLogs)
                {
                    string temp = System.IO.Path.GetTempPath();
                    int count = 1;
                    // Numbered names are probed from 1 upward until one is free, so an archive
                    // left behind by an earlier run is never overwritten; for example, with
                    // bririnor_report_1.zip present, the next archive is bririnor_report_2.zip.
                    logZipFilePath = string.Format(@"{0}\bririnor_report_{1}.zip", temp, count);
                    while (File.Exists(logZipFilePath))
                    {
                        count++;
                        logZipFilePath = string.Format(@"{0}\bririnor_report_{1}.zip", temp, count);
                    }

                    // LogDirectory comes from Initialize; if Initialize did not set it, GetFiles
                    // throws and the whole report fails.
                    string[] logFiles = Directory.GetFiles(LogDirectory);
                    List<string> srcFiles = new List<string>();
                    foreach (string logFile in logFiles)
                    {
                        // Only the current log and its rotated copies .log.1 through .log.4 are
                        // taken; any other file in the folder is skipped.
                        if (logFile.EndsWith(@"\" + AppConfig.AppName + ".log")) srcFiles.Add(logFile);
                        if (logFile.EndsWith(@"\" + AppConfig.AppName + ".log.1")) srcFiles.Add(logFile);
                        if (logFile.EndsWith(@"\" + AppConfig.AppName + ".log.2")) srcFiles.Add(logFile);
                        if (logFile.EndsWith(@"\" + AppConfig.AppName + ".log.3")) srcFiles.Add(logFile);
                        if (logFile.EndsWith(@"\" + AppConfig.AppName + ".log.4")) srcFiles.Add(logFile);
                    }
                    if (srcFiles.Count > 0)
                    {
                        try
                        {
                            using (var zipfile = new FileStream(logZipFilePath, FileMode.Create, FileAccess.Write))
                            {
                                using (var zip = new System.IO.Compression.ZipArchive(zipfile, System.IO.Compression.ZipArchiveMode.Create))
                                {
                                    foreach (string srcFile in srcFiles)
                                    {
                                        // FileShare.ReadWrite lets a log that is still open for
                                        // writing elsewhere be read.
                                        using (var src = new FileStream(srcFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                        using (var dst = zip.CreateEntry(Path.GetFileName(srcFile)).Open())
                                        {
                                            src.CopyTo(dst);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure here drops the archive but still sends the report without
                            // logs.
                            LogError("SendErrorReport : ZipFile.CreateFromDirectory Failed : " + e.Message);
                            logZipFilePath = null;
                        }
                    }
                    else
                    {
                        // Without matching log files no archive is built, and the report goes out
                        // with a null log path.
                        logZipFilePath = null;
                    }
                }

                try
                {
                    // Without a login the key is empty, so a report can still be sent.
                    string key = User?.LoginData?.Key ?? string.Empty;
                    return await Comm.ReportErrorAsync(key, escapedId, escapedPhone, content, attachedImagePath, logZipFilePath);
                }
                catch (Exception e)
                {
                    LogError("SendErrorReport : SendErrorReport Failed : " + e.Message);
                    logZipFilePath = null;
                    throw;
                }
                finally
                {
                    // After a completed call, the archive is deleted whatever the result; deletion
                    // errors are ignored.
                    if ((!string.IsNullOrEmpty(logZipFilePath)) && File.Exists(logZipFilePath))
                    {
                        try
                        {
                            File.Delete(logZipFilePath);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            });

            // Only a successful send counts toward the daily limit. The counter lives in
            // ClientOptions, so it reaches the registry only when SaveOptions runs.
            if (ret)
            {
                ClientOptions.LastErrorReportInfo.ReportTime = DateTime.Now;
                ClientOptions.LastErrorReportInfo.Count++;
            }
            return ret;
        }

        /// <summary>
        /// Null-safe, so after ResetSession clears User this reports false instead of throwing.
        /// </summary>
        public static Boolean IsLogin => User?.IsLogined ?? false;

        public static Boolean IsSavePW => ClientOptions?.IsSavePW ?? false;

        /// <summary>
        /// The value from GetCookie is expected in "name=value" form. Splitting at the first '='
        /// keeps later '=' characters, so "PHPSESSID=ab=c" yields "ab=c". Any other name, a value
        /// without '=', or any exception gives null.
        /// </summary>
        public static string GetSessionId()
        {
            if (isShuttingDown) return null;

            try
            {
                string url = "https://" + AppConfig.MainHostName;
                string val = Comm?.GetCookie(url, SessionCookieName);
                if (val != null && val.Contains("="))
                {
                    string[] tokens = val.Split(new char[] { '=' }, 2);
                    if (tokens.Length == 2 && tokens[0] == SessionCookieName)
                    {
                        return tokens[1];
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The cookie is written only when one already exists and differs from sessionId. When none
        /// exists or the value is the same, true is returned without writing. A null Comm gives
        /// false.
        /// </summary>
        public static bool SetSessionId(string sessionId)
        {
            if (isShuttingDown) return false;

            try
            {
                string before = GetSessionId();
                if (before != null && before != sessionId)
                {
                    string url = "https://" + AppConfig.MainHostName;
                    return Comm?.SetCookie(url, SessionCookieName, sessionId) ?? false;
                }
                else return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Calls to this method, including the evaluation of their arguments, are removed from
        /// builds where the DEBUG symbol is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void LogDebug(String message, params Object[] list)
        {
            WriteLog(0, message, list);
        }

        public static void LogWarning(String message, params Object[] list)
        {
            WriteLog(1, message, list);
        }

        public static void LogInfo(String message, params Object[] list)
        {
            WriteLog(2, message, list);
        }

        public static void LogError(String message, params Object[] list)
        {
            WriteLog(3, message, list);
        }

        public static void LogCaller(String message, params Object[] list)
        {
            // Frame 0 is LogCaller itself, so frame 1 is the method that called it.
            // StackTrace(true) asks for file and line data, which may be absent, and
            // WriteLogWithFrame handles that case.
            StackFrame frame = new StackTrace(true).GetFrames().ElementAt<StackFrame>(1);
            WriteLogWithFrame(4, frame, message, list);
        }

        /// <summary>
        /// Maps level 0 to Second, 1 to Third, 2 to Fourth, 3 to Fifth, 4 to Sixth and 9 to First;
        /// any other level writes nothing. Nothing is written while Logger is null, whether before
        /// Initialize or after Shutdown.
        /// </summary>
        public static void WriteLog(int level, String message, params Object[] list)
        {
            if (Logger == null)
            {
                return;
            }

            switch (level)
            {
                case 0:
                    {
                        Logger?.Write(ChoiceOption.Second, message, list);
                        break;
                    }
                case 1:
                    {
                        Logger?.Write(ChoiceOption.Third, message, list);
                        break;
                    }
                case 2:
                    {
                        Logger?.Write(ChoiceOption.Fourth, message, list);
                        break;
                    }
                case 3:
                    {
                        Logger?.Write(ChoiceOption.Fifth, message, list);
                        break;
                    }

                case 4:
                    {
                        Logger?.Write(ChoiceOption.Sixth, message, list);
                        break;
                    }

                case 9:
                    Logger?.Write(ChoiceOption.First, message, list);
                    break;
            }
        }

        public static void WriteLogWithFrame(int level, StackFrame frame, String format, params Object[] list)
        {
            if (Logger == null)
            {
                return;
            }

            if (frame != null)
            {
                string context;
                string name = frame.GetMethod().Name;
                string fileName = frame.GetFileName();
                int lineNumber = frame.GetFileLineNumber();
                // With no method name, the context is " - ()" if there is also no file name, or "
                // [(Foo.cs:42)]" if there is one.
                if (name == null)
                {
                    if (fileName == null)
                    {
                        context = " - ()";
                    }
                    else
                    {
                        fileName = Path.GetFileName(fileName);
                        context = string.Format(" [({0}:{1})]", fileName, lineNumber);
                    }
                }
                else if (fileName == null)
                {
                    context = " [" + name + "]";
                }
                else
                {
                    fileName = Path.GetFileName(fileName);
                    context = string.Format(" [{0}({1}:{2})]", name, fileName, lineNumber);
                }
                // Every branch above sets a non-empty context, so a non-null frame always adds a
                // prefix.
                if (!string.IsNullOrEmpty(context))
                {
                    format = context + " " + format;
                }
            }

            // Uses the same level-to-option mapping as WriteLog, and any other level writes
            // nothing.
            switch (level)
            {
                case 0:
                    {
                        Logger?.Write(ChoiceOption.Second, format, list);
                        break;
                    }
                case 1:
                    {
                        Logger?.Write(ChoiceOption.Third, format, list);
                        break;
                    }
                case 2:
                    {
                        Logger?.Write(ChoiceOption.Fourth, format, list);
                        break;
                    }
                case 3:
                    {
                        Logger?.Write(ChoiceOption.Fifth, format, list);
                        break;
                    }

                case 4:
                    {
                        Logger?.Write(ChoiceOption.Sixth, format, list);
                        break;
                    }

                case 9:
                    Logger?.Write(ChoiceOption.First, format, list);
                    break;
            }
        }
    }

}
