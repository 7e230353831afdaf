namespace DataAccess
{
	/// <summary>
	/// The events of the JWT component, which no part declares and no class of the first commit implements:
	/// JwtProcessor and its encryptor and verifier (PrimaryLogForwarder, SecondaryLogForwarder) take their owner as their
	/// listener when the owner is one ("owner is SessionLog") and tell it their status (QG), a certificate event (Qm), a
	/// recipient (QI) and their two traces (BN, By), with the arguments JwtProcessor's ReportCode, ReportWarning,
	/// ReportInfo, ReportTrace and ReportDebug pass, as ComponentListeners.cs holds the other components' listeners.
	/// </summary>
	internal interface SessionLog
	{
		void QG(int code, string message);
		void Qm(string name, string value);
		void QI(string name, string value);
		void BN(string name, string value, int level);
		void By(string name, string value, int level);
	}
}
