/*
 * Tests a JSON connection by resolving URIs and listing tables, falling back to views, then
 * reading the columns of the first one found. On success it pushes one item with success true. Any
 * exception is rethrown wrapped in TimeParseException.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class JsonTestConnectionOperation : JsonProviderBase, MIRORELOperation {
		#region MIRORELServiceProvider Interface

		public string Info() {
			return "";
		}

		public void Exec(MIRORELContext context) {

			Initialize(context);

			ResolveUris(Context, WorkItem);


			string tablename = WorkItem.GetAttr("uri", 0);

			try {
				TableInfo[] tables = Connection.GetTables(Connection.GetCatalogName(), Connection.GetSchemaName(), null);
				if (tables == null || tables.Length == 0) {
					tables = Connection.GetViews(Connection.GetCatalogName(), Connection.GetSchemaName(), null);
				}
				if (tables != null && tables.Length != 0) {
					Connection.GetColumns(tables[0].GetCatalogName(), tables[0].GetSchemaName(), tables[0].GetTableName());
				} else {
					// With no tables or views, the test passes without reading columns, unless the
					// first uri passes Tk.
					if (StringUtil2.Tk(tablename)) {
						// Can not get columns
						throw new MIRORELException("TestConnection", "URI or DataSource must be set if schemas are not available in " + Connection.gf());
					}
				}
			}
			catch (System.Exception e) {
				throw new TimeParseException(e);
			}

			Context.SetOutput("success", "true");
			Context.PushItem();

		}

		#endregion
	}
}
