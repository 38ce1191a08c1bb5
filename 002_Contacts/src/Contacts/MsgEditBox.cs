using App.Responses;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Plain-text message editor. Pasted pictures, pasted HTML pictures, pasted text and dropped
    /// files are handed to the events the panel sets, instead of being pasted as rich text.
    /// </summary>
    public class MsgEditBox : RichTextBox
    {
        private const int WM_PASTE = 0x0302;
        /// <summary>
        /// Text after the last change, read by the text worker thread.
        /// </summary>
        private volatile string lastText = string.Empty;

        public ImageHandler PasteImageEvent { get; set; }
        public StringHandler PasteUrlEvent { get; set; }
        public TextHandler PasteTextEvent { get; set; }
        public ListHandler DropEvent { get; set; }

        /// <summary>
        /// Set-up after InitializeComponent: no automatic font or keyboard switching, and drops
        /// come to OnDragDrop instead of the native control.
        /// </summary>
        internal void InitializeEditor()
        {
            LanguageOption = 0;
            AutoWordSelection = false;
            EnableAutoDragDrop = false;
        }

        /// <summary>
        /// Replaces the whole text and puts the caret at its end.
        /// </summary>
        internal void SetText(string text)
        {
            Text = text ?? string.Empty;
            Select(TextLength, 0);
        }

        /// <summary>
        /// Moves the caret, kept inside the text.
        /// </summary>
        internal void MoveCaret(int position)
        {
            Select(Math.Max(0, Math.Min(position, TextLength)), 0);
            ScrollToCaret();
        }

        /// <summary>
        /// Inserts text at the caret, replacing the selection.
        /// </summary>
        internal void InsertText(string text)
        {
            SelectedText = TextFormatter.NormalizeLineBreaks(text);
        }

        /// <summary>
        /// Inserts pasted text at the caret, replacing the selection.
        /// </summary>
        internal void InsertPastedText(string text)
        {
            SelectedText = TextFormatter.NormalizeLineBreaks(text);
            ScrollToCaret();
        }

        internal void InsertChar(char character)
        {
            SelectedText = character.ToString();
        }

        /// <summary>
        /// The text with CRLF line breaks.
        /// </summary>
        internal string GetCrLfText()
        {
            return TextFormatter.NormalizeLineBreaks(Text).Replace("\n", "\r\n");
        }

        internal string GetText()
        {
            return Text;
        }

        /// <summary>
        /// True when a TextChanged snapshot is stale, because the text has changed again since;
        /// the newer snapshot follows. Safe off the UI thread.
        /// </summary>
        internal bool IsStale(string snapshot)
        {
            return snapshot != lastText;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            lastText = Text;
            base.OnTextChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.V) || keyData == (Keys.Shift | Keys.Insert))
            {
                PasteClipboard();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PASTE)
            {
                PasteClipboard();
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Files first, then a picture, then HTML holding an &lt;img&gt; with no text, then text.
        /// </summary>
        private void PasteClipboard()
        {
            if (ReadOnly)
                return;
            IDataObject data = Clipboard.GetDataObject();
            if (data == null)
                return;
            if (data.GetDataPresent(DataFormats.FileDrop))
            {
                if (data.GetData(DataFormats.FileDrop) is string[] files)
                    DropEvent?.Invoke(files);
                return;
            }
            Image image = Clipboard.ContainsImage() ? Clipboard.GetImage() : null;
            if (image != null)
            {
                PasteImageEvent?.Invoke(image);
                return;
            }
            string text = Clipboard.ContainsText() ? Clipboard.GetText(TextDataFormat.UnicodeText) : null;
            if (string.IsNullOrWhiteSpace(text) && Clipboard.ContainsText(TextDataFormat.Html))
            {
                string html = Clipboard.GetText(TextDataFormat.Html);
                if (html.IndexOf("<img", StringComparison.OrdinalIgnoreCase) >= 0)
                    PasteUrlEvent?.Invoke(html);
                return;
            }
            PasteText(text);
        }

        /// <summary>
        /// Pasted or dropped text goes to PasteTextEvent, or in at the caret when nothing takes it.
        /// </summary>
        private void PasteText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            if (PasteTextEvent != null)
                PasteTextEvent(text);
            else
                InsertPastedText(text);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            bool accepted = !ReadOnly && (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.UnicodeText) || e.Data.GetDataPresent(DataFormats.Text));
            e.Effect = accepted ? DragDropEffects.Copy : DragDropEffects.None;
            base.OnDragEnter(e);
        }

        /// <summary>
        /// Dropped files go to DropEvent; dropped text is pasted at the caret.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (ReadOnly)
                return;
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
            {
                DropEvent?.Invoke(new List<string>(files));
                return;
            }
            string text = (e.Data.GetData(DataFormats.UnicodeText) ?? e.Data.GetData(DataFormats.Text)) as string;
            PasteText(text);
        }
    }
}
