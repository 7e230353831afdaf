namespace DataAccess
{
	/// <summary>
	/// A feed formatter of the script language ("[_feed | name(params)]"): FormatterCall (Values.cs) writes a feed
	/// as cy, the text before it, with the first item and the arguments, dr for each further item, and PW, the text after
	/// it; its default library is FeedFormatter and ExecutionContext.a(name) gives a named one. The twins hold the same
	/// three steps: MelmeTro's MIRORELFeedFormatter (FeedStart, FormatItem, FeedEnd) and 087's Formatter (GetHeader,
	/// FormatTable, GetFooter, ItemTableFormatter the default).
	/// </summary>
	internal interface IFeedFormatter
	{
		string cy(MirorelItemView item, string[] parameters);

		string dr(MirorelItemView item);

		string PW();
	}

	/// <summary>
	/// An item formatter of the script language ("[item.name(params)]"): FormatterCall formats a whole item with
	/// its arguments by ce; its default library is ItemFormatter and ExecutionContext.xx(name) gives a named one. The
	/// twins: MelmeTro's MIRORELItemFormatter.FormatItem(item, params) and 087's FunctionLoader.FormatAttributes
	/// (ItemAttributesFunction the default).
	/// </summary>
	internal interface IItemFormatter
	{
		string ce(MirorelItemView item, string[] parameters);
	}
}
