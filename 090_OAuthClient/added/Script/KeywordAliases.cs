// ContextRegistry tests the keywords in the order of 087's KeywordFactory (src/KeywordFactory.cs, whose classes bear
// readable names): the keyword it calls byN stands where 087 has BreakKeyword ("break"), and bye, the keyword of a
// name that FeedUrls' alias table holds, is the alias keyword. Both are in src/FDN2_melmetro_Util.cs under those names.
global using byN = OAuthClient.BreakKeyword;
global using bye = OAuthClient.AliasKeyword;

namespace OAuthClient
{
	sealed partial class BreakKeyword
	{
		/// <summary>The keyword's names, as ContextRegistry reads them.</summary>
		internal static KeywordInfo V { get { return Info; } }
	}
}
