using System;
using System.IO;
using System.Text;

namespace App.Client
{
    /// <summary>
    /// Rolling log file: when the file would pass maxBytes it becomes name.1 (older ones shift up
    /// to name.(maxFiles-1)) and a new file is started. Safe to call from several threads.
    /// </summary>
    public class LogWriter
    {
        readonly string path;
        readonly long maxBytes;
        readonly int maxFiles;
        readonly object syncRoot = new object();
        StreamWriter writer;
        bool closed;

        public LogWriter(string directory, string fileName, long maxBytes, int maxFiles)
        {
            path = Path.Combine(directory, fileName);
            this.maxBytes = maxBytes;
            this.maxFiles = Math.Max(1, maxFiles);
        }

        public void Write(ChoiceOption level, string format, params object[] args)
        {
            try
            {
                string text = (args != null && args.Length > 0) ? string.Format(format, args) : format;
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, LevelName(level), text);
                lock (syncRoot)
                {
                    if (closed) return;
                    if (writer == null) Open();
                    if (writer.BaseStream.Length > 0 && writer.BaseStream.Length + Encoding.UTF8.GetByteCount(line) + 2 > maxBytes)
                    {
                        writer.Dispose();
                        writer = null;
                        Roll();
                        Open();
                    }
                    writer.WriteLine(line);
                    writer.Flush();
                }
            }
            catch
            {
                // logging never breaks the caller
            }
        }

        public void Close()
        {
            lock (syncRoot)
            {
                closed = true;
                writer?.Dispose();
                writer = null;
            }
        }

        void Open()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            writer = new StreamWriter(fs, new UTF8Encoding(false));
        }

        void Roll()
        {
            string oldest = path + "." + (maxFiles - 1);
            if (File.Exists(oldest)) File.Delete(oldest);
            for (int i = maxFiles - 2; i >= 1; i--)
            {
                if (File.Exists(path + "." + i)) File.Move(path + "." + i, path + "." + (i + 1));
            }
            if (maxFiles > 1) File.Move(path, path + ".1");
            else File.Delete(path);
        }

        static string LevelName(ChoiceOption level)
        {
            switch (level)
            {
                case ChoiceOption.Second: return "DEBUG";
                case ChoiceOption.Third: return "WARN";
                case ChoiceOption.Fourth: return "INFO";
                case ChoiceOption.Fifth: return "ERROR";
                case ChoiceOption.Sixth: return "TRACE";
                default: return "ALL";
            }
        }
    }
}
