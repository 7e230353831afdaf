using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>Path lookups in a parsed document tree.</summary>
	public class QueryNodeTests
	{
		private static QueryNode Tree()
		{
			QueryNode root = new QueryNode(null, "json", 0);
			QueryNode rows = new QueryNode(root, "rows", 0);
			root.AddChild(rows);
			foreach (string name in new[] { "row", "total", "row", "row" })
			{
				rows.AddChild(new QueryNode(rows, name, 0));
			}
			return root;
		}

		[Fact]
		public void XPathStepsCountMatchingSiblingsFromOneAndFromTheEnd()
		{
			QueryNode root = Tree();
			QueryNode rows = root.SelectByPath(new PathSplitter("/json/rows", "/"), true, false);
			Assert.Equal("rows", rows.GetName());

			QueryNode second = root.SelectByPath(new PathSplitter("/json/rows/row[2]", "/"), true, false);
			Assert.Same(rows.SelectByPath(new PathSplitter("row[2]", "/"), false, false), second);
			Assert.Null(root.SelectByPath(new PathSplitter("/json/rows/row[9]", "/"), true, false));

			QueryNode last = rows.SelectByPath(new PathSplitter("row[last()]", "/"), false, false);
			QueryNode beforeLast = rows.SelectByPath(new PathSplitter("row[last()-1]", "/"), false, false);
			Assert.NotSame(last, beforeLast);
			Assert.Same(second, beforeLast);
		}

		[Fact]
		public void JsonPathIndexesCountFromZeroAndDoubleDotIsNotSupported()
		{
			QueryNode root = Tree();
			PathCursor first = new PathCursor();
			first.Y("$.rows.row[0]");
			PathCursor second = new PathCursor();
			second.Y("$.rows.row[1]");
			QueryNode a = root.SelectByCursor(first);
			QueryNode b = root.SelectByCursor(second);
			Assert.Equal("row", a.GetName());
			Assert.NotSame(a, b);

			PathCursor deep = new PathCursor();
			deep.Y("$..row");
			Assert.Null(root.SelectByCursor(deep));
		}
	}
}
