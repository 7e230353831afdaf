/*
 * Generates a schema script for one table and delivers it to a stream, a file, or an output value.
 * While the table's info and columns are fetched, it sets _ignore_generateschemafiles and
 * _TableName on the connection, then resets them. In AggregateFiles mode the script names only a
 * wrapper get script; otherwise it names get, add, merge and delete scripts. The table's other:uri
 * is replaced before the script is built.
 */
using System;
using System.Web;
using System.IO;
using MelmeTro;

namespace OAuthClient
{
	internal class CreateSchemaOperation : CsvOperationBase, MelmeTro.MIRORELOperation
	{
		public void Exec(MelmeTro.MIRORELContext context)
		{
			Initialize(context);
			IConnection connection = (IConnection)context.GetObject("connection");
			connection.D(OperationKinds.CreateSchemaKeyword, "CreateSchema");
			BinaryValue stream = (BinaryValue)context.GetObject("stream:FileStream");
			string tableName = context.GetInput("TableName");
			string fileName = context.GetInput("FileName");
			if (!StringUtil2.Tk(fileName))
			{
				// A FileName input also calls connection.D with the disk I/O keyword.
				connection.D(OperationKinds.DiskIoKeyword, "CreateSchema");
			}
			try
			{
				// These properties hold only around the two lookups below. A failure while setting
				// or resetting them becomes a "Cannot create schema" error.
				connection.SetConnectionProperty("_ignore_generateschemafiles", "true");
				connection.SetConnectionProperty("_TableName", tableName);
			}
			catch (System.Exception error)
			{
				throw ErrorMessages2.CreateException("", "Cannot create schema. {0}", new object[] { StringUtil2.wZ(error) });
			}
			EvdeFen.Sql.TableInfo table = GetTableInfo(tableName);
			ColumnInfoCollection columns = GetTableColumns(connection, tableName);
			try
			{
				connection.SetConnectionProperty("_ignore_generateschemafiles", "false");
				connection.SetConnectionProperty("_TableName", "");
			}
			catch (System.Exception error)
			{
				throw ErrorMessages2.CreateException("", "Cannot create schema. {0}", new object[] { StringUtil2.wZ(error) });
			}
			string getScript;
			string addScript = null;
			string mergeScript = null;
			string deleteScript = null;
			// AggregateFiles supports reading only, so the add, merge and delete script names stay
			// null.
			if (StringUtil2.kd(connection.GetConnectionProperty("AggregateFiles"), false))
			{
				getScript = "csvproviderCSVOPTIONSWRAPPER";
			}
			else
			{
				getScript = "csvproviderGet";
				addScript = "csvproviderAdd";
				mergeScript = "csvproviderMerge";
				deleteScript = "csvproviderDelete";
			}
			MelmeTro.MIRORELItem attributes = context.CreateItem();
			attributes.SetAttr("uri", table.GetExtraInfo("other:uri"));
			string schema = ProviderUtilities.BuildSchemaScript(table, columns.GetColumnArray(), attributes, getScript, addScript, mergeScript, deleteScript, null, StringUtil2.kd(connection.GetConnectionProperty("UseSimpleNames"), false));
			// Output goes to the stream when one is given. Otherwise, depending on StringUtil2.Tk
			// for fileName, the script goes either to a FileData output or to the named file
			// through FileLoader.V.
			if (stream != null)
			{
				try
				{
					stream.nyO(StringUtil2.wk(schema));
				}
				catch (System.Exception error)
				{
					throw ErrorMessages2.CreateException("", "Cannot create schema. {0}", new object[] { StringUtil2.wZ(error) });
				}
			}
			else if (StringUtil2.Tk(fileName))
			{
				context.SetOutput("FileData", StringUtil2.Ef(schema));
			}
			else
			{
				FileLoader.V(context, schema, fileName, 2, false);
			}
			context.SetOutput("result", "success");
			context.PushItem();
		}
		/// <summary>
		/// Rebuilds the table info, copying every extra info entry in order as name and value
		/// pairs, except other:uri. That entry takes the URI input, or the item's URI, with the
		/// table's stored URI passed as kq's second argument.
		/// </summary>
		private EvdeFen.Sql.TableInfo GetTableInfo(string tableName)
		{
			EvdeFen.Sql.TableInfo table = ProviderUtilities.FetchTables(this.Connection, this.Connection.GetCatalogName(), this.Connection.GetSchemaName(), tableName, true, true);
			string uri = this.Context.GetInput("URI");
			uri = StringUtil2.kq((!StringUtil2.Tk(uri) ? uri : this.Item.GetAttr("URI")), table.GetExtraInfo("other:uri"));
			string[] names = table.ListExtraInfoNames();
			ItemList<string> extraInfo = new ItemList<string>();
			string[] array = names;
			foreach (string name in array)
			{
				extraInfo.Add(name);
				if (name.Equals("other:uri"))
				{
					extraInfo.Add(uri);
				}
				else
				{
					extraInfo.Add(table.GetExtraInfo(name));
				}
			}
			table = new EvdeFen.Sql.TableInfo(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName(), table.GetTableType(), table.GetProperties(), table.GetRemark(), table.GetIsHidden(), extraInfo);
			return table;
		}
		/// <summary>
		/// Keeps only columns whose table name equals tableName, ignoring case. Columns whose name
		/// and alias HasColumn already reports are skipped, so duplicates appear once.
		/// </summary>
		private ColumnInfoCollection GetTableColumns(IConnection connection, string tableName)
		{
			ColumnInfoCollection columns = new ColumnInfoCollection();
			string lowerName = tableName.ToLower();
			EvdeFen.Sql.ColumnInfo[] array = ProviderUtilities.GetConnectionColumns(connection, tableName);
			foreach (EvdeFen.Sql.ColumnInfo column in array)
			{
				if (column.GetTableName().ToLower().Equals(lowerName) && !columns.HasColumn(column.GetColumnName(), column.GetColumnAlias()))
				{
					columns.u(column);
				}
			}
			return columns;
		}
		public string Info()
		{
			return "";
		}
	}
}
