namespace OAuthClient
{
	// The interface of the message tables (Messages.GetMessage: the text of a message in a culture).
	// It is declared in src/OAuthClient.10.cs, which is still out; when that file builds, this copy goes.
	internal interface ITextMatcher
	{
		string MatchText(string text, string pattern);
	}
}
