/*
 * Compares two list view items on the current sort column, numerically for column 3 and as text
 * otherwise, and reverses the result for descending order.
 */
using System;
using System.Collections;
using System.Windows.Forms;
// --------------------------------------------------------------------------------


public class ServiceSorter : AListviewSorter, IComparer {
	public ServiceSorter(int Column, bool Ascending) 
	: 
		base(Column, Ascending){
	}

	public ServiceSorter() : base() {
	}

	public virtual int Compare(object x, object y) {
		int result;
		int col = ColNo;

		string xs = ((ListViewItem)x).SubItems[col].Text;
		string ys = ((ListViewItem)y).SubItems[col].Text;

		// Column 3 must hold integer text, since Int32.Parse throws otherwise.
		if (col == 3)	
			result = Int32.Parse(xs) - Int32.Parse(ys);
		else
			result = String.Compare(xs, ys);

		return (IsAscending) ? result : -result;
	}

	protected override int ColCount() { return 4; }
}
