/*
 * Lets a user compose a text message with up to three pictures, choose a sender number and an
 * optional reserved send time, and hand the result to an IMessageSender. Edits in msgEditBox are
 * queued by OnTextChanged and drained by a background thread started in Initialize. That thread
 * stores the formatted text in currentText under textLock and calls CheckCharacters to refresh the
 * byte count, the message type label and the warning tooltips. Pictures sit in three
 * PlaceholderPictureBox slots whose Tag holds a TempImage; imageCount is recomputed from the
 * slots, and picture changes are reported through menuActionHandler as MenuAction.Reset. Web
 * popups for send history, saved messages and samples return text or an image path through
 * OnPopupResult. ApplyColumnSource must run before the panel is used, since it sets the column
 * repository, creates the slots and starts the worker; SaveState stops that worker and writes the
 * text and pictures to AppState.
 */
using Addins.Excel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;
using Bririnor;
using AppState = App.Client.AppState;
using BrowserLauncher = App.Client.BrowserLauncher;
using ImageEditorForm = App.Responses.ImageEditorForm;
using ImageUtil = App.Client.ImageUtil;
using MultiColorLabel = App.Responses.MultiColorLabel;
using TempImage = App.Client.TempImage;
using TextHelper = App.Responses.TextHelper;

namespace Contacts
{
	public class MessageComposerPanel : Panel
	{
		/// <summary>
		/// Byte limit for a short message, counted with AppState.Ksc5601Encoding after line breaks
		/// are normalized. Text above it, or any picture, switches the type label and its
		/// denominator to LongMessageLimit, and OnSaveMsgClick uses the same test to flag a saved
		/// text as long.
		/// </summary>
		public const Int32 ShortMessageLimit = 90;
		/// <summary>
		/// Byte count above which CheckCharacters shows the over-limit tooltip; it is also the
		/// denominator shown for long and picture messages.
		/// </summary>
		public const Int32 LongMessageLimit = 2000;
		private PhoneRepository repository;
		/// <summary>
		/// Guards currentText, which the UI thread, the worker in ProcessTextQueue and each
		/// CheckCharacters call read or replace.
		/// </summary>
		private readonly Object textLock = new Object();

		/// <summary>
		/// Last formatted snapshot of the editor text, with normalized line breaks and unprintable
		/// characters removed. SaveState stores this value and CheckCharacters checks it, so it can
		/// lag behind the editor until the worker catches up.
		/// </summary>
		private String currentText = String.Empty;
		/// <summary>
		/// Exactly three slots: CreatePictureBoxes fills all three, and every loop in the class
		/// runs over indices 0 to 2.
		/// </summary>
		private PlaceholderPictureBox[] pictureBoxes = new PlaceholderPictureBox[3];
		private Bitmap emptyImage = ImageResources.photo_plus;
		/// <summary>
		/// Cached count of filled slots, refreshed by CountImages and set to 0 by ClearImages. The
		/// Get methods below skip the slots entirely while it is 0.
		/// </summary>
		private Int32 imageCount;
		/// <summary>
		/// DateTime.MinValue stands for no time chosen; UpdateReserveState resets it to that
		/// whenever immediate sending is selected.
		/// </summary>
		private DateTime reserveTime = DateTime.MinValue;
		/// <summary>
		/// Raw editor texts added by OnTextChanged and consumed by ProcessTextQueue; CompleteAdding
		/// in SaveState ends that loop.
		/// </summary>
		private readonly BlockingCollection<String> textQueue = new BlockingCollection<String>();
		private Thread textWorker;
		private MenuActionHandler menuActionHandler;
		private IMessageSender messageSender;
		private PopupWindow sendHistoryWindow;
		private ContextMenu pictureMenu = new ContextMenu();
		private SpecialCharForm specialCharForm;
		private Int32 specialCharPage;
		private PopupWindow savedMessageWindow;
		/// <summary>
		/// The diff result that produced the last shown warning, kept so that an unchanged set of
		/// characters does not pop the tooltip again on every check. It is only touched inside
		/// checkLock.
		/// </summary>
		private List<TextHelper.DiffChange> lastUnsupported = new List<TextHelper.DiffChange>();
		private PopupWindow sampleWindow;
		/// <summary>
		/// Makes the bodies of CheckCharacters tasks run one at a time, so two checks never update
		/// lastUnsupported and the tooltip at once.
		/// </summary>
		private Object checkLock = new Object();
		private IContainer components;
		private Button imageEditorButton;
		private Label autoReplaceLabel;
		private Button autoReplaceHelpButton;
		private ColumnComboBox autoReplaceComboBox;
		private Label senderLabel;
		private ActionButton senderAuthButton;
		private ColumnComboBox senderComboBox;
		private RadioButton immediateRadio;
		private RadioButton reserveRadio;
		private Button reserveDateButton;
		private Label reserveDateLabel;
		private ActionButton calcCostButton;
		private ActionButton previewButton;
		private Button sendButton;
		private ToolTip warningTip;
		private MsgPhonePanel msgPhonePanel;
		private IconButton allDeleteButton;
		private IconButton pictureDeleteButton;
		private IconButton msgDeleteButton;
		private Label messageTypeLabel;
		private Button adMsgInsertButton;
		private Button voteMsgInsertButton;
		private Button saveMsgButton;
		private MsgPanel msgPanel;
		private MsgEditBox msgEditBox;
		private MultiColorLabel charCountLabel;
		private TextCheckBox saveMsgCheckBox;
		private ActionButton sampleButton;
		private ActionButton specialCharButton;
		private ActionButton savedMsgButton;
		private ActionButton sentResultButton;
		private ToolTip toolTip;

		public MessageComposerPanel()
		{
			InitializeComponent();
			immediateRadio.Checked = true;
			reserveRadio.Checked = false;
			this.msgPhonePanel.SetFrame(ImageResources.Back_Phone);

			this.msgEditBox.InitializeEditor();
			// InitializeComponent sets these four callbacks to null, so they must be assigned
			// after it has run.
			msgEditBox.PasteImageEvent = this.PasteImage;
			msgEditBox.PasteUrlEvent = this.PasteImageFromUrl;
			msgEditBox.PasteTextEvent = this.PasteSanitizedText;
			msgEditBox.DropEvent = this.DropFiles;
			ApplyFontSettings();
		}

		/// <summary>
		/// The cost and send buttons call messageSender without a null check, so this must be
		/// called before they are clicked. menuActionHandler may stay null, because every use of it
		/// is null-conditional.
		/// </summary>
		public void SetHandlers(IMessageSender sender, MenuActionHandler handler)
		{
			messageSender = sender;
			menuActionHandler = handler;
		}

		internal void ApplyColumnSource(PhoneRepository source)
		{
			// Set before Initialize, because LoadColumns and RemoveUnknownAutoReplace read the
			// repository.
			repository = source;
			Initialize();
		}

		private void Initialize()
		{
			// The slots must exist before CheckCharacters and UpdateLayout, which both read
			// pictureBoxes.
			CreatePictureBoxes();

			// currentText is still empty here, so the first check counts 0 bytes with no pictures
			// and shows the short type with "0" and "/ 90".
			CheckCharacters(true);
			UpdateLayout();
			UpdateReserveState();

			LoadColumns();
			ReloadSenderPhones();
			this.saveMsgCheckBox.Checked = AppState.ClientOptions.IsSaveMessage;
			if (AppState.ClientOptions.IsSaveMessage)
			{
				if(!String.IsNullOrEmpty(AppState.ClientOptions.SavedMessage))
				{
					// Placeholders for columns that the current sheet lacks are dropped from the
					// restored text, with a notice if any were removed.
					String text = RemoveUnknownAutoReplace(AppState.ClientOptions.SavedMessage);
					msgEditBox.SetText(text);
				}

				if(AppState.SavedImages.Count > 0)
				{
					LoadImages(AppState.SavedImages);
				}
			}

			// Snapshots added before this point wait in the queue. A Thread is a foreground thread
			// unless IsBackground is set, so SaveState has to end it for the process to exit.
			textWorker = new Thread(new ThreadStart(ProcessTextQueue));
			textWorker.Start();
		}

		internal void SaveState()
		{
			// Once adding is complete, the worker leaves its loop after taking the remaining
			// snapshots, and Join waits for that. Any later textQueue.Add from OnTextChanged
			// throws InvalidOperationException.
			textQueue.CompleteAdding();
			if(textWorker != null)
			{
				textWorker.Join();
				textWorker = null;
			}

			AppState.ClientOptions.IsSaveMessage = this.saveMsgCheckBox.Checked;
			if (AppState.ClientOptions.IsSaveMessage)
			{
				AppState.SavedImages.Clear();
				// The slots are read before anything is cleared. The saved list holds the
				// TempImage tags in slot order and skips slots without one.
				List<TempImage> images = GetImageTags();
				AppState.SavedImages.AddRange(images);
				// The worker has finished, so currentText holds the last snapshot it formatted.
				AppState.ClientOptions.SavedMessage = currentText;
			}
			else
			{
				AppState.ClientOptions.SavedMessage = null;
				AppState.SavedImages.Clear();
				// With true, only imageCount is reset; the slot images and tags are left in place.
				ClearImages(true);
			}
		}

		/// <summary>
		/// With capture true, the editor is read on the UI thread through Invoke, cleaned and
		/// written back to currentText. With false, the cached snapshot is returned without
		/// touching a control and may be older than the editor.
		/// </summary>
		public String GetMessageText(Boolean capture)
		{
			String text = String.Empty;
			if (capture)
			{
				Invoke(new Action(delegate
				{
					text = TextFormatter.NormalizeLineBreaks(msgEditBox.Text);
					text = TextFormatter.RemoveUnprintable(text);
				}));

				lock(textLock)
				{
					currentText = text;
				}
			}
			else
			{
				lock(textLock)
				{
					text = currentText;
				}
			}

			return text;
		}

		public void SetMessageText(String text)
		{
			// The editor gets the text with only unprintable characters removed, while currentText
			// also gets normalized line breaks.
			text = TextFormatter.RemoveUnprintable(text);
			lock(textLock)
			{
				currentText = TextFormatter.NormalizeLineBreaks(text);
			}

			Invoke(new Action(delegate
			{
				msgEditBox.SetText(text);
			}));
		}

		public void SetCursorPosition(Int32 position)
		{
			Invoke(new Action(delegate
			{
				msgEditBox.MoveCaret(position);
			}));
		}

		/// <summary>
		/// Returns GetImage of each filled slot in slot order. GetImageClones below returns
		/// Image.Clone copies instead, which the caller can dispose independently.
		/// </summary>
		public List<Image> GetImages()
		{
			List<Image> images = new List<Image>();
			if(imageCount > 0)
			{
				for(Int32 i = 0; i < 3; i++)
				{
					if(!pictureBoxes[i].IsEmpty)
					{
						images.Add(pictureBoxes[i].GetImage());
					}
				}
			}

			return images;
		}

		public List<Image> GetImageClones()
		{
			List<Image> images = new List<Image>();
			if (imageCount > 0)
			{
				for (Int32 i = 0; i < 3; i++)
				{
					if (!pictureBoxes[i].IsEmpty)
					{
						images.Add((Image)pictureBoxes[i].GetImage().Clone());
					}
				}
			}

			return images;
		}

		/// <summary>
		/// Tests the Tag type rather than IsEmpty, and keeps only original files that still exist
		/// on disk.
		/// </summary>
		public List<String> GetImageFilePaths()
		{
			List<String> paths = new List<String>();
			if(imageCount > 0)
			{
				for(Int32 i = 0; i < 3; i++)
				{
					if(pictureBoxes[i].Tag is TempImage)
					{
						TempImage item = (TempImage)pictureBoxes[i].Tag;
						if(File.Exists(item.OriginalPath))
						{
							paths.Add(item.OriginalPath);
						}
					}
				}
			}

			return paths;
		}

		public List<TempImage> GetImageTags()
		{
			List<TempImage> items = new List<TempImage>();
			if (imageCount > 0)
			{
				for (Int32 i = 0; i < 3; i++)
				{
					if (pictureBoxes[i].Tag is TempImage)
					{
						items.Add((TempImage)pictureBoxes[i].Tag);
					}
				}
			}

			return items;
		}

		public Int32 GetImageCount()
		{
			return imageCount;
		}

		public String GetSenderPhone()
		{
			// Hyphens are removed, so an entry "010-1234-5678" gives "01012345678". The result is
			// null when nothing is selected.
			if(senderComboBox.SelectedIndex >= 0)
			{
				return ((PhoneEntry)senderComboBox.SelectedItem).Phone.Replace("-", "");
			}
			return null;
		}

		public DateTime GetReserveTime()
		{
			// Returns DateTime.MinValue both for immediate sending and for reserve mode with no
			// time chosen yet.
			if(reserveRadio.Checked && reserveTime > DateTime.MinValue)
			{
				return reserveTime;
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Always yields three entries, one per slot, with a null-path TempImage for each empty
		/// slot, so the editor sees which positions are filled. LoadImages later skips such entries
		/// by position.
		/// </summary>
		private List<TempImage> GetImageSlots()
		{
			List<TempImage> items = new List<TempImage>();
			for(Int32 i = 0; i < 3; i++)
			{
				if(!pictureBoxes[i].IsEmpty)
				{
					if(pictureBoxes[i].Tag is TempImage)
					{
						items.Add((TempImage)pictureBoxes[i].Tag);
						continue;
					}
				}
				items.Add(new TempImage(null, false));
			}

			return items;
		}

		private void LoadColumns()
		{
			autoReplaceComboBox.Items.Clear();

			// Needs the repository that ApplyColumnSource sets.
			List<ColumnInfo> columns = repository.GetColumns();
			// Row 0 is the prompt with Number 0, which OnAutoReplaceSelected ignores.
			autoReplaceComboBox.Items.Add(new ColumnInfo { Number = 0, Header = "선택", Letter = "" });
			foreach (ColumnInfo column in columns)
			{
				autoReplaceComboBox.Items.Add(column);
			}

			autoReplaceComboBox.SelectedIndex = 0;
			// With no columns, only the prompt row remains, so the box is disabled.
			if(columns.Count == 0)
			{
				autoReplaceComboBox.Enabled = false;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Two separator lines across the right column, at y 144 and y 232 from x 255 to x 426,
			// placed to match the designer positions of the controls there.
			using (Pen pen = new Pen(Color.FromArgb(210, 210, 210)))
			{
				e.Graphics.DrawLine(pen, 255, 144, 426, 144);
				e.Graphics.DrawLine(pen, 255, 232, 426, 232);
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// emptyImage is the placeholder shared by all three slots; it is released when the
			// window handle goes away.
			emptyImage?.Dispose();
			emptyImage = null;

			base.OnHandleDestroyed(e);
		}

		private void OnTextChanged(Object sender, EventArgs e)
		{
			// Only the raw text is queued here; formatting, counting and warnings happen on the
			// worker thread.
			textQueue.Add(msgEditBox.Text);
		}

		private void OnAllDeleteClick(Object sender, EventArgs e)
		{
			// ClearImages(false) also tells listeners there are no images and reruns the check;
			// SetText then empties the text.
			ClearImages(false);
			msgEditBox.SetText("");
		}

		private void OnMsgDeleteClick(Object sender, EventArgs e)
		{
			msgEditBox.SetText("");
		}

		private void OnPictureDeleteClick(Object sender, EventArgs e)
		{
			ClearImages(false);
		}

		private void OnAdMsgInsertClick(Object sender, EventArgs e)
		{
			InsertOptOutText(false);
		}

		private void OnVoteMsgInsertClick(Object sender, EventArgs e)
		{
			InsertOptOutText(true);
		}

		private void OnAutoReplaceSelected(Object sender, EventArgs e)
		{
			ColumnInfo column = autoReplaceComboBox.SelectedItem as ColumnInfo;
			if (column != null && column.Number > 0)
			{
				// These 《 》 delimiters are the ones HasAutoReplaceTokens and
				// RemoveUnknownAutoReplace parse, so a header inserted from this list counts as a
				// known column.
				msgEditBox.InsertText("《" + column.Header + "》");
				// Resetting to the prompt lets the same column be picked again. The reset itself
				// inserts nothing because Number is 0.
				autoReplaceComboBox.SelectedIndex = 0;
				msgEditBox.Focus();
				msgEditBox.Select();
			}
		}

		/// <summary>
		/// Inserts the notice block. It needs a sender number of at least 8 characters once hyphens
		/// are removed, and a true result from AppState.LoadSmsGuideAsync(). The open tag is prepended unless the
		/// text already starts with it. Tags, marker and suffix are appended only when not already
		/// present. All indices are found in the original text and appended at the end of result.
		/// The guide's texts (the ad notice's, or the election notice's) are read once it is loaded.
		/// </summary>
		private async void InsertOptOutText(Boolean election)
		{
			String senderPhone = null;
			if (senderComboBox.SelectedIndex >= 0)
			{
				// The checked value is the item's ToString with hyphens removed, unlike
				// GetSenderPhone, which reads PhoneEntry.Phone.
				senderPhone = senderComboBox.SelectedItem.ToString();
				senderPhone = senderPhone.Replace("-", "");
			}
			if(String.IsNullOrEmpty(senderPhone) || senderPhone.Length < 8)
			{
				MessageBox.Show(this, "보내는 분의 전화번호가 잘못되었습니다.", "오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// This is awaited from a UI event handler, so the code after it resumes on the UI
			// thread and can touch the editor.
			Boolean ready = await AppState.LoadSmsGuideAsync();
			if (!ready)
			{
				MessageBox.Show(this, "무료 080 번호를 받을 수 없습니다.\n인터넷 접속이 불안정하거나, 기타 오류일 수 있습니다.\n오류가 지속되면 큐브메시지로 문의하시기 바랍니다.", "오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			String openTag = election ? AppState.Guide.ElectionTop : AppState.Guide.AdTop;
			String marker = election ? AppState.Guide.ElectionBottom : AppState.Guide.AdBottom;
			String suffix = election ? AppState.Guide.ElectionFree080 : AppState.Guide.AdFree080;
			// closeTag is set only for the election notice, and there it equals marker.
			// closeSuffix stays null on both paths, so every closeSuffix step in the election
			// branch is skipped and closeSuffixIndex stays -1.
			String closeTag = election ? AppState.Guide.ElectionBottom : null;
			String closeSuffix = null;

			String text = msgEditBox.GetCrLfText();
			String result = String.Empty;

			// IndexOf != 0 means the text does not start with the open tag. When the text starts
			// with a CRLF, one more CRLF is placed after the prepended tag.
			if (text.IndexOf(openTag) != 0)
			{
				result = openTag;
				if (text.Length >= 2)
				{
					if (text.Substring(0, 2) == "\r\n")
					{
						result += "\r\n";
					}
				}
			}

			result += text;
			Boolean useMarker = true;
			Int32 markerIndex = -1;
			Int32 closeTagIndex = -1;
			Int32 closeSuffixIndex = -1;
			Int32 numberIndex = -1;
			// The ad notice has no close tag and takes the marker path; the election notice takes
			// the close-tag path.
			if (String.IsNullOrEmpty(closeTag) && String.IsNullOrEmpty(closeSuffix))
			{
				markerIndex = text.IndexOf(marker);
				if (markerIndex < 0)
				{
					// A fixed phrase is used as the marker when the guide's marker is not in the
					// text.
					markerIndex = text.IndexOf("무료수신거부");
				}
			}
			else
			{
				useMarker = false;
				closeTagIndex = text.IndexOf(closeTag);
				if (closeSuffix != null)
				{
					closeSuffixIndex = text.IndexOf(closeSuffix);
				}
			}

			// A qualifying number is looked for only when the sender number does not start with
			// 080. Otherwise numberIndex stays -1, and the suffix is always appended below.
			if (senderPhone.Substring(0, 3) != "080")
			{
				Int32 position = text.IndexOf("080");
				if (position > 0)
				{
					// Takes up to 10 characters from the first "080" found at an index above 0,
					// and accepts them only if all 10 are digits. "0801234567" qualifies;
					// "080-123-4567" yields "080-123-45", whose digit prefix "080" differs from
					// it, so it does not.
					String number = text.Substring(position, Math.Min(10, text.Length - position));
					String digits = new String(number.ToCharArray().TakeWhile(c => "0123456789".Contains(c)).ToArray());
					if (number.Length == 10)
					{
						if (digits == number)
						{
							numberIndex = position;
						}
					}
				}
			}

			if (useMarker)
			{
				if (markerIndex >= 0 && numberIndex >= 0)
				{
					// When the marker is directly followed by the suffix, the number is treated as
					// sitting right after the marker, so neither is appended again.
					String combined = marker + suffix;
					if (text.IndexOf(combined) >= 0)
					{
						numberIndex = markerIndex + marker.Length;
					}
				}

				// A missing marker, or a number that comes before the marker, appends the marker
				// on a new line and clears numberIndex so that the suffix follows. For "Hello"
				// with no notice, the result is openTag + "Hello" + CRLF + marker + suffix; no
				// CRLF is added when the text already ends with one.
				if (markerIndex < 0 || numberIndex < markerIndex)
				{
					numberIndex = -1;
					if (text.Length >= 2 && text.Substring(text.Length - 2) == "\r\n")
					{
						result += marker;
					}
					else
					{
						result += ("\r\n" + marker);
					}
				}

				if (numberIndex < 0 || numberIndex < markerIndex)
				{
					result += suffix;
				}
			}
			else
			{
				if (closeSuffixIndex >= 0 && numberIndex >= 0)
				{
					String combined = closeSuffix + suffix;
					if (text.IndexOf(combined) >= 0)
					{
						numberIndex = closeSuffixIndex + closeSuffix.Length;
					}
				}

				// For the election notice, the close tag is appended on a new line when it is
				// missing. Because closeSuffixIndex is -1, the suffix below is appended unless a
				// qualifying 080 number was found.
				if (closeTagIndex < 0)
				{
					if (text.Length >= 2 && text.Substring(text.Length - 2) == "\r\n")
					{
						result += closeTag;
					}
					else
					{
						result += ("\r\n" + closeTag);
					}
				}

				if (closeSuffix != null)
				{
					if (closeSuffixIndex < 0 || numberIndex < closeSuffixIndex)
					{
						numberIndex = -1;
						if (text.Length >= 2 && text.Substring(text.Length - 2) == "\r\n")
						{
							result += closeSuffix;
						}
						else
						{
							result += ("\r\n" + closeSuffix);
						}
					}
				}

				if (numberIndex < 0 || numberIndex < closeSuffixIndex)
				{
					result += suffix;
				}
			}
			// The caret lands right after the open tag's length, whether the tag was prepended or
			// was already there.
			Int32 caret = openTag.Length;
			msgEditBox.Text = result;
			msgEditBox.Focus();
			msgEditBox.Select(caret, 0);
		}

		private void ShowImageLimitError(Control owner)
		{
			// The count shown in the message is the fixed slot count of 3.
			MessageBox.Show(owner, String.Format("이미 이미지 {0}개를 추가했습니다.\n" + "이미지를 삭제한 후 추가하시기 바랍니다.", 3), "이미지 추가 오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Returns the value of the first src="..." attribute, so "&lt;img src="a.png"&gt;" gives
		/// "a.png". Returns null when there is no src attribute.
		/// </summary>
		private String ExtractImageSource(String html)
		{
			const String startTag = "src=\"";
			const String endTag = "\"";
			Int32 start = html.IndexOf(startTag);
			if (start < 0)
			{
				return null;
			}
			Int32 valueStart = start + startTag.Length;
			String rest = html.Substring(valueStart, html.Length - valueStart);
			Int32 end = rest.IndexOf(endTag);
			return rest.Substring(0, end);
		}

		internal void PasteImageFromUrl(String html)
		{
			// The image is downloaded into the temp folder and then passed to DropFiles, so it
			// gets the same type check, slot limit and notification as a dropped file.
			String url = this.ExtractImageSource(html);
			if (String.IsNullOrEmpty(url))
			{
				return;
			}
			
			using(new ProgressScope())
			{
				String message = String.Empty;
				try
				{
					String path = this.DownloadImage(url);
					if (!String.IsNullOrEmpty(path))
					{
						this.DropFiles(new List<String> { path });
						return;
					}
					// Reached when DownloadImage returned null, meaning the response did not have
					// an image content type.
					message = "이미지 파일이 아니거나, 잘못된 이미지 입니다.";
				}
				catch(Exception err)
				{
					// On the exception path message starts empty, so the shown text ends with a
					// newline and the exception message.
					message += "\n" + err.Message;
				}
				MessageBox.Show(this, "이미지를 가져올 수 없습니다.\nPC 저장 후 사진 불러오기를 이용해 주세요.\n" + message, "안내", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		internal void PasteSanitizedText(String text)
		{
			if(String.IsNullOrWhiteSpace(text))
			{
				return;
			}

			text = RemoveUnknownAutoReplace(text);
			// A round trip through AppState.Ksc5601Encoding exposes the characters that encoding
			// cannot hold, because they come back different.
			Byte[] bytes = AppState.Ksc5601Encoding.GetBytes(text);
			String roundTrip = AppState.Ksc5601Encoding.GetString(bytes);
			Boolean removed = false;

			String removedChars = String.Empty;
			if (roundTrip != text)
			{
				// The character-by-character comparison below only lines up when both strings have
				// the same length, so any change in length rejects the whole paste.
				if (roundTrip.Length != text.Length)
				{
					Invoke(new Action(delegate
					{
						MessageBox.Show(this, "내용 중에 처리할 수 없는 문자가 있어서 붙여넣기 할 수 없습니다.", "붙여넣기 오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}));
					return;
				}

				StringBuilder builder = new StringBuilder();
				// Keeps the characters that survived the round trip and collects the others. For a
				// five-character text whose third character changed, four characters are inserted
				// and the third is named in the notice.
				for (Int32 i = 0; i < text.Length; i++)
				{
					if (roundTrip[i] == text[i])
					{
						builder.Append(text[i]);
					}
					else
					{
						removedChars += text[i];
					}
				}

				text = builder.ToString();
				removed = true;
			}

			// The text is inserted at the caret after filtering; the notice about removed
			// characters is shown afterwards.
			msgEditBox.InsertPastedText(text);
			if (removed)
			{
				Invoke(new Action(delegate
				{
					MessageBox.Show(this, "표기할 수 없는 문자 [" + removedChars + "]를 제거하였습니다.", "표기할 수 없는 문자", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}));
			}
		}

		internal void PasteImage(Image image)
		{
			try
			{
				using (new ProgressScope())
				{
					if (image != null)
					{
						// With all three slots filled, the pasted image is dropped without a
						// message.
						if (GetImageCount() == 3)
						{
							return;
						}

						// The image is stored as a TempImage first, because SetImage loads slot
						// pictures from the item's OriginalPath.
						TempImage item = ImageUtil.SaveToTempFileCompact(image, false);
						if (item == null)
						{
							return;
						}

						if (this.SetImage(FindEmptySlot(), item))
						{
							// Listeners are told only when SetImage succeeded.
							NotifyImagesChanged(true);
						}
						return;
					}
				}
			}
			catch (Exception err)
			{
				MessageBox.Show(this, "이미지 붙여넣기에 실패하였습니다.\r\n" + err.Message, "처리 실패", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		internal void DropFiles(IEnumerable<String> files)
		{
			try
			{
				using (new ProgressScope())
				{
					foreach (String file in files)
					{
						// Missing files and non-images are skipped silently. A file counts as an
						// image when its upper-cased extension is in ImageUtil.ImageExtensions or
						// its MIME mapping by name starts with "image/".
						if (File.Exists(file))
						{
							String extension = Path.GetExtension(file).ToUpperInvariant();
							if (ImageUtil.ImageExtensions.Contains(extension) || MimeMapping.GetMimeMapping(file).StartsWith("image/"))
							{
								Int32 count = GetImageCount();
								if (count < 3)
								{
									TempImage item = ImageUtil.LoadAsTempFile(file, false);
									if(item != null)
									{
										this.SetImage(FindEmptySlot(), item);
									}
								}
								else
								{
									// The first image met after all slots are full shows the limit
									// error and ends the loop, so later files are not tried.
									this.ShowImageLimitError(this);
									break;
								}
							}
						}
					}

					// This runs even when nothing was added.
					NotifyImagesChanged(true);
				}
			}
			catch (Exception err)
			{
				// Failures are only logged; the user sees no message here.
				AppState.LogError(String.Format("MunjaPanel : DropFiles Error : {0} : {1}", err.Message, err));
			}
		}

		private void OnImageEditorClick(Object sender, EventArgs e)
		{
			OpenImageEditor(-1);
		}
		/// <summary>
		/// index is -1 from the editor button and 0 to 2 from a slot. On OK, the editor's list
		/// replaces all slots through LoadImages.
		/// </summary>
		private void OpenImageEditor(Int32 index)
		{
			using (ImageEditorForm editor = new ImageEditorForm(index, GetImageSlots()))
			{
				if (editor.ShowDialog() == DialogResult.OK)
				{
					List<TempImage> items = editor.SavedImages;
					if(items != null)
					{
						LoadImages(items);
					}
				}
			}
		}

		internal void OpenSendHistory()
		{
			// Only one history window exists at a time; OnSendHistoryClosed resets the field so
			// the next click opens a new one.
			if (sendHistoryWindow == null)
			{
				String url = "https://" + AppState.AppConfig.MainHostName + AppState.AppConfig.BasePath + "/html/tms_sform.htm?menu=ssms&KEY=" + AppState.User?.Key + "&UID=" + AppState.User?.UserID;
				// The window is placed 10 px to the right of the phone panel's right edge and 10
				// px above its top, in screen coordinates.
				Point location = PointToScreen(msgPhonePanel.Location);
				location.X += msgPhonePanel.Width + 10;
				location.Y -= 10;
				sendHistoryWindow = new PopupWindow();
				sendHistoryWindow.SetSize(800, 490);
				sendHistoryWindow.Open("전송내역", url, location);
				sendHistoryWindow.SetResultHandler(this.OnPopupResult);
				sendHistoryWindow.SetClosedHandler(this.OnSendHistoryClosed);
			}
		}

		/// <summary>
		/// Each visible popup is closed when it is the active window and brought forward otherwise.
		/// </summary>
		internal void ToggleChildForms()
		{
			if (sendHistoryWindow != null && sendHistoryWindow.Visible)
			{
				PopupWindow window = sendHistoryWindow;
				if (window.IsActive())
				{
					window.Close();
				}
				else
				{
					window.Activate();
				}
			}

			if (savedMessageWindow != null && savedMessageWindow.Visible)
			{
				PopupWindow window = savedMessageWindow;
				if (window.IsActive())
				{
					window.Close();
				}
				else
				{
					window.Activate();
				}
			}

			if (sampleWindow != null && sampleWindow.Visible)
			{
				PopupWindow window = sampleWindow;
				if (window.IsActive())
				{
					window.Close();
				}
				else
				{
					window.Activate();
				}
			}
		}

		private void OnSentResultClick(Object sender, EventArgs e)
		{
			OpenSendHistory();
		}

		private void OnSpecialCharClick(Object sender, EventArgs e)
		{
			// Only one picker exists at a time. OnSpecialCharFormClosed clears the field and keeps
			// the recent characters and the page for the next open.
			if (specialCharForm == null)
			{
				specialCharForm = new SpecialCharForm();
				specialCharForm.StartPosition = FormStartPosition.Manual;
				specialCharForm.Location = specialCharButton.PointToScreen(Point.Empty);
				specialCharForm.SetSelectedHandler(this.OnSpecialCharSelected);
				specialCharForm.SetRecentChars(AppState.ClientOptions.RecentSpecialChars);
				specialCharForm.CurrentPage = specialCharPage;

				Boolean moved = false;
				Int32 x = specialCharForm.Location.X;
				// The form is pulled back inside the virtual screen with a 20 px gap. With a
				// screen width of 1920, a form 400 wide at x 1700 would end at 2100, so x becomes
				// 1920 - 400 - 20 = 1500.
				if (specialCharForm.Location.X + specialCharForm.Size.Width > SystemInformation.VirtualScreen.Width)
				{
					x = SystemInformation.VirtualScreen.Width - specialCharForm.Size.Width - 20;
					moved = true;
				}

				Int32 y = specialCharForm.Location.Y;
				if (specialCharForm.Location.Y + specialCharForm.Size.Height > SystemInformation.VirtualScreen.Height)
				{
					y = SystemInformation.VirtualScreen.Height - specialCharForm.Size.Height - 20;
					moved = true;
				}

				if (moved)
				{
					specialCharForm.Location = new Point(x, y);
				}

				specialCharForm.ShowWithClosedHandler(this.OnSpecialCharFormClosed);
			}
		}

		private void OnSavedMsgClick(Object sender, EventArgs e)
		{
			OpenSavedMessages(true);
		}
		private void OpenSavedMessages(Boolean showImages)
		{
			if (savedMessageWindow == null)
			{
				// The tab value chooses between the picture list and the text list of saved
				// messages.
				String tab = showImages ? "IMG" : "TXT";
				String url = "https://" + AppState.AppConfig.MainHostName + AppState.AppConfig.BasePath + "/html/tms_save.htm?cate=save&tab=" + tab + "&KEY=" + AppState.User?.Key + "&UID=" + AppState.User?.UserID;
				Point location = PointToScreen(msgPhonePanel.Location);
				location.X += msgPhonePanel.Width + 10;
				location.Y -= 10;
				savedMessageWindow = new PopupWindow();
				savedMessageWindow.SetSize(800, 490);
				savedMessageWindow.Open("저장문자", url, location);
				savedMessageWindow.SetResultHandler(this.OnPopupResult);
				savedMessageWindow.SetClosedHandler(this.OnSavedMessagesClosed);
			}
		}

		private void OnSampleClick(Object sender, EventArgs e)
		{
			// Follows the same single-window rule and placement as OpenSendHistory.
			if (sampleWindow == null)
			{
				String url = "https://" + AppState.AppConfig.MainHostName + AppState.AppConfig.BasePath + "/html/tms_eform.htm";
				Point location = PointToScreen(msgPhonePanel.Location);
				location.X += msgPhonePanel.Width + 10;
				location.Y -= 10;
				sampleWindow = new PopupWindow();
				sampleWindow.SetSize(800, 490);
				sampleWindow.Open("문자샘플", url, location);
				sampleWindow.SetResultHandler(this.OnPopupResult);
				sampleWindow.SetClosedHandler(this.OnSampleClosed);
			}
		}

		/// <summary>
		/// The message text is prepared before confirmation. Text alone counts as long when it has
		/// more than 90 bytes, counted as the type label counts them. With pictures, each one is saved
		/// separately with the same text, stopping at the first failure.
		/// </summary>
		private async void OnSaveMsgClick(Object sender, EventArgs e)
		{
			// The trimmed text is what counts, so whitespace alone with no pictures leaves nothing
			// to save.
			String text = msgEditBox.GetText().Trim();
			if (text.Length == 0 && imageCount == 0)
			{
				MessageBox.Show(this, "저장할 내용이 없습니다.", "오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// The text is escaped once and sent as is for both text saves and picture saves.
			String message = TextHelper.EscapeXml(text);

			DialogResult answer = MessageBox.Show(this, "작성한 메시지 또는 사진을 저장합니다.", "저장확인", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
			if (answer != DialogResult.OK)
			{
				return;
			}

			Boolean saved = false;
			Boolean isImage = false;
			String error = null;
			if (text.Length > 0 && imageCount < 1)
			{
				Boolean isLong = false;
				// The count uses normalized line breaks, as CheckCharacters does, so the saved
				// type matches the type label.
				if (AppState.Ksc5601Encoding.GetBytes(TextFormatter.NormalizeLineBreaks(text)).Length > ShortMessageLimit)
				{
					isLong = true;
				}

				using (new ProgressScope())
				{
					try
					{
						saved = await AppState.SaveMessageAsync(message, isLong);
					}
					catch(Exception err)
					{
						error = err.Message;
					}
				}
			}
			else if(imageCount > 0)
			{
				// saved starts true and is cleared only by an upload that fails or throws. Slots
				// without a tag or without an existing file are skipped.
				isImage = true;
				saved = true;

				using (new ProgressScope())
				{
					try
					{
						for (Int32 i = 0; i < 3; i++)
						{
							if (pictureBoxes[i].IsEmpty)
							{
								continue;
							}

							TempImage item = pictureBoxes[i].Tag as TempImage;
							if (item == null)
							{
								continue;
							}

							String path = item.OriginalPath;
							if (!File.Exists(path))
							{
								continue;
							}

							if (!await AppState.SaveMmsAsync(message, path))
							{
								saved = false;
								error = "저장에 실패하였습니다.\n잠시 후에 이용하시거나, 큐브메시지로 문의하시기 바랍니다.";
								break;
							}
						}
					}
					catch (Exception err)
					{
						saved = false;
						error = err.Message;
					}
				}
			}

			if(saved)
			{
				MessageBox.Show(this, "문자를 저장했습니다.", "저장", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				// The saved list opens on the picture tab when pictures were saved.
				OpenSavedMessages(isImage);
			}
			else if (error != null)
			{
				MessageBox.Show(this, error, "오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else
			{
				MessageBox.Show(this, "저장에 실패하였습니다.\n잠시 후에 이용하시거나, 큐브메시지로 문의하시기 바랍니다.", "오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void OnAutoReplaceHelpClick(Object sender, EventArgs e)
		{
			// Opens the help page in the browser chosen in AppState.SelectedBrowser.
			BrowserLauncher.Launch(AppState.SelectedBrowser, "http://www.smsvendor.example/PROGRAM/excel.htm?tab=2");
		}

		private void OnSaveMsgCheckedChanged(Object sender, EventArgs e)
		{
			// The option is written at once. Unchecking drops the stored text now, while the
			// stored pictures are cleared later in SaveState.
			AppState.ClientOptions.IsSaveMessage = saveMsgCheckBox.Checked;
			if (!AppState.ClientOptions.IsSaveMessage)
			{
				AppState.ClientOptions.SavedMessage = null;
			}
		}

		private void OnReserveDateClick(Object sender, EventArgs e)
		{
			// Clicking the calendar forces reserve mode before the picker opens.
			immediateRadio.Checked = false;
			reserveRadio.Checked = true;

			SelectReserveTime();
		}

		private void OnImmediateCheckedChanged(Object sender, EventArgs e)
		{
			// CheckedChanged also fires on unchecking; only the change to checked resets the
			// reserve state.
			if (immediateRadio.Checked)
			{
				UpdateReserveState();
			}
		}

		private void OnReserveClick(Object sender, EventArgs e)
		{
			// Handles Click rather than CheckedChanged, so clicking an already checked reserve
			// radio opens the picker again.
			if (reserveRadio.Checked)
			{
				SelectReserveTime();
			}
		}

		private void SelectReserveTime()
		{
			using (ReserveDateForm form = new ReserveDateForm())
			{
				form.SetTime(reserveTime);
				DialogResult result = form.ShowDialog();
				// OK keeps the chosen time. Abort, or a cancel with no earlier time, returns to
				// immediate sending; a cancel with an earlier time keeps that time and stays in
				// reserve mode.
				if (result == DialogResult.OK)
				{
					reserveTime = form.ReserveTime;
				}
				else if (result == DialogResult.Abort || reserveTime == DateTime.MinValue)
				{
					reserveTime = DateTime.MinValue;
					immediateRadio.Checked = true;
					reserveRadio.Checked = false;
				}

				UpdateReserveState();
			}
		}

		private void OnPreviewClick(Object sender, EventArgs e)
		{
			// Preview is requested through menuActionHandler with MenuAction.Notice.
			menuActionHandler?.Invoke(MenuAction.Notice, null);
		}

		private void OnSenderAuthClick(Object sender, EventArgs e)
		{
			using (PopupWindow window = new PopupWindow())
			{
				String url = "https://" + AppState.AppConfig.MainHostName + AppState.AppConfig.BasePath + "/html/webMenu.htm?menu=favorite_edit&KEY=" + AppState.User?.Key + "&UID=" + AppState.User?.UserID;
				window.SetSize(622, 506);
				window.Open("발신번호", url, null);
				// The page is modal, so the phone list is reloaded only after it closes. Clearing
				// IsLoaded makes ReloadSenderPhones fetch the list again.
				window.ShowDialog();

				AppState.FavoritePhones.IsLoaded = false;
				ReloadSenderPhones();
			}
		}

		private void OnCalcCostClick(Object sender, EventArgs e)
		{
			messageSender.ShowCost();
		}

		private void OnSendClick(Object sender, EventArgs e)
		{
			messageSender.Send();
		}

		private void CreatePictureBoxes()
		{
			// Each slot is 53 by 70, at x 10, 76 and 142 (66 px apart), and stays hidden until
			// UpdateLayout sees a picture.
			pictureBoxes[0] = new PlaceholderPictureBox
			{
				Cursor = Cursors.Hand,
				EmptyImage = emptyImage,
				BorderStyle = BorderStyle.None,
				SizeMode = PictureBoxSizeMode.Zoom,
				Width = 53,
				Height = 70,
				Top = 8,
				Left = 10,
				BackColor = Color.FromArgb(244, 244, 244),
				Image = emptyImage,
				Margin = new Padding(1, 1, 1, 1),
				Visible = false
			};

			pictureBoxes[1] = new PlaceholderPictureBox
			{
				Cursor = Cursors.Hand,
				EmptyImage = emptyImage,
				BorderStyle = BorderStyle.None,
				SizeMode = PictureBoxSizeMode.Zoom,
				Width = 53,
				Height = 70,
				Top = 8,
				Left = 76,
				BackColor = Color.FromArgb(244, 244, 244),
				Image = emptyImage,
				Margin = new Padding(1, 1, 1, 1),
				Visible = false
			};

			pictureBoxes[2] = new PlaceholderPictureBox
			{
				Cursor = Cursors.Hand,
				EmptyImage = emptyImage,
				BorderStyle = BorderStyle.None,
				SizeMode = PictureBoxSizeMode.Zoom,
				Width = 53,
				Height = 70,
				Top = 8,
				Left = 142,
				BackColor = Color.FromArgb(244, 244, 244),
				Image = emptyImage,
				Margin = new Padding(1, 1, 1, 1),
				Visible = false
			};

			// All slots share one context menu; its handlers find the slot from SourceControl.
			pictureMenu.MenuItems.Add("편집", this.OnEditPictureMenu);
			pictureMenu.MenuItems.Add("삭제", this.OnDeletePictureMenu);

			pictureBoxes[0].MouseClick += this.OnFirstPictureClick;
			pictureBoxes[0].ContextMenu = pictureMenu;
			pictureBoxes[1].MouseClick += this.OnSecondPictureClick;
			pictureBoxes[1].ContextMenu = pictureMenu;
			pictureBoxes[2].MouseClick += this.OnThirdPictureClick;
			pictureBoxes[2].ContextMenu = pictureMenu;

			msgPanel.Controls.Add(pictureBoxes[0]);
			msgPanel.Controls.Add(pictureBoxes[1]);
			msgPanel.Controls.Add(pictureBoxes[2]);
		}

		private void OnEditPictureMenu(Object sender, EventArgs e)
		{
			Control source = null;
			MenuItem menuItem = sender as MenuItem;
			if(menuItem != null)
			{
				// SourceControl is the slot that was right-clicked to open the shared menu.
				source = menuItem.GetContextMenu().SourceControl;
			}

			if(source == null)
			{
				return;
			}

			if (source == pictureBoxes[0])
			{
				OpenImageEditor(0);
			}
			else if (source == pictureBoxes[1])
			{
				OpenImageEditor(1);
			}
			else if (source == pictureBoxes[2])
			{
				OpenImageEditor(2);
			}
		}

		private void OnDeletePictureMenu(Object sender, EventArgs e)
		{
			Control source = null;
			MenuItem menuItem = sender as MenuItem;
			if (menuItem != null)
			{
				source = menuItem.GetContextMenu().SourceControl;
			}

			if (source == null)
			{
				return;
			}

			if (source == pictureBoxes[0])
			{
				pictureBoxes[0].ClearImage();
			}
			else if (source == pictureBoxes[1])
			{
				pictureBoxes[1].ClearImage();
			}
			else if (source == pictureBoxes[2])
			{
				pictureBoxes[2].ClearImage();
			}

			// Only the clicked slot is emptied, so a gap can remain between filled slots;
			// FindEmptySlot fills the lowest empty index next.
			CountImages();
			CheckCharacters(true);
			UpdateLayout();
			NotifyImagesChanged(true);
		}

		private void OnFirstPictureClick(Object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				OpenImageEditor(0);
			}
		}

		private void OnSecondPictureClick(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				OpenImageEditor(1);
			}
		}

		private void OnThirdPictureClick(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				OpenImageEditor(2);
			}
		}

		private void UpdateLayout()
		{
			// Either all three slots show, with empty ones showing the placeholder, or none of
			// them show.
			if(imageCount == 0)
			{
				pictureBoxes[0].Visible = false;
				pictureBoxes[1].Visible = false;
				pictureBoxes[2].Visible = false;
				msgEditBox.Top = 1;
			}
			else
			{
				pictureBoxes[0].Visible = true;
				pictureBoxes[1].Visible = true;
				pictureBoxes[2].Visible = true;
				msgEditBox.Top = 93;
			}
			// The editor fills the panel above a 33 px strip. With the designer height of 371,
			// that is 337 px without pictures and 371 - 33 - 93 = 245 px with them.
			msgEditBox.Height = msgPanel.ClientRectangle.Height - 33 - msgEditBox.Top;
		}

		internal Boolean SetImage(Int32 index, TempImage item)
		{
			// FindEmptySlot returns -1 when every slot is full, and that value lands here.
			if(index < 0)
			{
				MessageBox.Show(this, "이미지를 추가할 위치가 맞지 않습니다.", "확인", MessageBoxButtons.OK);
				return false;
			}

			if(!File.Exists(item.OriginalPath))
			{
				MessageBox.Show(this, "이미지를 찾을 수 없습니다.\r\n" + item.OriginalPath, "확인", MessageBoxButtons.OK);
				return false;
			}

			Image image;
			try
			{
				image = ImageUtil.LoadImage(item.OriginalPath);
			}
			catch(Exception err)
			{
				MessageBox.Show(this, "이미지를 가져올 수 없습니다.\n" + item.OriginalPath + " : " + err.Message, "오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}

			// An occupied slot is cleared first and then takes the new picture and tag.
			pictureBoxes[index].ClearImage();
			pictureBoxes[index].SetImage(image);
			pictureBoxes[index].Tag = item;

			CountImages();

			// The full check and the layout run on the UI thread. Listeners are not told here;
			// callers call NotifyImagesChanged.
			Invoke(new Action(delegate
			{
				RefreshAfterImage();
			}));

			return true;
		}

		private void ClearImages(Boolean countOnly = false)
		{
			// With countOnly true, only imageCount is reset and nothing else changes.
			imageCount = 0;
			if (countOnly)
			{
				return;
			}
			// Listeners hear of the empty set before the slots are cleared.
			NotifyImagesChanged(false);

			pictureBoxes[0].ClearImage();
			pictureBoxes[1].ClearImage();
			pictureBoxes[2].ClearImage();

			CheckCharacters(true);
			UpdateLayout();
		}

		private int FindEmptySlot()
		{
			// Returns the lowest empty index, or -1 when all three slots are filled.
			for(Int32 i = 0; i < 3; i++)
			{
				if (pictureBoxes[i].IsEmpty)
				{
					return i;
				}
			}
			return -1;
		}

		private void CountImages()
		{
			Int32 count = 0;
			for (Int32 i = 0; i < 3; i++)
			{
				if (!pictureBoxes[i].IsEmpty)
				{
					count++;
				}
			}
			imageCount = count;
		}

		private void NotifyImagesChanged(Boolean withImages)
		{
			if(withImages)
			{
				// Listeners get Image.Clone copies, separate from the slot images.
				menuActionHandler?.Invoke(MenuAction.Reset, GetImageClones());
			}
			else
			{
				menuActionHandler?.Invoke(MenuAction.Reset, null);
			}
		}

		private void LoadImages(List<TempImage> items)
		{
			// Every slot is cleared first, so the list replaces the whole set.
			ClearImages(false);
			Int32 i = 0;
			foreach (TempImage item in items)
			{
				// Items are placed by list position, so a null or pathless entry leaves its slot
				// empty. The first SetImage that fails stops loading and leaves the later slots
				// empty.
				if (item != null && !String.IsNullOrEmpty(item.OriginalPath))
				{
					if (!SetImage(i, item))
					{
						break;
					}
				}
				i++;
			}

			NotifyImagesChanged(true);
		}

		private TempImage DownloadImageItem(String path)
		{
			try
			{
				// The path is URL-decoded and joined to the main host name over https, with a
				// slash added when it is missing. For example, "%2Fimg%2Fa.jpg" becomes
				// "/img/a.jpg" on that host.
				String decoded = HttpUtility.UrlDecode(path);
				String url;
				if (decoded.StartsWith("/"))
				{
					url = "https://" + AppState.AppConfig.MainHostName + decoded;
				}
				else
				{
					url = "https://" + AppState.AppConfig.MainHostName + "/" + decoded;
				}

				return new TempImage(DownloadImage(url), true);
			}
			catch(Exception err)
			{
				// Errors are shown to the user and null is returned.
				MessageBox.Show(this, "이미지를 가져오지 못했습니다.\r\n" + err.Message, "오류", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}

			return null;
		}

		private String DownloadImage(String url)
		{
			// The URL's extension is used only when the response gives no usable file name.
			String extension = Path.GetExtension(url);
			using (new ProgressScope())
			{
				using (WebClient client = new WebClient())
				{
					// The whole body is downloaded before the content type is checked. A type that
					// does not start with "image", compared case-insensitively, returns null.
					Byte[] data = client.DownloadData(url);
					String contentType = client.ResponseHeaders["Content-Type"];
					if (contentType == null || !contentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
					{
						return null;
					}

					String fileName = "";
					// A name after "filename=" is taken with its quotes stripped and cut to its
					// last path part, so filename="dir/pic.png" gives "pic.png". A name of "." or
					// ".." is dropped.
					if ((client.ResponseHeaders["Content-Disposition"]?.IndexOf("filename=") ?? -1) >= 0)
					{
						fileName = client.ResponseHeaders["Content-Disposition"].Substring(client.ResponseHeaders["Content-Disposition"].IndexOf("filename=") + 9).Replace("\"", "");
						fileName = Path.GetFileName(fileName.Replace('/', Path.DirectorySeparatorChar)).Trim();
						if (fileName == "." || fileName == "..")
						{
							fileName = "";
						}
					}

					String tempPath = Path.GetTempPath();
					if (String.IsNullOrEmpty(fileName))
					{
						if (String.IsNullOrEmpty(extension))
						{
							// Without a name from the header, the file gets a new GUID name with
							// the URL's extension, or ".jpg" when the URL has none.
							fileName = Path.ChangeExtension(Guid.NewGuid().ToString(), ".jpg");
						}
						else
						{
							fileName = Path.ChangeExtension(Guid.NewGuid().ToString(), extension);
						}
					}

					String filePath = Path.Combine(tempPath, fileName);
					// If the combined path resolves outside the temp folder, a GUID name replaces
					// it. FileMode.Create overwrites any existing file with the same name.
					String fullTempPath = Path.GetFullPath(tempPath);
					if (!fullTempPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
					{
						fullTempPath += Path.DirectorySeparatorChar;
					}
					if (!Path.GetFullPath(filePath).StartsWith(fullTempPath, StringComparison.OrdinalIgnoreCase))
					{
						filePath = Path.Combine(tempPath, Path.ChangeExtension(Guid.NewGuid().ToString(), String.IsNullOrEmpty(extension) ? ".jpg" : extension));
					}
					using (FileStream stream = new FileStream(filePath, FileMode.Create))
					{
						stream.Write(data, 0, data.Length);
						stream.Close();
					}

					return filePath;
				}
			}
		}

		/// <summary>
		/// Blocks the caller until AppState.LoadFavoritePhonesAsync() finishes. Running GetResult inside Task.Run keeps
		/// its continuations off the UI thread, so the wait cannot deadlock on it.
		/// </summary>
		private void ReloadSenderPhones()
		{
			Task.Run(() => AppState.LoadFavoritePhonesAsync().GetAwaiter().GetResult()).Wait();

			// The combo box is refilled on the UI thread through Invoke.
			Invoke(new Action(delegate
			{
				LoadSenderPhones();
			}));
		}

		private Boolean HasUnsupportedChanged(List<TextHelper.DiffChange> characters)
		{
			// Compares the count first, then Index and Text pair by pair, so the same characters
			// in a different order count as changed.
			if(lastUnsupported.Count != characters.Count)
			{
				return true;
			}

			for(Int32 i = 0; i < lastUnsupported.Count; i++)
			{
				if(characters[i].Index != lastUnsupported[i].Index)
				{
					return true;
				}

				if(characters[i].Text != lastUnsupported[i].Text)
				{
					return true;
				}
			}

			return false;
		}

		private async void CheckCharacters(Boolean checkEnabled = true)
		{
			String text;
			// The snapshot is taken before the task starts, so the check uses the text as it was
			// at the call even if the worker replaces currentText meanwhile.
			lock(textLock)
			{
				text = currentText;
			}
			// The body runs on a thread pool thread and reaches controls only through Invoke.
			Task task = new Task(delegate
			{
				lock (checkLock)
				{
					// With checkEnabled false, the character diff, the placeholder warning and the
					// layout are skipped; only the byte count and type label below are updated.
					if (checkEnabled)
					{
						List<TextHelper.DiffChange> characters = TextHelper.Diff(text);
						IEnumerable<String> unsupported = characters.Where(c => c.IsInsertion).Select(c => c.Text).Distinct().ToArray();
						// && binds tighter than ||. The warning shows for any entry with IsInsertion set,
						// or for any entry at all unless AllowAllCharacters is on.
						if (unsupported.Any() || characters.Count > 0 && !AppState.ClientOptions.AllowAllCharacters)
						{
							if (HasUnsupportedChanged(characters))
							{
								lastUnsupported.Clear();
								lastUnsupported.AddRange(characters);
								Invoke(new Action(delegate
								{
									warningTip.Tag = null;
									warningTip.ToolTipTitle = "표기할 수 없는 문자";
									warningTip.ToolTipIcon = ToolTipIcon.Warning;
									warningTip.IsBalloon = false;

									// Entries without IsInsertion are listed as characters that
									// only some phones cannot show. The three branches cover
									// unsupported characters only, both kinds, or only the partial
									// kind, which adds the hint about the allow-all option.
									IEnumerable<String> partial = characters.Where(c => !c.IsInsertion).Select(c => c.Text.ToString()).Distinct().ToArray();
									String partialText = String.Join(",", partial);
									String unsupportedText = String.Join(",", unsupported);
									if (!String.IsNullOrEmpty(unsupportedText) && String.IsNullOrEmpty(partialText))
									{
										warningTip.Show("내용 중에 '" + unsupportedText + "' 문자는\r\n전화기에서 표기할 수 없습니다.", msgEditBox, 0, msgEditBox.Height, 5000);
									}
									else if (!String.IsNullOrEmpty(unsupportedText) && !String.IsNullOrEmpty(partialText))
									{
										warningTip.Show("내용 중에 '" + unsupportedText + "' 문자는\r\n전화기에서 표기할 수 없습니다.\r\n'" + partialText + "' 문자는\r\n일부 전화기에서 표기할 수 없습니다.", msgEditBox, 0, msgEditBox.Height, 5000);
									}
									else
									{
										warningTip.Show("내용 중에 '" + partialText + "' 문자는\r\n일부 전화기에서 표기할 수 없습니다.\r\n무시하려면 '환경설정>모든글자허용'을 체크해주세요.", msgEditBox, 0, msgEditBox.Height, 5000);
									}
								}));
							}
						}
						else
						{
							lastUnsupported.Clear();
							Invoke(new Action(delegate
							{
								if (warningTip.Active)
								{
									if (warningTip.Tag == null)
									{
										warningTip.Hide(msgEditBox);
									}
									else
									{
										warningTip.Tag = null;
									}
								}
							}));
						}

						// This warning shows on every full check while an unknown placeholder
						// remains, because it does not go through lastUnsupported.
						if (HasAutoReplaceTokens(text))
						{
							Invoke(new Action(delegate
							{
								warningTip.Tag = null;
								warningTip.ToolTipTitle = "현재 엑셀 시트에 없는 칼럼";
								warningTip.ToolTipIcon = ToolTipIcon.Warning;
								warningTip.IsBalloon = false;
								warningTip.Active = true;
								warningTip.Show("현재 엑셀 시트에 없는 칼럼입니다.", msgEditBox, 0, msgEditBox.Height, 5000);
							}));
						}

						Invoke(new Action(delegate
						{
							UpdateLayout();
						}));
					}

					// Bytes are counted on the formatted text with AppState.Ksc5601Encoding, the same
					// encoding the paste filter uses. For example, 95 bytes and no pictures shows
					// the long type with "/ 2000". 80 bytes with one picture shows the picture
					// type.
					String formatted = TextFormatter.NormalizeLineBreaks(text);
					Int32 byteCount = AppState.Ksc5601Encoding.GetBytes(formatted).Length;
					if (byteCount > LongMessageLimit)
					{
						Invoke(new Action(delegate
						{
							warningTip.Tag = null;
							warningTip.ToolTipTitle = "최대 글자 수를 넘어갑니다.";
							warningTip.ToolTipIcon = ToolTipIcon.Warning;
							warningTip.IsBalloon = false;
							warningTip.Active = true;
							// The last argument of ToolTip.Show is the display time in
							// milliseconds, so this tip stays up 2000 ms, while the others stay up
							// 5000 ms.
							warningTip.Show(String.Format("최대 글자 수 {0} 바이트 넘어갑니다.", LongMessageLimit), msgEditBox, 0, msgEditBox.Height, LongMessageLimit);
						}));
					}

					if (byteCount > ShortMessageLimit || imageCount > 0)
					{
						Invoke(new Action(delegate
						{
							if (imageCount > 0)
							{
								messageTypeLabel.Text = "그림";
							}
							else
							{
								messageTypeLabel.Text = "장문";
							}
							charCountLabel.ClearSegments();
							charCountLabel.AddSegment(byteCount.ToString(), true, Color.Red);
							charCountLabel.AddSegment(String.Format("/ {0}", LongMessageLimit), false, Color.Black);
							charCountLabel.Invalidate();
						}));
					}
					else
					{
						Invoke(new Action(delegate
						{
							messageTypeLabel.Text = "단문";
							charCountLabel.ClearSegments();
							charCountLabel.AddSegment(byteCount.ToString(), true, Color.Red);
							charCountLabel.AddSegment(String.Format("/ {0}", ShortMessageLimit), false, Color.Black);
							charCountLabel.Invalidate();
						}));
					}
				}
			});
			task.Start();
			// A check still running when the form closes finds no window to Invoke on.
			try { await task; } catch (InvalidOperationException) when (!IsHandleCreated) { }
		}

		internal void ApplyFontSettings()
		{
			// Skipped at design time so the designer never reads AppState.
			if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				return;
			}

			toolTip.Active = AppState.ClientOptions.ShowToolTip;
			// FontSize 2 gives 14.25 pt, 0 gives 9 pt, and any other value gives 11.25 pt.
			if (AppState.ClientOptions.FontSize == 2)
			{
				msgEditBox.Font = new Font("굴림", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 129);
			}
			else if (AppState.ClientOptions.FontSize == 0)
			{
				msgEditBox.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			}
			else
			{
				msgEditBox.Font = new Font("굴림", 11.25F, FontStyle.Regular, GraphicsUnit.Point, 129);
			}
		}

		private void UpdateReserveState()
		{
			// If neither radio button is checked, nothing changes.
			if (immediateRadio.Checked)
			{
				// Choosing immediate sending forgets any time already chosen.
				reserveTime = DateTime.MinValue;
				reserveDateLabel.Text = "";
				sendButton.BackgroundImage = ImageResources.send_bt;
			}
			else if (reserveRadio.Checked)
			{
				// Shows the date in long form, with the hour and minute on a second line.
				reserveDateLabel.Text = String.Format("{0}\r\n{1:H시 m분}", reserveTime.ToLongDateString(), reserveTime);
				sendButton.BackgroundImage = ImageResources.send_btn_reserve;
			}
		}

		private Boolean OnPopupResult(Control owner, String result, Byte[] data)
		{
			Control parent = owner ?? this;
			Boolean handled = false;
			// Posted data replaces result only when it carries one of the two keys; it is decoded
			// as ASCII.
			if (data != null)
			{
				String posted = Encoding.ASCII.GetString(data);
				if (posted.Contains("_EXCEL_SE=") || posted.Contains("_EXCEL_PE="))
				{
					result = posted;
				}
			}

			String[] parts = result.Split('&');
			String text = null;
			String imagePath = null;
			foreach (String part in parts)
			{
				// Each key is 10 characters long, so index + 10 is where its value starts. A later
				// part with the same key overwrites an earlier one.
				Int32 index = part.IndexOf("_EXCEL_SE=");
				if (index >= 0)
				{
					// Slashes at either end and trailing NUL characters are trimmed from the text.
					text = part.Substring(index + 10).Trim('/').TrimEnd('\0') ;
					handled = true;
				}
				index = part.IndexOf("_EXCEL_PE=");
				if (index >= 0)
				{
					imagePath = part.Substring(index + 10);
					handled = true;
				}
			}

			// When both are present, Yes keeps only the image, No keeps only the text, and Cancel
			// keeps neither.
			if (!String.IsNullOrEmpty(imagePath) && !String.IsNullOrEmpty(text))
			{
				DialogResult answer = MessageBox.Show(parent, "이미지와 문자가 함께 있습니다.\r\n이미지만 넣고 싶다면 '예'를 클릭하고, 문자만 넣고 싶다면 '아니오'를 클릭하세요.\n아무것도 넣고 싶지 않다면 '취소'를 클릭하세요", "이미지/문자 선택", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
				if (answer == DialogResult.Yes)
				{
					text = null;
				}
				else if (answer == DialogResult.No)
				{
					imagePath = null;
				}
				else
				{
					text = null;
					imagePath = null;
				}
			}

			if (!String.IsNullOrEmpty(text) || !String.IsNullOrEmpty(imagePath))
			{
				if (!String.IsNullOrEmpty(text))
				{
					// The text is URL-decoded twice with AppState.Ksc5601Encoding, then converted through
					// Unicode before formatting.
					text = HttpUtility.UrlDecode(text, AppState.Ksc5601Encoding);
					String decodedTwice = HttpUtility.UrlDecode(text, AppState.Ksc5601Encoding);
					Byte[] unicode = Encoding.Convert(AppState.Ksc5601Encoding, Encoding.Unicode, AppState.Ksc5601Encoding.GetBytes(decodedTwice));
					String decoded = Encoding.Unicode.GetString(unicode);
					decoded = TextFormatter.DecodePopupText(decoded);
					Invoke(new Action(delegate
					{
						if (!String.IsNullOrEmpty(decoded))
						{
							decoded = RemoveUnknownAutoReplace(decoded);
							msgEditBox.SetText(decoded);
							msgEditBox.Focus();
							msgEditBox.Select(text.Length, 0);
						}
					}));
				}

				if (!String.IsNullOrEmpty(imagePath))
				{
					// The free slot is found before downloading, so nothing is fetched when all
					// three slots are filled.
					Int32 slot = FindEmptySlot();
					if (slot < 0)
					{
						ShowImageLimitError(parent);
						return handled;
					}

					TempImage item = DownloadImageItem(imagePath);
					if (item != null)
					{
						SetImage(slot, item);
						NotifyImagesChanged(true);
					}
				}
			}

			// handled is true whenever either key appeared, even if the user chose Cancel.
			return handled;
		}

		/// <summary>
		/// Only the first character is inserted, and only for PasteAction.Insert.
		/// </summary>
		private void OnSpecialCharSelected(PasteAction action, String text)
		{
			if (action == PasteAction.Insert && !String.IsNullOrEmpty(text))
			{
				Invoke(new Action(delegate
				{
					msgEditBox.InsertChar(text[0]);
				}));
			}
		}

		/// <summary>
		/// Collects the text between each 《 and the next 》 and removes every token that matches a
		/// column's Header. Returns true if any token is left. For "Hi 《Name》 《Addr》" with only a Name
		/// column, the result is true. A stray 》 before a 《 is skipped.
		/// </summary>
		internal Boolean HasAutoReplaceTokens(String message)
		{
			List<String> tokens = new List<String>();
			String rest = message;
			while (!String.IsNullOrEmpty(rest))
			{
				Int32 open = rest.IndexOf('《');
				Int32 close = rest.IndexOf('》');
				if (open < 0 || close < 0)
				{
					break;
				}
				// A matched pair is taken as a token, and the scan continues after its closer.
				if (close > open)
				{
					try
					{
						String token = rest.Substring(open + 1, close - open - 1);
						tokens.Add(token);
						rest = rest.Substring(close + 1);
					}
					catch 
					{
						break;
					}
				}
				else if (open > 0)
				{
					try
					{
						rest = rest.Substring(open);
					}
					catch 
					{
						break;
					}
				}
				else
				{
					break;
				}
			}

			if(tokens.Count > 0)
			{
				List<ColumnInfo> columns = repository.GetColumns();
				foreach(ColumnInfo column in columns)
				{
					// Every occurrence of a known header is removed from the list, so repeated
					// placeholders for a known column do not count.
					while(tokens.Contains(column.Header))
					{
						tokens.Remove(column.Header);
					}
				}

				if (tokens.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Parses 《 》 tokens the same way as HasAutoReplaceTokens, then removes every occurrence of
		/// each unknown token together with its delimiters. For "《Addr》 at 《Addr》" with no Addr
		/// column, the result is " at ". It is used for the restored message, pasted text and popup
		/// text.
		/// </summary>
		internal String RemoveUnknownAutoReplace(String message)
		{
			String text = message;
			List<String> tokens = new List<String>();
			String rest = text;
			while (!String.IsNullOrEmpty(rest))
			{
				Int32 open = rest.IndexOf('《');
				Int32 close = rest.IndexOf('》');
				if (open < 0 || close < 0)
				{
					break;
				}
				if (close > open)
				{
					try
					{
						String token = rest.Substring(open + 1, close - open - 1);
						tokens.Add(token);
						rest = rest.Substring(close + 1);
					}
					catch
					{
						break;
					}
				}
				else if (open > 0)
				{
					try
					{
						rest = rest.Substring(open);
					}
					catch
					{
						break;
					}
				}
				else
				{
					break;
				}
			}

			if (tokens.Count > 0)
			{
				List<ColumnInfo> columns = repository.GetColumns();
				foreach (ColumnInfo column in columns)
				{
					while (tokens.Contains(column.Header))
					{
						tokens.Remove(column.Header);
					}
				}

				if (tokens.Count > 0)
				{
					foreach (String token in tokens)
					{
						String placeholder = "《" + token + "》";
						if (text.Contains(placeholder))
						{
							text = text.Replace(placeholder, "");
						}
					}

					// The notice is shown once, however many tokens were removed.
					MessageBox.Show(this, "현재 엑셀 시트에 없는 자동변환 컬럼은 제거되었습니다.", "확인", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			return text;
		}

		protected override void Dispose(Boolean disposing)
		{
			// Disposes components, which owns both tooltips.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout that creates the controls, positions them and wires their events.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.autoReplaceLabel = new Label();
			this.autoReplaceHelpButton = new Button();
			this.senderLabel = new Label();
			this.immediateRadio = new RadioButton();
			this.reserveRadio = new RadioButton();
			this.reserveDateLabel = new Label();
			this.warningTip = new ToolTip(this.components);
			this.reserveDateButton = new Button();
			this.imageEditorButton = new Button();
			this.sendButton = new Button();
			this.toolTip = new ToolTip(this.components);
			this.saveMsgCheckBox = new TextCheckBox();
			this.saveMsgButton = new Button();
			this.adMsgInsertButton = new Button();
			this.voteMsgInsertButton = new Button();
			this.senderAuthButton = new ActionButton();
			this.senderComboBox = new ColumnComboBox();
			this.autoReplaceComboBox = new ColumnComboBox();
			this.sentResultButton = new ActionButton();
			this.savedMsgButton = new ActionButton();
			this.specialCharButton = new ActionButton();
			this.sampleButton = new ActionButton();
			this.previewButton = new ActionButton();
			this.calcCostButton = new ActionButton();
			this.allDeleteButton = new IconButton();
			this.msgDeleteButton = new IconButton();
			this.pictureDeleteButton = new IconButton();
			this.msgPhonePanel = new MsgPhonePanel();
			this.msgPanel = new MsgPanel();
			this.msgEditBox = new MsgEditBox();
			this.charCountLabel = new MultiColorLabel();
			this.messageTypeLabel = new Label();
			this.msgPhonePanel.SuspendLayout();
			this.msgPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// AutoReplaceLabel
			// 
			this.autoReplaceLabel.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.autoReplaceLabel.ImageAlign = ContentAlignment.MiddleRight;
			this.autoReplaceLabel.Location = new Point(256, 83);
			this.autoReplaceLabel.Name = "AutoReplaceLabel";
			this.autoReplaceLabel.Size = new Size(57, 14);
			this.autoReplaceLabel.TabIndex = 7;
			this.autoReplaceLabel.Text = "자동변환";
			// 
			// AutoReplaceHelpBtn
			// 
			this.autoReplaceHelpButton.Cursor = Cursors.Hand;
			this.autoReplaceHelpButton.FlatAppearance.BorderSize = 0;
			this.autoReplaceHelpButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.autoReplaceHelpButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.autoReplaceHelpButton.FlatStyle = FlatStyle.Flat;
			this.autoReplaceHelpButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.autoReplaceHelpButton.Image = ImageResources.help_icon16x16;
			this.autoReplaceHelpButton.Location = new Point(314, 79);
			this.autoReplaceHelpButton.Name = "AutoReplaceHelpBtn";
			this.autoReplaceHelpButton.Size = new Size(16, 16);
			this.autoReplaceHelpButton.TabIndex = 7;
			this.toolTip.SetToolTip(this.autoReplaceHelpButton, "자동변경에 대한 도움말을 봅니다.");
			this.autoReplaceHelpButton.UseVisualStyleBackColor = true;
			this.autoReplaceHelpButton.Click += this.OnAutoReplaceHelpClick;
			// 
			// SenderLabel
			// 
			this.senderLabel.AutoSize = true;
			this.senderLabel.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.senderLabel.Location = new Point(254, 170);
			this.senderLabel.Name = "SenderLabel";
			this.senderLabel.Size = new Size(75, 12);
			this.senderLabel.TabIndex = 7;
			this.senderLabel.Text = "보내는 번호";
			// 
			// ReserveMsgRaidio1
			// 
			this.immediateRadio.AutoSize = true;
			this.immediateRadio.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.immediateRadio.Location = new Point(254, 249);
			this.immediateRadio.Name = "ReserveMsgRaidio1";
			this.immediateRadio.Size = new Size(47, 16);
			this.immediateRadio.TabIndex = 19;
			this.immediateRadio.TabStop = true;
			this.immediateRadio.Text = "즉시";
			this.toolTip.SetToolTip(this.immediateRadio, "문자를 실제 전송할 때 즉시 전송합니다.");
			this.immediateRadio.UseVisualStyleBackColor = true;
			this.immediateRadio.CheckedChanged += this.OnImmediateCheckedChanged;
			// 
			// ReserveMsgRaidio2
			// 
			this.reserveRadio.AutoSize = true;
			this.reserveRadio.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.reserveRadio.Location = new Point(314, 249);
			this.reserveRadio.Name = "ReserveMsgRaidio2";
			this.reserveRadio.Size = new Size(47, 16);
			this.reserveRadio.TabIndex = 19;
			this.reserveRadio.TabStop = true;
			this.reserveRadio.Text = "예약";
			this.toolTip.SetToolTip(this.reserveRadio, "문자를 실제 전송할 때 지정된 시간에 전송합니다. (예약전송)");
			this.reserveRadio.UseVisualStyleBackColor = true;
			this.reserveRadio.Click += this.OnReserveClick;
			// 
			// ReserveDateLabel
			// 
			this.reserveDateLabel.BackColor = Color.FromArgb(245, 245, 245);
			this.reserveDateLabel.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.reserveDateLabel.Location = new Point(254, 280);
			this.reserveDateLabel.Name = "ReserveDateLabel";
			this.reserveDateLabel.Size = new Size(172, 72);
			this.reserveDateLabel.TabIndex = 7;
			this.reserveDateLabel.Text = "즉시 전송 합니다.";
			this.reserveDateLabel.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// ReserveDateButton
			// 
			this.reserveDateButton.Cursor = Cursors.Hand;
			this.reserveDateButton.FlatAppearance.BorderSize = 0;
			this.reserveDateButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.reserveDateButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.reserveDateButton.FlatStyle = FlatStyle.Flat;
			this.reserveDateButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.reserveDateButton.Image = ImageResources.calendar_icon;
			this.reserveDateButton.Location = new Point(367, 248);
			this.reserveDateButton.Name = "ReserveDateButton";
			this.reserveDateButton.Size = new Size(20, 19);
			this.reserveDateButton.TabIndex = 14;
			this.toolTip.SetToolTip(this.reserveDateButton, "문자 전송 시간을 설정합니다.");
			this.reserveDateButton.UseVisualStyleBackColor = true;
			this.reserveDateButton.Click += this.OnReserveDateClick;
			// 
			// ImageEditorButton
			// 
			this.imageEditorButton.BackgroundImage = ImageResources.photo_bt;
			this.imageEditorButton.Cursor = Cursors.Hand;
			this.imageEditorButton.FlatAppearance.BorderSize = 0;
			this.imageEditorButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.imageEditorButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.imageEditorButton.FlatStyle = FlatStyle.Flat;
			this.imageEditorButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.imageEditorButton.Location = new Point(254, 17);
			this.imageEditorButton.Margin = new Padding(0);
			this.imageEditorButton.Name = "ImageEditorButton";
			this.imageEditorButton.Size = new Size(171, 50);
			this.imageEditorButton.TabIndex = 6;
			this.toolTip.SetToolTip(this.imageEditorButton, "사진을 불러오거나 현재의 사진을 수정합니다.");
			this.imageEditorButton.Click += this.OnImageEditorClick;
			// 
			// SendMsgButton
			// 
			this.sendButton.BackgroundImage = ImageResources.send_bt;
			this.sendButton.Cursor = Cursors.Hand;
			this.sendButton.FlatAppearance.BorderSize = 0;
			this.sendButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			this.sendButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			this.sendButton.FlatStyle = FlatStyle.Flat;
			this.sendButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.sendButton.Location = new Point(254, 411);
			this.sendButton.Margin = new Padding(0);
			this.sendButton.Name = "SendMsgButton";
			this.sendButton.Size = new Size(171, 53);
			this.sendButton.TabIndex = 6;
			this.toolTip.SetToolTip(this.sendButton, "문자를 전송합니다.");
			this.sendButton.UseVisualStyleBackColor = false;
			this.sendButton.Click += this.OnSendClick;
			// 
			// SaveMsgCheckBox
			// 
			this.saveMsgCheckBox.Checked = true;
			this.saveMsgCheckBox.CheckState = CheckState.Checked;
			this.saveMsgCheckBox.FlatStyle = FlatStyle.Flat;
			this.saveMsgCheckBox.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.saveMsgCheckBox.Location = new Point(11, 345);
			this.saveMsgCheckBox.Name = "SaveMsgCheckBox";
			this.saveMsgCheckBox.Size = new Size(50, 20);
			this.saveMsgCheckBox.TabIndex = 26;
			this.saveMsgCheckBox.Text = "기억";
			this.toolTip.SetToolTip(this.saveMsgCheckBox, "입력창의 내용을 기억하고, 다음에 보여줍니다.");
			this.saveMsgCheckBox.UseVisualStyleBackColor = true;
			this.saveMsgCheckBox.CheckedChanged += this.OnSaveMsgCheckedChanged;
			// 
			// SaveMsgButton
			// 
			this.saveMsgButton.BackColor = Color.FromArgb(140, 143, 152);
			this.saveMsgButton.Cursor = Cursors.Hand;
			this.saveMsgButton.FlatAppearance.BorderSize = 0;
			this.saveMsgButton.FlatStyle = FlatStyle.Flat;
			this.saveMsgButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.saveMsgButton.ForeColor = Color.White;
			this.saveMsgButton.Location = new Point(151, 415);
			this.saveMsgButton.Name = "SaveMsgButton";
			this.saveMsgButton.Padding = new Padding(1, 3, 0, 0);
			this.saveMsgButton.Size = new Size(66, 27);
			this.saveMsgButton.TabIndex = 22;
			this.saveMsgButton.Text = "내용저장";
			this.toolTip.SetToolTip(this.saveMsgButton, "입력창의 내용을 큐브메시지에 저장합니다.");
			this.saveMsgButton.UseVisualStyleBackColor = false;
			this.saveMsgButton.Click += this.OnSaveMsgClick;
			// 
			// AdMsgInsertButton
			// 
			this.adMsgInsertButton.BackColor = Color.FromArgb(140, 143, 152);
			this.adMsgInsertButton.Cursor = Cursors.Hand;
			this.adMsgInsertButton.FlatAppearance.BorderSize = 0;
			this.adMsgInsertButton.FlatStyle = FlatStyle.Flat;
			this.adMsgInsertButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.adMsgInsertButton.ForeColor = Color.White;
			this.adMsgInsertButton.Location = new Point(9, 415);
			this.adMsgInsertButton.Name = "AdMsgInsertButton";
			this.adMsgInsertButton.Padding = new Padding(1, 3, 0, 0);
			this.adMsgInsertButton.Size = new Size(66, 27);
			this.adMsgInsertButton.TabIndex = 20;
			this.adMsgInsertButton.Text = "광고규정";
			this.toolTip.SetToolTip(this.adMsgInsertButton, "광고 규정에 따른 문구을 입력합니다.");
			this.adMsgInsertButton.UseVisualStyleBackColor = false;
			this.adMsgInsertButton.Click += this.OnAdMsgInsertClick;
			// 
			// VoteMsgInsertButton
			// 
			this.voteMsgInsertButton.BackColor = Color.FromArgb(140, 143, 152);
			this.voteMsgInsertButton.Cursor = Cursors.Hand;
			this.voteMsgInsertButton.FlatAppearance.BorderSize = 0;
			this.voteMsgInsertButton.FlatStyle = FlatStyle.Flat;
			this.voteMsgInsertButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.voteMsgInsertButton.ForeColor = Color.White;
			this.voteMsgInsertButton.Location = new Point(80, 415);
			this.voteMsgInsertButton.Name = "VoteMsgInsertButton";
			this.voteMsgInsertButton.Padding = new Padding(1, 3, 0, 0);
			this.voteMsgInsertButton.Size = new Size(66, 27);
			this.voteMsgInsertButton.TabIndex = 21;
			this.voteMsgInsertButton.Text = "선거규정";
			this.toolTip.SetToolTip(this.voteMsgInsertButton, "선거 규정에 따른 문구를 입력합니다.");
			this.voteMsgInsertButton.UseVisualStyleBackColor = false;
			this.voteMsgInsertButton.Click += this.OnVoteMsgInsertClick;
			// 
			// SenderAuthButton
			// 
			this.senderAuthButton.BorderColor = Color.FromArgb(136, 140, 149);
			this.senderAuthButton.Cursor = Cursors.Hand;
			this.senderAuthButton.DisplayImage = null;
			this.senderAuthButton.DisplayText = "추가/인증";
			this.senderAuthButton.FlatStyle = FlatStyle.Flat;
			this.senderAuthButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.senderAuthButton.Location = new Point(354, 163);
			this.senderAuthButton.Name = "SenderAuthButton";
			this.senderAuthButton.Size = new Size(71, 25);
			this.senderAuthButton.TabIndex = 8;
			this.toolTip.SetToolTip(this.senderAuthButton, "보내는 분의 전화번호를 추가하거나 변경합니다.");
			this.senderAuthButton.UseVisualStyleBackColor = true;
			this.senderAuthButton.Click += this.OnSenderAuthClick;
			// 
			// SenderComboBox
			// 
			this.senderComboBox.BorderColor = Color.FromArgb(213, 214, 219);
			this.senderComboBox.DrawMode = DrawMode.OwnerDrawVariable;
			this.senderComboBox.DropDownHeight = 160;
			this.senderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.senderComboBox.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.senderComboBox.FormattingEnabled = true;
			this.senderComboBox.IntegralHeight = false;
			this.senderComboBox.Location = new Point(255, 196);
			this.senderComboBox.Name = "SenderComboBox";
			this.senderComboBox.Size = new Size(170, 22);
			this.senderComboBox.TabIndex = 9;
			this.toolTip.SetToolTip(this.senderComboBox, "보내는 분의 전화번호를 선택합니다.");
			// 
			// AutoReplaceComboBox
			// 
			this.autoReplaceComboBox.BorderColor = Color.FromArgb(213, 214, 219);
			this.autoReplaceComboBox.DrawMode = DrawMode.OwnerDrawVariable;
			this.autoReplaceComboBox.DropDownHeight = 160;
			this.autoReplaceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.autoReplaceComboBox.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.autoReplaceComboBox.FormattingEnabled = true;
			this.autoReplaceComboBox.IntegralHeight = false;
			this.autoReplaceComboBox.Location = new Point(255, 106);
			this.autoReplaceComboBox.Name = "AutoReplaceComboBox";
			this.autoReplaceComboBox.Size = new Size(170, 22);
			this.autoReplaceComboBox.TabIndex = 7;
			this.toolTip.SetToolTip(this.autoReplaceComboBox, "치환할 열을 선택합니다.");
			this.autoReplaceComboBox.SelectedIndexChanged += this.OnAutoReplaceSelected;
			// 
			// SentResultBtn
			// 
			this.sentResultButton.BorderColor = Color.FromArgb(136, 140, 149);
			this.sentResultButton.Cursor = Cursors.Hand;
			this.sentResultButton.DisplayImage = ImageResources.sent_icon;
			this.sentResultButton.DisplayText = "전송내역";
			this.sentResultButton.FlatStyle = FlatStyle.Flat;
			this.sentResultButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.sentResultButton.Location = new Point(328, 479);
			this.sentResultButton.Name = "SentResultBtn";
			this.sentResultButton.Size = new Size(98, 32);
			this.sentResultButton.TabIndex = 6;
			this.sentResultButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.sentResultButton, "전송한 결과를 봅니다.");
			this.sentResultButton.UseVisualStyleBackColor = true;
			this.sentResultButton.Click += this.OnSentResultClick;
			// 
			// SavedMsgBtn
			// 
			this.savedMsgButton.BorderColor = Color.FromArgb(136, 140, 149);
			this.savedMsgButton.Cursor = Cursors.Hand;
			this.savedMsgButton.DisplayImage = ImageResources.save_icon;
			this.savedMsgButton.DisplayText = "저장문자";
			this.savedMsgButton.FlatStyle = FlatStyle.Flat;
			this.savedMsgButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.savedMsgButton.Location = new Point(224, 479);
			this.savedMsgButton.Name = "SavedMsgBtn";
			this.savedMsgButton.Size = new Size(98, 32);
			this.savedMsgButton.TabIndex = 6;
			this.savedMsgButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.savedMsgButton, "큐브메시지에 저장한 문자/그림을 보여줍니다.");
			this.savedMsgButton.UseVisualStyleBackColor = true;
			this.savedMsgButton.Click += this.OnSavedMsgClick;
			// 
			// SpecialCharBtn
			// 
			this.specialCharButton.BorderColor = Color.FromArgb(136, 140, 149);
			this.specialCharButton.Cursor = Cursors.Hand;
			this.specialCharButton.DisplayImage = ImageResources.symbol_icon;
			this.specialCharButton.DisplayText = "특수문자";
			this.specialCharButton.FlatStyle = FlatStyle.Flat;
			this.specialCharButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.specialCharButton.Location = new Point(121, 479);
			this.specialCharButton.Name = "SpecialCharBtn";
			this.specialCharButton.Size = new Size(98, 32);
			this.specialCharButton.TabIndex = 6;
			this.specialCharButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.specialCharButton, "특수문자를 선택하고 입력합니다.");
			this.specialCharButton.UseVisualStyleBackColor = true;
			this.specialCharButton.Click += this.OnSpecialCharClick;
			// 
			// GoodMsgBtn
			// 
			this.sampleButton.BorderColor = Color.FromArgb(136, 140, 149);
			this.sampleButton.Cursor = Cursors.Hand;
			this.sampleButton.DisplayImage = ImageResources.sample_icon;
			this.sampleButton.DisplayText = "문자샘플";
			this.sampleButton.FlatStyle = FlatStyle.Flat;
			this.sampleButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.sampleButton.Location = new Point(15, 479);
			this.sampleButton.Name = "GoodMsgBtn";
			this.sampleButton.Size = new Size(98, 32);
			this.sampleButton.TabIndex = 6;
			this.sampleButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.sampleButton, "큐브메시지에서 추천하는 문자나 그림을 표기합니다.");
			this.sampleButton.UseVisualStyleBackColor = true;
			this.sampleButton.Click += this.OnSampleClick;
			// 
			// PreviewBtn
			// 
			this.previewButton.BorderColor = Color.FromArgb(136, 140, 149);
			this.previewButton.Cursor = Cursors.Hand;
			this.previewButton.DisplayImage = ImageResources.search_bt_icon;
			this.previewButton.DisplayText = "미리보기";
			this.previewButton.FlatStyle = FlatStyle.Flat;
			this.previewButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.previewButton.Location = new Point(342, 370);
			this.previewButton.Name = "PreviewBtn";
			this.previewButton.Size = new Size(84, 32);
			this.previewButton.TabIndex = 6;
			this.previewButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.previewButton, "미리보기 창을 열거나 닫습니다.");
			this.previewButton.UseVisualStyleBackColor = true;
			this.previewButton.Click += this.OnPreviewClick;
			// 
			// CalcMsgMoneyButton
			// 
			this.calcCostButton.BorderColor = Color.FromArgb(136, 140, 149);
			this.calcCostButton.Cursor = Cursors.Hand;
			this.calcCostButton.DisplayImage = ImageResources.sum_icon;
			this.calcCostButton.DisplayText = "금액계산";
			this.calcCostButton.FlatStyle = FlatStyle.Flat;
			this.calcCostButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.calcCostButton.Location = new Point(255, 370);
			this.calcCostButton.Name = "CalcMsgMoneyButton";
			this.calcCostButton.Size = new Size(84, 32);
			this.calcCostButton.TabIndex = 6;
			this.calcCostButton.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.toolTip.SetToolTip(this.calcCostButton, "전송하기 전에 필요한 금액과 정보를 보여줍니다.");
			this.calcCostButton.UseVisualStyleBackColor = true;
			this.calcCostButton.Click += this.OnCalcCostClick;
			// 
			// AllDeleteButton
			// 
			this.allDeleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.allDeleteButton.BackColor = Color.FromArgb(140, 143, 152);
			this.allDeleteButton.Cursor = Cursors.Hand;
			this.allDeleteButton.FlatAppearance.BorderSize = 0;
			this.allDeleteButton.FlatStyle = FlatStyle.Flat;
			this.allDeleteButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.allDeleteButton.ForeColor = Color.White;
			this.allDeleteButton.IconImage = null;
			this.allDeleteButton.Location = new Point(76, 9);
			this.allDeleteButton.Name = "AllDeleteButton";
			this.allDeleteButton.Shift = new Point(0, 0);
			this.allDeleteButton.Size = new Size(44, 21);
			this.allDeleteButton.TabIndex = 23;
			this.allDeleteButton.Text = "Ⅹ전체";
			this.toolTip.SetToolTip(this.allDeleteButton, "입력창의 문자와 사진을 모두 지웁니다.");
			this.allDeleteButton.UseVisualStyleBackColor = false;
			this.allDeleteButton.Click += this.OnAllDeleteClick;
			// 
			// MsgDeleteButton
			// 
			this.msgDeleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.msgDeleteButton.BackColor = Color.FromArgb(140, 143, 152);
			this.msgDeleteButton.Cursor = Cursors.Hand;
			this.msgDeleteButton.FlatAppearance.BorderSize = 0;
			this.msgDeleteButton.FlatStyle = FlatStyle.Flat;
			this.msgDeleteButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.msgDeleteButton.ForeColor = Color.White;
			this.msgDeleteButton.IconImage = null;
			this.msgDeleteButton.Location = new Point(173, 9);
			this.msgDeleteButton.Name = "MsgDeleteButton";
			this.msgDeleteButton.Shift = new Point(-1, 0);
			this.msgDeleteButton.Size = new Size(44, 21);
			this.msgDeleteButton.TabIndex = 23;
			this.msgDeleteButton.Text = "Ⅹ글자";
			this.toolTip.SetToolTip(this.msgDeleteButton, "입력창의 내용을 모두 지웁니다.");
			this.msgDeleteButton.UseVisualStyleBackColor = false;
			this.msgDeleteButton.Click += this.OnMsgDeleteClick;
			// 
			// PictureDeleteButton
			// 
			this.pictureDeleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.pictureDeleteButton.BackColor = Color.FromArgb(140, 143, 152);
			this.pictureDeleteButton.Cursor = Cursors.Hand;
			this.pictureDeleteButton.FlatAppearance.BorderSize = 0;
			this.pictureDeleteButton.FlatStyle = FlatStyle.Flat;
			this.pictureDeleteButton.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.pictureDeleteButton.ForeColor = Color.White;
			this.pictureDeleteButton.IconImage = null;
			this.pictureDeleteButton.Location = new Point(124, 9);
			this.pictureDeleteButton.Name = "PictureDeleteButton";
			this.pictureDeleteButton.Shift = new Point(0, 0);
			this.pictureDeleteButton.Size = new Size(44, 21);
			this.pictureDeleteButton.TabIndex = 24;
			this.pictureDeleteButton.Text = "Ⅹ그림";
			this.toolTip.SetToolTip(this.pictureDeleteButton, "사진을 모두 지웁니다.");
			this.pictureDeleteButton.UseVisualStyleBackColor = false;
			this.pictureDeleteButton.Click += this.OnPictureDeleteClick;
			// 
			// MsgPhonePanel
			// 
			this.msgPhonePanel.Controls.Add(this.msgPanel);
			this.msgPhonePanel.Controls.Add(this.saveMsgButton);
			this.msgPhonePanel.Controls.Add(this.allDeleteButton);
			this.msgPhonePanel.Controls.Add(this.msgDeleteButton);
			this.msgPhonePanel.Controls.Add(this.pictureDeleteButton);
			this.msgPhonePanel.Controls.Add(this.messageTypeLabel);
			this.msgPhonePanel.Controls.Add(this.adMsgInsertButton);
			this.msgPhonePanel.Controls.Add(this.voteMsgInsertButton);
			this.msgPhonePanel.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.msgPhonePanel.Location = new Point(15, 17);
			this.msgPhonePanel.Margin = new Padding(0);
			this.msgPhonePanel.Name = "MsgPhonePanel";
			this.msgPhonePanel.Size = new Size(226, 452);
			this.msgPhonePanel.TabIndex = 18;
			// 
			// MsgPanel
			// 
			this.msgPanel.BackColor = Color.White;
			this.msgPanel.Controls.Add(this.msgEditBox);
			this.msgPanel.Controls.Add(this.charCountLabel);
			this.msgPanel.Controls.Add(this.saveMsgCheckBox);
			this.msgPanel.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.msgPanel.Location = new Point(9, 38);
			this.msgPanel.Name = "MsgPanel";
			this.msgPanel.Size = new Size(208, 371);
			this.msgPanel.TabIndex = 25;
			// 
			// MsgEditTextBox
			// 
			this.msgEditBox.AllowDrop = true;
			this.msgEditBox.Anchor = AnchorStyles.None;
			this.msgEditBox.BackColor = Color.White;
			this.msgEditBox.BorderStyle = BorderStyle.None;
			this.msgEditBox.CausesValidation = false;
			this.msgEditBox.DetectUrls = false;
			this.msgEditBox.DropEvent = null;
			this.msgEditBox.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.msgEditBox.ImeMode = ImeMode.Hangul;
			this.msgEditBox.Location = new Point(1, 1);
			this.msgEditBox.Margin = new Padding(0);
			this.msgEditBox.Name = "MsgEditTextBox";
			this.msgEditBox.PasteImageEvent = null;
			this.msgEditBox.PasteTextEvent = null;
			this.msgEditBox.PasteUrlEvent = null;
			this.msgEditBox.Size = new Size(206, 339);
			this.msgEditBox.TabIndex = 28;
			this.msgEditBox.Text = "";
			this.msgEditBox.TextChanged += this.OnTextChanged;
			// 
			// MsgCharCountLabel
			// 
			this.charCountLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.charCountLabel.BackColor = Color.Transparent;
			this.charCountLabel.Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
			this.charCountLabel.Location = new Point(128, 349);
			this.charCountLabel.Name = "MsgCharCountLabel";
			this.charCountLabel.Size = new Size(75, 16);
			this.charCountLabel.TabIndex = 27;
			this.charCountLabel.TextAlign = ContentAlignment.MiddleRight;
			// 
			// MunjaStateLabel
			// 
			this.messageTypeLabel.BackColor = Color.Transparent;
			this.messageTypeLabel.Font = new Font("굴림", 9F, FontStyle.Bold, GraphicsUnit.Point, 129);
			this.messageTypeLabel.ForeColor = Color.FromArgb(255, 246, 189);
			this.messageTypeLabel.Location = new Point(36, 13);
			this.messageTypeLabel.Name = "MunjaStateLabel";
			this.messageTypeLabel.Size = new Size(40, 16);
			this.messageTypeLabel.TabIndex = 19;
			this.messageTypeLabel.Text = "단문";
			this.messageTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// MainTabMain
			// 
			this.BackColor = Color.White;
			this.Controls.Add(this.reserveRadio);
			this.Controls.Add(this.immediateRadio);
			this.Controls.Add(this.msgPhonePanel);
			this.Controls.Add(this.reserveDateButton);
			this.Controls.Add(this.senderAuthButton);
			this.Controls.Add(this.senderComboBox);
			this.Controls.Add(this.autoReplaceLabel);
			this.Controls.Add(this.autoReplaceHelpButton);
			this.Controls.Add(this.autoReplaceComboBox);
			this.Controls.Add(this.reserveDateLabel);
			this.Controls.Add(this.senderLabel);
			this.Controls.Add(this.imageEditorButton);
			this.Controls.Add(this.sendButton);
			this.Controls.Add(this.sentResultButton);
			this.Controls.Add(this.savedMsgButton);
			this.Controls.Add(this.specialCharButton);
			this.Controls.Add(this.sampleButton);
			this.Controls.Add(this.previewButton);
			this.Controls.Add(this.calcCostButton);
			this.Padding = new Padding(2);
			this.Size = new Size(473, 526);
			this.Text = "MainTabMain";
			this.msgPhonePanel.ResumeLayout(false);
			this.msgPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Background worker that drains textQueue until CompleteAdding has been called and no
		/// snapshot is left. Each snapshot is formatted
		/// and cached in currentText, then gets only the light check (checkEnabled false: byte
		/// count and type label). When 500 ms pass with no new snapshot after a change, the full
		/// character and placeholder check runs once. So while someone types steadily, warnings
		/// wait for a half-second pause. Any exception ends the loop for good.
		/// </summary>
		private void ProcessTextQueue()
		{
			String pending = null;
			while (!textQueue.IsCompleted)
			{
				try
				{
					// The 500 ms timeout doubles as the idle timer: a timeout while pending is set
					// triggers the full check.
					if (textQueue.TryTake(out String queued, 500))
					{
						// Snapshots that the editor reports as stale are skipped without touching
						// pending.
						if (msgEditBox.IsStale(queued))
						{
							continue;
						}

						pending = queued;
						String formatted = TextFormatter.NormalizeLineBreaks(pending);
						formatted = TextFormatter.RemoveUnprintable(formatted);

						// pending is already set at this point, so an unchanged text still leads
						// to a full check on the next timeout, but it gets no light check and no
						// MenuAction.Exit now.
						if (currentText == formatted)
						{
							continue;
						}
						lock (textLock)
						{
							currentText = formatted;
						}
						CheckCharacters(false);
						// Listeners get MenuAction.Exit after each change and again after the full
						// check.
						menuActionHandler?.Invoke(MenuAction.Exit, null);
					}
					else if (pending != null)
					{
						CheckCharacters();
						menuActionHandler?.Invoke(MenuAction.Exit, null);
						pending = null;
					}
				}
				catch
				{
					break;
				}
			}
		}

		private void OnSendHistoryClosed()
		{
			sendHistoryWindow = null;
		}

		private void OnSpecialCharFormClosed()
		{
			// The recent characters go to the client options, and the page is kept for the next
			// open.
			AppState.ClientOptions.RecentSpecialChars = specialCharForm.GetRecentChars();
			specialCharPage = specialCharForm.CurrentPage;
			specialCharForm = null;
		}

		private void OnSavedMessagesClosed()
		{
			savedMessageWindow = null;
		}

		private void OnSampleClosed()
		{
			sampleWindow = null;
		}

		private void RefreshAfterImage()
		{
			// The full check refreshes the type label, so a first picture switches it to the
			// picture type.
			CheckCharacters();
			UpdateLayout();
		}

		/// <summary>
		/// Only numbers accepted by PhoneNormalizer.TryNormalize are listed. The lowest Priority is
		/// preselected and ties keep the first. With priorities 3, 1, 1, the second entry is
		/// chosen. Priorities of 999 or more are never preselected, so index 0 is used.
		/// </summary>
		private void LoadSenderPhones()
		{
			// Clearing the items also removes the selection, so the previous choice is not kept
			// across reloads.
			senderComboBox.Items.Clear();
			Int32 selected = -1;
			Int32 priority = 999;
			foreach (FavoritePhoneInfo info in AppState.FavoritePhones.Phones)
			{
				String phone = info.Phone;
				// TryNormalize may rewrite phone through ref, and the list shows the rewritten
				// value.
				if (PhoneNormalizer.TryNormalize(ref phone))
				{
					Int32 index = senderComboBox.Items.Add(new PhoneEntry(phone, info.Name));
					if (priority > info.Priority)
					{
						priority = info.Priority;
						selected = index;
					}
				}
			}

			if (senderComboBox.Items.Count > 0)
			{
				if (selected < 0)
				{
					senderComboBox.SelectedIndex = 0;
				}
				else
				{
					senderComboBox.SelectedIndex = selected;
				}
			}
		}
	}
}
