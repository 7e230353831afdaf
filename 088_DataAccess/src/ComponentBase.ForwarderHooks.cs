namespace DataAccess
{
	internal partial class ComponentBase
	{
		// the settings hook (as EmptyBytes.Qj): a setting read ("Name") or written ("Name=value"), each component handling its own
		// before the base; ServiceHeaderForwarder hands the rest here, and the base knows none and answers "" (the caller settles it)
		protected internal virtual string GetResponseText(SettingRequest request) { return ""; }

		// puts the component's settings back to their first values (ServiceHeaderForwarder's calls base first); the base keeps none
		protected internal virtual void ResetFields() { }

		// ends the component's work: ServiceHeaderForwarder's Release resets its fields so (the caller settles it)
		public virtual void Release() { ResetFields(); }

		// the component's error, status-code and flags events, which ServiceHeaderForwarder relays to its owner; the base raises none
		public virtual void ForwardError(int code, string message, string detail) { }

		public virtual void ForwardCode(int code, string message) { }

		public virtual void ForwardFlags(string name, bool[] flags) { }

		// the headers of the last response, set by the component that reads it
		protected internal string transferredHeaders = "";

		// the headers of the last response ("TransferredHeaders"; GisbSender logs them after the status line bT(), TransferClient and
		// IdcrlClaimsProvider between it and the body bZ()): "" until a response is read (the callers settle it)
		public string Mh() { return transferredHeaders; }
	}

	// the owner that ServiceHeaderForwarder relays its events to (binary data, a six-text record, a message, an error, a code and
	// flags), in the order of its Forward* methods; the caller settles each member
	internal interface lPX
	{
		void KK(string name, string type, byte[] data);
		void XB(string first, string second, string third, string fourth, string fifth, string sixth);
		void KH(string name, string type, string text);
		void KQ(int code, string message, string detail);
		void vX(int code, string message);
		void vN(string name, bool[] flags);
	}

	internal partial class HexCodec
	{
		// ServiceHeaderForwarder's URL codec turns it on after choosing the format: strict (V), the one switch of the codec that
		// a caller sets on (the caller settles only that it is a switch)
		public void LQ(bool value) { V(value); }
	}
}
