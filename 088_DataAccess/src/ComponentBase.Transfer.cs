namespace DataAccess
{
	// ComponentBase's members that SoapClient (DataAccess.Soap.cs) and TransferClient call beyond ComponentBase.Http.cs and
	// ComponentBase.Clients.cs (twin: 087's HttpClientCore)
	internal partial class ComponentBase
	{
		// SoapClient's action 0 (ChannelBase.uI's twin, 087's PerformAction(0)): interrupts the current action
		internal virtual void uI() { Interrupt(); }

		// before an action: the last action's error is forgotten (ChannelBase.uG's twin)
		public void uG() { O = null; }

		// after an action that ended in a timeout (201): the connection is closed (087's PerformAction disconnects then)
		public void VM() { vB(false); }

		// the request's Content-Type as set with rr (SoapClient sets its own when none is)
		public string uW() { return contentType; }

		// 087's GetResponseState: 2 once the status line of the last response is read (its body follows), else 0
		public int C() { return statusLine.Length > 0 ? 2 : 0; }

		// 087's GetBodyMode (2: a body of unknown length read to its end): eX reads each body whole and knows its length, 0
		public int l() { return 0; }

		// 087's HttpClientCore.bdc (the AttachedFile): the file whose bytes the request sends, read by eX as the request stream
		// and closed after it; "" sets none
		public void i(string path)
		{
			if (!string.IsNullOrEmpty(path)) tL(new FileReadStream2(path), true);
		}

		// the stream the response body goes to, as set with vd (TransferClient finishes a decryption on it)
		public DataStream R() { return responseStream; }

		// the headers of the last response as a list of CommandLine2 (TransferClient's GetHeaderValue)
		public ObjectList3 bK()
		{
			ObjectList3 headers = new ObjectList3();
			HeaderParser2.Y(headers, transferredHeaders);
			return headers;
		}

		// 087's HttpClientCore.ResetTransferredData: the kept response body is dropped
		public void MM() { responseBody = hmj; }
	}
}
