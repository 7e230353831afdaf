namespace DataAccess
{
	/// <summary>
	/// IServerEvents (declared by no part): the server side's TLS events, each with the connection id first (TlsHandshake
	/// passes ""), which TlsHandshake raises on its listener beside ICallbackSink's client-side ones and SecureServer on its
	/// parent. Its one implementer, TlsHandshake2, names them; the callers' names are paired by their argument shapes:
	/// e and onRequest (id, bytes, three texts, accept) ForwardCertificateRequest, Q and onCommand (id, two texts, an int[] and
	/// three string[]) OnCertificateChain, onMessage (id, text) OnTransportParam, the one (string, string) event left.
	/// </summary>
	internal interface IServerEvents
	{
		void OnTransportParam(string connectionId, string message);

		void ForwardCertificateRequest(string connectionId, byte[] data, string text1, string text2, string text3, bool[] accept);

		void OnCertificateChain(string connectionId, string text1, string text2, int[] flags, string[] names, string[] values, string[] extras);
	}

	internal static class ServerEventsNames
	{
		public static void onMessage(this IServerEvents events, string connectionId, string message) { events.OnTransportParam(connectionId, message); }

		public static void e(this IServerEvents events, string connectionId, byte[] data, string text1, string text2, string text3, bool[] accept) { events.ForwardCertificateRequest(connectionId, data, text1, text2, text3, accept); }

		public static void onRequest(this IServerEvents events, string connectionId, byte[] data, string text1, string text2, string text3, bool[] accept) { events.ForwardCertificateRequest(connectionId, data, text1, text2, text3, accept); }

		public static void Q(this IServerEvents events, string connectionId, string text1, string text2, int[] flags, string[] names, string[] values, string[] extras) { events.OnCertificateChain(connectionId, text1, text2, flags, names, values, extras); }

		public static void onCommand(this IServerEvents events, string connectionId, string text1, string text2, int[] flags, string[] names, string[] values, string[] extras) { events.OnCertificateChain(connectionId, text1, text2, flags, names, values, extras); }
	}
}
