/*
 * Immutable record of one pattern character with two flags set by PatternParser: whether it is
 * '%', and whether the character just before it was a backslash.
 */
namespace DataAccess
{
  internal sealed class PatternChar
  {
    private bool isWildcard;
    private bool isEscaped;
    private char character;

    public PatternChar(char character, bool isWildcard, bool isEscaped)
    {
      this.character = character;
      this.isEscaped = isEscaped;
      this.isWildcard = isWildcard;
    }

    public char GetCharacter()
    {
      return this.character;
    }

    public bool IsEscaped()
    {
      return this.isEscaped;
    }

    public bool IsWildcard()
    {
      return this.isWildcard;
    }
  }
}
