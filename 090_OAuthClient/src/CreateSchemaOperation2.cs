/*
 * Picks the create-schema operation for the validated format (JSON, XML or CSV) and passes it the
 * prepared item. For JSON, the item's xpath value is first copied into jsonpath.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class CreateSchemaOperation2 : ProviderOperationBase, MIRORELOperation {
		#region MIRORELServiceProvider Interface

		public void Exec(MIRORELContext context) {

			Initialize(context);


			string targetOperation = "";

			string metadataPath = item.GetAttr("xpath");
			if (format.Equals("JSON")) {
				// The value overwrites any jsonpath already on the item.
				item.SetAttr("jsonpath", metadataPath);
				targetOperation = "jsonproviderCreateSchema";
			}
			else if (format.Equals("XML")) {
				targetOperation = "xmlproviderCreateSchema";
			}
            else {
                targetOperation = "csvproviderCreateSchema";
            }
			context.Call(ResolveOperation(targetOperation), item);
		}

		public string Info() {
			return "";
		}

		#endregion
	}
}
