namespace DataAccess
{
	internal partial class AS2Receiver
	{
		// AS2Sender's name for LocateInSituFile: the newest test request of the inbox between the two parties (AS2Sender looks
		// one up for a message it sends, receiving false)
		internal static InSituRequest FindInSituRequest(string from, string to, bool receiving, InSituTestRunner runner, ref string log)
		{
			return LocateInSituFile(from, to, receiving, runner, ref log);
		}
	}
}
