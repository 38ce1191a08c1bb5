using System;

namespace Addins.Excel
{
    /// <summary>
    /// Index is the row count for MessagePreviewPanel.ShowItem and the row position for SelectItem.
    /// </summary>
    public class SelectionEventArgs : EventArgs
    {
        public int Index { get; }
        public RequestData Data { get; }

        public SelectionEventArgs(int index, RequestData data)
        {
            Index = index;
            Data = data;
        }
    }
}
