/*
 * Kind-6 root of the path tree with empty name and text and no document segment; it matches only
 * the exact, case-sensitive name root.
 */
using System;
namespace DataAccess
{
	internal sealed class RootNode : NodeList
	{
		public override string GetNodeName()
		{
			return "";
		}

		public override string GetNodeText()
		{
			return "";
		}

		public override int GetNodeKind()
		{
			return 6;
		}

		public override EdiSegment GetDocumentNode()
		{
			return null;
		}

		public override bool MatchesName(string d)
		{
			return "root".Equals(d);
		}
	}
}
