using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Addins.Excel;
using App.Client;
using ExcelHost;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Runs the add-in in the Excel stand-in on its own UI thread, as a user would: a timer answers each
	/// new modal window with the test's next step, and presses OK (or Yes) on message boxes, keeping
	/// their texts.
	/// </summary>
	public sealed class HostSession
	{
		public readonly List<string> Messages = new List<string>();
		public HostForm Host;
		readonly Queue<Func<Form, Task>> steps;
		readonly HashSet<Form> seen = new HashSet<Form>();
		Exception error;

		HostSession(Func<Form, Task>[] steps) { this.steps = new Queue<Func<Form, Task>>(steps); }

		static HostForm host;
		static System.Windows.Forms.Timer timer;
		static HostSession current;

		/// <summary>
		/// The add-in is loaded once, as Excel loads it, on a UI thread of its own; each run opens a
		/// workbook of the given rows (logged out first), runs body there, then checks every step ran.
		/// </summary>
		public static HostSession Run(string[][] sheet, Action<HostSession> body, params Func<Form, Task>[] steps)
		{
			var session = new HostSession(steps);
			string csv = Path.Combine(Path.GetTempPath(), "sheet-" + Guid.NewGuid().ToString("N") + ".csv");
			File.WriteAllLines(csv, sheet.Select(r => string.Join(",", r)), new UTF8Encoding(true));
			if (host == null)
			{
				var ready = new ManualResetEventSlim();
				var thread = new Thread(() =>
				{
					// Mono's WinForms context posts through a control of the first UI thread, which an
					// earlier test may have ended; awaits here resume through the host window instead.
					WindowsFormsSynchronizationContext.AutoInstall = false;
					host = new HostForm(typeof(SheetAddinModule).Assembly);
					host.Show();
					SynchronizationContext.SetSynchronizationContext(new HostContext(host));
					timer = new System.Windows.Forms.Timer { Interval = 100 };
					timer.Tick += (s, e) => current?.Answer();
					timer.Start();
					ready.Set();
					Application.Run();
				}) { IsBackground = true };
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
				ready.Wait();
			}
			Task.Run(() => AppState.IsLogin ? AppState.LogoutAsync() : Task.CompletedTask).Wait();
			var done = new ManualResetEventSlim();
			host.BeginInvoke(new Action(() =>
			{
				current = session;
				session.Host = host;
				try
				{
					host.OpenWorkbook(csv);
					body(session);
				}
				catch (Exception ex) { session.error = session.error ?? ex; }
				current = null;
				done.Set();
			}));
			Assert.True(done.Wait(120000), "UI thread hung; messages: " + string.Join(" | ", session.Messages));
			if (session.error != null)
				throw new Exception("UI failure; messages: " + string.Join(" | ", session.Messages), session.error);
			Assert.True(session.steps.Count == 0, "windows that never opened: " + session.steps.Count + "; messages: " + string.Join(" | ", session.Messages));
			return session;
		}

		void Answer()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(Mine).ToList())
			{
				var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
				if (text != null)
				{
					Messages.Add((string)text);
					var button = All(form).OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.Yes || b.DialogResult == DialogResult.OK);
					form.DialogResult = button?.DialogResult ?? DialogResult.OK;
				}
				else if (seen.Add(form))
				{
					if (steps.Count == 0)
					{
						error = error ?? new Exception("unexpected window " + form.GetType().Name + " " + form.Text);
						form.DialogResult = DialogResult.Cancel;
						continue;
					}
					Func<Form, Task> step = steps.Dequeue();
					form.BeginInvoke(new Action(async () =>
					{
						try { await step(form); }
						catch (Exception ex) { error = error ?? ex; form.DialogResult = DialogResult.Cancel; }
					}));
				}
			}
		}

		sealed class HostContext : SynchronizationContext
		{
			readonly Control window;
			public HostContext(Control window) { this.window = window; }
			public override void Post(SendOrPostCallback d, object state) => window.BeginInvoke(d, state);
			public override void Send(SendOrPostCallback d, object state) => window.Invoke(d, state);
			public override SynchronizationContext CreateCopy() => this;
		}

		/// <summary>Modal windows of this thread; the windows of earlier sessions' ended threads are left alone.</summary>
		static bool Mine(Form f)
		{
			try { return !f.IsDisposed && !f.InvokeRequired && f.Modal && f.Visible; }
			catch { return false; }
		}

		public static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

		public static T Field<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		/// <summary>A click as the user makes it: only on an enabled, visible control.</summary>
		public static void Click(Control control)
		{
			Assert.True(control.Enabled && control.Visible, control.Name + " is not clickable");
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
		}

		/// <summary>A click on a link label's first link.</summary>
		public static void ClickLink(LinkLabel link)
		{
			Assert.True(link.Enabled && link.Visible, link.Name + " is not clickable");
			typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
		}

		public static async Task Until(Func<bool> condition)
		{
			for (int i = 0; i < 200 && !condition(); i++)
				await Task.Delay(50);
			Assert.True(condition(), "timed out");
		}

		/// <summary>The login window's step: logs in with the given password.</summary>
		public static Func<Form, Task> Login(string password = "demo1234") => async form =>
		{
			Assert.IsType<LoginForm>(form);
			Field<TextBox>(form, "idTextBox").Text = "demo";
			Field<TextBox>(form, "pwTextBox").Text = password;
			Click(Field<Button>(form, "loginButton"));
			await Until(() => form.DialogResult == DialogResult.OK);
		};
	}
}
