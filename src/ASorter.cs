/*
 * Holds the current sort column and direction, which only SortColumn changes after construction.
 */
using System;

abstract public class ASorter
{
	private int col;
	private bool asc;
	public ASorter(int Column, bool Ascending)
	{
		this.col = Column;
		this.asc = Ascending;
	}
	public ASorter()
	{
		this.col = 0;
		this.asc = true;
	}

	public void SortColumn(int Index)
	{
		// Out-of-range indexes, including negatives, are ignored and leave both column and
		// direction unchanged.
		if (Index >= 0 && Index < ColCount())
		{
			if (Index != col)
			{
				col = Index;
				asc = true;
			}
			else
				asc = !asc;
		}
	}

	public int Col()
	{
		return col;
	}

	public bool Asc()
	{
		return asc;
	}

	/// <summary>
	/// Sets the upper bound of indexes that SortColumn accepts.
	/// </summary>
	abstract protected int ColCount();
}
