/*
 * Forwards bytes written to this DataStream into a CmsStreamFilter, passing false on each Write
 * and true on the zero-length call that Close makes.
 */
using System;
namespace DataAccess
{
	internal sealed class EngineOutputStream : DataStream
	{
		private CmsStreamFilter filter;

		private bool closeFilter;

		public EngineOutputStream(CmsStreamFilter filter, bool closeFilter)
		{
			this.filter = filter;
			this.closeFilter = closeFilter;
		}

		public override void WriteByte(int value)
		{
			this.Write(new byte[]
			{
				(byte)value
			}, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.filter.f(buffer, offset, count, false);
		}

		public override void Close()
		{
			try
			{
				this.filter.f(EmptyBytes.hmj, 0, 0, true);
			}
			catch (Exception value)
			{
				// The wrapped exception reaches the caller only after the finally block has run,
				// so iV is still called when closeFilter is set.
				throw new EdiException(value);
			}
			finally
			{
				if (this.closeFilter)
				{
					this.filter.iV();
				}
			}
		}
	}
}
