using System.Collections.Generic;
using System.Drawing;

namespace App.Client
{
    /// <summary>
    /// User options, stored encrypted in the registry as JSON (AppState.LoadOptions/SaveOptions).
    /// </summary>
    public class BririnorOptions
    {
        public string UseBrowserName { get; set; }
        public ErrorReportInfo LastErrorReportInfo { get; set; }
        public bool IsSavePW { get; set; }
        public string SavedID { get; set; }
        public string SavedPassword { get; set; }
        public bool SaveAllWindowsPosition { get; set; } = true;
        public Dictionary<string, Rectangle> WindowPositions { get; set; } = new Dictionary<string, Rectangle>();

        // Idle minutes before automatic logout; 0 turns it off.
        public int IdleLogoutTime { get; set; }
        public bool ShowToolTip { get; set; } = true;
        // 0 small, 1 normal, 2 large.
        public int FontSize { get; set; } = 1;
        public bool IsSaveMessage { get; set; }
        public string SavedMessage { get; set; }
        public bool AllowAllCharacters { get; set; }
        // Recently used special characters, most recent first.
        public string RecentSpecialChars { get; set; }

        public Rectangle GetPosition(string key)
        {
            Rectangle bounds;
            if (key != null && WindowPositions != null && WindowPositions.TryGetValue(key, out bounds))
                return bounds;
            return Rectangle.Empty;
        }

        public void SavePosition(string key, Rectangle bounds)
        {
            if (key == null) return;
            if (WindowPositions == null) WindowPositions = new Dictionary<string, Rectangle>();
            WindowPositions[key] = bounds;
        }
    }
}
