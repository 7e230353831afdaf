using System;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>ErrorHelpers' members under the names the storages call them by: l/Wrap coalesce, W isInterruptionException, D process_errors.</summary>
	internal sealed partial class ErrorHelpers
	{
		internal static MIRORELException l(Exception error) { return coalesce(error); }

		internal static MIRORELException Wrap(Exception error) { return coalesce(error); }

		internal static bool W(Exception error) { return isInterruptionException(error); }

		internal static void D(Exception error, ConnectionContext context, HttpResponseHandler handler) { process_errors(error, context, handler); }
	}
}
