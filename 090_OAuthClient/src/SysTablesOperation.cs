/*
 * Dispatches a table listing by format and passes itself as the callback. Each row from the target
 * operation therefore reaches FireItem, which fills tablepath before the row is pushed.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class SysTablesOperation : ProviderOperationBase, MIRORELOperation, MIRORELCallback {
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
				targetOperation = "jsonproviderSysTables";
			}
			else if (format.Equals("XML")) {
				targetOperation = "xmlproviderSysTables";
			}
            else {
                item.SetAttr("op", "tables");
                targetOperation = "csvproviderSysSchema";
            }
			context.Call(ResolveOperation(targetOperation), item, this);
		}

		#endregion
		#region MIRORELCallback Interface

		/// <summary>
		/// Copies other:jsonpath or other:xpath into tablepath according to format, leaving CSV
		/// rows as they are. It then calls PushItem on the context saved by Initialize.
		/// </summary>
		public virtual void FireItem(MIRORELItem item) {
			if(format.Equals("JSON"))
				item.SetAttr("tablepath", item.GetAttr("other:jsonpath"));
			else if (format.Equals("XML"))
				item.SetAttr("tablepath", item.GetAttr("other:xpath"));
			context.PushItem();
		}

		#endregion
	}
}
