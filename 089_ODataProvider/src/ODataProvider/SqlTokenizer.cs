using System;
using System.Text;
using EvdeFen.Sql;
using System.Globalization;

namespace ODataProvider {
  internal class SqlTokenizer {
	//Keep track of string value.
	private string statement;
	//Position in string.
	private int strPos;

  protected internal EvdeFen.Sql.SqlToken CurrentToken;
	//position of the start of the current token
	private int tokenPos;
	protected internal bool IsQuotedToken;
	private int cleanStartPos;
	//THe escape character to use, defaults to "\"
	private readonly char escapeChar;

	//Used for completly ignoring types of string literal indicators
	private string[] stringLiteralsToRemove = new String[] {"_latin1", "_utf8", "N"};

  private static string[] operators = new string[] {"+","-","*","/",">","<","==",">=","<=","!="};
	private string[] informationSchemaPrepend = new string[] {"?", "@"};
	private static CultureInfo numberFormatInfo=System.Globalization.CultureInfo.InvariantCulture;

	/**
	* Constructor, builds a tokenizer using the passed string as the source text.
	* @param s The string to tokenize
	*/
	public SqlTokenizer(string s) {
	  this.statement=s;
	  this.strPos = 0;
	  this.tokenPos=0;
	  this.cleanStartPos=0;
	  this.CurrentToken=EvdeFen.Sql.SqlToken.None;
	  this.escapeChar='\\';
	}

	/**
	* Constructor, builds a tokenizer using the passed string as the source text.
	* @param s The string to tokenize
	*/
	[System.Obsolete]
	public SqlTokenizer(string s, char c)
	{
	  this.statement=s;
	  this.strPos = 0;
	  this.tokenPos=0;
	  this.cleanStartPos=0;
	  this.CurrentToken=EvdeFen.Sql.SqlToken.None;
	  this.escapeChar=c;
	}

	/**
	* Constructor, builds a tokenizer using the passed string as the source text.
	* @param s The string to tokenize
	*/
	public SqlTokenizer(string s, EvdeFen.Sql.TokenizerExtension te) {
	  this.statement=s;
	  this.strPos = 0;
	  this.tokenPos=0;
	  this.cleanStartPos=0;
	  this.CurrentToken=EvdeFen.Sql.SqlToken.None;
	  this.escapeChar = te.GetEscapeChar();

          String[] rtr = te.GetLiteralStrPrefix();
          if (rtr != null && rtr.Length > 0)
          {
            this.stringLiteralsToRemove = rtr;
          }

          String[] parameterStr = te.GetParameterPrefix();
          if (parameterStr != null && informationSchemaPrepend.Length > 0)
          {
            this.informationSchemaPrepend = parameterStr;
          }
	}

	public EvdeFen.Sql.SqlToken GetCurrentToken() 
	{
	  return this.CurrentToken;
	}

	public string GetSql()
	{
	  return this.statement;
	}

	/// <summary>
	/// Returns the text from the marked start to the current position. Surrounding whitespace and
	/// ';' are trimmed off.
	/// </summary>
	public string GetStatementText() 
	{
	  int endpos = this.strPos;
	  if (endpos > this.statement.Length) {
		endpos--;
	  }
	  return StringUtil2.Substring(this.statement, this.cleanStartPos, endpos).Trim(new char[] {' ','\t','\n','\r',';'}); 
	}

	/// <summary>
	/// Whitespace is skipped first so the statement text starts at its first token.
	/// </summary>
	public void MarkStatementStart() 
	{
	  this.trim();
	  this.cleanStartPos = this.strPos;
	}

	public int GetPosition() 
	{
	  return this.strPos;
	}

	public int GetTokenStart() 
	{
	  return this.tokenPos;
	}

	public EvdeFen.Sql.SqlToken ReadIdentifier() 
	{
	  EvdeFen.Sql.SqlToken tk = this.ReadToken();
	  if (tk.IsEmpty() || tk.Kind == EvdeFen.Sql.TokenKind.Identifier) 
	  {
		return tk;
	  }
	  throw CreateParseException(ErrorFactory3.Format("Expected identifier but found {0} with value '{1}' instead at position {2}.", new object[] {tk.Kind, tk.Value, this.GetPosition()}));
	}

	public void ExpectKeyword(string s)
	{
	  EvdeFen.Sql.SqlToken tk = this.ReadToken();
	  if (tk.IsEmpty()) {
		throw CreateParseException(ErrorFactory3.Format("Expected {0} but statement ended prematurely.", new object[] {s}));
	  }
	  if (!tk.IsKeyword(s)) 
	  {
		throw CreateParseException(ErrorFactory3.Format("Expected identifier but found {0} with value '{1}' instead at position {2}.", new object[] {tk.Kind, tk.Value, this.GetPosition()}));
	  }
	}

	public void ExpectToken(string s) {
	  EvdeFen.Sql.SqlToken tk = this.ReadToken();
	  if (tk.IsEmpty()) {
		throw CreateParseException(ErrorFactory3.Format("Expected {0} but statement ended prematurely.", new object[] {s}));
	  }
	  if (!tk.Equals(s)) 
	  {
		throw CreateParseException(ErrorFactory3.Format("Expected token '{0}' but found {1} with value '{2}' instead at position {3}.", new object[] {s, tk.Kind, tk.Value, this.GetPosition()}));
	  }
	}

	public virtual EvdeFen.Sql.SqlToken ReadToken()
	{
	  //Cleanup whitespace
	  this.trim();

	  if (this.IsAtEnd()) 
	  {
		this.CurrentToken = EvdeFen.Sql.SqlToken.None;
		this.IsQuotedToken = false;
		return EvdeFen.Sql.SqlToken.None;
	  }

	  this.tokenPos = this.strPos;
	  char c = this.PeekChar();
	  
	  this.CurrentToken = EvdeFen.Sql.SqlToken.None;
	  this.IsQuotedToken = false;

	  // Each prefix is tried only where it is directly followed by a single quote, so N'abc' and
	  // _utf8'abc' read as plain strings while a column named N or Name is left alone. When a
	  // prefix does not match, the position is restored before the next prefix is tried.
	  foreach(string prpStr in this.stringLiteralsToRemove)
	  {
		int p = this.strPos;
		int i = 0, n = prpStr.Length;
		do {
		  if (this.IsAtEnd())
			break;
		  c = this.ReadChar();
		  if (c != prpStr[i])
			break;
		  ++i;
		}
		while (i < n);
		
		// Setting c to the quote sends the token to the string branch below, so the prefix itself
		// never appears in any token.
		if (i == n && !this.IsAtEnd() && this.PeekChar() == '\'') {
		  c = this.PeekChar();
		  break;
		}
		this.strPos = p;
	  }

	  // A lone '?' is an anonymous parameter. It is checked before the prefix list, so '?' in that
	  // list only matters if this branch changes.
	  if (c == '?') {
		this.ReadChar();
		this.CurrentToken = EvdeFen.Sql.SqlToken.AnonParam;
	  } else if (StringUtil.InArray(informationSchemaPrepend, c.ToString(), true)) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append(c);
		this.ReadChar();
		while(!this.IsAtEnd()) {
		  c = this.ReadChar();
		  if (this.IsParameterSeparator(c)) {
			this.StepBack();
			break;
		  }
		  sb.Append(c);
		}
		this.CurrentToken = new EvdeFen.Sql.SqlToken(sb.ToString(), EvdeFen.Sql.TokenKind.Parameter);
	  } else if (isIdCharStart(c)) {
		this.CurrentToken = this.parseIdentifier();
	  } else if (isStrCharStart(c)) {
		this.CurrentToken = this.parseString();
	  } else if (char.IsDigit(c) || (c == '-' && char.IsDigit(this.PeekCharAhead())) || this.isDotNumberStart(c)) {
		this.CurrentToken = this.ReadNumber();
	  } else if (c == '/' && this.PeekCharAhead() == '*') {//Comment block
		//Skip /*
		this.ReadChar();
		this.ReadChar();
		// The comment token is dropped. Reading again means comments are never returned to
		// callers.
		this.CurrentToken = this.parseBlockComment();
		//We got a comment, continue reading the next token
		this.CurrentToken = this.ReadToken();
	  } else if ((c == '-' && this.PeekCharAhead() == '-') || (c == '/' && this.PeekCharAhead() == '/')) {// -- or //
		//Skip -- or //
		this.ReadChar();
		this.ReadChar();
		this.CurrentToken = this.parseLineComment();
		//We got a comment, continue reading the next token
		this.CurrentToken = this.ReadToken();
	  } else if (isOperatorChar(c)) {
		this.CurrentToken = this.parseOperator();
	  } else if (c == '(') {
		this.ReadChar();
		this.CurrentToken = EvdeFen.Sql.SqlToken.Open;
	  } else if (c == ')') {
		this.ReadChar();
		this.CurrentToken = EvdeFen.Sql.SqlToken.Close;
	  } else if (c == '.') {
		this.ReadChar();
		this.CurrentToken = EvdeFen.Sql.SqlToken.Dot;
	  } else if (c == ';') {
		// A ';' gives the same None token as the end of input, so callers see it as the end of a
		// statement.
		this.ReadChar();
		this.CurrentToken = EvdeFen.Sql.SqlToken.None;
	  } else if (c == '{') {
		this.ReadChar();
		this.CurrentToken = EvdeFen.Sql.SqlToken.ESCInitiator;
	  } else if (c == '}') {
		this.ReadChar();
		this.CurrentToken = EvdeFen.Sql.SqlToken.ESCTerminator;
	  } else {
		throw CreateParseException(ErrorFactory3.Format("Unknown token {0} encountered during parsing at position {1}", new object[] {c, this.strPos}));
	  }
	  return this.CurrentToken;
	}

	/// <summary>
	/// Matches .5 and -.5. The second form looks two chars ahead.
	/// </summary>
	private bool isDotNumberStart(char c) {
	  bool r1 = (c == '.' && char.IsDigit(this.PeekCharAhead()));
	  bool r2 = (c == '-' && this.PeekCharAhead() == '.' && char.IsDigit(this.PeekCharAt(2)));

	  return r1 || r2;
	}

	/// <summary>
	/// Restores position, token start and current token, so a peek leaves the next ReadToken
	/// unchanged.
	/// </summary>
	public EvdeFen.Sql.SqlToken PeekToken()
	{
	  int backup_pos = this.strPos;
	  EvdeFen.Sql.SqlToken backup_tok = this.CurrentToken;
	  int backup_start_pos = this.tokenPos;
	  EvdeFen.Sql.SqlToken rt = this.ReadToken();
	  this.strPos = backup_pos;
	  this.tokenPos = backup_start_pos;
	  this.CurrentToken = backup_tok;
	  return rt;
	}

	/// <summary>
	/// n must not be negative. Peeks past the end fill the remaining slots with None.
	/// </summary>
	public EvdeFen.Sql.SqlToken[] PeekTokens(int n)
	{
	  int backup_pos = this.strPos;
	  int backup_start_pos = this.tokenPos;
	  EvdeFen.Sql.SqlToken backup_tok = this.CurrentToken;

	  EvdeFen.Sql.SqlToken[] rt = new EvdeFen.Sql.SqlToken[n];
	  int i=0;
	  while(n-- > 0) {
		rt[i++] = this.ReadToken();
	  }
	  this.strPos = backup_pos;
	  this.tokenPos = backup_start_pos;
	  this.CurrentToken = backup_tok;
	  return rt;
	}

	/// <summary>
	/// Single quotes and backslashes are doubled inside the literal. For example, O'Brien becomes
	/// 'O''Brien' and a\b becomes 'a\\b'. Date-times are wrapped in quotes without escaping. Other
	/// types are returned as their string form, and a null value gives null.
	/// </summary>
	public static string FormatValue(EvdeFen.Sql.SqlValue value, EvdeFen.Sql.RebuildOptions opts)
	{
	  if (value != null) {
		if (value.GetValueType() == EvdeFen.Sql.SqlValueType.DATETIME) {
		  return "\'" + value.GetValueAsString(null) + "\'";
		}
		if (value.GetValueType() == EvdeFen.Sql.SqlValueType.STRING) {
		  string s = value.GetValueAsString("");
		  StringBuilder sb = new StringBuilder();
		  sb.Append("\'");
		  for (int i=0;i<s.Length;i++) {
			char c = s[i];
			//Esc the escChar
			if (c == '\\') {
			  sb.Append('\\');
			} else if (c == '\'') {
			  sb.Append('\'');
			}
			sb.Append(c);
		  }
		  sb.Append("\'");
		  return sb.ToString();
		}
		return value.GetValueAsString("");
	  }
	  return null;
	}

	/// <summary>
	/// Identifiers go through the quoting options. Numbers, operators, booleans and NULL are
	/// emitted raw. Str and every other kind are quoted with the same doubling as FormatValue.
	/// </summary>
	public static string FormatToken(EvdeFen.Sql.SqlToken tk, EvdeFen.Sql.RebuildOptions opts)
	{
	  switch(tk.Kind) {
		//These are the cases where we don't want to quote strings.
	  case EvdeFen.Sql.TokenKind.Identifier:
		return QuoteIdentifierName(tk.Value, opts);
	  case EvdeFen.Sql.TokenKind.Number:
	  case EvdeFen.Sql.TokenKind.Operator:
	  case EvdeFen.Sql.TokenKind.Bool:
	  case EvdeFen.Sql.TokenKind.Null:
		return tk.Value;
	  case EvdeFen.Sql.TokenKind.Str:
		//These are the cases were we want to quote strings. 
		//Fall through to rest of code by design.
	  default:
		string val = tk.Value;
		StringBuilder sb = new StringBuilder();
		sb.Append("\'");
		for (int i=0;i<val.Length;i++) {
		  char c = val[i];
		  //Esc the escChar
		  if (c == '\\') {
			sb.Append('\\');
		  } else if (c == '\'') {
			sb.Append('\'');
		  }
		  sb.Append(c);
		}
		sb.Append("\'");
		return sb.ToString();
	  }
  }

	/// <summary>
	/// "*" is never quoted, so SELECT * stays valid. Other names are trimmed and then quoted.
	/// </summary>
	internal static string QuoteIdentifierName(string s, EvdeFen.Sql.RebuildOptions opts)
	{
	  string id = s.Trim();
	  if (!StringUtil.Eq("*", id)) {
		return opts.QuoteIdentifier(id);
	  }
	  return id;
	}

  /// <summary>
  /// Skips NUL chars as well as whitespace and stops on the first other char, leaving it unread.
  /// </summary>
  private void trim()
  {
	while(!this.IsAtEnd()) {
	  char c = this.ReadChar();
	  if (!char.IsWhiteSpace(c) && c != '\0') {
		this.StepBack();
		break;
	  }
	}
  }

	/// <summary>
	/// A bare name ends at whitespace, '.', any parameter separator, or "::" after at least one
	/// char, so col::int splits before the cast. The upper-cased copy is used only to choose the
	/// kind. The token keeps its original case.
	/// </summary>
	private EvdeFen.Sql.SqlToken parseIdentifier()
  {
	char c = this.PeekChar();
	EvdeFen.Sql.SqlToken rt = null;
	if (c == '[') {
	  rt = new EvdeFen.Sql.SqlToken(this.readQuotedString(), true, "[", "]", EvdeFen.Sql.TokenKind.Identifier);
	} else if (c == '"') {
	  rt = new EvdeFen.Sql.SqlToken(this.readQuotedDQString(), true, "\"", "\"", EvdeFen.Sql.TokenKind.Identifier);
	} else if (c == '`') {
	  rt = new EvdeFen.Sql.SqlToken(this.readQuotedTickString(), true, "`", "`", EvdeFen.Sql.TokenKind.Identifier);
	} else if (c == '*') {
	  rt = new EvdeFen.Sql.SqlToken(this.ReadChar().ToString(),EvdeFen.Sql.TokenKind.Identifier);
	} else {
	  StringBuilder sb = new StringBuilder();
	  while(!this.IsAtEnd()) {
		c = this.ReadChar();
		if (char.IsWhiteSpace(c) || c == '.') {
		  this.StepBack();
		  break;
		}
		if (this.IsParameterSeparator(c) || (c == ':' && this.PeekChar() == ':' && sb.Length > 0)) {
		  this.StepBack();
		  break;
		}
		sb.Append(c);
	  }
	  string value = sb.ToString();
	  rt = new EvdeFen.Sql.SqlToken(value, CheckIdentifier(value.ToUpper()));
	}
	return rt;
  }

	/// <summary>
	/// Unquoted text ends at whitespace, which is consumed, or at a separator, which is put back.
	/// An empty read gives None.
	/// </summary>
	private EvdeFen.Sql.SqlToken parseString()
  {
	char c = this.PeekChar();
	if (c == '\'') {
	  return new EvdeFen.Sql.SqlToken(this.readQuotedString(), true, "\'", "\'", EvdeFen.Sql.TokenKind.Str);
	}
	if (c == '"') {
	  return new EvdeFen.Sql.SqlToken(this.readQuotedString(), true, "\"", "\"", EvdeFen.Sql.TokenKind.Str);
	}
		StringBuilder sb = new StringBuilder();
	while(!this.IsAtEnd()) {
	  c = this.ReadChar();
	  if (char.IsWhiteSpace(c)) {
		break;
	  }
	  if (this.IsTokenSeparator(c)) {
		this.StepBack();
		break;
	  }
	  sb.Append(c);
	}
	if (sb.Length <= 0) {
	  return EvdeFen.Sql.SqlToken.None;
	}
	return new EvdeFen.Sql.SqlToken(sb.ToString(),EvdeFen.Sql.TokenKind.Str);
  }
  
    /// <summary>
    /// Takes digits, '.', letters and an exponent sign. It stops at ',', ')', '=' or ';', which are
    /// stepped back so they become the next token. Whitespace is consumed. For example, 2.398E+12
    /// is one token because 'E' appears while still in the first digit run, and that allows the
    /// '+'.
    /// </summary>
    public virtual EvdeFen.Sql.SqlToken ReadNumber()
  {
	EvdeFen.Sql.SqlToken rt = EvdeFen.Sql.SqlToken.None;
	StringBuilder sb = new StringBuilder();
	bool first = true;
	bool exponent = false;
	while(!this.IsAtEnd()) {
	  char c = this.ReadChar();
	  //Check to see if we read an 'E' character for scientific notation in exponential
	  //numbers ie. 2.398E+12
	  if (sb.Length > 0 & first) {
		if (c == 'E' || c == 'e') {
		  exponent = true;
		}
	  }
	  //Check to see if we're at the end of the number
	  if (!char.IsDigit(c) && c != '.' && (sb.Length > 0)) {
		first = false;
	  }
	  bool exponentF = exponent && (c == '+' || c == '-');
	  if (c == ',' || c == ')' || c == '=' || c == ';' || (sb.Length > 0 && (c != '.' && !char.IsLetterOrDigit(c) && !exponentF))){
		this.StepBack();
		break;
	  }
	  if (char.IsWhiteSpace(c)) {
		break;
	  }
	  sb.Append(c);
	}
	if (sb.Length > 0) {
	  string val = sb.ToString();
	  double d = 0;
	  try {
		// 0x1F becomes a Number. 0x with a blank or non-hex tail becomes a Str.
		if (val.StartsWith("0x")) {
		  if (this.isHex(StringUtil2.Substring(val,2))) {
			rt = new EvdeFen.Sql.SqlToken(sb.ToString(), EvdeFen.Sql.TokenKind.Number);
		  }else {
			rt = new EvdeFen.Sql.SqlToken(sb.ToString(), EvdeFen.Sql.TokenKind.Str);
		  }
		}
		else {
		  d = StringUtil.ParseDouble(val, 0, numberFormatInfo);
		  // A leading dot is rewritten through the invariant double format, so .5 becomes 0.5 and
		  // -.5 becomes -0.5. Other numbers keep their source text.
		  if ((val.StartsWith("-.") || val.StartsWith(".")) && d!=0) {
			String ds = d.ToString(numberFormatInfo.NumberFormat);
			rt = new EvdeFen.Sql.SqlToken(ds, EvdeFen.Sql.TokenKind.Number);
		  } else {
			rt = new EvdeFen.Sql.SqlToken(sb.ToString(), EvdeFen.Sql.TokenKind.Number);
		  }
		}
	  } catch(Exception) {
		rt = new EvdeFen.Sql.SqlToken(sb.ToString(), EvdeFen.Sql.TokenKind.Str);
	  }
	} 
	return rt;
  }

  /// <summary>
  /// An unterminated block comment consumes the rest of the input without raising an error. An
  /// empty comment yields None.
  /// </summary>
  private EvdeFen.Sql.SqlToken parseBlockComment()
  {
	EvdeFen.Sql.SqlToken rt = EvdeFen.Sql.SqlToken.None;
	StringBuilder sb = new StringBuilder();
	while(!this.IsAtEnd()) {
	  char c = this.ReadChar();
	  //End of block comment.
	  if (c == '*' && this.PeekChar() == '/') {
		//skip /
		this.ReadChar();
		break;
	  }
	  sb.Append(c);
	}
	if (sb.Length > 0) {
	  rt = new EvdeFen.Sql.SqlToken(sb.ToString(), EvdeFen.Sql.TokenKind.Comment);
	}
	return rt;
  }

  /// <summary>
  /// "\r\n" is consumed as one line end. A lone "\r" or "\n" also ends the comment.
  /// </summary>
  private EvdeFen.Sql.SqlToken parseLineComment()
  {
	EvdeFen.Sql.SqlToken rt = EvdeFen.Sql.SqlToken.None;
	StringBuilder sb = new StringBuilder();
	while(!this.IsAtEnd()) {
	  char c = this.ReadChar();
	  //End of line comment.
	  if (c == '\r' && this.PeekChar() == '\n') {
		//skip \n
		this.ReadChar();
		break;
	  } else if (c == '\r' || c== '\n') {
		break;
	  }
	  sb.Append(c);
	}
	if (sb.Length > 0) {
	  rt = new EvdeFen.Sql.SqlToken(sb.ToString(), EvdeFen.Sql.TokenKind.Comment);
	}
	return rt;
  }

  // !=, <>, <=, >=, *, +, -
  private EvdeFen.Sql.SqlToken parseOperator()
  {
	if (this.IsAtEnd()) {
	  return EvdeFen.Sql.SqlToken.None;
	}
	bool one = false;
	char o = this.ReadChar();
	//These characters may start an operator of more than one char
	if (o == '!' || o == '<' || o == '>' || o == '=' || o =='|') {
	  one = true;
	}
	if (one && !this.IsAtEnd()) {
	  char o2 = this.ReadChar();
	  if (o == '|' && o2 == '|') {
		return new EvdeFen.Sql.SqlToken(o.ToString()+o2.ToString(), EvdeFen.Sql.TokenKind.Operator);
	  }
	  if (o == '!' && o2 == '=') {
		return new EvdeFen.Sql.SqlToken(o.ToString()+o2.ToString(), EvdeFen.Sql.TokenKind.Operator);
	  }
	  if (o == '<' && o2 == '>') {
		return new EvdeFen.Sql.SqlToken(o.ToString()+o2.ToString(), EvdeFen.Sql.TokenKind.Operator);
	  }
	  if (o == '<' && o2 == '=') {
		int pos = this.GetPosition();
		char o3 = this.ReadChar();
		if (o3 == '>') {
		  return new EvdeFen.Sql.SqlToken(o.ToString()+o2.ToString()+o3.ToString(), EvdeFen.Sql.TokenKind.Operator);
		}
		//we found <= but not <=>. back up one char and return '<='
		this.SetPosition(pos);
		return new EvdeFen.Sql.SqlToken(o.ToString()+o2.ToString(), EvdeFen.Sql.TokenKind.Operator);
	  }
	  if (o == '>' && o2 == '=') {
		return new EvdeFen.Sql.SqlToken(o.ToString()+o2.ToString(), EvdeFen.Sql.TokenKind.Operator);
	  }
	  if (o == '=' && o2 == '=') {
		return new EvdeFen.Sql.SqlToken(o.ToString()+o2.ToString(), EvdeFen.Sql.TokenKind.Operator);
	  }
	  //We don't add the second operator to the current working one.
	  //At this point, the second operator is thrown out until we have
	  //capability to include it.
	  this.StepBack();
	}
	return new EvdeFen.Sql.SqlToken(o.ToString(), EvdeFen.Sql.TokenKind.Operator);
  }

  private string readQuotedDQString()
  {
	this.ReadChar();
	char startChar = '"';
	this.IsQuotedToken = true;
	return this.readQuotedString(startChar);
  }

  private string readQuotedTickString()
  {
	this.ReadChar();
	char startChar = '`';
	this.IsQuotedToken = true;
	return this.readQuotedString(startChar);
  }
  private string readQuotedString()
  {
	char c = this.ReadChar();
	char closeChar = ']';
	if (c == '"' || c == '\'') {
	  closeChar = c;
	}
	this.IsQuotedToken = true;
	return this.readQuotedString(closeChar);
  }

  /// <summary>
  /// Reads up to the closing char c, with the opening quote already consumed. A doubled closer is
  /// an embedded closer: "dlf""fdlf" gives dlf"fdlf and [a]]b] gives a]b. The dup flag makes the
  /// second char of the pair be skipped instead of closing the string.
  /// </summary>
  private string readQuotedString(char c)
  {
	StringBuilder b = new StringBuilder();
	// This is the position of the opening quote. It is used only in the error message.
	int start = this.strPos - 1;
	bool closed = false;
	bool escaped = false;
	//Added for sql-server support
	bool dup = false;
	while(!this.IsAtEnd()) {
	  char d = this.ReadChar();
	  if (escaped) {
		b.Append(d);
		escaped = false;
	  } else if (d == c) {
		//Added for sql_server support, where ']' or '"' or '\'' maybe duplicated to embed within an identifier.
		// ie select "dlf""fdlf" from x;
		// we want the token "dlf\"fdlf"
		// and select [jlfdjs]]jfkdsj] from x;
		// we want the token jlfdjs]jfkdsj
		if (!this.IsAtEnd() && (PeekChar() == c || dup)) {
		  if(!dup) 
		  {
			b.Append(d);
		  }
		  dup = !dup;
		  continue;
		}
		closed = true;
		break;
	  } else if (d == escapeChar) {
		escaped = true;
	  } else {
		b.Append(d);
	  }
	}
	// A quote that is never closed throws instead of returning a partial token.
	if (!closed) {
	  throw this.CreateParseException(ErrorFactory3.Format("Could not find expected closing quote character {0} matching the one found at position {1}", new object[] {c, start}));
	}
	return b.ToString();
  }

  /// <summary>
  /// Indexes the statement directly. Callers check IsAtEnd first.
  /// </summary>
  private char PeekChar()
  {
	return statement[this.strPos];
  }

  /**
  * Indicates whether or not the specified character ends an
  * unquoted string.
  * @param c The character under consideration
  * @return    boolean True if the specified character ends the string
  */
  
  private bool IsTokenSeparator(char c)
  {
	if (char.IsLetterOrDigit(c)) {
	  return false;
	}
	//If it's a starting character, then it's considered part of the identifier
	if (isStrCharStart(c)) {
	  return false;
	}
	return true;
  }

  /**
  * Indicates whether or not the specified character ends a
  * parameter or identifier name.
  * @param c The character under consideration
  * @return    boolean True if the specified character ends the name
  */
  
  private bool IsParameterSeparator(char c)
  {
	if (char.IsLetterOrDigit(c)) {
	  return false;
	}
	// _ is common in aliases
	return "$@:#_".IndexOf(c) < 0;
  }

	/**
	* Indicates whether or not the specified character can start an
	* identifier.
	* @param c The character under consideration
	* @return    boolean True if the specified character can start an
	*        identifier, false otherwise
	*/
	private bool isIdCharStart(char c)
	{
	  if (char.IsLetter(c)) {
		return true;
	  }
	  //Needed for all quoted identifiers for sql_server
	  if (c == '\"') {
		return true;
	  }
	  return "#$@:_[*`".IndexOf(c) >= 0;
	}

	/**
	* Indicates whether or not the specified character can start a
	* string.
	* @param c The character under consideration
	* @return    boolean True if the specified character can start a
	*        string, false otherwise
	*/
	private bool isStrCharStart(char c)
	{
	  if (char.IsLetter(c)) {
		return true;
	  }
	  if (c == '#') {
		return true;
	  }
	  return c == '\'' || c == '\"';
	}

	/**
	* Indicates whether or not the specified character can start an
	* operator.
	* @param c The character under consideration
	* @return    boolean True if the specified character can start an
	*        operator, false otherwise
	*/
	private bool isOperatorChar(char c)
	{
	  return "!<=>*,+-%/|&".IndexOf(c) >= 0;
	}

  public bool IsAtEnd() {
	return (strPos >= statement.Length);
  }

  /**
   * Returns the character after the current one without moving
   * the position.
   * @return The character after the current one
   */
  private char PeekCharAhead()
  {
	this.ReadChar();
	char nextC = this.PeekChar();
	this.StepBack();
	return nextC;
  }

  /// <summary>
  /// The reads are undone by subtracting count, so the position is unchanged afterwards.
  /// </summary>
  private char PeekCharAt(int count)
  {
	char nextC = '\0';
	for (int k = 0; k < count; k++) {
	  this.ReadChar();
	  nextC = this.PeekChar();
	}
	this.strPos -= count;
	return nextC;
  }

  /**
   * Reads the next character from the source.
   * @return The next char in the string
   * @throws Exception When we try to read past the end of the source
   */
  public char ReadChar()
  {
	if (IsAtEnd()) {
	  throw CreateParseException(ErrorFactory3.Format("End of input text was reached.", new object[0]));
	}
	return this.statement[this.strPos++];
  }

  /**
  * The method used to put back a char.  This should only be used
  * when parsing a single character of lookahead.
  */
  protected internal void StepBack()
  {
	this.strPos--;
  }

  /**
  * Method used to jump to a position in the source string.  This will
  * not clear the tokens lookahead, this should only be used to back
  * up within a lookahead (not after one)
  * @param i The position in the string to move to.
  */
  public void SetPosition(int i)
  {
	this.strPos = i;
  }

  /**
  * Helper that raises a malformed statement exception for the
  * passed message.
  */
  public Exception CreateParseException(string s)
  {
	throw ErrorFactory3.CreateException("SqlException", "Malformed SQL Statement: {0}\r\nStatement:{1}", new object[] {s, this.statement});
  }

	/**
	* Static function used to determine what type of identifier
	* the passed string value should be considered.
	* @param s The string to check
	* @return The token kind for the string
	*/
	private static EvdeFen.Sql.TokenKind CheckIdentifier(string s)
	{
	  switch(s[0]) {
	  case '@':
		return EvdeFen.Sql.TokenKind.Parameter;
	  case 'A':
		if (!s.Equals("ASC")) { goto default; }
		return EvdeFen.Sql.TokenKind.Keyword;
	  case 'C':
		if (s.Equals("CROSS")) { return EvdeFen.Sql.TokenKind.Keyword;}
		if (s.Equals("COLLATE")) { return EvdeFen.Sql.TokenKind.Keyword;}
		if (s.Equals("CURRENT_DATE")) { return EvdeFen.Sql.TokenKind.Keyword;}
		if (s.Equals("CURRENT_TIMESTAMP")) { return EvdeFen.Sql.TokenKind.Keyword;}
		if (s.Equals("CURRENT_TIME")) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'D':
		if (s.Equals("DISTINCT")) { return EvdeFen.Sql.TokenKind.Keyword;}
		if (s.Equals("DESC")) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'E':
		if ("EXCEPT".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("EXISTS".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'F':
		if ("FROM".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("FALSE".Equals(s)) { return EvdeFen.Sql.TokenKind.Bool;}
		goto default;
	  case 'G':
		if ("GROUP".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'H':
		if ("HAVING".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'I':
		if ("INNER".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("INTERSECT".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("IS".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("INTO".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("INTERVAL".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'J':
		if ("JOIN".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'L':
		if ("LIMIT".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("LIKE".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("LOCALTIME".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("LOCALTIMESTAMP".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'M':
		if ("MINUS".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'N':
		if ("NOT".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("NATURAL".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("NULL".Equals(s)) { return EvdeFen.Sql.TokenKind.Null;}
		goto default;
	  case 'O':
		if ("ON".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("OFFSET".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("ORDER".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'S':
		if ("SELECT".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("SET".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'P':
		if ("PIVOT".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'T':
		if ("TRUE".Equals(s)) { return EvdeFen.Sql.TokenKind.Bool;}
		goto default;
	  case 'U':
		if ("UNION".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("USING".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		if ("UNPIVOT".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  case 'W':
		if ("WHERE".Equals(s)) { return EvdeFen.Sql.TokenKind.Keyword;}
		goto default;
	  default:
		return EvdeFen.Sql.TokenKind.Identifier;
	  }
	}

	/// <summary>
	/// A blank string is not hex, so "0x" alone becomes a Str.
	/// </summary>
	private bool isHex(string hex) {
	  if (StringUtil.IsBlank(hex)) { return false; }
	  foreach(char c in hex.ToCharArray()) {
		if (!StringUtil.IsHexChar(c)) {
		  return false;
		}
	  }
	  return true;
  }
}
}
