/*
 * Holds the sort column and direction for list view sorters; subclasses give the column count that
 * bounds SortColumn.
 */
using System;
using System.Windows.Forms;

public abstract class AListviewSorter {
	private int col;
	private bool asc;

	abstract protected int ColCount();

	public AListviewSorter(int Column, bool Ascending) 
	{
		col = Column;
		asc = Ascending;
	}

	public AListviewSorter() {
		col = 0;
		asc = true;
	}

	/// <summary>
	/// Out-of-range indexes are ignored; a new column starts ascending, and choosing the same
	/// column again flips the direction.
	/// </summary>
	public void SortColumn(int Index) {
		if (Index >= 0 && Index < ColCount())
		{
			if (Index != col) {
				col = Index;
				asc = true;
			}
			else {   // reverse sorting
				asc = !asc;
			}
		}
	}

	public int ColNo {
		get { return col; }
	}

	public bool IsAscending {
		get { return asc; }
	}
}
