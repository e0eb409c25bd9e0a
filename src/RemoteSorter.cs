using System.Collections;

public class RemoteSorter: AListviewSorter, IComparer
{
	public RemoteSorter(int Column, bool Ascending): base(Column, Ascending)
	{
	}
	
	public RemoteSorter()
	{
	}

    protected override int ColCount()
    {
        return 7;
    }
}
