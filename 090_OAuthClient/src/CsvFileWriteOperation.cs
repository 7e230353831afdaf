/*
 * Resolves where one CSV write in a batch goes, records it on the shared batch state and hands the
 * item to that batch's transaction operation. Exec builds the path from the connection's URI, the
 * item's uri and table attributes and InsertMode. It also sets delimiter and row-number attributes
 * on the item. GetBatch returns the connection's current batch, starting one with a BEGIN call
 * when there is none, so it must run before any batch field is read. In FilePerBatch mode each
 * file is named from the batch commit count, and every write is followed by an INTERNAL_COMMIT.
 * GetOutputPath builds a relative path from context inputs with similar naming rules.
 */
using System;
using System.IO;

using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	class CsvFileWriteOperation : CsvOperationBase, MIRORELOperation
	{
		public void Exec(MIRORELContext p_context)
		{
			Initialize(p_context);
			CsvSettings settings = CsvSettings.CreateFromItem(p_context, Item, Item.GetAttr("table"), Connection.gH());
			bool isDestination = StringUtil2.kd(Connection.GetConnectionProperty("IsDestination"), false);
			string rootUri = StringUtil2.kq(Connection.GetConnectionProperty("URI"), "");
			string insertMode = StringUtil2.kq(Item.GetAttr("InsertMode"), "SingleFile");
			string uri = Item.GetAttr("uri");
			string extension = null;
			string tableName = null;
			string tableFolder = null;
			string table = Item.GetAttr("table");
			try
			{
				if (table != null)
				{
					extension = StringUtil2.cn(table);
					tableName = StringUtil2.cw(table);
					if (isDestination)
					{
						// For a destination connection, tableFolder is worked out from table and
						// passed to t under rootUri; it is later placed between uri and tableName.
						// An IOException here is swallowed, so path building still goes on.
						tableFolder = StringUtil2.kq(StringUtil2.cq(StringUtil2.JE(table, "/", PathSeparatorHolder.q())), "");
						StringUtil2.t(CombinePath(rootUri, tableFolder, "", false), "");
					}
				}
			}
			catch (IOException)
			{
			}

			// uriBelowRoot picks the path shape. When it holds, batch files get no tableFolder and
			// non-batch writes use uri as it is, instead of uri, tableFolder and tableName
			// combined.
			bool uriBelowRoot = StringUtil2.Ef(uri, rootUri, false) && !StringUtil2.kC(uri, rootUri) && !StringUtil2.cA(uri);
			bool filePerBatch = StringUtil2.kC(insertMode, "FilePerBatch");
			TransactionOperation.BatchState batch = GetBatch(p_context);
			string outputPath;
			if (filePerBatch)
			{
				outputPath = GetBatchFilePath(uri, uriBelowRoot ? "" : tableFolder, tableName, batch, settings.BatchNamingConvention, settings.CreateBatchFolder);
			}
			else if (tableName != null && !uriBelowRoot)
			{
				outputPath = CombinePath(uri, tableFolder, tableName, true);
			}
			else
			{
				outputPath = uri;
			}

			// When the Tk test holds on cn(outputPath), the extension taken from table is
			// appended, or .csv when that extension is itself Tk.
			if (StringUtil2.Tk(StringUtil2.cn(outputPath)))
			{
				if (!StringUtil2.Tk(extension))
				{
					outputPath += extension;
				}
				else
				{
					outputPath += ".csv";
				}
			}

			// ExpectedLength of -1 marks a batch with no recorded file yet. Only the first write
			// of a batch sets ExpectedLength, FilePath and BatchMode, so later writes in that
			// batch keep those values.
			if (batch.ExpectedLength == -1L)
			{
				batch.ExpectedLength = StringUtil2.cc(outputPath);
				batch.FilePath = outputPath;
				batch.BatchMode = insertMode;
			}

			// OutputStreamURI is filled only when Tk holds for it, so a value already on the item
			// is kept.
			if (StringUtil2.Tk(Item.GetAttr("OutputStreamURI")))
			{
				Item.SetAttr("OutputStreamURI", outputPath);
			}

			Item.SetAttr("Delimiter", ResolveFormat(settings));
			if (settings.UseRowNumbers)
			{
				Item.SetAttr("HideRowNumber", "true");
			}

			// If c throws on outputPath, the raw path is used for the comparison below, so a
			// failure here does not stop the write.
			string fullPath;
			try
			{
				fullPath = StringUtil2.c(outputPath);
			}
			catch (Exception)
			{
				fullPath = outputPath;
			}

			// When the resolved path differs from the batch's CurrentFile by kN, the transaction's
			// V(true) runs before CurrentFile moves to the new path.
			if (!StringUtil2.kN(fullPath, batch.CurrentFile))
			{
				batch.Transaction.V(true);
			}

			batch.CurrentFile = fullPath;
			// Column sizes go to the transaction only for SingleFile writes with FixedLength
			// settings.
			if (StringUtil2.kC(insertMode, "SingleFile") && settings.FixedLength)
			{
				batch.Transaction.P(settings.GetColumnSizes());
			}

			// In FilePerBatch mode an INTERNAL_COMMIT follows each transaction call, so each batch
			// file is committed right after it is written.
			p_context.Call((MIRORELOperation)batch.Transaction, Item);
			if (filePerBatch)
			{
				CallTransaction("INTERNAL_COMMIT", p_context);
			}
		}

		public string Info()
		{
			return null;
		}

		/// <summary>
		/// Runs a new TransactionOperation on a fresh item that gets the input item's attributes
		/// through Ji plus the given Verb. It is used for BEGIN and INTERNAL_COMMIT.
		/// </summary>
		private static void CallTransaction(string p_verb, MIRORELContext p_context)
		{
			MIRORELItem item = p_context.CreateItem();
			StringUtil2.Ji(p_context.GetInputItem(), item, false);
			item.SetAttr("Verb", p_verb);
			p_context.Call(new TransactionOperation(), item);
		}

		/// <summary>
		/// When p_createFolder is true, the table name is appended to the folder path. The file
		/// name is a stamp from the batch Schema plus CommitCount, or for TableName_BatchNumber the
		/// table plus CommitCount; e.g. table orders with CommitCount 3 gives orders_3.
		/// </summary>
		private static string GetBatchFilePath(string p_uri, string p_folder, string p_table, TransactionOperation.BatchState p_batch, string p_naming, bool p_createFolder)
		{
			string folder = CombinePath(p_uri, p_folder, p_table, p_createFolder);
			if (!StringUtil2.cT(folder))
			{
				StringUtil2.cd(folder);
			}

			string fileName = p_batch.Schema.nQp("yyyyMMddhhmmssfff") + "_" + p_batch.CommitCount;
			if (StringUtil2.kC(p_naming, "TableName_BatchNumber"))
			{
				fileName = p_table + "_" + p_batch.CommitCount;
			}

			return StringUtil2.V(folder, fileName);
		}

		/// <summary>
		/// The uri goes through cq unless cA holds. The folder is added only when it is not Tk, and
		/// the table only when p_appendTable is set.
		/// </summary>
		private static string CombinePath(string p_uri, string p_folder, string p_table, bool p_appendTable)
		{
			string path = p_uri;
			if (!StringUtil2.cA(p_uri))
			{
				path = StringUtil2.cq(p_uri);
			}

			if (!StringUtil2.Tk(p_folder))
			{
				path = StringUtil2.V(path, p_folder);
			}

			if (!p_appendTable)
			{
				return path;
			}

			return StringUtil2.V(path, p_table);
		}

		/// <summary>
		/// Throws rather than returning null when BEGIN still leaves the connection without a
		/// current batch.
		/// </summary>
		private static TransactionOperation.BatchState GetBatch(MIRORELContext p_context)
		{
			IConnection connection = (IConnection)p_context.GetObject("connection");
			TransactionOperation.BatchState batch = TransactionOperation.GetCurrentBatch(connection);
			if (batch == null)
			{
				CallTransaction("BEGIN", p_context);
				batch = TransactionOperation.GetCurrentBatch(connection);
				if (batch == null)
				{
					throw new MIRORELException("", "Could not initialize the current file.");
				}
			}

			return batch;
		}

		/// <summary>
		/// The table comes from the Table input, falling back through kq to the parsed query's
		/// table name. With no table outside FilePerBatch, it returns "" with no extension.
		/// </summary>
		public static string GetOutputPath(MIRORELContext p_context)
		{
			string table = StringUtil2.kq(p_context.GetInput("Table"), ((SqlParser)p_context.GetObject("Query")).GetStatement().GetTableName());
			string insertMode = StringUtil2.kq(p_context.GetInput("InsertMode"), "SingleFile");
			string extension = null;
			try
			{
				if (table != null)
				{
					extension = StringUtil2.cn(table);
					table = StringUtil2.cw(table);
				}
			}
			catch (Exception)
			{
			}

			string path = "";
			// With CreateBatchFolder true (the default) and naming TableName_BatchNumber, table
			// orders and CommitCount 2 give orders/orders_2. Other naming uses the Schema stamp
			// instead of the table.
			if (StringUtil2.kC(insertMode, "FilePerBatch"))
			{
				TransactionOperation.BatchState batch = GetBatch(p_context);
				string naming = StringUtil2.kq(p_context.GetInput("BatchNamingConvention"), "Timestamp_BatchNumber");
				if (StringUtil2.kd(p_context.GetInput("CreateBatchFolder"), true))
				{
					path = table + "/";
				}

				if (StringUtil2.kC(naming, "TableName_BatchNumber"))
				{
					path = path + table + "_" + batch.CommitCount;
				}
				else
				{
					path = path + batch.Schema.nQp("yyyyMMddhhmmssfff") + "_" + batch.CommitCount;
				}
			}
			else if (!StringUtil2.Tk(table))
			{
				path = table;
			}
			else
			{
				return "";
			}

			if (StringUtil2.Tk(StringUtil2.cn(path)))
			{
				path += StringUtil2.kq(extension, ".csv");
			}

			return path;
		}
	}
}
