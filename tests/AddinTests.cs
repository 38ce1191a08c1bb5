using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Addins.Excel;
using App.Client;
using Contacts;
using Xunit;
using static Tests.HostSession;

namespace Tests
{
	/// <summary>The add-in's jobs, started from its ribbon and menus in the Excel stand-in, against the service stand-in.</summary>
	[Collection("Service")]
	public class AddinTests
	{
		readonly ServiceFixture svc;
		public AddinTests(ServiceFixture svc) { this.svc = svc; }

		static readonly string[][] People =
		{
			new[] { "이름", "휴대폰", "메모" },
			new[] { "김민준", "010-2345-6789", "거래처" },
			new[] { "이서연", "010-1111-2222", "수신거부" },
			new[] { "박지훈", "01055551234", "" },
		};

		/// <summary>The send form's step: waits for its sender numbers, does what act says, then closes the form.</summary>
		static Func<Form, Task> Send(Func<SendMessageForm, MessageComposerPanel, Task> act) => async form =>
		{
			var send = Assert.IsType<SendMessageForm>(form);
			var composer = Field<MessageComposerPanel>(send, "composer");
			await Until(() => composer.GetSenderPhone() != null);
			await act(send, composer);
			send.Close();
		};

		static Func<Form, Task> Send(Action<SendMessageForm, MessageComposerPanel> act) => Send((form, composer) => { act(form, composer); return Task.CompletedTask; });

		[Fact]
		public void StartShowsRibbonAndContextMenus()
		{
			HostSession.Run(People, s =>
			{
				Assert.Empty(s.Host.LoadErrors);
				Assert.Equal(new[] { "문자전송", "주소록 등록", "중복 정리", "가온메시지 홈페이지", "전용계좌", "액셀애드인 도움말" }, s.Host.RibbonButtons.Select(b => b.Caption));
				foreach (string bar in new[] { "Cell", "Row", "Column" })
					Assert.Single(s.Host.ContextMenuItems(bar));
				Assert.NotNull(AppState.Logger);
			});
		}

		[Fact]
		public void LoginRefusesAWrongPasswordWithTheServiceMessageThenLogsIn()
		{
			var s = HostSession.Run(People, h => { h.Host.ClickRibbonButton("문자전송"); h.Host.ClickRibbonButton("문자전송"); },
				async form =>
				{
					Field<TextBox>(form, "idTextBox").Text = "demo";
					Field<TextBox>(form, "pwTextBox").Text = "wrong";
					Click(Field<Button>(form, "loginButton"));
					await Until(() => form.Enabled);
					form.DialogResult = DialogResult.Cancel;
				},
				Login(),
				Send((form, composer) => Assert.Equal(3, Field<ListView>(form, "rowList").Items.Count)));
			Assert.Contains("비밀번호", s.Messages[0]);
			Assert.True(AppState.IsLogin);
		}

		[Fact]
		public void RemoveDuplicatesWritesTheRestToANewSheet()
		{
			string[][] sheet = People.Concat(new[] { new[] { "김민준", "01023456789", "중복" }, new[] { "박지훈", "010-5555-1234", "중복" } }).ToArray();
			var s = HostSession.Run(sheet, h =>
			{
				h.Host.ClickRibbonButton("중복 정리");
				Assert.Equal(2, h.Host.Workbook.SheetList.Count);
				string[][] rest = h.Host.ReadSheet(h.Host.Workbook.SheetList[1].Name);
				Assert.Equal(People.Select(r => r[1]), rest.Select(r => r[1]));
			}, form => { Click(Field<Button>(form, "runButton")); return Task.CompletedTask; });
		}

		[Fact]
		public void HomeAndHelpOpenTheirPagesInTheChosenBrowser()
		{
			string log = Path.GetTempFileName(), browser = Path.GetTempFileName();
			File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> " + log + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
			HostSession.Run(People, h =>
			{
				AppState.SelectedBrowser = new BrowserLauncher.BrowserInfo { Name = "test", Command = browser };
				h.Host.ClickRibbonButton("가온메시지 홈페이지");
				h.Host.ClickRibbonButton("액셀애드인 도움말");
			});
			for (int i = 0; i < 50 && File.ReadAllLines(log).Length < 2; i++)
				System.Threading.Thread.Sleep(100);
			Assert.Equal(new[] { AppState.AppConfig.HomePage, AppState.AppConfig.HelpUrl }, File.ReadAllLines(log));
		}

		[Fact]
		public void SendsOneMessagePerRowWithItsColumnsLeavingOutRejectedNumbers()
		{
			int before = 0;
			var s = HostSession.Run(People, h => h.Host.ClickRibbonButton("문자전송"), Login(), Send((form, composer) =>
			{
				before = AppState.User.LoginData.SaveMoney + AppState.User.LoginData.FreeCount * 20;
				composer.SetMessageText("《이름》님 《없는칸》안녕하세요 <R&D>");
				Assert.Equal("김민준님 안녕하세요", form.ConvertMessage("《이름》님 안녕하세요", Field<PhoneRepository>(form, "repository").Rows[0], true).Text);
				form.ShowCost();
				form.Send();
			}));
			Assert.Contains("단문 3건", s.Messages[0]);
			Assert.Contains("없는 자동변환 컬럼은 제거되었습니다", string.Join(" ", s.Messages));
			Assert.Contains("2건을 전송했습니다", s.Messages.Last());
			Assert.Contains("수신거부 번호 1건", s.Messages.Last());
			Assert.Contains("김민준님 안녕하세요 <R&D>", svc.Sent);
			Assert.Contains("박지훈님 안녕하세요 <R&D>", svc.Sent);
			Assert.DoesNotContain("SMS account demo  from 0212345678  to 01011112222", svc.Sent);
			Assert.True(AppState.User.LoginData.SaveMoney + AppState.User.LoginData.FreeCount * 20 == before - 40);
		}

		[Fact]
		public void LongTextGoesAsLmsPictureAsMmsAndReservationKeepsItsTime()
		{
			string png = PictureFile(20);
			DateTime when = DateTime.Now.AddDays(1).Date.AddHours(9);
			HostSession.Run(People, h => h.Host.ClickRibbonButton("문자전송"), Login(), Send(async (form, composer) =>
			{
				composer.SetMessageText("긴 안내문 " + new string('가', 60));
				int money = AppState.User.LoginData.SaveMoney;
				((IMessageSender)form).Send();
				Assert.Equal((money - 150).ToString("N0"), Field<Label>(Field<SideMenuPanel>(form, "sideMenu"), "MoneyLabel").Text);
				Click(Field<Button>(composer, "reserveDateButton"));
				composer.DropFiles(new[] { png });
				composer.SetMessageText("사진 보냅니다");
				((IMessageSender)form).Send();
			}), reserve =>
			{
				((ReserveDateForm)reserve).SetTime(when);
				Click(All(reserve).OfType<Button>().First(b => b.Text == "확인"));
				return Task.CompletedTask;
			});
			Assert.Contains("LMS account demo  from 0212345678  to 01023456789", svc.Sent);
			Assert.Contains("MMS account demo  from 0212345678  to 01055551234  reserved " + when.ToString("yyyy-MM-dd HH:mm"), svc.Sent);
		}

		[Fact]
		public void CellMenuSendsToTheSelectedRowsOnly()
		{
			HostSession.Run(People, h =>
			{
				h.Host.Select("A4:B4");
				h.Host.ClickContextMenuItem("Cell", h.Host.ContextMenuItems("Cell").Single().Caption);
			}, Login(), Send((form, composer) =>
			{
				Assert.Equal(new[] { "박지훈" }, Field<PhoneRepository>(form, "repository").Rows.Select(r => r.Cells[0]));
				composer.SetMessageText("선택한 줄만 《메모》");
				form.Send();
			}));
			Assert.Contains("to 01055551234", svc.Sent);
		}

		[Fact]
		public void ComposerAddsTheAdNoticeOnceSavesTheTextAndTakesBackAPageText()
		{
			string saved = "할인 안내 " + Guid.NewGuid().ToString("N").Substring(0, 6) + " 이번 주말까지 전 품목을 할인합니다. 매장에 들러 주세요. 좋은 하루 되세요. 감사합니다.";
			var s = HostSession.Run(People, h => h.Host.ClickRibbonButton("문자전송"), Login(), Send(async (form, composer) =>
			{
				composer.SetMessageText(saved);
				Click(Field<Button>(composer, "adMsgInsertButton"));
				await Until(() => composer.GetMessageText(true).Contains("0801234567"));
				Click(Field<Button>(composer, "adMsgInsertButton"));
				await Task.Delay(300);
				Assert.Equal("(광고)" + saved + "\n무료거부0801234567", composer.GetMessageText(true).Replace("\r\n", "\n"));
				var senders = Field<ColumnComboBox>(composer, "senderComboBox");
				senders.SelectedIndex = -1; // an account with no sender number
				Click(Field<Button>(composer, "voteMsgInsertButton"));
				senders.SelectedIndex = 0;
				composer.SetMessageText("투표 안내\r\n수신거부0801234567");
				Click(Field<Button>(composer, "voteMsgInsertButton"));
				await Until(() => composer.GetMessageText(true).StartsWith("(선거운동정보)"));
				Assert.Equal("(선거운동정보)투표 안내\n수신거부0801234567", composer.GetMessageText(true).Replace("\r\n", "\n"));
				composer.SetMessageText(saved);
				Click(Field<Button>(composer, "saveMsgButton"));
				await Until(() => Application.OpenForms.OfType<PopupWindow>().Any());
				var page = Application.OpenForms.OfType<PopupWindow>().Single();
				Assert.Equal("저장문자", page.Text);
				string back = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.UrlEncode("샘플 문구", AppState.Ksc5601Encoding), AppState.Ksc5601Encoding);
				var navigating = new WebBrowserNavigatingEventArgs(new Uri("http://127.0.0.1/?_EXCEL_SE=" + back), "");
				page.GetType().GetMethod("OnNavigating", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { null, navigating });
				Assert.True(navigating.Cancel);
				Assert.Equal("샘플 문구", composer.GetMessageText(true));
				page.Close();
			}));
			Assert.Equal(new[] { "보내는 분의 전화번호가 잘못되었습니다.", "문자를 저장했습니다." }, s.Messages.Where(m => !m.StartsWith("작성한")));
			Assert.Matches("\"Kind\": \"LMS\",\\s*\"Msg\": \"" + System.Text.RegularExpressions.Regex.Escape(saved), svc.State); // under 90 characters, over 90 bytes
		}

		[Fact]
		public void ComposerPagesOpenOnceEachAndTheSenderPageReloadsTheNumbers()
		{
			string page = null;
			HostSession.Run(People, h => h.Host.ClickRibbonButton("문자전송"), Login(), Send((form, composer) =>
			{
				foreach (string button in new[] { "sentResultButton", "savedMsgButton", "sampleButton", "sampleButton" })
					Click(Field<Button>(composer, button));
				var pages = Application.OpenForms.OfType<PopupWindow>().ToList();
				Assert.Equal(new[] { "전송내역", "저장문자", "문자샘플" }, pages.Select(p => p.Text));
				pages.ForEach(p => p.Close());
				Click(Field<Button>(composer, "senderAuthButton"));
				Assert.True(AppState.FavoritePhones.IsLoaded);
				Assert.Equal("0212345678", composer.GetSenderPhone());
			}), popup =>
			{
				page = popup.Text;
				popup.Close();
				return Task.CompletedTask;
			});
			Assert.Equal("발신번호", page);
		}

		[Fact]
		public void ComposerFlagsCharactersPhonesCannotShowUnknownColumnsAndTheMessageKind()
		{
			HostSession.Run(People, h => h.Host.ClickRibbonButton("문자전송"), Login(), Send(async (form, composer) =>
			{
				var tip = Field<ToolTip>(composer, "warningTip");
				var kind = Field<Label>(composer, "messageTypeLabel");
				composer.SetMessageText("Café 안내");
				await Until(() => tip.ToolTipTitle == "표기할 수 없는 문자" && kind.Text == "단문");
				composer.SetMessageText("《주소》님 " + new string('가', 50));
				await Until(() => tip.ToolTipTitle == "현재 엑셀 시트에 없는 칼럼" && kind.Text == "장문");
			}));
		}

		[Fact]
		public void ComposerToolsInsertAndRememberedTextAndPictureReturnAtTheNextOpening()
		{
			string png = PictureFile(20);
			string written = null;
			HostSession.Run(People, h => { h.Host.ClickRibbonButton("문자전송"); h.Host.ClickRibbonButton("문자전송"); }, Login(), Send(async (form, composer) =>
			{
				Field<CheckBox>(composer, "saveMsgCheckBox").Checked = true;
				composer.SetMessageText("안녕하세요 ");
				composer.SetCursorPosition(6);
				Click(Field<ActionButton>(composer, "specialCharButton"));
				await Until(() => Application.OpenForms.OfType<SpecialCharForm>().Any());
				var chars = Application.OpenForms.OfType<SpecialCharForm>().Single();
				Click(chars.Controls.OfType<Button>().First(b => b.Text == "★"));
				chars.Close();
				Assert.StartsWith("★", AppState.ClientOptions.RecentSpecialChars);
				var columns = Field<ColumnComboBox>(composer, "autoReplaceComboBox");
				columns.SelectedItem = columns.Items.OfType<ColumnInfo>().First(c => c.Header == "이름");
				composer.DropFiles(new[] { png });
				written = composer.GetMessageText(true);
				Assert.Equal(new[] { "★", "《이름》" }, new[] { "★", "《이름》" }.Where(written.Contains));
				Assert.Equal(0, columns.SelectedIndex);
			}), Send(async (form, composer) =>
			{
				Assert.Equal(written, composer.GetMessageText(true));
				Assert.Equal(1, composer.GetImageCount());
			}));
		}

		[Fact]
		public void PicturesEditedSavedAndDeletedInTheComposerFollowInThePreview()
		{
			string saved = "사진 저장 " + Guid.NewGuid().ToString("N").Substring(0, 6);
			string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			using (var bitmap = new Bitmap(40, 20)) bitmap.Save(png, ImageFormat.Png);
			var s = HostSession.Run(People, h => h.Host.ClickRibbonButton("문자전송"), Login(), Send(async (form, composer) =>
			{
				var slots = Field<PlaceholderPictureBox[]>(composer, "pictureBoxes");
				var previews = Field<PlaceholderPictureBox[]>(Field<MessagePreviewPanel>(form, "preview"), "pictureBoxes");
				var slot = slots[0];
				var shown = previews[0];
				composer.DropFiles(new[] { png });
				Assert.Equal(new Size(40, 20), shown.Image.Size);
				typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(slot, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
				Assert.Equal(new Size(20, 40), shown.Image.Size);
				composer.SetMessageText(saved);
				Click(Field<Button>(composer, "saveMsgButton"));
				await Until(() => Application.OpenForms.OfType<PopupWindow>().Any());
				Application.OpenForms.OfType<PopupWindow>().Single(p => p.Text == "저장문자").Close();
				// Right-click: the menu's source is the slot (Show would hold the UI thread in its own loop).
				Action<PlaceholderPictureBox> delete = box =>
				{
					typeof(ContextMenu).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Single(f => f.Name == "src_control" || f.Name == "sourceControl").SetValue(box.ContextMenu, box);
					box.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "삭제").PerformClick();
				};
				delete(slot);
				Assert.Equal(0, composer.GetImageCount());
				Assert.False(shown.Visible);

				// A picture pasted from a web page whose reply names no file.
				composer.PasteImageFromUrl("<img src=\"" + ServeOnce(Picture(10), "image/png", "inline") + "\">");
				Func<int[]> widths = () => slots.Select(b => b.GetImage()?.Width ?? 0).ToArray();
				Assert.Equal(new[] { 10, 0, 0 }, widths());
				// One file more than the free slots: the limit is shown and the preview gets the placed ones.
				composer.DropFiles(new[] { PictureFile(11), PictureFile(12), PictureFile(13) });
				Assert.Equal(new[] { 10, 11, 12 }, widths());
				Assert.Equal(12, previews[2].Image.Width);
				// The slot a deleted picture leaves is the one a dropped or pasted picture fills.
				delete(slots[0]);
				composer.DropFiles(new[] { PictureFile(13) });
				Assert.Equal(new[] { 13, 11, 12 }, widths());
				delete(slots[0]);
				composer.PasteImage(new Bitmap(14, 14));
				Assert.Equal(new[] { 14, 11, 12 }, widths());
			}), editor =>
			{
				Click(Field<Control>(editor, "ImageRotateRightPB"));
				Field<Button>(editor, "OKBtn").PerformClick();
				return Task.CompletedTask;
			});
			Assert.Contains("문자를 저장했습니다.", s.Messages);
			Assert.Contains("이미 이미지 3개를 추가했습니다.\n이미지를 삭제한 후 추가하시기 바랍니다.", s.Messages);
			Assert.Contains(saved, svc.State);
		}

		static byte[] Picture(int size)
		{
			using (var bitmap = new Bitmap(size, size))
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		static string PictureFile(int size)
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			File.WriteAllBytes(path, Picture(size));
			return path;
		}

		/// <summary>Answers one request on a free local port with the given body and headers; returns its URL.</summary>
		static string ServeOnce(byte[] body, string type, string disposition)
		{
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			var listener = new System.Net.HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			listener.GetContextAsync().ContinueWith(t =>
			{
				t.Result.Response.ContentType = type;
				t.Result.Response.AddHeader("Content-Disposition", disposition);
				t.Result.Response.ContentLength64 = body.Length;
				t.Result.Response.OutputStream.Write(body, 0, body.Length);
				t.Result.Response.Close();
				listener.Close();
			});
			return url + "picture";
		}

		[Fact]
		public void AddressBookRegistersTheRowsAndRefusesATakenGroupName()
		{
			string group = "모임&" + Guid.NewGuid().ToString("N").Substring(0, 6);
			Func<Form, Task> register = form =>
			{
				Assert.IsType<SendMessageForm>(form);
				Field<TextBox>(form, "groupNameBox").Text = group;
				Click(All(form).OfType<Button>().First(b => b.Text == "주소록 등록"));
				form.Close();
				return Task.CompletedTask;
			};
			var s = HostSession.Run(People, h => { h.Host.ClickRibbonButton("주소록 등록"); h.Host.ClickRibbonButton("주소록 등록"); }, Login(), register, register);
			Assert.Contains("3건을 등록했습니다", s.Messages[0]);
			Assert.Contains("이미 있는 그룹명입니다", s.Messages[1]);
			Assert.Contains(group, svc.State);
		}

		[Fact]
		public void AccountRejectAndNoticePagesOpenAndLogoutReturnsToLogin()
		{
			var pages = new System.Collections.Generic.List<string>();
			Func<Form, Task> page = popup =>
			{
				pages.Add(Assert.IsType<WebPopupForm>(popup).Text);
				popup.Close();
				return Task.CompletedTask;
			};
			HostSession.Run(People, h => h.Host.ClickRibbonButton("전용계좌"), Login(), async form =>
			{
				await Until(() => pages.Count == 1);
				var sideMenu = Field<SideMenuPanel>(form, "sideMenu");
				ClickLink(Field<LinkLabel>(sideMenu, "RejectManBtn"));
				ClickLink(Field<LinkLabel>(sideMenu, "NoticeBtn"));
				Click(Field<Button>(sideMenu, "LogoutBtn"));
			}, page, page, page, form => { Assert.IsType<LoginForm>(form); form.Close(); return Task.CompletedTask; });
			Assert.Equal(3, pages.Count);
			Assert.Equal("공지사항", pages[2]);
			Assert.False(AppState.IsLogin);
		}

		[Fact]
		public void SettingsFromTheSideMenuApplyToTheComposerAndOutlastARestart()
		{
			HostSession.Run(People, h =>
			{
				h.Host.ClickRibbonButton("문자전송");
				AppState.ClientOptions = null; // a restart of the host drops the options held in memory
				AppState.OptionsLoaded = false;
				h.Host.ClickRibbonButton("문자전송");
			}, Login(), Send((form, composer) =>
			{
				ClickLink(Field<LinkLabel>(Field<SideMenuPanel>(form, "sideMenu"), "OptionsBtn"));
				Assert.Equal(14.25F, Field<MsgEditBox>(composer, "msgEditBox").Font.Size);
			}), settings =>
			{
				Field<ComboBox>(settings, "fontSizeCombo").SelectedIndex = 2;
				Field<CheckBox>(settings, "toolTipCheck").Checked = false;
				Click(All(settings).OfType<Button>().First(b => b.Text == "확인"));
				return Task.CompletedTask;
			}, Send((form, composer) =>
			{
				Assert.Equal(14.25F, Field<MsgEditBox>(composer, "msgEditBox").Font.Size);
				Assert.False(Field<ToolTip>(Field<SideMenuPanel>(form, "sideMenu"), "ToolTips").Active);
			}));
		}

		[Fact]
		public void AfterTheIdleMinutesTheNextOpeningLogsOutAndAsksForLogin()
		{
			var s = HostSession.Run(People, h =>
			{
				h.Host.ClickRibbonButton("문자전송");
				AppState.ClientOptions.IdleLogoutTime = 1;
				var module = h.Host.Modules.OfType<SheetAddinModule>().Single();
				typeof(SheetAddinModule).GetField("lastActivityTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(module, DateTime.Now.AddMinutes(-2));
				try { h.Host.ClickRibbonButton("문자전송"); }
				finally { AppState.ClientOptions.IdleLogoutTime = 0; }
			}, Login(), Send((form, composer) => { }), form => { Assert.IsType<LoginForm>(form); form.Close(); return Task.CompletedTask; });
			Assert.Equal(new[] { "자동 로그아웃 되었습니다." }, s.Messages);
			Assert.False(AppState.IsLogin);
		}

		[Fact]
		public void ErrorReportFromTheSendFormReachesTheService()
		{
			string content = "미리보기가 멈춥니다 " + Guid.NewGuid().ToString("N").Substring(0, 6);
			var s = HostSession.Run(People, h => h.Host.ClickRibbonButton("문자전송"), Login(), Send((form, composer) =>
			{
				ClickLink(All(form).OfType<LinkLabel>().First(l => l.Text == "오류 보고"));
			}), async report =>
			{
				Field<CheckBox>(report, "includeLogCheckBox").Checked = false;
				Click(Field<Button>(report, "okButton"));
				await Task.Delay(300);
				Assert.True(report.Visible, "closed with nothing to report");
				Field<CheckBox>(report, "inputErrorCheckBox").Checked = true;
				Field<TextBox>(report, "errorContentTextBox").Text = content;
				Click(Field<Button>(report, "okButton"));
			});
			Assert.Contains("오류를 보고할 항목이 없습니다", s.Messages[0]);
			Assert.Contains("오류 보고를 보냈습니다.", s.Messages);
			Assert.Contains(content, svc.State);
		}
	}
}
