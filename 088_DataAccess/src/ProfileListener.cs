namespace DataAccess
{
	/// <summary>
	/// The owner of ProfileManager as its listener: the partner directory a partner.cfg is read from, which the
	/// listener may replace in directories[0] (LoadPartnerProfile), and the errors of its XML parser (OnError), the two
	/// calls ProfileManager makes.
	/// </summary>
	internal interface ProfileListener
	{
		void OnResolvePartnerDirectory(string partner, string[] directories);
		void OnError(int code, string message);
	}
}
