/*
 * Sorts ListView rows by comparing the text of one subitem column without regard to case, and
 * flips the sign for descending order. The ListView calls Compare on pairs of rows once SortColumn
 * and Order have been set.
 */
using System.Collections;
using System.Windows.Forms;

namespace Contacts
{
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
            // Column 1 is the first subitem after the item's own text. While Order is None, every
            // comparison returns 0 until a caller picks a direction.
            this.sortColumn = 1;
            this.order = SortOrder.None;
            this.comparer = new CaseInsensitiveComparer();
        }

        public int Compare(object x, object y)
        {
            ListViewItem itemX = (ListViewItem)x;
            ListViewItem itemY = (ListViewItem)y;
            // Both arguments must be ListViewItems that have a subitem at sortColumn; otherwise
            // the cast or the SubItems indexer throws.
            int result = this.comparer.Compare(itemX.SubItems[this.sortColumn].Text, itemY.SubItems[this.sortColumn].Text);
            if (this.order == SortOrder.Ascending)
            {
                return result;
            }
            if (this.order == SortOrder.Descending)
            {
                return -result;
            }
            return 0;
        }
    }
}
