/*
 * Picks the table-columns operation for the validated format and passes it the item. For JSON,
 * xpath is first copied into jsonpath.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class SysTableColumnsOperation : ProviderOperationBase, MIRORELOperation {
		#region MIRORELServiceProvider Interface

		public string Info() {
			return "";
		}

		public void Exec(MIRORELContext context) {

			Initialize(context);

			string targetOperation = "";

			string metadataPath = item.GetAttr("xpath");
			if (format.Equals("JSON")) {
				item.SetAttr("jsonpath", metadataPath);
				targetOperation = "jsonproviderSysTableColumns";
			}
			else if (format.Equals("XML")) {
				targetOperation = "xmlproviderSysTableColumns";
			}
            else {
                // The same csvproviderSysSchema operation serves table listing, which sets op to
                // tables instead of columns.
                item.SetAttr("op", "columns");
                targetOperation = "csvproviderSysSchema";
            }
			context.Call(ResolveOperation(targetOperation), item);
		}
		
		#endregion
	}
}
