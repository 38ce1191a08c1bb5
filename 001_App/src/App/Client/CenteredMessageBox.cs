namespace App.Client
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Centres a MessageBox over an owner window. It hooks the thread, moves the dialog once on the
    /// matching event, and removes the hook. Nothing resets owner, so after one owned call the
    /// unowned overloads also centre over that window.
    /// </summary>
    public class CenteredMessageBox
    {
        public const int HookType = 12;
        private static IWin32Window owner;
        /// <summary>
        /// The static field keeps the delegate reachable so the garbage collector cannot collect it
        /// while Windows holds the callback pointer.
        /// </summary>
        private static readonly HookProcedure hookProcedure = new HookProcedure(HookCallback);
        private static IntPtr hookHandle = IntPtr.Zero;
        
        /// <summary>
        /// Sequential layout makes PtrToStructure read the fields in their declared order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CbtHookInfo
        {
            public IntPtr Result;
            public IntPtr LParam;
            public IntPtr WParam;
            public uint Code;
            public IntPtr WindowHandle;
        }

        public delegate IntPtr HookProcedure(int code, IntPtr wParam, IntPtr lParam);

        public enum CbtHookCode
        {
            MoveSize,
            MinMax,
            QueueSync,
            CreateWindow,
            DestroyWindow,
            Activate,
            ClickSkipped,
            KeySkipped,
            SysCommand,
            SetFocus
        }

        public delegate void TimerProcedure(IntPtr nwindow, uint message, UIntPtr timer, uint elapsedtime);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern bool GetWindowRect(IntPtr nhWnd, ref Rectangle Rect);

        [DllImport("user32.dll", EntryPoint = "MoveWindow")]
        private static extern int MoveWindow(IntPtr nhWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        public static DialogResult ShowCenteredMessage(string text)
        {
            InstallHook();
            return MessageBox.Show(text);
        }

        public static DialogResult ShowCenteredMessageTitled(string text, string caption)
        {
            InstallHook();
            return MessageBox.Show(text, caption);
        }

        public static DialogResult ShowCenteredMessageButtons(string text, string caption, MessageBoxButtons buttons)
        {
            InstallHook();
            return MessageBox.Show(text, caption, buttons);
        }

        public static DialogResult ShowCenteredMessageIcon(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            InstallHook();
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult ShowCenteredMessageDefault(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            InstallHook();
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult ShowCenteredMessageOptions(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            InstallHook();
            return MessageBox.Show(text, caption, buttons, icon, defaultButton, options);
        }

        public static DialogResult ShowCenteredMessageOwned(IWin32Window owner, string text)
        {
            // The owner must be stored before InstallHook, which hooks only when an owner is set.
            CenteredMessageBox.owner = owner;
            InstallHook();
            return MessageBox.Show(owner, text);
        }

        public static DialogResult ShowCenteredMessageOwnedTitled(IWin32Window owner, string text, string caption)
        {
            CenteredMessageBox.owner = owner;
            InstallHook();
            return MessageBox.Show(owner, text, caption);
        }

        public static DialogResult ShowCenteredMessageOwnedButtons(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            CenteredMessageBox.owner = owner;
            InstallHook();
            return MessageBox.Show(owner, text, caption, buttons);
        }

        public static DialogResult ShowCenteredMessageOwnedIcon(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            CenteredMessageBox.owner = owner;
            InstallHook();
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult ShowCenteredMessageOwnedDefault(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            CenteredMessageBox.owner = owner;
            InstallHook();
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult ShowCenteredMessageOwnedOptions(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            CenteredMessageBox.owner = owner;
            InstallHook();
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
        }

        [DllImport("User32.dll", EntryPoint = "SetTimer")]
        private static extern UIntPtr SetTimer(IntPtr owner, UIntPtr timer, uint millisec, TimerProcedure timerproc);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr owner, int message, IntPtr parameter1, IntPtr parameter2);

        [DllImport("user32.dll", EntryPoint = "SetWindowsHookEx")]
        private static extern IntPtr SetWindowsHookEx(int ntype, HookProcedure proc, IntPtr instance, int threadid);

        [DllImport("user32.dll", EntryPoint = "UnhookWindowsHookEx")]
        private static extern int UnhookWindowsHookEx(IntPtr hhook);

        [DllImport("user32.dll", EntryPoint = "CallNextHookEx")]
        private static extern IntPtr CallNextHookEx(IntPtr hhook, int code, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowTextLength")]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        private static void InstallHook()
        {
            // Only one hook at a time. A second call before the first box triggers the hook throws
            // instead of overwriting the handle.
            if (hookHandle != IntPtr.Zero)
            {
                throw new NotSupportedException("multiple calls are not supported");
            }

            if (owner != null)
            {
                hookHandle = SetWindowsHookEx(HookType, hookProcedure, IntPtr.Zero, Process.GetCurrentProcess().Threads[0].Id);
            }
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowText", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        private static IntPtr HookCallback(int ncode, IntPtr wParam, IntPtr lParam)
        {
            // Negative codes must go straight down the chain without processing.
            if (ncode < 0)
            {
                return CallNextHookEx(hookHandle, ncode, wParam, lParam);
            }

            CbtHookInfo hookInfo = (CbtHookInfo)Marshal.PtrToStructure(lParam, typeof(CbtHookInfo));
            // The handle is copied because the unhook below zeroes the field before the chain
            // call.
            IntPtr nextHook = hookHandle;
            // The value 5 matches Activate in CbtHookCode. The finally block unhooks even if
            // centring throws, so only the first match moves a window.
            if (hookInfo.Code == (uint)CbtHookCode.Activate)
            {
                try
                {
                    CenterWindow(hookInfo.WindowHandle);
                }
                finally
                {
                    UnhookWindowsHookEx(hookHandle);
                    hookHandle = IntPtr.Zero;
                }
            }

            return CallNextHookEx(nextHook, ncode, wParam, lParam);
        }

        private static void CenterWindow(IntPtr windowHandle)
        {
            // GetWindowRect writes left, top, right and bottom into X, Y, Width and Height, so
            // Width holds the right edge. Left 100 and right 500 give a width of 400.
            Rectangle windowRect = new Rectangle(0, 0, 0, 0);
            GetWindowRect(windowHandle, ref windowRect);
            int nWidth = windowRect.Width - windowRect.X;
            int nHeight = windowRect.Height - windowRect.Y;
            Rectangle ownerRect = new Rectangle(0, 0, 0, 0);
            GetWindowRect(owner.Handle, ref ownerRect);
            // The owner's centre: left 0 and right 1000 give X 500.
            Point ownerCenter = new Point(0, 0)
            {
                X = ownerRect.X + (ownerRect.Width - ownerRect.X) / 2,
                Y = ownerRect.Y + (ownerRect.Height - ownerRect.Y) / 2
            };
            Point location = new Point(0, 0)
            {
                X = ownerCenter.X - (nWidth / 2),
                Y = ownerCenter.Y - (nHeight / 2)
            };
            // Only the left and top are clamped at 0. A box can still extend past the right or
            // bottom of the screen.
            location.X = ((location.X < 0) ? 0 : location.X);
            location.Y = ((location.Y < 0) ? 0 : location.Y);
            MoveWindow(windowHandle, location.X, location.Y, nWidth, nHeight, false);
        }

        [DllImport("user32.dll", EntryPoint = "EndDialog")]
        private static extern int EndDialog(IntPtr hWnd, IntPtr nResult);
    }
}
