using System.Collections;
using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Sorts ListView rows by the text of one subitem, ignoring case. Every row must have a subitem
    /// at SortColumn, or the indexer throws.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private int sortColumn;

        private SortOrder order;

        private readonly CaseInsensitiveComparer comparer;

        public int SortColumn
        {
            get
            {
                return this.sortColumn;
            }
            set
            {
                this.sortColumn = value;
            }
        }

        public SortOrder Order
        {
            get
            {
                return this.order;
            }
            set
            {
                this.order = value;
            }
        }

        public ListViewItemComparer()
        {
            // Column 1 is the second subitem. While Order is None, every pair compares equal.
            this.sortColumn = 1;
            this.order = SortOrder.None;
            this.comparer = new CaseInsensitiveComparer();
        }

        public int Compare(object x, object y)
        {
            int num;
            ListViewItem listViewItem = (ListViewItem)x;
            ListViewItem listViewItem1 = (ListViewItem)y;
            num = this.comparer.Compare(listViewItem.SubItems[this.sortColumn].Text, listViewItem1.SubItems[this.sortColumn].Text);
            if (this.order == SortOrder.Ascending)
            {
                return num;
            }
            if (this.order == SortOrder.Descending)
            {
                return -num;
            }
            // SortOrder.None makes all rows compare equal, so the list keeps no particular order.
            return 0;
        }
    }
}
