/*
 * Holds four public integers that the constructor sets together and that stay mutable afterward.
 */
namespace DataAccess {
internal sealed class Bounds
{
	public int Begin;
	public int End;
	public int Step;
	public int Count;

	public Bounds(int begin, int end, int step, int count)
	{
		Begin = begin;
		this.End = end;
		Step = step;
		Count = count;
	}
}

}
