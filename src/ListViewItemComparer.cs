namespace Ralviro.Crm.Tools
{
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// Sorts a list view by the text of one column; clicking a column header sorts by that
    /// column and clicking it again reverses the order. The numeric column compares as numbers.
    /// The sorted header shows the "Sort Ascending.ico" or "Sort Descending.ico" image of the
    /// list's small image list.
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        private readonly ListView _listView;
        private readonly int _numericColumn;
        private int _column;
        private bool _ascending;

        public ListViewItemComparer(ListView listView, int column, bool ascending, int numericColumn)
        {
            _listView = listView;
            _column = column;
            _ascending = ascending;
            _numericColumn = numericColumn;

            _listView.ColumnClick += new ColumnClickEventHandler(this.listView_ColumnClick);
            this.ShowSortImage();
        }

        public int Compare(object x, object y)
        {
            string textX = ((ListViewItem)x).SubItems[_column].Text;
            string textY = ((ListViewItem)y).SubItems[_column].Text;

            int result;
            long numberX, numberY;
            if (_column == _numericColumn && long.TryParse(textX, out numberX) && long.TryParse(textY, out numberY))
            {
                result = numberX.CompareTo(numberY);
            }
            else
            {
                result = string.Compare(textX, textY);
            }

            return _ascending ? result : -result;
        }

        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            _ascending = (e.Column == _column) ? !_ascending : true;
            _column = e.Column;

            this.ShowSortImage();
            _listView.Sort();
        }

        private void ShowSortImage()
        {
            foreach (ColumnHeader header in _listView.Columns)
            {
                header.ImageKey = (header.Index != _column) ? string.Empty
                    : _ascending ? "Sort Ascending.ico" : "Sort Descending.ico";
            }
        }
    }
}
