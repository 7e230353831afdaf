namespace DataAccess
{
	internal partial class ConnectionWrapper
	{
		// NavigatorWrapper.GetChildType: 087's twin (XmlNavigator's GetNodeType, tO) reads a child element's prefix at this place of the list.
		public string GetChildType(int index) { return GetNodePrefix(index); }

		// NavigatorWrapper.GetBaseUri (the caller settles it): of the current element's accessors the one no other name reaches,
		// its parent's name, as 087's twin lists it beside the element's own name, namespace and path.
		public string GetBaseUri() { return GetDomParentName(); }
	}
}
