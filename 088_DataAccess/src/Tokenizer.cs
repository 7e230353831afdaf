/*
 * Splits text into tokens separated by any character of delimiters, can return each delimiter as
 * its own one-character token, and exposes the tokens through the ListCursor calls. HasMoreTokens
 * records in newPosition where the next token starts. NextToken reuses that position instead of
 * scanning again, then clears it.
 */
namespace DataAccess
{

internal sealed class Tokenizer : ListCursor
{

	private int currentPosition;
	private int newPosition;
	private int maxPosition;
	private string text, delimiters;
	private bool returnDelimiters, delimitersChanged;
	/// <summary>
	/// The largest delimiter character; any text character above it is known not to be a delimiter
	/// without a search.
	/// </summary>
	private char maxDelimiterChar;

	private void SetMaxDelimiterChar()
	{
		if (delimiters == null)
		{
			maxDelimiterChar = '\0';
			return;
		}
		char e = '\0';
		for (int g = 0; g < delimiters.Length; g++)
		{
			char i = delimiters[g];
			if (e < i)
			{
				e = i;
			}
		}
		maxDelimiterChar = e;
	}

	internal Tokenizer(string e, string g, bool i)
	{
		currentPosition = 0;
		this.newPosition = -1;
		delimitersChanged = false;
		if (e == null)
		{
			e = "";
		}
		text = e;
		maxPosition = e.Length;
		delimiters = g;
		returnDelimiters = i;
		SetMaxDelimiterChar();
	}

	internal Tokenizer(string e, string g) : this(e, g, false)
	{
	}

	private int SkipDelimiters(int e)
	{
		if (delimiters == null)
		{
			throw new System.NullReferenceException();
		}
		int g;
		// When delimiters are returned as tokens, nothing is skipped.
		for (g = e; !returnDelimiters && g < maxPosition; g++)
		{
			char i = text[g];
			if (i > maxDelimiterChar || delimiters.IndexOf(i) < 0)
			{
				break;
			}
		}
		return g;
	}

	private int ScanToken(int e)
	{
		int g;
		for (g = e; g < maxPosition; g++)
		{
			char i = text[g];
			if (i <= maxDelimiterChar && delimiters.IndexOf(i) >= 0)
			{
				break;
			}
		}
		// When e equals g, the scan stopped on a delimiter at once, so that one character becomes
		// the token: with ",", "a,b" gives "a", ",", "b". NextToken only calls this with e below
		// maxPosition, so text[g] is in range.
		if (returnDelimiters && e == g)
		{
			char j = text[g];
			if (j <= maxDelimiterChar && delimiters.IndexOf(j) >= 0)
			{
				g++;
			}
		}
		return g;
	}

	internal bool HasMoreTokens()
	{
		this.newPosition = SkipDelimiters(currentPosition);
		return this.newPosition < maxPosition;
	}

	internal string NextToken()
	{
		currentPosition = this.newPosition >= 0 && !delimitersChanged ? this.newPosition : SkipDelimiters(currentPosition);
		delimitersChanged = false;
		this.newPosition = -1;
		if (currentPosition >= maxPosition)
		{
			// When no token is left, this throws a plain Exception.
			throw new System.Exception();
		}
		int e = currentPosition;
		currentPosition = this.ScanToken(currentPosition);
		return text.Substring(e, currentPosition - e);
	}

	public override bool HasValue()
	{
		return HasMoreTokens();
	}

	public override object GetValue()
	{
		return this.NextToken();
	}
}

}
