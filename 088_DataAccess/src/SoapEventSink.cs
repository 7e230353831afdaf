namespace DataAccess
{
	// the owner that SoapClient forwards its XML parse and transfer events to (it takes its owner as one when it is one); each
	// member matches its one call in SoapClient (DataAccess.Soap.cs), as IDavListener's match DavRequest's
	internal interface SoapEventSink
	{
		void KG(int kind, string text);
		void tu(string name, int index, string value);
		void KF(string name, bool[] flags);
		void KI(int index, string text);
		void Km(string name, string value);
		void P(string name, string prefix, string uri, string localName, string text, bool flag);
		void cd(int direction);
		void tc(int direction, long transferred, int percentDone);
		void cZ(int direction);
		void KA(int kind, string text);
		void tL(int kind, string first, string second);
	}
}
