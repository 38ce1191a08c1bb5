using System;
using System.Threading;
using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Shows the wait cursor while at least one scope is open; scopes may nest.
    /// </summary>
    class ProgressScope : IDisposable
    {
        private static int depth;
        private bool disposed;

        internal ProgressScope()
        {
            if (Interlocked.Increment(ref depth) == 1)
            {
                Application.UseWaitCursor = true;
                Cursor.Current = Cursors.WaitCursor;
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (Interlocked.Decrement(ref depth) == 0)
            {
                Application.UseWaitCursor = false;
                Cursor.Current = Cursors.Default;
            }
        }
    }
}
