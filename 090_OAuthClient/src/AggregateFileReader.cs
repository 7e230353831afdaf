/*
 * Reads rows from several files in turn and returns them as one result, one page at a time. Exec
 * keeps an AggregateState in the state store under "AggregateIterator", so later calls resume at
 * the same file and row number. The first call builds the file list with GetUris and opens the
 * first file through StartIterator, which points this.Item at that file and runs a SelectOperation
 * over it. Every copied row gets a running "rows@next" counter. A read failure goes to
 * HandleReadError, which records the file in the ErrorInfo table and moves on to the next file.
 */
using MelmeTro;
using System;
using System.Web;
using System.IO;
namespace OAuthClient
{
	internal class AggregateFileReader : CsvOperationBase, MelmeTro.MIRORELOperation
	{
		/// <summary>
		/// Progress for one query, carried across calls to Exec: the file list, the open reader and
		/// its index, rows emitted in this page, the overall row counter, how many times Exec has
		/// re-called itself, and whether the next row's columns still need checking against the
		/// table.
		/// </summary>
		public sealed class AggregateState : IStorage
		{
			public int RowsInPage;
			public MelmeTro.MIRORELIterator Iterator;
			public int FileIndex;
			public int RestartCount;
			public int RowNumber;
			public string[] Uris;
			public bool NeedsValidation;
			public void Close()
			{
				Iterator.End();
			}
		}
		public void Exec(MelmeTro.MIRORELContext context)
		{
			Initialize(context);
			StateStore store = (StateStore)context.GetObject("statestore");
			AggregateFileReader.AggregateState state = (AggregateFileReader.AggregateState)store.nmz("AggregateIterator");
			// Only the first call finds no state. An empty URI list returns here without storing
			// any state, so no rows are produced.
			if (state == null)
			{
				EnsureErrorTable();
				state = new AggregateFileReader.AggregateState();
				state.Uris = GetUris();
				if (state.Uris.Length == 0)
				{
					return;
				}
				StartIterator(state);
				store.fd("AggregateIterator", state);
			}
			MelmeTro.MIRORELIterator iterator = state.Iterator;
			// Skips past files that yield no rows. A file longer than a page keeps its reader in the
			// state store under "ITERATOR" and its key (SelectOperation.PushRows), so it is started
			// again for its next page; once that reader is gone the file is used up and FileIndex
			// moves on.
			while (!iterator.HasNext() && state.FileIndex < state.Uris.Length)
			{
				if (store.nmz("ITERATOR" + state.FileIndex) == null)
				{
					state.FileIndex++;
				}
				if (state.FileIndex < state.Uris.Length)
				{
					iterator = StartIterator(state);
				}
			}
			// Every file has been read and the last reader is empty, so there is nothing to emit.
			if (state.FileIndex >= state.Uris.Length && !iterator.HasNext())
			{
				return;
			}
			// Copies rows until the page is full or the current reader runs out. RowsInPage is
			// reset to 0 at the end of every Exec.
			while (iterator.HasNext() && state.RowsInPage < base.PageSize)
			{
				MelmeTro.MIRORELItem output = context.GetOutputItem();
				output.UseVectorItem(true);
				output.ClearAttrs(null);
				MelmeTro.MIRORELItem source = null;
				try
				{
					source = iterator.Next();
					// StartIterator sets NeedsValidation for each newly opened file, so only that
					// file's first row is checked against the table.
					if (state.NeedsValidation)
					{
						ValidateSchema(source);
						state.NeedsValidation = false;
					}
				}
				catch (System.Exception error)
				{
					HandleReadError(state, iterator, error);
					return;
				}
				string[] names = source.ListAttrs();
				int index = 0;
				for (; index < names.Length; index++)
				{
					string name = names[index];
					output.SetAttr(name, source.GetAttr(name));
				}
				// The post-increment numbers rows 0, 1, 2 and so on across all files, because
				// RowNumber lives in the shared state.
				output.SetAttr("rows@next", (state.RowNumber++).ToString());
				context.PushItem();
				state.RowsInPage++;
			}
			// A short page means the current reader ended mid-page, so Exec re-calls a new
			// AggregateFileReader to fill the page from what follows. On the 101st short page the
			// counter drops back to 0 and no call is made.
			if (state.RowsInPage < base.PageSize)
			{
				state.RestartCount++;
				if (state.RestartCount > 100)
				{
					state.RestartCount = 0;
				}
				else
				{
					context.Call(new AggregateFileReader(), this.Item);
				}
			}
			state.RowsInPage = 0;
		}
		/// <summary>
		/// Every table column must appear among the row's keys. The key count, minus a "rows@next"
		/// key and an empty-named key when present, must also equal the column count. Example: with
		/// 3 columns and keys a, b, c and rows@next, 4 - 1 = 3 passes; an extra key d throws.
		/// </summary>
		private void ValidateSchema(MelmeTro.MIRORELItem row)
		{
			EvdeFen.Sql.ColumnInfo[] columns = ProviderUtilities.GetContextColumns(this.Context, this.Statement.GetStatement().GetTableName());
			foreach (EvdeFen.Sql.ColumnInfo column in columns)
			{
				string columnName = column.GetColumnName();
				if (!row.GetKeyIndex().ContainsKey(columnName))
				{
					throw ErrorMessages2.CreateException("500", "File does not match schema.", new object[0]);
				}
			}
			int extraKeys = 0;
			if (row.GetKeyIndex().ContainsKey("rows@next"))
			{
				extraKeys++;
			}
			if (row.GetKeyIndex().ContainsKey(""))
			{
				extraKeys++;
			}
			if (row.GetKeyIndex().Count - extraKeys != columns.Length)
			{
				throw ErrorMessages2.CreateException("500", "File does not match schema.", new object[0]);
			}
		}
		/// <summary>
		/// Ends the failed reader and ignores any error from doing so. It then logs the current
		/// file's URI with the error text, opens the next file if there is one, and re-calls this
		/// operation to continue from it.
		/// </summary>
		private void HandleReadError(AggregateFileReader.AggregateState state, MelmeTro.MIRORELIterator iterator, System.Exception error)
		{
			try
			{
				iterator.End();
			}
			catch (System.Exception)
			{
			}
			if (state.FileIndex < state.Uris.Length)
			{
				LogError(state.Uris[state.FileIndex], StringUtil2.wZ(error));
			}
			state.FileIndex++;
			if (state.FileIndex < state.Uris.Length)
			{
				StartIterator(state);
				this.Context.Call(new AggregateFileReader(), this.Item);
			}
		}
		private MelmeTro.MIRORELIterator StartIterator(AggregateFileReader.AggregateState state)
		{
			this.Item.SetAttr("URI", state.Uris[state.FileIndex]);
			this.Item.SetAttr("BASEURI", state.Uris[state.FileIndex]);
			this.Item.SetAttr("@AggregateKey", state.FileIndex + "");
			state.Iterator = this.Context.Iterate(new SelectOperation(), this.Item);
			state.Iterator.SetOverflowPolicy(1);
			state.NeedsValidation = true;
			return state.Iterator;
		}
		public string Info()
		{
			return null;
		}
	}
}
