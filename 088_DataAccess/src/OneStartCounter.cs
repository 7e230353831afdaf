/*
 * A CounterBase that calls SetEdiStandard(1) right after base construction.
 */
namespace DataAccess
{
	internal sealed class OneStartCounter : CounterBase
	{
		public OneStartCounter(object d, object d1) : base(d, d1)
		{
			base.SetEdiStandard(1);
		}
	}
}
