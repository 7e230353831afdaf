using System.Text;
using System.Text.RegularExpressions;

namespace DataAccess
{
	/// <summary>The matches of a pattern in a text: whether there is one, and the text with each match replaced.</summary>
	internal sealed partial class EntryInfo
	{
		private readonly string text;
		private readonly MatchCollection matches;

		public EntryInfo(string text, MatchCollection matches)
		{
			this.text = text;
			this.matches = matches;
		}

		public bool Success()
		{
			return matches.Count > 0;
		}

		private int current;

		/// <summary>Whether there is a match; the first one becomes the current match.</summary>
		public bool f()
		{
			current = 0;
			return Success();
		}

		/// <summary>The text of a group of the current match.</summary>
		public string V(int group)
		{
			return matches[current].Groups[group].Value;
		}

		/// <summary>Moves to the next match; false when there is none.</summary>
		public bool V()
		{
			current++;
			return current < matches.Count;
		}

		/// <summary>The text with every match replaced ($1, ${name} ... name the groups of the match).</summary>
		public string ReplaceText(string replacement)
		{
			StringBuilder sb = new StringBuilder();
			int last = 0;
			foreach (Match m in matches)
			{
				sb.Append(text, last, m.Index - last).Append(m.Result(replacement));
				last = m.Index + m.Length;
			}
			return sb.Append(text, last, text.Length - last).ToString();
		}
	}

	/// <summary>What a sentinel holder carries.</summary>
	internal enum SentinelPayload
	{
		None
	}

	/// <summary>An entry of an index (kept in the order the index was built).</summary>
	internal sealed class IndexItem
	{
	}

	/// <summary>A row of a result kept in a row cache.</summary>
	internal sealed class ResultRow
	{
	}
}
