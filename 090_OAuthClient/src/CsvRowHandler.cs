/*
 * Turns delimited-text parser callbacks into output items: SinkMessage collects the cells of the
 * current record and ClearMessages ends the record. The first record becomes the header, mapping
 * each cell to its column index on the output item. Later records are buffered and pushed through
 * the context in batches of batchSize.
 */
using System;
using System.Collections;

namespace OAuthClient
{
	internal class CsvRowHandler : IMessageSink
	{
		public static int ModeRaw = 0;
		public static int ModeUnquote = 1;
		public static int ModeSplit = 2;
		private MelmeTro.MIRORELContext context;
		private Exception error;
		private ItemQueue<object> row;
		private ItemQueue<ItemQueue<object>> rows;
		private HeaderCollection keyIndex;
		private string delimiter;
		private int mode;
		private int batchSize;
		private bool keepEmptyRows = false;
		private bool headerRead = false;
		private void FlushRows()
		{
			for(int i = 0; i<this.rows.Count(); i++)
			{
				this.context.GetOutputItem().SetValues((ArrayList)this.rows.Get(i));
				this.context.PushItem();
			}
			this.rows = new ItemQueue<ItemQueue<object>>();
		}
		public void SinkMessage(string value)
		{
			if(this.headerRead)
			{
				if(this.mode == CsvRowHandler.ModeRaw)
				{
					this.row.Add(value);
					return;
				}
				if(this.mode == CsvRowHandler.ModeUnquote)
				{
					this.row.Add(StringUtil2.TrimValue(StringUtil2.RemoveQuotes(value, this.delimiter)));
					return;
				}
				if(this.mode == CsvRowHandler.ModeSplit)
				{
					// ModeSplit swaps the delimiter for commas. With delimiter ";" the cell a;b
					// becomes a,b.
					this.row.Add(value.Replace(this.delimiter, ","));
					return;
				}
			}
			else
			{
				// Header cells are unquoted and trimmed only in ModeUnquote; in other modes they
				// are kept as received.
				this.row.Add(this.mode == CsvRowHandler.ModeUnquote ? StringUtil2.TrimValue(StringUtil2.RemoveQuotes(value, this.delimiter)) : value);
			}
		}
		public void ClearMessages()
		{
			try
			{
				if(!this.headerRead)
				{
					this.keyIndex = new HeaderCollection();
					for(int i = 0; i<this.row.Count(); i++)
					{
						this.keyIndex.Put(this.row.Get(i), i);
					}
					this.context.GetOutputItem().UseVectorItem(true);
					this.context.GetOutputItem().SetKeyIndex((Hashtable)this.keyIndex);
					this.headerRead = true;
				}
				else if(this.row.Count()>0 || this.keepEmptyRows)
				{
					this.rows.Add(this.row);
					// With batchSize 3, the third buffered row triggers a push of all three items
					// and a fresh buffer.
					if(this.rows.Count() == this.batchSize)
					{
						this.FlushRows();
					}
				}
				this.row = new ItemQueue<object>();
			}
			catch(Exception e)
			{
				// A failure is kept in the error field rather than thrown to the caller.
				this.error = new MelmeTro.MIRORELException("CSVHandler", StringUtil2.GetMessage(e));
			}
		}
	}
}
