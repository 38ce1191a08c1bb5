/*
 * Lets a WinForms form rescale its controls and fonts when its DPI changes, reading the system and
 * per-window DPI through user32. The constructor turns scaling on only if the system DPI can be
 * read. After that, a WM_DPICHANGED message or a RefreshDpi call sets DPI, which computes the
 * factors and runs ControlScaler inside suspended layout, with OnScaling and OnScaled as hooks
 * around the layout pass.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace App.Client
{
    internal class NativeMethods
    {
        public const int WmDpiChanged = 0x2e0;

        [DllImport("User32.dll")]
        public static extern int GetDpiForWindow(IntPtr hwnd);

        [DllImport("User32.dll")]
        public static extern int GetDpiForSystem();
        
        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("User32", SetLastError=true)]
        public static extern int GetWindowRect(IntPtr hwnd, out NativeRect rect);

        [StructLayout(LayoutKind.Sequential, Pack=4, CharSet=CharSet.Auto)]
        public struct NativeRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        public static NativeRect GetWindowBounds(IntPtr hwnd)
        {
            GetWindowRect(hwnd, out var rect);
            return rect;
        }

        public struct Point2
        {
            public int X;
            public int Y;
        }
    }

    public class ScalableForm : Form
    {
        public ScalableForm()
        {
            ScaleMe = false;
            InitDpi();
        }
        
        private void InitDpi()
        {
            try
            {
                // If this call throws, the empty catch leaves scaling off and dpi at its 96
                // default.
                var systemDpi = NativeMethods.GetDpiForSystem();
                if (systemDpi > 0)
                {
                    ScaleMe = true;
                    dpi = systemDpi;
                }
            }
            catch
            {
            }
        }

        public virtual void OnScaled()
        {
        }
        
        public virtual void OnScaling()
        {
        }

        private bool scaleMe;
        
        public bool ScaleMe
        {
            get => scaleMe;
            private set => scaleMe = value;
        }

        private int dpi = 96;
        
        public int DPI
        {
            get
            {
                if (!ScaleMe)
                {
                    return dpi;
                }
                int result;
                try
                {
                    if (dpi == 0)
                    {
                        dpi = QueryDpi();
                    }
                    result = dpi;
                }
                catch
                {
                    result = 96;
                }
                return result;
            }
            set
            {
                // Assigning the current value, or any value while scaling is off, does nothing.
                if (ScaleMe && dpi != value)
                {
                    ApplyDpi(value);
                }
            }
        }
        
        private void ApplyDpi(int newDpi)
        {
            if (ScaleMe && dpi != 0 && newDpi != 0)
            {
                // The bounds factor is relative because the controls already have sizes for the
                // old DPI: going from 96 to 144 gives 1.5, and a later change from 144 to 96 gives
                // about 0.667.
                dpiFactor = (float) newDpi / dpi;
                dpi = newDpi;
                // The font factor is instead taken from 96 against the new DPI, so 144 gives about
                // 0.667 whatever the previous DPI was.
                dpiFontFactor = 96f / dpi;
                if (dpiFontFactor == 0)
                {
                    dpiFontFactor = 1;
                }
                ApplyScale();
            }
        }

        private float dpiFactor = 1;
        
        public float DPIFactor => dpiFactor;

        private float dpiFontFactor = 1;
        
        public float DPIFontFactor => dpiFontFactor;
        
        private int QueryDpi()
        {
            if (!ScaleMe)
            {
                return 96;
            }
            try
            {
                // Reading Handle creates the window handle if it does not exist yet; the system
                // DPI is used for a zero handle.
                if (Handle != IntPtr.Zero)
                {
                    return (NativeMethods.GetDpiForWindow(Handle));
                }
                return (NativeMethods.GetDpiForSystem());
            }
            catch
            {
                return 96;
            }
        }
        
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WmDpiChanged)
            {
                if (ScaleMe)
                {
                    // While scaling is on, the message is handled here and not passed to the base
                    // form, and any exception is swallowed.
                    try
                    {
                        // For WM_DPICHANGED, lParam points to the suggested window rectangle,
                        // which is applied before the controls are rescaled.
                        var rect = (NativeMethods.NativeRect)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.NativeRect));
                        SetBounds(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
                        // The low bits of wParam carry the new DPI: 0x00900090 gives 144. Setting
                        // DPI only rescales if this differs from the current value.
                        var newDpi = (int) (m.WParam.ToInt64() & 32767);
                        DPI = newDpi;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }
        
        private void ApplyScale()
        {
            // Layout is suspended so that moving each child does not trigger a layout pass.
            // OnScaling runs before ResumeLayout(true) performs the pending layout, and OnScaled
            // runs after it.
            SuspendLayout();
            ControlScaler.ScaleControl(this, DPIFactor, DPIFontFactor);
            OnScaling();
            ResumeLayout(true);
            OnScaled();
        }
        
        public void RefreshDpi()
        {
            var currentDpi = DPI;
            // At 96 DPI nothing is applied. Otherwise the controls are scaled from the 96-DPI
            // design size to the current DPI.
            if (currentDpi != 96)
            {
                // Resetting the field to 96 makes ApplyDpi compute the factor from the design
                // size, so 120 DPI gives 1.25.
                dpi = 96;
                ApplyDpi(currentDpi);
            }
        }
    }
}
