/*
 * Orders ListViewItems by the text of subitem ColNo with String.Compare, negating the result when
 * IsAscending is false; ColCount reports four columns.
 */
using System;
using System.Collections;
using System.Windows.Forms;

public class LocalSorter: AListviewSorter, IComparer
{
	public LocalSorter(int Column, bool Ascending) : base(Column, Ascending) 
	{
	}

	public LocalSorter()
	{
	}

	public virtual int Compare(object x, object y)
	{
		int col = ColNo;
		// Both items need a subitem at col, or the indexer throws.
		int result = String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);

		return (IsAscending) ? result : -result;
	}

    protected override int ColCount()
    {
        return 4;
    }
}
