namespace DataAccess
{
	internal partial class XmlTextParser
	{
		// An error met while the parse goes on (ChannelBase.sF's name, Pop3Client's at the same place): told to the handler as
		// its error event (RaiseError, the code and text of the error); MultiStatusParser reports an attribute it cannot write so.
		public void sF(EdiException error) { RaiseError(error.n(), error.q()); }
	}
}
