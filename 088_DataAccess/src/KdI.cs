namespace DataAccess
{
	/// <summary>
	/// The render keyword (mirorel:render; RssFeedProcessor reads its definition, o, to tell the render of a feed's parent from
	/// other keywords): 087's RenderKeyword.Definition. Its body (087's RenderKeyword, the feed's render to items) is not
	/// written: no part calls it and the keyword factory does not make it.
	/// </summary>
	internal sealed class KdI
	{
		internal static ElementDefinition o = new ElementDefinition("render", "mirorel:render", "api:render", "arc:render", System.Array.Empty<string>());
	}
}
