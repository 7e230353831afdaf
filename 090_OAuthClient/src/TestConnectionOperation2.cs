/*
 * Picks the test-connection operation for the validated format and passes it the prepared item.
 * For JSON, the item's xpath is first copied into jsonpath.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class TestConnectionOperation2 : ProviderOperationBase, MIRORELOperation {
		#region MIRORELServiceProvider Interface

		public string Info() {
			return "";
		}

		public void Exec(MIRORELContext context) {

			Initialize(context);

			string targetOperation = "";
			string metadataPath = item.GetAttr("xpath");

			if (format.Equals("JSON")) {
				// Unlike GetOperation, any existing jsonpath is overwritten here.
				item.SetAttr("jsonpath", metadataPath);
				targetOperation = "jsonproviderTestConnection";
			}
			else if (format.Equals("XML")) {
				targetOperation = "xmlproviderTestConnection";
			}
            else {
                targetOperation = "csvproviderTestConnection";
            }
			context.Call(ResolveOperation(targetOperation), item);
		}
		#endregion
	}
}
