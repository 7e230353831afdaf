/*
 * Initializes the item, which also validates the format, and passes it to the JSON disconnect
 * operation whatever the resolved format is.
 */
using MelmeTro;
using EvdeFen.Sql;
using EvdeFen.Sql.MIROREL;

namespace OAuthClient {
	internal class DisconnectOperation : ProviderOperationBase, MIRORELOperation {
		#region MIRORELServiceProvider Interface

		public void Exec(MIRORELContext context) {

			Initialize(context);
			context.Call(ResolveOperation("jsonproviderDisconnect"), item);
			context.Call(ResolveOperation(""), item);
		}

		public string Info() {
			return "";
		}

		#endregion
	}
}
