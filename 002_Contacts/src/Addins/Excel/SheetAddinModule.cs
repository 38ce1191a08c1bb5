/*
 * Hosts the Excel add-in. On construction it loads the context-menu image, sets process-wide HTTP
 * settings, installs global error handlers and initialises the shared app state, then starts a
 * background keep-alive loop. Most ribbon and context-menu clicks go through ShowSendMessage. That
 * method checks that Excel can be used, reloads the options, makes sure a user is logged in and
 * shows the send form, repeating while the form returns Abort. KeepLogin runs on a worker thread
 * and is controlled by StartKeepLogin and StopKeepLogin through the stopKeepLogin flag and
 * keepLoginSignal. Dispose stops that loop before it shuts down the shared state.
 */
using System.Threading;
using System.Reflection;
using System;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Addins.Excel
{
    /// <summary>
    ///   <para>The class represents an Add-in module (Smart Tag recognizer/action, RTD server, and etc).</para>
    ///   <para lang="ru">Класс представляет модуль надстройки (распознаватель/обработчик смарт-тегов, RTD-сервер и т.п.).</para>
    /// </summary>
    [GuidAttribute("8CB997F6-2C4C-467D-A69A-52BB6EDACDE9"), ProgId("Bririnor.ExcelAddIn.AddinModule")]
    public partial class SheetAddinModule : AddinExpress.MSO.ADXAddinModule
    {
        /// <summary>
        /// The running keep-alive task, or null once StopKeepLogin has cleared it; StartKeepLogin
        /// checks it so that only one loop runs at a time.
        /// </summary>
        private System.Threading.Tasks.Task keepLoginTask;
        /// <summary>
        /// Read by the KeepLogin worker and written by both threads; any true value ends the loop
        /// at its next check.
        /// </summary>
        private bool stopKeepLogin;
        /// <summary>
        /// State for this add-in instance; it is passed to AppState.Initialize and to every
        /// SendMessageForm.
        /// </summary>
        internal AddinState appState = new AddinState();
        /// <summary>
        /// Updated only when a send form closes, and compared with IdleLogoutTime in minutes. While
        /// it still holds MinValue, any positive IdleLogoutTime counts as exceeded, so a login
        /// carried over at that point is logged out.
        /// </summary>
        private System.DateTime lastActivityTime = System.DateTime.MinValue;
        /// <summary>
        /// Starts unsignalled; Set wakes KeepLogin at once instead of waiting out its 10 second
        /// interval, and Reset clears a stale signal before a new loop starts.
        /// </summary>
        private AutoResetEvent keepLoginSignal = new AutoResetEvent(false);

        /// <summary>
        ///   <para>Creates the add-in module.</para>
        /// </summary>
        public SheetAddinModule()
            : base()
        {
            // Called before any control or dialog is created so that WinForms dialogs from this
            // add-in use visual styles.
            System.Windows.Forms.Application.EnableVisualStyles();

            // This must come before the image lines below, because the ImageList and the three
            // buttons only exist once it has run.
            InitializeComponent();
            // The single image goes in at index 0, which is why each context-menu button is given
            // Image = 0 below.
            contextMenuImages.Images.Add(new System.Drawing.Bitmap(ImageResources.ContextMenuIcon));
            this.contextMenuImages.Images.SetKeyName(0, "ContextMenuIcon.png");
            cellSendButton.Image = 0;
            rowSendButton.Image = 0;
            columnSendButton.Image = 0;

            try { ServicePointManager.ReusePort = true; } catch (NotImplementedException) { } // Mono does not implement ReusePort
            // These ServicePointManager settings apply to the whole process, including any other
            // managed code loaded in Excel, not only this add-in's requests.
            ServicePointManager.UseNagleAlgorithm = false;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 100;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // A certificate is accepted only when the framework reports no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (obj, x509, chain, errors) => errors == SslPolicyErrors.None;

            // Both handlers are static and only log and show a message box; they do not end the
            // failing operation.
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // If state initialisation fails, the error is shown and construction still continues
            // to StartKeepLogin.
            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                global::App.Client.AppState.Initialize(appState, version);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("오류 : {0}", ex));
            }
            // Started here and again after each login; StartKeepLogin ignores the call while a
            // task is still running.
            StartKeepLogin();
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            global::App.Client.AppState.LogError(string.Format("Application_ThreadException : {0}", e.Exception));
            // A null exception shows as "Unknown Error"; the inner exception's message is added
            // only when one exists.
            var errMsg = string.Format("[{0}]", e.Exception?.Message ?? "Unknown Error");
            if ((e.Exception != null) && (e.Exception.InnerException != null))
                errMsg += string.Format("\n[Inner : {0}]", e.Exception.InnerException.Message);
            System.Windows.Forms.MessageBox.Show(string.Format("처리되지 않은 오류가 있습니다. (Thread)\n문제가 계속되면 이 화면과 함께 가온메시지에 알려주시기 바랍니다.\n{0}", errMsg), "가온메시지 엑셀에드인 오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            global::App.Client.AppState.LogError(string.Format("CurrentDomain_UnhandledException : {0}", e.ExceptionObject));
            // ExceptionObject need not be an Exception; in that case the fallback below formats
            // the raw object into the message.
            if (e.ExceptionObject is Exception ex)
            {
                var errMsg = string.Format("[{0}]", ex?.Message ?? "Unknown Error");
                if (ex.InnerException != null)
                    errMsg += string.Format("\n[Inner : {0}]", ex.InnerException.Message);
                System.Windows.Forms.MessageBox.Show(string.Format("처리되지 않은 오류가 있습니다. (Domain)\n문제가 계속되면 이 화면과 함께 가온메시지에 알려주시기 바랍니다.\n{0}", errMsg), "가온메시지 엑셀에드인 오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            System.Windows.Forms.MessageBox.Show(string.Format("처리되지 않은 오류가 있습니다. (Domain)\n문제가 계속되면 이 화면과 함께 가온메시지에 알려주시기 바랍니다.\n{0}", e.ExceptionObject), "가온메시지 엑셀에드인 오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        ///   <para>Gets the AddinModule container.</para>
        ///   <para lang="ru">Возвращает контейнер модуля надстройки.</para>
        /// </summary>
        /// <returns>A container.</returns>
        public override global::System.ComponentModel.IContainer GetContainer()
        {
            // Creates the container lazily so that callers never get null, even if
            // InitializeComponent has not run.
            if (components == null)
                components = new global::System.ComponentModel.Container();
            return components;
        }

        /// <summary>
        ///   <para>Registers the specified COM class as an Add-in module with the AddinModules collection.</para>
        ///   <para lang="ru">Регистрирует указанный СОМ-класс как модуль надстройки в коллекции AddinModules.</para>
        /// </summary>
        /// <param name="type">The Type object to be registered.</param>
        [ComRegisterFunctionAttribute]
        public static void RegisterAddin(System.Type type)
        {
            AddinExpress.MSO.ADXAddinModule.ADXRegister(type);
        }

        /// <summary>
        ///   <para>Unregisters the specified COM class as an Add-in module with the AddinModules collection.</para>
        ///   <para lang="ru">Удаляет регистрацию указанного COM-класса как модуля надстройки в коллекции AddinModules.</para>
        /// </summary>
        /// <param name="type">The Type object to be unregistered.</param>
        [ComUnregisterFunctionAttribute]
        public static void UnregisterAddin(System.Type type)
        {
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(type);
        }

        /// <summary>
        ///   <para>Removes the controls of the Add-in.</para>
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        /// <summary>
        ///   <para>Provides access to the one and only instance of the AddinModule class.</para>
        ///   <para lang="ru">Обеспечивает доступ к единому экземпляру класса AddinModule.</para>
        /// </summary>
        public static SheetAddinModule CurrentInstance => AddinExpress.MSO.ADXAddinModule.CurrentInstance as SheetAddinModule;

        /// <summary>
        ///   <para>Returns the default Excel application object.</para>
        ///   <para lang="ru">Возвращает объект приложения Excel по умолчанию.</para>
        /// </summary>
        public global::Microsoft.Office.Interop.Excel._Application ExcelApp => HostApplication as global::Microsoft.Office.Interop.Excel._Application;

        private void SendMessageButton_OnClick(object sender, global::AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // The ribbon button passes isUpload false and the three context-menu buttons below
            // pass true; the mode and flag are handed on to SendMessageForm.
            ShowSendMessage(StatusLevel.Normal, false);
        }

        void CellSendButton_Click(object sender)
        {
            ShowSendMessage(StatusLevel.Normal, true);
        }

        void ColumnSendButton_Click(object sender)
        {
            ShowSendMessage(StatusLevel.Normal, true);
        }

        void RowSendButton_Click(object sender)
        {
            ShowSendMessage(StatusLevel.Normal, true);
        }

        /// <summary>
        ///   <para>Check Sheet status</para>
        /// </summary>
        private bool IsExcelBusy()
        {
            // With no active sheet, Excel is treated as busy and the send path stops with the
            // access-error box.
            if (ExcelApp.ActiveSheet == null)
                return true;
            // Writing Interactive throws while Excel cannot take the change, for example while a
            // cell is being edited. The catch reports that as busy. If Interactive is already
            // false it reports not busy and leaves the property as it is.
            try
            {
                if (!ExcelApp.Interactive)
                    return false;
                ExcelApp.Interactive = false;
            }
            catch
            {
                return true;
            }
            // Turns input back on after the probe; only the path where the probe succeeded reaches
            // this line.
            ExcelApp.Interactive = true;
            return false;
        }

        private void LoadOptions()
        {
            global::App.Client.AppState.LoadBrowsers();
            // When no saved settings exist, default AppOptions are loaded instead.
            global::App.Client.AppState.LoadOptions(global::App.Client.AppState.LoadSetting<Bririnor.AppOptions>(appState.AppName) ?? new Bririnor.AppOptions());
        }

        void ShowSendMessage(StatusLevel mode, bool isUpload)
        {
            if (IsExcelBusy())
            {
                System.Windows.Forms.MessageBox.Show("\r\n엑셀에 접근할 수 없습니다. 아래 원인을 확인해 주세요.\r\n\r\n(1) 현재 엑셀에서 입력이 완료되지 않았습니다.\r\n    현재 입력을 완료한 다음에 다시 시작하십시오.\r\n    엑셀에서 엔터키를 치면 입력이 완료됩니다.\r\n(2) 제한된 보기로 문서가 열렸을 수 있습니다.\r\n    '편집 사용' 버튼을 누르거나, 제한을 풀어주세요.\r\n(3) 읽기 전용으로 열렸습니다.\r\n    다른 곳에서 사용 중인지 확인해 주세요.", "엑셀 접근 실패", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            try
            {
                // Browsers are loaded once, while options are reloaded on every round of the loop
                // below.
                global::App.Client.AppState.LoadBrowsers();
                var loop = true;
                // Each round reloads the options, checks the login, shows the form and then saves
                // both the AppState options and the AppOptions object read at the start of that
                // round. The loop runs again only when ShowSendForm returns true, meaning the form
                // closed with Abort.
                while (loop)
                {
                    var appOptions = global::App.Client.AppState.LoadSetting<Bririnor.AppOptions>(appState.AppName) ?? new Bririnor.AppOptions();
                    global::App.Client.AppState.LoadOptions(appOptions);
                    // A failed or cancelled login ends the loop without showing the form and
                    // without saving options.
                    if (!EnsureLoggedIn())
                        break;
                    loop = ShowSendForm(false, mode, isUpload);
                    global::App.Client.AppState.SaveOptions();
                    global::App.Client.AppState.SaveSetting<Bririnor.AppOptions>(appState.AppName, appOptions);
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading, login, the form or saving ends the whole loop with
                // one error box.
                System.Windows.Forms.MessageBox.Show("알 수 없는 오류로 중지되었습니다.\r\n" + ex.Message, "오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public bool EnsureLoggedIn()
        {
            // An existing login goes through two checks: first the idle timeout, then the server
            // login state. A failure in either logs the user out and drops through to the login
            // dialog below.
            if (global::App.Client.AppState.IsLogin)
            {
                // IdleLogoutTime 0 turns this check off. With 30, a gap of 31 minutes since the
                // last send form closed forces a logout.
                if ((global::App.Client.AppState.ClientOptions.IdleLogoutTime > 0) &&
                    ((System.DateTime.Now - lastActivityTime).TotalMinutes > global::App.Client.AppState.ClientOptions.IdleLogoutTime))
                {
                    global::App.Client.AppState.LogWarning("Idle Logout");
                    // The async call is blocked on synchronously from the UI thread;
                    // Task.Run keeps every continuation of the call off this thread, so the
                    // wait does not deadlock on the Excel message loop.
                    System.Threading.Tasks.Task.Run(global::App.Client.AppState.LogoutAsync).GetAwaiter().GetResult();
                    System.Windows.Forms.MessageBox.Show("자동 로그아웃 되었습니다.");
                }
                else
                {
                    if (System.Threading.Tasks.Task.Run(global::App.Client.AppState.CheckLoginState).GetAwaiter().GetResult())
                    {
                        global::App.Client.AppState.LogWarning("Already Login");
                        return true;
                    }
                    else
                    {
                        System.Threading.Tasks.Task.Run(global::App.Client.AppState.LogoutAsync).GetAwaiter().GetResult();
                        System.Windows.Forms.MessageBox.Show("자동 로그아웃 되었습니다.", "로그아웃");
                    }
                }
            }
            // Checked again rather than using else, because the branches above may just have
            // logged the user out.
            if (!global::App.Client.AppState.IsLogin)
            {
                var result = false;
                try
                {
                    var loginForm = new LoginForm();
                    var res = loginForm.ShowDialog();
                    loginForm.Dispose();
                    // Abort gives false and OK gives true; any other dialog result, or an
                    // exception from the form, leaves result false.
                    if (res == System.Windows.Forms.DialogResult.Abort)
                    {
                        result = false;
                    }
                    else if (res == System.Windows.Forms.DialogResult.OK)
                    {
                        global::App.Client.AppState.LogWarning("User Login Success");
                        // A keep-alive that ended after failed pings starts again for this session.
                        StartKeepLogin();
                        result = true;
                    }
                }
                catch
                {
                }
                return result;
            }
            return true;
        }

        private bool ShowSendForm(bool isTest, StatusLevel mode, bool isUpload)
        {
            // The cast yields null when the active sheet is not a Worksheet, such as a chart
            // sheet.
            var sheet = ExcelApp.ActiveSheet as Worksheet;
            if (sheet != null)
            {
                var result = false;
                try
                {
                    var sendForm = new SendMessageForm(sheet, appState, isTest, mode, isUpload);
                    var res = sendForm.ShowDialog();
                    sendForm.Dispose();
                    // Set whenever the form closes normally; this is the value the idle-logout
                    // check in EnsureLoggedIn measures from.
                    lastActivityTime = System.DateTime.Now;
                    if (res == System.Windows.Forms.DialogResult.Abort)
                    {
                        // Abort is the only result that asks ShowSendMessage to show the form
                        // again; every other result ends the loop.
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    global::App.Client.AppState.LogError(string.Format("ShowForm : Error : {0}", ex));
                    System.Windows.Forms.MessageBox.Show(string.Format("오류 : {0}", ex));
                }
                finally
                {
                    // Releases the COM reference for this call's sheet whether or not the form
                    // threw; the form must not keep using it after this.
                    Marshal.ReleaseComObject(sheet);
                }
                return result;
            }
            // With no usable worksheet, any current session is logged out before the error box,
            // and false ends the caller's loop.
            if (global::App.Client.AppState.IsLogin)
                System.Threading.Tasks.Task.Run(global::App.Client.AppState.LogoutAsync).GetAwaiter().GetResult();
            System.Windows.Forms.MessageBox.Show("유효한 시트가 없습니다.\r\n제한된 보기이거나, 시트가 사용 중일 수 있습니다.\r\n편집 중인지 확인하시기 바랍니다.", "엑셀 시트 오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            return false;
        }

        private void AddressBookButton_OnClick(object sender, global::AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // Uses the same login-and-form path as sending, with StatusLevel.Warning as the mode.
            this.ShowSendMessage(StatusLevel.Warning, false);
        }

        private void RemoveDuplicatesButton_OnClick(object sender, global::AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // When the active sheet is not a Worksheet, this handler does nothing and shows no
            // message.
            var sheet = ExcelApp.ActiveSheet as Worksheet;
            if (sheet != null)
            {
                global::App.Client.AppState.LoadBrowsers();
                global::App.Client.AppState.LoadOptions(global::App.Client.AppState.LoadSetting<Bririnor.AppOptions>(appState.AppName) ?? new Bririnor.AppOptions());
                try
                {
                    // Unlike the send path, this path does no login check; an error from the form
                    // is logged and shown.
                    using (var form = new DuplicateRemoverForm(sheet))
                    {
                        form.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    global::App.Client.AppState.LogError(string.Format("RemoveDuplicates : Error : {0}", ex));
                    System.Windows.Forms.MessageBox.Show(string.Format("오류 : {0}", ex));
                }
            }
        }

        private void HomePageButton_OnClick(object sender, global::AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            LoadOptions();
            global::App.Client.BrowserLauncher.Launch(global::App.Client.AppState.SelectedBrowser, global::App.Client.AppState.AppConfig.HomePage);
        }

        private void AccountButton_OnClick(object sender, global::AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // Uses the send path with StatusLevel.Critical as the mode.
            ShowSendMessage(StatusLevel.Critical, false);
        }

        private void HelpButton_OnClick(object sender, global::AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            LoadOptions();
            global::App.Client.BrowserLauncher.Launch(global::App.Client.AppState.SelectedBrowser, global::App.Client.AppState.AppConfig.HelpUrl);
        }

        private void ExcelAppEvents_WorkbookBeforeClose(object sender, global::AddinExpress.MSO.ADXHostBeforeActionEventArgs e)
        {
        }

        private void StartKeepLogin()
        {
            // Returns at once while a loop is still running, so calls from the constructor and
            // after each login never start a second worker.
            if (keepLoginTask != null && !keepLoginTask.IsCompleted)
                return;
            stopKeepLogin = false;
            // Clears a Set left over from an earlier StopKeepLogin, which would otherwise end the
            // new loop on its first wait.
            keepLoginSignal.Reset();
            keepLoginTask = System.Threading.Tasks.Task.Factory.StartNew(KeepLogin);
        }

        private void StopKeepLogin()
        {
            if (keepLoginTask != null)
            {
                try
                {
                    stopKeepLogin = true;
                    keepLoginSignal.Set();
                    // Waits at most 10 seconds. The worker normally wakes at once from the signal,
                    // but it may still be blocked in a login check. Any error here is swallowed
                    // and the field is still cleared.
                    keepLoginTask.Wait(10000);
                    keepLoginTask.Dispose();
                }
                catch
                {
                }
                finally
                {
                    keepLoginTask = null;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The keep-alive is stopped before AppState is shut down and reset, so the worker
                // does not call into it afterwards; the signal is disposed last because the worker
                // waits on it.
                StopKeepLogin();
                global::App.Client.AppState.Shutdown();
                global::App.Client.AppState.ResetSession();
                components.Dispose();
                keepLoginSignal?.Dispose();
                keepLoginSignal = null;
            }
            base.Dispose(disposing);
        }

        void KeepLogin()
        {
            var fail = 0;
            while (!stopKeepLogin)
            {
                // WaitOne returns true only when StopKeepLogin sets the signal; a false result
                // means the 10 second interval passed.
                var isCanceled = keepLoginSignal.WaitOne(10000);
                if (isCanceled)
                    break;
                // The server is pinged only while a user is logged in and idle logout is off
                // (IdleLogoutTime 0); otherwise the loop just waits again.
                if (global::App.Client.AppState.IsLogin &&
                    (global::App.Client.AppState.ClientOptions.IdleLogoutTime == 0))
                {
                    if (!global::App.Client.AppState.CheckLoginState().ConfigureAwait(false).GetAwaiter().GetResult())
                    {
                        fail++;
                        // Failures 1 to 3 in a row are retried on the next interval, and any
                        // success resets the count. The 4th consecutive failure, about 40 seconds
                        // after the first, logs the user out and ends the loop until the next
                        // login restarts it.
                        if (fail <= 3)
                            continue;
                        stopKeepLogin = true;
                        global::App.Client.AppState.LogoutAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        global::App.Client.AppState.LogError("Keep Login : Failed");
                        break;
                    }
                    fail = 0;
                }
            }
            // Marks the loop as finished however it ended.
            stopKeepLogin = true;
        }
    }
}
