using System;

namespace SqlFunctions
{
	/// 
	///  <summary> Holds namespace and tag, which are both filled in, or have the namespace empty. </summary>
	/// 
	/// @exclude 
	internal sealed class ResolvedName
	{
		public string LocalName;
		public string Prefix;
		public string NamespaceUri;

		// The name as written in the markup.
		public string RawName;
		public ResolvedName()
		{
			this.LocalName="";
			this.Prefix="";
			NamespaceUri="";
			RawName="";
		}

		public ResolvedName(string name)
		{
			this.LocalName = name;
			this.Prefix = "";
			NamespaceUri = "";
			RawName = name;
		}
		public ResolvedName(string prefix,string localName,string namespaceUri,string rawName)
		{
			this.LocalName = localName;
			this.Prefix = prefix;
			NamespaceUri = namespaceUri;
			RawName = rawName;
		}

		public string GetPath()
		{
			string path = this.LocalName;
			if(NamespaceUri.Length > 0 && !NamespaceUri.EndsWith("/"))
			{
				path = "/" + path;
			}
			path = NamespaceUri+path;

			return path;
		}

		/// <summary>
		/// A query name matches on the raw name, the local name or the namespace-qualified path.
		/// </summary>
		public bool MatchesName(string name)
		{
			return StringHelper.n(RawName, name) || StringHelper.n(this.LocalName, name) || StringHelper.n(name, GetPath());
		}
	}
}
