namespace DataAccess
{
	internal partial class DataItem
	{
		// 087's AttributeItem.RemoveNamespace (UnsetElement): the prefix's declaration removed when it is for that URI
		public void jB(string prefix, string uri)
		{
			if (namespaces == null || StringUtil.IsNullOrEmpty(prefix) || StringUtil.IsNullOrEmpty(uri) || prefix.Trim().Length == 0 || uri.Trim().Length == 0)
				return;
			string key = ToPrefixKey(prefix);
			if (key != null && uri.Equals(namespaces[key]))
				namespaces.Remove(key);
		}
	}
}
