namespace App.Client
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Loads pictures without locking their files and writes the JPEG temp files that are sent.
    /// The bool of the temp-file methods asks for a message box when the picture can't be used;
    /// every temp file is deleted at AppState.Shutdown.
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>Upper-case extensions of the picture files offered and accepted.</summary>
        public static readonly string[] ImageExtensions = { ".JPG", ".JPEG", ".PNG", ".GIF", ".BMP", ".TIF", ".TIFF" };

        /// <summary>Limit for error-report attachments, which are not sent as MMS.</summary>
        public const long LargeAttachmentBytes = 10 * AppState.MaxAttachmentBytes;

        /// <summary>Reads the file into memory first, so the file can be deleted while the picture lives.</summary>
        public static Image LoadImage(string path)
        {
            return FromBytes(File.ReadAllBytes(path));
        }

        public static string GetImageFileFilter()
        {
            string patterns = string.Join(";", ImageExtensions.Select(e => "*" + e.ToLowerInvariant()));
            return "이미지 파일 (" + patterns + ")|" + patterns + "|모든 파일 (*.*)|*.*";
        }

        public static TempImage LoadAsTempFile(string path, bool showError)
        {
            return LoadAsTemp(path, AppState.MaxAttachmentBytes, showError);
        }

        public static TempImage LoadAsTempFileLarge(string path, bool showError)
        {
            return LoadAsTemp(path, LargeAttachmentBytes, showError);
        }

        public static TempImage SaveToTempFileCompact(Image image, bool showError)
        {
            try
            {
                return WriteTemp(Compact(image, AppState.MaxAttachmentBytes));
            }
            catch (Exception ex)
            {
                return Fail("SaveToTempFileCompact", ex, showError);
            }
        }

        private static TempImage LoadAsTemp(string path, long maxBytes, bool showError)
        {
            try
            {
                byte[] data = File.ReadAllBytes(path);
                using (Image image = FromBytes(data))
                {
                    // A JPEG already within the limit is copied as it is; anything else is re-encoded.
                    if ((data.Length > maxBytes) || (data[0] != 0xFF) || (data[1] != 0xD8))
                    {
                        data = Compact(image, maxBytes);
                    }
                }

                return WriteTemp(data);
            }
            catch (Exception ex)
            {
                return Fail(path, ex, showError);
            }
        }

        private static Image FromBytes(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (Image image = Image.FromStream(stream))
            {
                // A plain 32bpp copy: it no longer needs the stream and is never indexed.
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// JPEG at falling quality, then at 80 % of the size each round, until it fits maxBytes.
        /// Transparent parts become white.
        /// </summary>
        private static byte[] Compact(Image image, long maxBytes)
        {
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            for (double scale = 1.0; ; scale *= 0.8)
            {
                int width = Math.Max(1, (int)(image.Width * scale));
                int height = Math.Max(1, (int)(image.Height * scale));
                using (var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.White);
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        graphics.DrawImage(image, 0, 0, width, height);
                    }

                    foreach (long quality in new long[] { 90, 75, 60 })
                    {
                        using (var stream = new MemoryStream())
                        using (var parameters = new EncoderParameters(1))
                        {
                            parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                            bitmap.Save(stream, codec, parameters);
                            if ((stream.Length <= maxBytes) || (width * height == 1))
                            {
                                return stream.ToArray();
                            }
                        }
                    }
                }
            }
        }

        private static TempImage WriteTemp(byte[] data)
        {
            string path = Path.Combine(Path.GetTempPath(), "bririnor_" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(path, data);
            AppState.RegisterTempFile(path);
            return new TempImage(path, true);
        }

        private static TempImage Fail(string what, Exception ex, bool showError)
        {
            AppState.LogError("ImageUtil : {0} : {1}", what, ex);
            if (showError)
            {
                MessageBox.Show("이미지를 처리할 수 없습니다.\n" + what + "\n" + ex.Message, "이미지 오류", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return null;
        }
    }
}
