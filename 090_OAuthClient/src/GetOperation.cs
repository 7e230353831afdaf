/*
 * Records the query's slicer column values on the item, then dispatches the get to the JSON, XML
 * or CSV operation chosen by format. QD_calculateQueryColumns writes into item, so it must run
 * after Initialize.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class GetOperation : ProviderOperationBase, MIRORELOperation {
		#region MIRORELServiceProvider Interface

		public string Info() {
			return "";
		}

		public void Exec(MIRORELContext context) {

			Initialize(context);


			QD_calculateQueryColumns();

			string targetOperation = "";

			string metadataPath = item.GetAttr("xpath");
            if (format.Equals("JSON")) {
                // An existing jsonpath is kept; xpath is copied in only when jsonpath passes Tk.
                if (StringUtil2.Tk(item.GetAttr("jsonpath")))
                    item.SetAttr("jsonpath", metadataPath);
                targetOperation = "jsonproviderGet";
			}
            else if (format.Equals("XML")) {
                targetOperation = "xmlproviderGet";
            }
            else {
                // CSV goes through the options wrapper, which receives Get in the operation
                // attribute.
                item.SetAttr("operation", "Get");
                targetOperation = "csvproviderCSVOptionsWrapper";
            }
			context.Call(ResolveOperation(targetOperation), item);

		}

		/// <summary>
		/// For each queryslicercolumn name of the queried table, stores the value FindEqualValue
		/// finds in the criteria under the column's own name. It also appends a
		/// reflectedelementname and reflectedelementvalue pair. Example: with one existing pair and
		/// two names, the new pairs land at indexes 1 and 2.
		/// </summary>
		private void QD_calculateQueryColumns() {

			SqlParser odc = (SqlParser)context.GetObject("query");
			if(!(odc.GetSelect() == null || odc.GetSelect().GetCriteria() == null)) {

				string tablename = odc.GetSelect().GetTableName();

				if (StringUtil2.Tk(tablename))
					return;

				SqlConditionNode sqt = odc.GetSelect().GetCriteria();
				
				try {
					TableInfo[] tables = ((IDataConnection)(context.GetObject("connection"))).GetTables(null, null, tablename);
					if(tables.Length == 0)
						return;
					string slicerColumnName = tables[0].GetExtraInfo("queryslicercolumn");
					if(StringUtil2.Tk(slicerColumnName))
						return;
					string[] columnName = StringUtil2.LN(slicerColumnName, ",");
					int icur = item.GetAttrCount("reflectedelementname");
					foreach(string strn in columnName) {
						string val = ProviderUtilities.FindEqualValue(sqt, strn);
						item.SetAttr(strn, val);
						item.SetAttr("reflectedelementname", strn, icur);
						item.SetAttr("reflectedelementvalue", val, icur);
						icur++;
					}
				}
				catch (System.Exception) {}
			}
		}
		#endregion
	}
}
