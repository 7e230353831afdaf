using System;

namespace SqlFunctions
{
	/// <summary> A script host context object
	/// 
	/// </summary>
	internal sealed class ScriptHost : IScriptHost
	{
		private RequestContext context;
		
		public ScriptHost(RequestContext a):base()
		{
			this.context = a;
		}
		

		/// <summary>
		/// Output is dropped when no stored stream exists; otherwise it is flushed at once.
		/// </summary>
		public void WriteOutput(System.String text)
		{
			if (context.GetStoredStream() != null)
			{
				context.GetStoredStream().WriteBytes(ByteCodec.v(text));
				this.context.GetStoredStream().FlushStreams();
			}
		}
		
		/// <summary> Gets an item context given its unique id.</summary>
		public DataRow2 OpenFeed(System.String id)
		{
			DataRow2 row = null;
			AttributeItem item = this.context.FindItem(id);
			if (item != null)
			{
				MirorelItemAdapter adapter = new MirorelItemAdapter(item);
				adapter.SetWritable(true);
				row = adapter;
			}
			return row;
		}

		/// <summary> Applies a function to an item.</summary>
		public System.String FormatWithFunction(System.String name, String[] values, String[] parameters)
		{
			System.String result = "";
			TableLoader function = this.context.ResolveTable(name);
			if (function != null)
			{
				result = function.Evaluate(values, parameters);
			}
			return result;
		}

		/// <summary> Applies a function to an item.</summary>
		public System.String FormatWithFormatter(System.String name, DataRow2 row, String[] parameters)
		{
			System.String result = "";
			FunctionLoader formatter = this.context.ResolveLoader(name);
			if (formatter != null)
			{
				result = formatter.FormatAttributes(row, parameters);
			}
			return result;
		}

		public System.String FormatFeed(System.String name, String feed, String[] parameters)
		{
			// The service name is resolved before the throw, so an unknown name fails with the
			// resolver's error instead.
			context.ResolveService(name);
			throw new ProviderException("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
		}

        public void StoreFeed(System.String id, DataRow2 row)
		{
			// The row has to be an MirorelItemAdapter; any other row type fails the cast.
			AttributeItem item = ((MirorelItemAdapter) row).GetRecord();
			context.GetOrCreateItem(id).AddParent(item);
		}
		 public void SetKeyValue(string a, string b, string c)
        {
            context.GetReporter().SR(a, b, c);
        }
      }
}
