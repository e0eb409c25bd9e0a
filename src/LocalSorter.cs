using System.Collections;

public class LocalSorter: AListviewSorter, IComparer
{
	public LocalSorter(int Column, bool Ascending) : base(Column, Ascending) 
	{
	}

	public LocalSorter()
	{
	}

    protected override int ColCount()
    {
        return 4;
    }
}
