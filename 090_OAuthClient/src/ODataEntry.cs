/*
 * Holds one parsed OData entry: metadata fields plus parallel property name and value lists.
 */
using System;

namespace OAuthClient
{
	internal class ODataEntry
	{
		public string Id;
		public string Type;
		public string Uri;
		public string DeferredUri;
		public bool IsCollection;
		public ItemList2 PropertyNames = new ItemList2();
		public ItemList2 PropertyValues = new ItemList2();
	}
}
