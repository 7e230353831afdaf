// OAuthEvent is MergeTarget: OAuthFlow tells the settings' TokenProvider() an OAuthEvent with the settings, and the
// handler TokenProvider() hands out, IMergeHandler, takes exactly the settings and a MergeTarget (MergeRows).
global using OAuthEvent = DataAccess.MergeTarget;

namespace DataAccess
{
	internal static class MergeHandlerNames
	{
		/// <summary>The token provider told of a step of the sign-in: MergeRows, the one member of the same shape (087's
		/// twin OAuthHelper calls OnAuthStage(context, AuthStage.BeforeAccessToken) at the same step).</summary>
		public static void Notify(this IMergeHandler handler, OAuthSettings settings, MergeTarget target) { handler.MergeRows(settings, target); }
	}
}
