/*
 * Reads text through a StringReader and tracks string-delimiter and comment state while building
 * tokens into a StringBuilder.
 */
using System.IO;
using System.Text;

internal sealed partial class Tokenizer
{
  private StringReader m_reader;
  private int m_currentPeek;
  private char m_currentChar;
  private int m_currentInt;
  private char m_stringDelimiter;

  private char m_lastChar;

  private bool m_inString;
  private bool m_inComment;
  private StringBuilder m_stringBuilder;
  private MyToken token;

  internal Tokenizer(string text)
  {
    this.m_reader = new StringReader(text);
    this.m_currentPeek = 0;
    this.m_currentChar = ' ';
    this.m_currentInt = this.m_reader.Read();
    this.m_lastChar = (char)this.m_currentInt;
    this.m_stringDelimiter = ' ';
    this.m_inString = false;
    this.m_stringBuilder = new StringBuilder(100);
    this.token = MyToken.wUnknow;
    this.NextToken();
  }
}
