/*
 * Orders ListViewItems by subitem ColNo, comparing column 6 as parsed dates and the others as
 * strings, reversed when IsAscending is false.
 */
using System;
using System.Collections;
using System.Windows.Forms;

public class RemoteSorter: AListviewSorter, IComparer
{
	public RemoteSorter(int Column, bool Ascending): base(Column, Ascending)
	{
	}
	
	public RemoteSorter()
	{
	}

	public virtual int Compare(object x, object y)
	{
		int result;
		int col = ColNo;
		string xs = ((ListViewItem)x).SubItems[col].Text;
		string ys = ((ListViewItem)y).SubItems[col].Text;

		// DateTime.Parse throws a FormatException if either text cannot be parsed as a date.
		if (col == 6)	// last seen
			result = DateTime.Compare(DateTime.Parse(xs), DateTime.Parse(ys));
		else
			result = String.Compare(xs, ys);

		return (IsAscending) ? result : -result;
	}

    protected override int ColCount()
    {
        return 7;
    }
}
