/*
 * Borderless modal dialog that gathers an error report: the reporter's id and phone, optional free
 * text, a log flag that starts checked, and an optional image taken from the clipboard or a file.
 * Load closes the form at once when AppState says no more reports are allowed. Otherwise it fills
 * in the id and phone from the signed-in user, or failing that from the first favorite phone. The
 * text-changed handlers only show tooltips, while OkButton_Click repeats the same checks,
 * normalizes the phone and, on success, copies the values into the public fields for the caller.
 * The attached image lives in a file whose path the form tracks, and ClearAttachedImage disposes
 * the preview and deletes that file whenever an attachment is replaced, removed or unchecked, or
 * the dialog is cancelled.
 */
namespace App.Responses
{
	public class ErrorReportForm : App.Client.ScalableForm
	{
		/// <summary>
		/// The public fields are what the caller reads after an OK result; reporterId,
		/// reporterPhone and includeLog are assigned only at the end of a fully validated OK click.
		/// </summary>
		public string reporterId;

		public string reporterPhone;

		/// <summary>
		/// Reset to empty on every OK click and filled only when the free-text checkbox is checked,
		/// so text typed and then unchecked is not reported.
		/// </summary>
		public string errorContent;

		/// <summary>
		/// Path of the attachment file; ClearAttachedImage deletes that file and nulls this, so a
		/// non-null value after OK points to a file the form has not deleted.
		/// </summary>
		public string attachedImagePath;

		public bool includeLog;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TextBox errorContentTextBox;

		private System.Windows.Forms.CheckBox includeLogCheckBox;

		private System.Windows.Forms.Button okButton;

		private System.Windows.Forms.Button cancelButton;

		private System.Windows.Forms.Label idLabel;

		private System.Windows.Forms.TextBox idTextBox;

		private System.Windows.Forms.Label phoneLabel;

		private System.Windows.Forms.TextBox phoneTextBox;

		private System.Windows.Forms.Button attachImageButton;

		private System.Windows.Forms.PictureBox attachedImageBox;

		private System.Windows.Forms.Button deleteAttachButton;

		private System.Windows.Forms.CheckBox inputErrorCheckBox;

		private System.Windows.Forms.CheckBox attachImageCheckBox;

		private System.Windows.Forms.ToolTip toolTip;

		public ErrorReportForm()
		{
			this.InitializeComponent();
			// The close button sits 30 pixels in from the right edge inside the 30-pixel band
			// OnPaint draws; with the 501-pixel client width it lands at x 471.
			base.Controls.Add(new App.Client.CloseButton
			{
				Location = new System.Drawing.Point(base.ClientRectangle.Width - 30, 8)
			});
			// Tooltip delays are in milliseconds; the validation handlers call Show with their own
			// 2000 ms duration and toggle Active to hide earlier messages.
			this.toolTip.AutoPopDelay = 5000;
			this.toolTip.InitialDelay = 1000;
			this.toolTip.ReshowDelay = 500;
			this.toolTip.ShowAlways = false;
			// Both optional checkboxes start unchecked, so this first pass hides the free-text box
			// and the attachment controls.
			this.UpdateLayout();
			this.SetAttachButtonsState(true);
			this.RefreshDpi();
		}

		public void ClearAttachedImage()
		{
			// The preview must be disposed before the delete below, because an image from
			// Image.FromFile keeps its file locked and the delete would then throw into the empty
			// catch.
			try
			{
				System.Drawing.Image image = this.attachedImageBox.Image;
				if (image != null)
				{
					image.Dispose();
					this.attachedImageBox.Image = null;
				}
			}
			catch
			{
			}
			if (!string.IsNullOrEmpty(this.attachedImagePath) && System.IO.File.Exists(this.attachedImagePath))
			{
				try
				{
					System.IO.File.Delete(this.attachedImagePath);
				}
				catch
				{
				}
			}
			// Cleared even when deletion failed, so the form stops tracking the file either way.
			this.attachedImagePath = null;
		}

		private void ErrorReportForm_Load(object sender, System.EventArgs e)
		{
			// When reporting is not allowed, the form sets Cancel and closes from inside Load, so
			// the caller gets Cancel and the user never gets to edit the fields.
			if (!App.Client.AppState.CanReportError())
			{
				System.Windows.Forms.MessageBox.Show("이미 오류 보고를 하였습니다.\r\n오류 보고는 하루 3회만 가능합니다.", "오류보고", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				base.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				base.Close();
				return;
			}
			if (App.Client.AppState.User != null && !string.IsNullOrEmpty(App.Client.AppState.User.UserID))
			{
				this.idTextBox.Text = App.Client.AppState.User.UserID;
				// A known user id is shown disabled so it cannot be edited.
				this.idTextBox.Enabled = false;
			}
			if (App.Client.AppState.User != null && !string.IsNullOrEmpty(App.Client.AppState.User.PhoneNumber))
			{
				this.phoneTextBox.Text = App.Client.AppState.User.PhoneNumber;
				// Returning here means the favorite-phone fallback is used only when the user has
				// no phone number.
				return;
			}
			if (App.Client.AppState.FavoritePhones != null && App.Client.AppState.FavoritePhones.Phones != null && App.Client.AppState.FavoritePhones.Phones.Count > 0)
			{
				this.phoneTextBox.Text = App.Client.AppState.FavoritePhones.Phones[0].Phone;
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint(e);
			using (System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(117, 143, 201)))
			{
				// A 30-pixel band across the top takes the place of a title bar, since
				// InitializeComponent sets FormBorderStyle to None.
				e.Graphics.FillRectangle(solidBrush, new System.Drawing.RectangleF(0f, 0f, (float)base.ClientRectangle.Width, 30f));
			}
			int y = 30;
			using (System.Drawing.Font font = new System.Drawing.Font("굴림", 9f, System.Drawing.FontStyle.Bold))
			{
				System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(this.Text, font, new System.Drawing.Size(System.Int32.MaxValue, System.Int32.MaxValue), System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.SingleLine);
				// Centers the caption vertically in the band: for a measured height of 12, the top
				// is (30 - 12) / 2 = 9.
				System.Windows.Forms.TextRenderer.DrawText(e.Graphics, this.Text, font, new System.Drawing.Point(10, (y - size.Height) / 2), System.Drawing.Color.White);
			}
			System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, base.ClientRectangle, System.Drawing.Color.FromArgb(117, 143, 201), System.Windows.Forms.ButtonBorderStyle.Solid);
		}

		/// <summary>
		/// The dialog closes with OK only when every check passes: the result is set at the end,
		/// since Mono closes a modal form as soon as a button's DialogResult sets it. Every early
		/// return below leaves it None, so the form stays open for correction.
		/// </summary>
		private void OkButton_Click(object sender, System.EventArgs e)
		{
			if (System.String.IsNullOrWhiteSpace(this.idTextBox.Text))
			{
				System.Windows.Forms.MessageBox.Show(this, "문자나라 아이디를 입력해 주세요.");
				base.DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}
			// Trimming happens only here, after the whitespace check, so ValidateId sees no outer
			// spaces; the live TextChanged check uses untrimmed text and can flag a space that
			// this path accepts.
			string id = this.idTextBox.Text ?? string.Empty;
			id = id.Trim();
			// ValidateId returns 0 when valid, 1 when longer than 13 characters and 2 for a
			// disallowed character; the length test wins when both apply.
			int idError = this.ValidateId(id);
			if (idError == 1)
			{
				System.Windows.Forms.MessageBox.Show(this, "문자나라 아이디가 너무 깁니다.");
				base.DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}
			if (idError == 2)
			{
				System.Windows.Forms.MessageBox.Show(this, "문자나라 아이디에 포함될 수 없는 문자가 있습니다.");
				base.DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}
			string phone = this.phoneTextBox.Text ?? string.Empty;
			phone = phone.Trim();
			if (System.String.IsNullOrWhiteSpace(phone))
			{
				System.Windows.Forms.MessageBox.Show(this, "연락처를 입력해 주세요.");
				base.DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}
			// When TryNormalize rejects the number, an eight-character all-digit value beginning
			// with 1, such as 12345678, is still accepted; the leading 1 means Int32.TryParse
			// followed by ToString gives back the same digits.
			if (!App.Client.PhoneUtil.TryNormalize(ref phone, true, true))
			{
				bool accepted = false;
				int parsed;
				if (phone.Length == 8 && phone.StartsWith("1") && System.Int32.TryParse(phone, out parsed))
				{
					phone = parsed.ToString();
					accepted = true;
				}
				if (!accepted)
				{
					System.Windows.Forms.MessageBox.Show(this, "잘못된 전화번호입니다.");
					base.DialogResult = System.Windows.Forms.DialogResult.None;
					return;
				}
			}
			// Writes the normalized or accepted number back so the box shows exactly what will be
			// reported.
			this.phoneTextBox.Text = phone;
			this.errorContent = System.String.Empty;
			if (this.inputErrorCheckBox.Checked)
			{
				string content = this.errorContentTextBox.Text;
				if (!System.String.IsNullOrEmpty(content))
				{
					content = content.Trim();
					// The limit is 1000 bytes in the app's KSC5601 encoding, not 1000 characters,
					// so how many characters fit depends on how many bytes each one takes.
					if (App.Client.AppState.Ksc5601Encoding.GetBytes(content).Length > 1000)
					{
						System.Windows.Forms.MessageBox.Show(this, "오류 내용을 한글 기준 500자 이내로 제한해 주세요.");
						base.DialogResult = System.Windows.Forms.DialogResult.None;
						return;
					}
				}
				this.errorContent = content;
			}
			// An unchecked attach box discards any attached image and deletes its file before the
			// emptiness test below.
			if (!this.attachImageCheckBox.Checked)
			{
				this.ClearAttachedImage();
			}
			// At least one of free text, the log flag or an image is required; because the log box
			// starts checked, the default state passes this test.
			if (System.String.IsNullOrWhiteSpace(this.errorContent) && !this.includeLogCheckBox.Checked && System.String.IsNullOrEmpty(this.attachedImagePath))
			{
				System.Windows.Forms.MessageBox.Show(this, "오류를 보고할 항목이 없습니다.\r\n내용을 작성하시거나 로그 포함 또는 이미지를 첨부하시기 바랍니다.");
				base.DialogResult = System.Windows.Forms.DialogResult.None;
				return;
			}
			this.reporterId = id;
			this.reporterPhone = phone;
			this.includeLog = this.includeLogCheckBox.Checked;
			base.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			// The designer gives this button a DialogResult of Cancel, which closes the dialog;
			// this handler only removes the attachment file first.
			this.ClearAttachedImage();
		}

		private void ErrorReportForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// The borderless form has no caption to drag, so a left press on the form surface
				// passes the window handle to WindowDragger.StartDrag.
				App.Client.WindowDragger.StartDrag(this.Handle);
			}
		}

		private void IdTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Runs on the raw, untrimmed text at every change; a valid id deactivates the tooltip
			// to hide any earlier warning.
			int idError = this.ValidateId(this.idTextBox.Text);
			if (idError == 1)
			{
				this.toolTip.Active = true;
				this.toolTip.Show("문자나라 아이디가 너무 깁니다.", this.idTextBox, 0, this.idTextBox.Height, 2000);
				return;
			}
			if (idError == 2)
			{
				this.toolTip.Active = true;
				this.toolTip.Show("문자나라 아이디에 포함될 수 없는 문자가 있습니다.", this.idTextBox, 0, this.idTextBox.Height, 2000);
				return;
			}
			this.toolTip.Active = false;
		}

		private int ValidateId(string id)
		{
			// Length is counted in UTF-16 characters: 13 passes, while 14 returns 1 before any
			// character is examined.
			if (id.Length > 13)
			{
				return 1;
			}
			bool valid = true;
			for (int i = 0; i < id.Length; i++)
			{
				switch (id[i])
				{
				case '-':
				case '.':
				case '_':
					continue;
				}
				// Apart from the three punctuation marks, only ASCII digits and letters pass, so
				// Hangul or a space gives result 2.
				if ((id[i] < '0' || '9' < id[i]) && (id[i] < 'A' || 'Z' < id[i]) && (id[i] < 'a' || 'z' < id[i]))
				{
					valid = false;
				}
			}
			if (!valid)
			{
				return 2;
			}
			return 0;
		}

		private void PhoneTextBox_TextChanged(object sender, System.EventArgs e)
		{
			string text = this.phoneTextBox.Text;
			// Passes false as the third argument where the OK click passes true, and keeps the
			// normalized text local, so typing never rewrites the box.
			if (!App.Client.PhoneUtil.TryNormalize(ref text, true, false))
			{
				bool accepted = false;
				int parsed;
				if (text.Length == 8 && text.StartsWith("1") && System.Int32.TryParse(text, out parsed))
				{
					text = parsed.ToString();
					accepted = true;
				}
				if (!accepted)
				{
					this.toolTip.Active = true;
					this.toolTip.Show("잘못된 전화번호입니다.", this.phoneTextBox, 0, this.phoneTextBox.Height, 2000);
					return;
				}
				this.toolTip.Active = false;
				return;
			}
			this.toolTip.Active = false;
		}

		private void ErrorContentTextBox_TextChanged(object sender, System.EventArgs e)
		{
			string text = this.errorContentTextBox.Text;
			if (!System.String.IsNullOrEmpty(text))
			{
				text = text.Trim();
				// Same 1000-byte rule as the OK click, but this handler never deactivates the
				// tooltip; it only warns and relies on the tooltip's timeout.
				if (App.Client.AppState.Ksc5601Encoding.GetBytes(text).Length > 1000)
				{
					this.toolTip.Active = true;
					this.toolTip.Show("오류 내용을 한글 기준 500자 이내로 제한해 주세요.", this.errorContentTextBox, 0, this.errorContentTextBox.Height, 2000);
				}
			}
		}

		private void AttachImageButton_Click(object sender, System.EventArgs e)
		{
			// Clearing first deletes the previous attachment file, so the form tracks at most one
			// file at a time.
			this.ClearAttachedImage();
			if (System.Windows.Forms.Clipboard.ContainsImage())
			{
				System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();
				// If the user declines the clipboard image, it is disposed below and the file
				// dialog opens instead.
				if (image != null && System.Windows.Forms.MessageBox.Show("클립보드에 캡쳐된 이미지가 있습니다.\n클립보드에서 이미지를 가져오시겠습니까?", "클립보드 이미지 첨부", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
				{
					App.Client.TempImage m = App.Client.ImageUtil.SaveToTempFileCompact(image, false);
					if (m == null)
					{
						image.Dispose();
						System.Windows.Forms.MessageBox.Show("클립보드의 이미지를 가져오는 데 실패하였습니다.", "이미지 첨부 오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
						return;
					}
					this.attachedImagePath = m.Path;
					this.attachedImageBox.Enabled = true;
					// The preview shows the clipboard bitmap itself rather than a load of the
					// saved file, so the picture box does not hold that file open.
					this.attachedImageBox.Image = image;
					this.SetAttachButtonsState(false);
					return;
				}
				image?.Dispose();
			}
			using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
			{
				openFileDialog.Title = "이미지 열기";
				openFileDialog.Filter = App.Client.ImageUtil.GetImageFileFilter();
				openFileDialog.RestoreDirectory = true;
				openFileDialog.Multiselect = false;
				if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					try
					{
						App.Client.TempImage tempImage = App.Client.ImageUtil.LoadAsTempFileLarge(openFileDialog.FileName, false);
						if (tempImage != null)
						{
							this.attachedImagePath = tempImage.Path;
							this.attachedImageBox.Enabled = true;
							// The preview is loaded from the saved copy, which keeps that file
							// locked until ClearAttachedImage disposes the image.
							this.attachedImageBox.Image = System.Drawing.Image.FromFile(this.attachedImagePath);
							this.SetAttachButtonsState(false);
						}
						else
						{
							System.Windows.Forms.MessageBox.Show("이미지 첨부에 실패하였습니다.\n이미지를 처리할 수 없습니다.", "이미지 첨부 오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
						}
						return;
					}
					catch
					{
						// Any exception from loading or previewing lands here with a generic
						// failure message.
						System.Windows.Forms.MessageBox.Show("이미지 첨부에 실패하였습니다.\n올바른 이미지 인지 확인해 보시기 바랍니다.", "이미지 첨부 오류", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
						return;
					}
				}
			}
		}

		private void DeleteAttachButton_Click(object sender, System.EventArgs e)
		{
			this.ClearAttachedImage();
			this.attachedImagePath = null;
			this.attachedImageBox.Enabled = false;
			this.SetAttachButtonsState(true);
		}

		/// <summary>
		/// Exactly one of the attach and remove buttons is enabled, which limits the form to a
		/// single attachment.
		/// </summary>
		private void SetAttachButtonsState(bool canAttach)
		{
			if (canAttach)
			{
				this.attachImageButton.Enabled = true;
				this.deleteAttachButton.Enabled = false;
				return;
			}
			this.attachImageButton.Enabled = false;
			this.deleteAttachButton.Enabled = true;
		}

		private void InputErrorCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.UpdateLayout();
		}

		private void AttachImageCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.UpdateLayout();
		}

		private void UpdateLayout()
		{
			// Stacks the optional sections below the log checkbox; with designer sizes, 82 + 16 =
			// 98, plus 16 + 5 for the free-text checkbox gives 119, and showing the text box adds
			// 118 + 5 for 242, where the attach checkbox goes.
			int top = this.includeLogCheckBox.Location.Y + this.includeLogCheckBox.Height;
			top += this.inputErrorCheckBox.Height + 5;
			if (this.inputErrorCheckBox.Checked)
			{
				this.errorContentTextBox.Visible = true;
				top += this.errorContentTextBox.Height + 5;
			}
			else
			{
				this.errorContentTextBox.Visible = false;
			}
			this.attachImageCheckBox.Location = new System.Drawing.Point(this.attachImageCheckBox.Location.X, top);
			top += this.attachImageCheckBox.Height + 5;
			// When shown, the attach button sits 5 pixels below the checkbox and the remove button
			// 7 below that, and the preview aligns with the attach button's top; from 242 that
			// gives 263 and 263 + 26 + 7 = 296.
			if (this.attachImageCheckBox.Checked)
			{
				this.attachImageButton.Location = new System.Drawing.Point(this.attachImageButton.Location.X, top);
				this.attachImageButton.Visible = true;
				top += this.attachImageButton.Height + 7;
				this.deleteAttachButton.Location = new System.Drawing.Point(this.deleteAttachButton.Location.X, top);
				this.deleteAttachButton.Visible = true;
				this.attachedImageBox.Location = new System.Drawing.Point(this.attachedImageBox.Location.X, this.attachImageButton.Location.Y);
				this.attachedImageBox.Visible = true;
				return;
			}
			this.attachImageButton.Visible = false;
			this.deleteAttachButton.Visible = false;
			this.attachedImageBox.Visible = false;
		}

		private void ErrorReportForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Only the cancel button gets a DialogResult here, so closing with OK is left to
		/// OkButton_Click; the log checkbox starts checked, and the borderless style is why OnPaint
		/// draws a band and MouseDown starts a drag.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.errorContentTextBox = new System.Windows.Forms.TextBox();
			this.includeLogCheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.idLabel = new System.Windows.Forms.Label();
			this.idTextBox = new System.Windows.Forms.TextBox();
			this.phoneLabel = new System.Windows.Forms.Label();
			this.phoneTextBox = new System.Windows.Forms.TextBox();
			this.attachImageButton = new System.Windows.Forms.Button();
			this.attachedImageBox = new System.Windows.Forms.PictureBox();
			this.deleteAttachButton = new System.Windows.Forms.Button();
			this.inputErrorCheckBox = new System.Windows.Forms.CheckBox();
			this.attachImageCheckBox = new System.Windows.Forms.CheckBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)this.attachedImageBox).BeginInit();
			base.SuspendLayout();
			this.errorContentTextBox.Location = new System.Drawing.Point(24, 126);
			this.errorContentTextBox.Multiline = true;
			this.errorContentTextBox.Name = "ErrorContenTextBox";
			this.errorContentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.errorContentTextBox.Size = new System.Drawing.Size(459, 118);
			this.errorContentTextBox.TabIndex = 6;
			this.errorContentTextBox.TextChanged += new System.EventHandler(this.ErrorContentTextBox_TextChanged);
			this.includeLogCheckBox.AutoSize = true;
			this.includeLogCheckBox.Checked = true;
			this.includeLogCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.includeLogCheckBox.Location = new System.Drawing.Point(23, 82);
			this.includeLogCheckBox.Name = "IncludeLogCheckBox";
			this.includeLogCheckBox.Size = new System.Drawing.Size(156, 16);
			this.includeLogCheckBox.TabIndex = 4;
			this.includeLogCheckBox.Text = "로그 파일을 첨부합니다.";
			this.includeLogCheckBox.UseVisualStyleBackColor = true;
			this.okButton.BackColor = System.Drawing.Color.White;
			this.okButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.okButton.Location = new System.Drawing.Point(294, 334);
			this.okButton.Name = "OKBtn";
			this.okButton.Size = new System.Drawing.Size(115, 30);
			this.okButton.TabIndex = 10;
			this.okButton.Text = "오류 보고";
			this.okButton.UseVisualStyleBackColor = false;
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			this.cancelButton.BackColor = System.Drawing.Color.White;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cancelButton.Location = new System.Drawing.Point(415, 334);
			this.cancelButton.Name = "CancelBtn";
			this.cancelButton.Size = new System.Drawing.Size(68, 30);
			this.cancelButton.TabIndex = 11;
			this.cancelButton.Text = "취소";
			this.cancelButton.UseVisualStyleBackColor = false;
			this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			this.idLabel.AutoSize = true;
			this.idLabel.Location = new System.Drawing.Point(21, 46);
			this.idLabel.Name = "label2";
			this.idLabel.Size = new System.Drawing.Size(41, 12);
			this.idLabel.TabIndex = 0;
			this.idLabel.Text = "아이디";
			this.idTextBox.Location = new System.Drawing.Point(68, 41);
			this.idTextBox.Name = "IDTextBox";
			this.idTextBox.Size = new System.Drawing.Size(169, 21);
			this.idTextBox.TabIndex = 1;
			this.idTextBox.TextChanged += new System.EventHandler(this.IdTextBox_TextChanged);
			this.phoneLabel.AutoSize = true;
			this.phoneLabel.Location = new System.Drawing.Point(262, 46);
			this.phoneLabel.Name = "label3";
			this.phoneLabel.Size = new System.Drawing.Size(41, 12);
			this.phoneLabel.TabIndex = 2;
			this.phoneLabel.Text = "연락처";
			this.phoneTextBox.Location = new System.Drawing.Point(309, 41);
			this.phoneTextBox.Name = "PhoneTextBox";
			this.phoneTextBox.Size = new System.Drawing.Size(151, 21);
			this.phoneTextBox.TabIndex = 3;
			this.phoneTextBox.TextChanged += new System.EventHandler(this.PhoneTextBox_TextChanged);
			this.attachImageButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			this.attachImageButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.attachImageButton.Location = new System.Drawing.Point(31, 271);
			this.attachImageButton.Name = "AttachImageBtn";
			this.attachImageButton.Size = new System.Drawing.Size(110, 26);
			this.attachImageButton.TabIndex = 8;
			this.attachImageButton.Text = "이미지 첨부";
			this.attachImageButton.UseVisualStyleBackColor = false;
			this.attachImageButton.Click += new System.EventHandler(this.AttachImageButton_Click);
			this.attachedImageBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.attachedImageBox.Location = new System.Drawing.Point(148, 271);
			this.attachedImageBox.Name = "AttachedImageBox";
			this.attachedImageBox.Size = new System.Drawing.Size(86, 59);
			this.attachedImageBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.attachedImageBox.TabIndex = 10;
			this.attachedImageBox.TabStop = false;
			this.deleteAttachButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			this.deleteAttachButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.deleteAttachButton.Location = new System.Drawing.Point(31, 304);
			this.deleteAttachButton.Name = "DeleteAttachBtn";
			this.deleteAttachButton.Size = new System.Drawing.Size(110, 26);
			this.deleteAttachButton.TabIndex = 9;
			this.deleteAttachButton.Text = "첨부이미지 제거";
			this.deleteAttachButton.UseVisualStyleBackColor = false;
			this.deleteAttachButton.Click += new System.EventHandler(this.DeleteAttachButton_Click);
			this.inputErrorCheckBox.AutoSize = true;
			this.inputErrorCheckBox.Location = new System.Drawing.Point(23, 104);
			this.inputErrorCheckBox.Name = "InputErrorCheckBox";
			this.inputErrorCheckBox.Size = new System.Drawing.Size(300, 16);
			this.inputErrorCheckBox.TabIndex = 5;
			this.inputErrorCheckBox.Text = "오류 현상 직접 입력합니다. (한글 기준 500자 이내)";
			this.inputErrorCheckBox.UseVisualStyleBackColor = true;
			this.inputErrorCheckBox.CheckedChanged += new System.EventHandler(this.InputErrorCheckBox_CheckedChanged);
			this.attachImageCheckBox.AutoSize = true;
			this.attachImageCheckBox.Location = new System.Drawing.Point(24, 252);
			this.attachImageCheckBox.Name = "AttachImageCheckBox";
			this.attachImageCheckBox.Size = new System.Drawing.Size(140, 16);
			this.attachImageCheckBox.TabIndex = 7;
			this.attachImageCheckBox.Text = "이미지를 첨부합니다.";
			this.attachImageCheckBox.UseVisualStyleBackColor = true;
			this.attachImageCheckBox.CheckedChanged += new System.EventHandler(this.AttachImageCheckBox_CheckedChanged);
			base.AutoScaleDimensions = new System.Drawing.SizeF(7f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			base.ClientSize = new System.Drawing.Size(501, 378);
			base.Controls.Add(this.attachedImageBox);
			base.Controls.Add(this.deleteAttachButton);
			base.Controls.Add(this.attachImageButton);
			base.Controls.Add(this.phoneTextBox);
			base.Controls.Add(this.phoneLabel);
			base.Controls.Add(this.idTextBox);
			base.Controls.Add(this.idLabel);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.attachImageCheckBox);
			base.Controls.Add(this.inputErrorCheckBox);
			base.Controls.Add(this.includeLogCheckBox);
			base.Controls.Add(this.errorContentTextBox);
			base.Font = new System.Drawing.Font("굴림", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 129);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			base.Name = "ErrorReportForm";
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "오류 보고";
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ErrorReportForm_FormClosing);
			base.Load += new System.EventHandler(this.ErrorReportForm_Load);
			base.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ErrorReportForm_MouseDown);
			((System.ComponentModel.ISupportInitialize)this.attachedImageBox).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
