/*
 * Shows a read-only preview of one message with up to three attached pictures, a phone scroll bar
 * and a type and byte-count readout. The owner first calls SetActionHandler, then uses ShowItem to
 * set the scroll range and SelectItem to move within it. The selected RequestData goes to
 * ShowMessage, which asks the parent IMessageSender to convert it and writes the result to the
 * labels and viewer on the UI thread. SetImages swaps the pictures, moves the viewer to fit, and
 * then renders the remembered selection again. User actions on the hide button and the scroll bar
 * go back to the owner through the MenuActionHandler delegate.
 */
using Addins.Excel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Contacts
{
    public class MessagePreviewPanel : Panel
    {
        private MenuActionHandler actionHandler;

        /// <summary>
        /// Number of images last passed to SetImages; it can be more than the three boxes, and
        /// ShowMessage prints it in the type label.
        /// </summary>
        private int imageCount;

        /// <summary>
        /// Last item shown, or null. SetImages uses it to render the same message again after the
        /// layout changes.
        /// </summary>
        private SelectionEventArgs selection;

        private readonly PlaceholderPictureBox[] pictureBoxes = new PlaceholderPictureBox[3];

        private IContainer components;

        private Button hideButton;

        private HScrollBar phoneScrollBar;

        private Label infoLabel;

        private MessageViewer messageViewer;

        private Label titleLabel;

        private Label phoneNumberLabel;

        private Label typeLabel;

        private ToolTip toolTip;

        private Panel viewPanel;

        public MessagePreviewPanel(Control parent)
        {
            // Parent is assigned before anything else because ShowMessage only works when the
            // parent implements IMessageSender.
            this.Parent = parent;
            this.InitializeComponent();
            this.CreatePictureBoxes();
            this.messageViewer.LanguageOption = 0;
        }

        internal void SetActionHandler(MenuActionHandler handler)
        {
            this.actionHandler = handler;
            // Resets the scroll range to a single position until ShowItem supplies the real count.
            this.phoneScrollBar.Maximum = 0;
            this.ApplyFontSettings();
        }

        private void PhoneScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Only the final position of a drag or click is reported, so the owner gets one
            // callback per user scroll, not one for each intermediate step.
            if (e.Type != ScrollEventType.EndScroll)
            {
                return;
            }
            if (this.actionHandler == null)
            {
                return;
            }
            this.actionHandler(MenuAction.Options, e.NewValue);
        }

        private void ViewPanel_Paint(object sender, PaintEventArgs e)
        {
        }

        private void HideButton_Click(object sender, EventArgs e)
        {
            if (this.actionHandler == null)
            {
                return;
            }
            this.actionHandler(MenuAction.Notice, null);
        }

        /// <summary>
        /// Sends the same action as the hide button.
        /// </summary>
        private void Notice_Click(object sender, EventArgs e)
        {
            if (this.actionHandler == null)
            {
                return;
            }
            this.actionHandler(MenuAction.Notice, null);
        }

        internal void SetContentVisible(bool visible)
        {
            // Hiding only hides the panel itself; showing also forces each child back to visible,
            // whatever its earlier state.
            if (!visible)
            {
                this.Visible = false;
                return;
            }
            this.Visible = true;
            this.hideButton.Visible = true;
            this.phoneScrollBar.Visible = true;
            this.infoLabel.Visible = true;
            this.viewPanel.Visible = true;
            this.messageViewer.Visible = true;
        }

        internal void SetImages(System.Collections.Generic.List<Image> images)
        {
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    // Old images are disposed before they are replaced, so the panel takes
                    // ownership of any images it is given, and a later SetImages, ClearImages or
                    // Dispose frees them.
                    this.pictureBoxes[i].Image?.Dispose();
                    this.pictureBoxes[i].Image = null;
                }
                if (images != null && images.Count > 0)
                {
                    this.imageCount = images.Count;
                    // Only the first three images are shown; missing slots are cleared, yet all
                    // three boxes are made visible.
                    for (int j = 0; j < 3; j++)
                    {
                        if (j < images.Count)
                        {
                            this.pictureBoxes[j].Image = images[j];
                        }
                        else
                        {
                            this.pictureBoxes[j].Image = null;
                        }
                    }
                    // The viewer starts below the picture row (top 38 plus height 70 is 108, plus
                    // a gap) and stops 16 px above the panel bottom. For a client height of 386
                    // the result is 386 - 16 - 117 = 253.
                    int viewerTop = 117;
                    int height = this.viewPanel.ClientRectangle.Height - 16 - viewerTop;
                    this.messageViewer.Height = height;
                    this.messageViewer.Top = viewerTop;
                    this.pictureBoxes[0].Visible = true;
                    this.pictureBoxes[1].Visible = true;
                    this.pictureBoxes[2].Visible = true;
                }
                else
                {
                    this.imageCount = 0;
                    this.pictureBoxes[0].Visible = false;
                    this.pictureBoxes[1].Visible = false;
                    this.pictureBoxes[2].Visible = false;
                    // With no pictures the viewer moves up to just under the type label. For the
                    // same 386 height it gets 386 - 16 - 40 = 330.
                    int viewerTop = 40;
                    int height = this.viewPanel.ClientRectangle.Height - 16 - viewerTop;
                    this.messageViewer.Top = viewerTop;
                    this.messageViewer.Height = height;
                }
                // The message is rendered again so the type label and byte limit reflect the new
                // imageCount.
                if (this.selection != null && this.selection.Data != null)
                {
                    this.ShowMessage(this.selection.Data);
                }
                else
                {
                    this.ShowMessage(null);
                }
            }
            catch (Exception ex)
            {
                App.Client.AppState.LogError("MessagePreviewPanel : SetImages : " + ex);
            }
        }

        /// <summary>
        /// Unlike SetImages, this leaves imageCount and box visibility unchanged.
        /// </summary>
        internal void ClearImages()
        {
            for (int i = 0; i < 3; i++)
            {
                this.pictureBoxes[i].Image?.Dispose();
                this.pictureBoxes[i].Image = null;
            }
        }

        internal void Redraw()
        {
            this.Invalidate(true);
        }

        /// <summary>
        /// item.Index is read as a count of phones here: an Index of 5 gives positions 0..4, and
        /// anything below 1 gives the single position 0.
        /// </summary>
        internal void ShowItem(SelectionEventArgs item)
        {
            if (item.Index < 1)
            {
                this.phoneScrollBar.Minimum = 0;
                this.phoneScrollBar.Maximum = 0;
            }
            else
            {
                this.phoneScrollBar.Minimum = 0;
                this.phoneScrollBar.Maximum = item.Index - 1;
            }
            // With LargeChange 1, the highest reachable value equals Maximum, so the last phone
            // can be selected.
            this.phoneScrollBar.LargeChange = 1;
            this.phoneScrollBar.Value = 0;
            if (item.Data != null)
            {
                this.selection = item;
                this.ShowMessage(item.Data);
                return;
            }
            this.selection = null;
            this.ShowMessage(null);
        }

        /// <summary>
        /// item.Index here is a position and must lie inside the range ShowItem set; otherwise the
        /// preview is cleared and the remembered selection is kept.
        /// </summary>
        internal void SelectItem(SelectionEventArgs item)
        {
            if (item == null)
            {
                this.ShowMessage(null);
                return;
            }
            if (item.Index < 0 || item.Index > this.phoneScrollBar.Maximum)
            {
                this.ShowMessage(null);
                return;
            }
            this.selection = item;
            // A value set in code does not raise Scroll, so this sync does not call back into the
            // action handler.
            if (this.phoneScrollBar.Value != item.Index)
            {
                this.phoneScrollBar.Value = item.Index;
            }
            if (item.Data != null)
            {
                this.ShowMessage(item.Data);
                return;
            }
            this.ShowMessage(null);
        }

        /// <summary>
        /// Skipped in the designer because App.Client state is not available there. A FontSize of 2
        /// gives 14.25 pt, 0 gives 9 pt, and any other value gives 11.25 pt.
        /// </summary>
        internal void ApplyFontSettings()
        {
            if (this.DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }
            if (App.Client.AppState.ClientOptions.ShowToolTip != this.toolTip.Active)
            {
                this.toolTip.Active = App.Client.AppState.ClientOptions.ShowToolTip;
            }
            if (App.Client.AppState.ClientOptions.FontSize == 2)
            {
                this.messageViewer.Font = new Font("굴림", 14.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)129));
                return;
            }
            if (App.Client.AppState.ClientOptions.FontSize == 0)
            {
                this.messageViewer.Font = new Font("굴림", 9f, FontStyle.Regular, GraphicsUnit.Point, ((byte)129));
                return;
            }
            this.messageViewer.Font = new Font("굴림", 11.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)129));
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.hideButton = new System.Windows.Forms.Button();
            this.titleLabel = new System.Windows.Forms.Label();
            this.phoneNumberLabel = new System.Windows.Forms.Label();
            this.phoneScrollBar = new System.Windows.Forms.HScrollBar();
            this.viewPanel = new System.Windows.Forms.Panel();
            this.typeLabel = new System.Windows.Forms.Label();
            this.messageViewer = new Addins.Excel.MessageViewer();
            this.infoLabel = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.viewPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // hideButton
            // 
            this.hideButton.BackgroundImage = Addins.Excel.ImageResources.hidearrow;
            this.hideButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.hideButton.FlatAppearance.BorderSize = 0;
            this.hideButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.hideButton.Location = new System.Drawing.Point(10, 14);
            this.hideButton.Margin = new System.Windows.Forms.Padding(0);
            this.hideButton.Name = "HideButton";
            this.hideButton.Size = new System.Drawing.Size(19, 19);
            this.hideButton.TabIndex = 0;
            this.toolTip.SetToolTip(this.hideButton, "미리보기 창을 숨깁니다.");
            this.hideButton.UseVisualStyleBackColor = true;
            this.hideButton.Click += new System.EventHandler(this.HideButton_Click);
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.titleLabel.Location = new System.Drawing.Point(34, 17);
            this.titleLabel.Name = "TitleLabel";
            this.titleLabel.Size = new System.Drawing.Size(57, 12);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = "미리보기";
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // phoneNumberLabel
            // 
            this.phoneNumberLabel.BackColor = System.Drawing.Color.Transparent;
            this.phoneNumberLabel.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.phoneNumberLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(123)))), ((int)(((byte)(228)))));
            this.phoneNumberLabel.Location = new System.Drawing.Point(47, 16);
            this.phoneNumberLabel.Name = "MsgPhoneNumber";
            this.phoneNumberLabel.Size = new System.Drawing.Size(170, 20);
            this.phoneNumberLabel.TabIndex = 2;
            this.phoneNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // phoneScrollBar
            // 
            this.phoneScrollBar.Location = new System.Drawing.Point(12, 60);
            this.phoneScrollBar.Name = "PhoneScrollBar";
            this.phoneScrollBar.Size = new System.Drawing.Size(205, 23);
            this.phoneScrollBar.TabIndex = 1;
            this.toolTip.SetToolTip(this.phoneScrollBar, "빠르게 스크롤하여 전화번호를 선택합니다.");
            this.phoneScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.PhoneScrollBar_Scroll);
            // 
            // viewPanel
            // 
            this.viewPanel.AutoScroll = true;
            this.viewPanel.BackgroundImage = Addins.Excel.ImageResources.previewmagback;
            this.viewPanel.Controls.Add(this.typeLabel);
            this.viewPanel.Controls.Add(this.messageViewer);
            this.viewPanel.Location = new System.Drawing.Point(12, 93);
            this.viewPanel.Margin = new System.Windows.Forms.Padding(0);
            this.viewPanel.Name = "MsgViewPanel";
            this.viewPanel.Size = new System.Drawing.Size(206, 386);
            this.viewPanel.TabIndex = 3;
            this.viewPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.ViewPanel_Paint);
            // 
            // typeLabel
            // 
            this.typeLabel.BackColor = System.Drawing.Color.Transparent;
            this.typeLabel.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.typeLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(123)))), ((int)(((byte)(228)))));
            this.typeLabel.Location = new System.Drawing.Point(0, 10);
            this.typeLabel.Name = "MsgTypeLabel";
            this.typeLabel.Size = new System.Drawing.Size(206, 25);
            this.typeLabel.TabIndex = 4;
            this.typeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // messageViewer
            // 
            this.messageViewer.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.messageViewer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(247)))), ((int)(((byte)(252)))));
            this.messageViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.messageViewer.CausesValidation = false;
            this.messageViewer.Cursor = System.Windows.Forms.Cursors.Default;
            this.messageViewer.DetectUrls = false;
            this.messageViewer.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.messageViewer.ImeMode = System.Windows.Forms.ImeMode.Hangul;
            this.messageViewer.Location = new System.Drawing.Point(0, 40);
            this.messageViewer.Margin = new System.Windows.Forms.Padding(0);
            this.messageViewer.Name = "MsgViewer";
            this.messageViewer.ReadOnly = true;
            this.messageViewer.Size = new System.Drawing.Size(206, 350);
            this.messageViewer.TabIndex = 5;
            this.messageViewer.Text = "";
            // 
            // infoLabel
            // 
            this.infoLabel.BackColor = System.Drawing.Color.Transparent;
            this.infoLabel.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.infoLabel.ForeColor = System.Drawing.Color.Red;
            this.infoLabel.Location = new System.Drawing.Point(88, 490);
            this.infoLabel.Name = "MsgInfoLabel";
            this.infoLabel.Size = new System.Drawing.Size(130, 20);
            this.infoLabel.TabIndex = 6;
            this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MessagePreviewPanel
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.hideButton);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.phoneNumberLabel);
            this.Controls.Add(this.phoneScrollBar);
            this.Controls.Add(this.viewPanel);
            this.Controls.Add(this.infoLabel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Size = new System.Drawing.Size(229, 523);
            this.viewPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            // Images are disposed with the panel, following the ownership taken in SetImages.
            if (disposing)
            {
                this.ClearImages();
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(Color.FromArgb(210, 210, 210)))
            {
                // Draws a light gray separator 46 px down, inset by one pixel on each side.
                e.Graphics.DrawLine(pen, 1, 46, this.ClientRectangle.Width - 1, 46);
            }
        }

        /// <summary>
        /// Three 53x70 boxes sit at x 10, 76 and 142, with 13 px between them, in a row above the
        /// viewer, and stay hidden until SetImages has images.
        /// </summary>
        private void CreatePictureBoxes()
        {
            this.pictureBoxes[0] = new PlaceholderPictureBox()
            {
                EmptyImage = null,
                BorderStyle = BorderStyle.None,
                SizeMode = PictureBoxSizeMode.Zoom,
                Width = 53,
                Height = 70,
                Top = 38,
                Left = 10,
                BackColor = Color.FromArgb(245, 247, 252),
                Image = null,
                Margin = new Padding(1, 1, 1, 1),
                Visible = false
            };
            this.pictureBoxes[1] = new PlaceholderPictureBox()
            {
                EmptyImage = null,
                BorderStyle = BorderStyle.None,
                SizeMode = PictureBoxSizeMode.Zoom,
                Width = 53,
                Height = 70,
                Top = 38,
                Left = 76,
                BackColor = Color.FromArgb(245, 247, 252),
                Image = null,
                Margin = new Padding(1, 1, 1, 1),
                Visible = false
            };
            this.pictureBoxes[2] = new PlaceholderPictureBox()
            {
                EmptyImage = null,
                BorderStyle = BorderStyle.None,
                SizeMode = PictureBoxSizeMode.Zoom,
                Width = 53,
                Height = 70,
                Top = 38,
                Left = 142,
                BackColor = Color.FromArgb(245, 247, 252),
                Image = null,
                Margin = new Padding(1, 1, 1, 1),
                Visible = false
            };
            this.viewPanel.Controls.Add(this.pictureBoxes[0]);
            this.viewPanel.Controls.Add(this.pictureBoxes[1]);
            this.viewPanel.Controls.Add(this.pictureBoxes[2]);
        }

        /// <summary>
        /// Does nothing at all if the parent is not an IMessageSender, leaving the current text in
        /// place. All control updates go through Invoke, so the method can be called from any
        /// thread once the handle exists.
        /// </summary>
        private void ShowMessage(RequestData data)
        {
            if (!(this.Parent is IMessageSender parent))
            {
                return;
            }
            try
            {
                ConvertedMessage converted = parent.ConvertMessage(null, data, true);
                if (converted != null)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.phoneNumberLabel.Text = converted.Recipient?.PhoneNumber ?? string.Empty;
                        string text = converted.Text;
                        // Line endings are normalized only for counting, so CRLF counts as one
                        // break. The viewer still receives the original text.
                        text = text.Replace("\r\n", "\n");
                        int byteCount = App.Client.AppState.Ksc5601Encoding.GetByteCount(text);
                        // Any image makes the message the picture type, measured against the long
                        // limit. Without images, a byte count above the short limit gives the long
                        // type; otherwise the short type and short limit are shown.
                        if (this.imageCount > 0)
                        {
                            this.typeLabel.Text = string.Format("그림({0})", this.imageCount);
                            this.infoLabel.Text = string.Format("{0}/{1}", byteCount, MessageComposerPanel.LongMessageLimit);
                        }
                        else if (byteCount > MessageComposerPanel.ShortMessageLimit)
                        {
                            this.typeLabel.Text = "장문";
                            this.infoLabel.Text = string.Format("{0}/{1}", byteCount, MessageComposerPanel.LongMessageLimit);
                        }
                        else
                        {
                            this.typeLabel.Text = "단문";
                            this.infoLabel.Text = string.Format("{0}/{1}", byteCount, MessageComposerPanel.ShortMessageLimit);
                        }
                        // The color is restored here because the error paths turn the viewer red.
                        this.messageViewer.ForeColor = Control.DefaultForeColor;
                        this.messageViewer.Text = converted.Text;
                    }));
                    return;
                }
                // A null conversion clears the text but keeps the phone and type labels as they
                // were.
                this.Invoke(new Action(this.ClearMessage));
            }
            catch (InvalidCastException ex)
            {
                App.Client.AppState.LogError($"ShowMessage : {ex}");
                // A cast failure during conversion gets a fixed message; any other exception shows
                // its own message in red.
                this.Invoke(new Action(this.ShowReplaceError));
            }
            catch (Exception ex)
            {
                App.Client.AppState.LogError($"ShowMessage : {ex}");
                this.Invoke(new Action(() =>
                {
                    this.infoLabel.Text = string.Empty;
                    this.messageViewer.ForeColor = Color.Red;
                    this.messageViewer.Text = ex.Message;
                }));
            }
        }

        private void ClearMessage()
        {
            this.infoLabel.Text = string.Empty;
            this.messageViewer.Text = string.Empty;
        }

        private void ShowReplaceError()
        {
            this.infoLabel.Text = string.Empty;
            this.messageViewer.ForeColor = Color.Red;
            this.messageViewer.Text = "치환에 실패하였습니다";
        }
    }
}
