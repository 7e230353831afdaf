namespace DataAccess
{
	/// <summary>
	/// OcspStream's listener: like XmlTextParser's IEdiWriter, the first constructor argument is kept when it is one;
	/// OcspStream calls none of its members.
	/// </summary>
	internal interface ConnectionHandle
	{
	}
}
