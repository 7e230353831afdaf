using System;

namespace ODataProvider 
{
	internal  class PagedSelectOperation : CommandBase 
	{
		public void Execute(IStreamContext e)
		{
			ODataConnection2 connection = (ODataConnection2)e.DV("connection");
			ILifecycleRegistry stateStore = (ILifecycleRegistry)e.DV("statestore");
			ResourceHolder iterator = (ResourceHolder)stateStore.Resolve("ITERATOR");
			int pageSize = StringUtil.Tk(connection.GetConnectionProperty("PageSize"), 1000);
			CommandBase inner = this.CreateInnerOperation();
			bool useIterator = inner is ContinuationOperation && ((ContinuationOperation)inner).J(e);
			DataRow2 output = e.pI();
			StringUtil.NI(e.pe(), output, false);
			if (useIterator)
			{
				if (iterator == null)
				{
					output.Lc("RSBITERATOR_IN_USE", "true");
					output.Lc("rows@next", null);
					ResourceHolder holder = new ResourceHolder();
					holder.Resource = e.LG(inner, output);
					holder.Resource.Dk(pageSize * 5);
					holder.Resource.Dp(1);
					holder.Resource.DD(StringUtil.Tk(connection.GetConnectionProperty("Timeout"), 120));
					stateStore.Register("ITERATOR", holder);
					iterator = holder;
				}
				PagedSelectOperation.WritePage(iterator.Resource, e, pageSize);
			}
			else
			{
				output.Lc("RSBITERATOR_IN_USE", "false");
				e.LO(inner, e.pe());
			}
		}

		protected internal virtual CommandBase CreateInnerOperation()
		{
			return new ODataTableReader();
		}
		public string GetBody()
		{
			return null;
		}

		private static void WritePage(DisposableHandle rows, IStreamContext context, int pageSize)
		{
			int count = 0;
			ConnectorException error = null;

			try
			{
				while (rows.pz() && count < pageSize)
				{
					count++;
					DataRow2 row = rows.Da();
					if (count == pageSize && StringUtil.Nm(row.Dq("rows@next")))
					{
						row.Lc("rows@next", "ITERATOR:" + StringUtil.m());
					}
					if (row.px())
					{
						context.ph().DI(true);
						context.ph().DY(row.pk());
						context.ph().Dn(row.pp());
					}
					else
					{
						StringUtil.NI(row, context.ph(), false);
					}
					context.pY();
				}
			}
			catch (ConnectorException ex)
			{
				error = ex;
			}

			if (count < pageSize || error != null)
			{
				rows.Dr();
				((ILifecycleRegistry)context.DV("statestore")).Unregister("ITERATOR");
				if (error != null)
				{
					throw error;
				}
			}
		}
	}
}
