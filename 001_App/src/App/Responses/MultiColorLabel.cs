/*
 * Draws a label's content as a row of text segments, each with its own color and either bold or
 * regular style. Callers build the row with AddSegment and can later change a segment's text by
 * index or change the spacing; those changes show on the next paint. On each paint, OnPaint
 * measures every segment, caches the size on the segment, and then draws the segments left to
 * right with the set gap, centered vertically. The label owns the segment fonts: it rebuilds them
 * when the control's Font changes and disposes them in ClearSegments and DestroyHandle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Responses
{
    using System.Collections.Generic;

    public class MultiColorLabel : Label
    {
        private IContainer components;

        /// <summary>
        /// Segments are kept in draw order, and each owns a Font made from the control's font
        /// family and size.
        /// </summary>
        private readonly List<LabelSegment> segments = new List<LabelSegment>();

        /// <summary>
        /// Gap in pixels between neighboring segments; the width measurement adds no gap after the
        /// last segment.
        /// </summary>
        private int spacing = 2;

        public MultiColorLabel()
        {
            this.InitializeComponent();
        }

        protected override void DestroyHandle()
        {
            // Base teardown runs first, then the fonts are disposed and the list is emptied, so
            // the label has no segments after its handle is destroyed until AddSegment is called
            // again.
            base.DestroyHandle();

            foreach (var item in this.segments)
            {
                item.SegmentFont.Dispose();
                item.SegmentFont = null;
            }

            this.segments.Clear();
        }

        public void SetSpacing(int value)
        {
            // Also resets Padding to zero; OnPaint ignores Padding and places segments using the
            // client area alone.
            this.Padding = new Padding(0, 0, 0, 0);
            this.spacing = value;
        }

        public void ClearSegments()
        {
            // Segments own their fonts, so each font is disposed before the list is dropped.
            foreach (var item in this.segments)
            {
                item.SegmentFont.Dispose();
                item.SegmentFont = null;
            }

            this.segments.Clear();
        }

        public void AddSegment(string text, bool bold, Color color)
        {
            // Each segment gets its own Font with the label's current family and size, which is
            // why OnFontChanged has to rebuild every segment font.
            this.segments.Add(new LabelSegment
            {
                SegmentText = text,
                SegmentFont = new Font(this.Font.Name, this.Font.Size, bold ? FontStyle.Bold : FontStyle.Regular),
                SegmentColor = color
            });
        }

        public void SetSegmentText(int index, string text)
        {
            // An index at or past Count is ignored; a negative index passes this check, and the
            // List indexer then throws.
            if (index < this.segments.Count)
            {
                this.segments[index].SegmentText = text;
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            foreach (var item in this.segments)
            {
                var old = item.SegmentFont;
                // Only the bold flag carries over, so italic or any other style is not kept. The
                // old font is disposed only after its Bold has been read and the new font
                // assigned.
                if (item.SegmentFont?.Bold ?? false)
                {
                    item.SegmentFont = new Font(this.Font.Name, this.Font.Size, FontStyle.Bold);
                }
                else
                {
                    item.SegmentFont = new Font(this.Font.Name, this.Font.Size, FontStyle.Regular);
                }

                old?.Dispose();
            }

            base.OnFontChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting runs first, so any Text the Label holds is drawn beneath the segments.
            base.OnPaint(e);

            if (this.segments.Count == 0)
            {
                return;
            }

            // The first pass measures and caches each segment's size. totalWidth adds the widths
            // plus one spacing between each pair of neighbors, and maxHeight is the tallest
            // segment. Example: widths 30, 20 and 10 with spacing 2 give 30+2+20+2+10 = 64.
            int totalWidth = 0, maxHeight = 0, count = 0;
            foreach (var item in this.segments)
            {
                count++;

                item.SegmentSize = this.MeasureText(e.Graphics, item.SegmentText, item.SegmentFont);
                totalWidth += item.SegmentSize.Width;
                if (count < this.segments.Count)
                {
                    totalWidth += this.spacing;
                }

                if (maxHeight < item.SegmentSize.Height)
                {
                    maxHeight = item.SegmentSize.Height;
                }
            }

            Size size = new Size(this.ClientSize.Width, this.ClientSize.Height);
            // Only MiddleCenter and MiddleRight get their own branches; every other TextAlign
            // falls to the left-aligned branch. All three branches center the row vertically.
            if (this.TextAlign == ContentAlignment.MiddleCenter)
            {
                // Example: a client width of 100 and a totalWidth of 64 start the row at x = 18. A
                // row wider than the client gives a negative x and is cut off on both sides.
                int x = (size.Width - totalWidth) / 2;
                int top = (size.Height - maxHeight) / 2;
                foreach (var item in this.segments)
                {
                    // Each segment is centered within the row height. With maxHeight 20 and client
                    // height 30, top is 5, and a segment 16 pixels high is drawn at y = 5 + 2 = 7.
                    int y = top + (maxHeight - item.SegmentSize.Height) / 2;

                    using (Brush brush = new SolidBrush(item.SegmentColor))
                    using (StringFormat format = new StringFormat())
                    {
                        e.Graphics.DrawString(item.SegmentText, item.SegmentFont, brush, x, y, format);
                    }

                    x += item.SegmentSize.Width + this.spacing;
                }
            }
            else if (this.TextAlign == ContentAlignment.MiddleRight)
            {
                // The row ends at the client's right edge, since totalWidth already leaves out a
                // trailing gap.
                int x = (size.Width - totalWidth);
                int top = (size.Height - maxHeight) / 2;
                foreach (var item in this.segments)
                {
                    int y = top + (maxHeight - item.SegmentSize.Height) / 2;

                    using (Brush brush = new SolidBrush(item.SegmentColor))
                    using (StringFormat format = new StringFormat())
                    {
                        e.Graphics.DrawString(item.SegmentText, item.SegmentFont, brush, x, y, format);
                    }

                    x += item.SegmentSize.Width + this.spacing;
                }
            }
            else
            {
                // The row starts at the client's left edge.
                int x = 0;
                int top = (size.Height - maxHeight) / 2;
                foreach (var item in this.segments)
                {
                    int y = top + (maxHeight - item.SegmentSize.Height) / 2;

                    using (Brush brush = new SolidBrush(item.SegmentColor))
                    using (StringFormat format = new StringFormat())
                    {
                        e.Graphics.DrawString(item.SegmentText, item.SegmentFont, brush, x, y, format);
                    }

                    x += item.SegmentSize.Width + this.spacing;
                }
            }
        }

        /// <summary>
        /// Measures text inside a 1000 by 1000 layout box with trailing spaces counted. It returns
        /// the right and bottom edges of the measured range, so any offset before the first glyph
        /// is included in the size. Empty text returns a zero size without measuring; null text
        /// gets past that check and fails at text.Length.
        /// </summary>
        protected Size MeasureText(Graphics graphics, string text, Font font)
        {
            if (text == "")
            {
                return new Size(0, 0);
            }

            using (System.Drawing.StringFormat format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericDefault))
            {
                System.Drawing.RectangleF bounds = new RectangleF(0, 0, 1000, 1000);

                System.Drawing.CharacterRange[] ranges = { new System.Drawing.CharacterRange(0, text.Length) };
                format.SetMeasurableCharacterRanges(ranges);
                format.FormatFlags = System.Drawing.StringFormatFlags.MeasureTrailingSpaces;

                Region[] regions = graphics.MeasureCharacterRanges(text, font, bounds, format);
                bounds = regions[0].GetBounds(graphics);
                // MeasureCharacterRanges returns Region objects that the caller owns, so each one
                // is disposed once its bounds have been read.
                foreach (Region region in regions)
                {
                    region.Dispose();
                }
                return Size.Round(new SizeF(bounds.Right, bounds.Bottom));
            }
        }

        private void OnLabelResize(object sender, System.EventArgs e)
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Resize += new System.EventHandler(this.OnLabelResize);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Mutable holder for one segment. OnPaint's measuring pass writes SegmentSize, and the
        /// drawing pass of the same call reads it.
        /// </summary>
        private class LabelSegment
        {
            internal string SegmentText;
            internal Color SegmentColor;
            internal System.Drawing.Font SegmentFont;
            internal Size SegmentSize;

            public LabelSegment()
            {
            }
        }
    }
}
