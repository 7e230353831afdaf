using System;
using System.Collections.Generic;
using System.Globalization;

namespace OAuthClient
{
	// The expression evaluator of the if keyword's exp attribute, following its twin in 087
	// (src/SqlFunctions/SqlFunctions.LoggingAndExpressions.cs: ExpressionParser, its nodes, ExpressionTokenizer and ExpressionException),
	// with the names that this driver's callers use (r: parse, c: evaluate).
	abstract class ExpressionParser
	{
		/// <summary>Parse with options (1: text results stay text), the name the script keywords call.</summary>
		public static ExpressionParser r(string expression, int options)
		{
			return ExpressionParser.Parse(expression, options);
		}
		public static ExpressionParser Parse(string expression, int options)
		{
			if (string.IsNullOrEmpty(expression))
			{
				return null;
			}
			// Operator codes encode precedence by tens: a lower tens digit binds tighter. 100000
			// is the bottom-of-stack sentinel; codes 1 and 2 are the parentheses.
			int lastOperator = -1;
			ExpressionStack operands = new ExpressionStack();
			ExpressionStack operators = new ExpressionStack();
			operators.Push(100000);
			ExpressionTokenizer tokenizer = new ExpressionTokenizer(expression, options);
			int op = 100000;
			int previousType = -1;
			try
			{
				while (tokenizer.HasMore())
				{
					string token = tokenizer.NextToken();
					int tokenType = tokenizer.GetTokenType();
					if (tokenType <= 1)
					{
						if (tokenType != 1)
						{
							throw new ExpressionException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
						}
						op = ExpressionParser.GetOperatorCode(token, previousType, op);
						if (op > 10)
						{
							// Pops while the stacked operator's code is below the next multiple of
							// ten, so equal-precedence operators fold left to right. For example,
							// '*' (31) gives limit 40 and pops '**' (21) but stops at '+' (41).
							// Unary codes 11-13 get limit 10, so they never pop anything and apply
							// right to left.
							int limit = (op / 10 + 1) * 10;
							if (limit == 20)
							{
								limit = 10;
							}
							int top;
							while ((top = ExpressionParser.PopInt(operators)) > 10)
							{
								if (top >= limit)
								{
									break;
								}
								ExpressionParser.ApplyOperator(operands, top, options);
							}
							// The loop has already popped the operator that ended it, so that
							// value is pushed back before the new operator goes on top.
							operators.Push(top);
							operators.Push(op);
						}
						else if (op == 1)
						{
							operators.Push(op);
						}
						else if (op == 2)
						{
							// Applies operators until a code of 10 or less is popped. That
							// consumes the matching '(' (1) and drops it. With no '(' open, the
							// loop stops at the sentinel and consumes it too.
							int top;
							while ((top = ExpressionParser.PopInt(operators)) > 10)
							{
								ExpressionParser.ApplyOperator(operands, top, options);
							}
						}
					}
					else if (tokenType == 2)
					{
						operands.Push(new ValueNode(tokenizer.GetPosition(), token, options));
					}
					else
					{
						if (tokenType != 3)
						{
							throw new ExpressionException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
						}
						operands.Push(new StringNode(tokenizer.GetPosition(), token, options));
					}
					previousType = tokenizer.GetTokenType();
				}
				// Drains what is left of the operator stack down to the sentinel. The last
				// operator applied here is kept in lastOperator, so Evaluate can tell whether the
				// whole expression is a comparison or logical result.
				while ((op = ExpressionParser.PopInt(operators)) < 100000)
				{
					lastOperator = op;
					ExpressionParser.ApplyOperator(operands, op, options);
				}
			}
			catch (ExpressionException ex)
			{
				if (ex.GetPosition() == -1)
				{
					ex.SetPosition(tokenizer.GetPosition());
				}
				// Positions are filled in here for errors raised deep in the tree with -1, so the
				// reported position is where the tokenizer stopped.
				throw ex;
			}
			catch (Exception ex2)
			{
				throw new ExpressionException(tokenizer.GetPosition(), ex2.Message);
			}
			// Anything other than exactly one operand means a value had no operator joining it, or
			// the stack was left unbalanced.
			if (operands.GetCount() != 1)
			{
				throw new ExpressionException(-1, "Invalid expression");
			}
			ExpressionParser result = (ExpressionParser)operands.Pop();
			result.lastOperator = lastOperator;
			return result;
		}
		/// <summary>Evaluate, the name the script keywords call.</summary>
		public string c(string[] parameters)
		{
			return this.Evaluate(parameters);
		}
		public string Evaluate(string[] parameters)
		{
			object value = this.Compute(parameters);
			// "#Error!" is the shared failure marker returned by nodes when a value cannot be
			// computed.
			if (value.Equals("#Error!"))
			{
				throw new ExpressionException(this.GetPosition(), "Unable to evaluate the expr. Index: " + this.GetPosition() + ".");
			}
			if (IsTextMode() && !ExpressionParser.IsNumber(value))
			{
				return value.ToString();
			}
			double number = ExpressionParser.ToNumber(value);
			// When the top operator is a comparison, '!', '&&' or '||', a numeric result is shown
			// as a boolean: any value above zero is "true", and zero or less is "false".
			if (ExpressionParser.IsNumber(value) && (this.lastOperator == 51 || this.lastOperator == 52 || this.lastOperator == 53 || this.lastOperator == 54 || this.lastOperator == 61 || this.lastOperator == 62 || this.lastOperator == 101 || this.lastOperator == 111 || this.lastOperator == 12 || this.lastOperator == 63 || this.lastOperator == 64))
			{
				if (!(number > 0.0))
				{
					return "false";
				}
				return "true";
			}
			return ExpressionText.FormatNumber(number);
		}
		protected internal bool IsTextMode()
		{
			return (options & 1) == 1;
		}
		protected internal bool IsRawMode()
		{
			return (options & 2) == 2;
		}
		private static int PopInt(ExpressionStack stack)
		{
			return (int)stack.Pop();
		}
		private static int GetOperatorCode(string token, int previousType, int previousOperator)
		{
			if (token.Equals("("))
			{
				return 1;
			}
			if (token.Equals(")"))
			{
				return 2;
			}
			if (token.Equals("-") || token.Equals("−"))
			{
				// A minus that follows a value (token type 2) or a bracket is subtraction (42).
				// After another operator, or at the start, it is unary negation (11). Previous
				// operator code 100000 marks the start.
				if (previousType == 2 || previousOperator < 10)
				{
					return 42;
				}
				return 11;
			}
			else
			{
				if (token.Equals("!"))
				{
					return 12;
				}
				if (token.Equals("~"))
				{
					return 13;
				}
				if (token.Equals("**"))
				{
					return 21;
				}
				if (token.Equals("*"))
				{
					return 31;
				}
				if (token.Equals("/"))
				{
					return 32;
				}
				if (token.Equals("%"))
				{
					return 33;
				}
				if (token.Equals("\\"))
				{
					return 34;
				}
				if (token.Equals("+"))
				{
					return 41;
				}
				if (token.Equals("<"))
				{
					return 51;
				}
				if (token.Equals("<="))
				{
					return 52;
				}
				if (token.Equals(">="))
				{
					return 53;
				}
				if (token.Equals(">"))
				{
					return 54;
				}
				if (token.Equals("=="))
				{
					return 61;
				}
				if (token.Equals("!="))
				{
					return 62;
				}
				if (token.Equals("=~"))
				{
					return 63;
				}
				if (token.Equals("=#"))
				{
					return 64;
				}
				if (token.Equals("&"))
				{
					return 71;
				}
				if (token.Equals("^"))
				{
					return 81;
				}
				if (token.Equals("|"))
				{
					return 91;
				}
				if (token.Equals("&&"))
				{
					return 101;
				}
				if (token.Equals("||"))
				{
					return 111;
				}
				throw new ExpressionException(-1, "Cannot parse operator: " + token + ".");
			}
		}
		private static string GetOperatorText(int op)
		{
			switch (op)
			{
			case 1:
				return "(";
			case 2:
				return ")";
			case 11:
				return "-";
			case 12:
				return "!";
			case 13:
				return "~";
			case 21:
				return "**";
			case 31:
				return "*";
			case 32:
				return "/";
			case 33:
				return "%";
			case 34:
				return "\\";
			case 41:
				return "+";
			case 42:
				return "-";
			case 51:
				return "<";
			case 52:
				return "<=";
			case 53:
				return ">=";
			case 54:
				return ">";
			case 61:
				return "==";
			case 62:
				return "!=";
			case 63:
				return "=~";
			case 64:
				return "=#";
			case 71:
				return "&";
			case 81:
				return "^";
			case 91:
				return "|";
			case 101:
				return "&&";
			case 111:
				return "||";
			default:
				throw new ExpressionException(-1, "Unknown operator index.");
			}
		}
		private static void ApplyOperator(ExpressionStack operands, int op, int options)
		{
			if (operands.GetCount() < 1)
			{
				throw new ExpressionException(-1, "Missing operands for " + ExpressionParser.GetOperatorText(op) + ".");
			}
			// The first value popped is the right-hand operand, because it was pushed last.
			// BinaryNode's constructor takes right before left for this reason.
			ExpressionParser operand = (ExpressionParser)operands.Pop();
			if (op == 11 || op == 12 || op == 13)
			{
				operands.Push(new UnaryNode(op, operand, options));
				return;
			}
			if (operands.GetCount() < 1)
			{
				throw new ExpressionException(-1, "Missing operands for " + ExpressionParser.GetOperatorText(op) + ".");
			}
			ExpressionParser other = (ExpressionParser)operands.Pop();
			operands.Push(new BinaryOperatorNode(op, operand, other, options));
		}
		protected internal static bool IsNumber(object value)
		{
			return value is double || value is int;
		}
		protected internal static double ToNumber(object value)
		{
			if (value is double)
			{
				return (double)value;
			}
			if (value is int)
			{
				return System.Convert.ToDouble(value);
			}
			return double.NaN;
		}
		public abstract int GetPosition();
		protected internal abstract object Compute(string[] parameters);
		protected internal ExpressionParser(int options)
		{
			this.options = options;
		}
		internal int lastOperator = -1;
		protected internal int options;
	}

	sealed class ValueNode : ExpressionParser
	{
		public ValueNode(int position, string text, int options) : base(options)
		{
			this.position = position;
			this.text = text;
		}
		protected internal override object Compute(string[] parameters)
		{
			try
			{
				// "@pN" refers to parameters by 1-based number: "@p1" reads parameters[0]. A
				// number out of range falls through and the text is converted as a plain value.
				if (this.text.StartsWith("@p"))
				{
					int index = SqlFunctions.StringUtil2.ToInt(ExpressionText.Substring(this.text, 2), -1) - 1;
					if (parameters != null && parameters.Length > index && index > -1)
					{
						string parameter = parameters[index];
						try
						{
							// A parameter is parsed as a number unless raw mode is set or it is
							// quoted. If parsing throws, the parameter is returned as unquoted
							// text.
							if (!string.IsNullOrEmpty(parameter) && !this.IsRawMode() && !ValueNode.IsQuoted(parameter))
							{
								return SqlFunctions.StringUtil2.ParseDouble(parameter, 0.0);
							}
						}
						catch (Exception)
						{
						}
						return ValueNode.Unquote(parameter);
					}
				}
				if (this.IsRawMode())
				{
					return this.text;
				}
				// In numeric mode a literal that cannot be converted raises an ExpressionException
				// carrying this node's position.
				return SqlFunctions.StringUtil2.ToDouble(this.text, 0.0);
			}
			catch (Exception ex)
			{
				throw new ExpressionException(this.position, "Unable to convert the value [" + this.text + "] to a double.", ex);
			}
		}
		public override int GetPosition()
		{
			return this.position;
		}
		private static bool IsQuoted(string value)
		{
			return !string.IsNullOrEmpty(value) && ((value.StartsWith("'") && value.EndsWith("'") && value.Length >= 2) || (value.StartsWith("\"") && value.EndsWith("\"") && value.Length >= 2));
		}
		private static string Unquote(string value)
		{
			if (ValueNode.IsQuoted(value))
			{
				return ExpressionText.Substring(value, 1, value.Length - 1);
			}
			return value;
		}
		private string text;
		internal int position;
	}

	sealed class StringNode : ExpressionParser
	{
		public StringNode(int position, string text, int options) : base(options)
		{
			this.position = position;
			this.text = text;
		}
		protected internal override object Compute(string[] parameters)
		{
			return this.text;
		}
		public override int GetPosition()
		{
			return this.position;
		}
		private string text;
		internal int position;
	}

	sealed class UnaryNode : ExpressionParser
	{
		public UnaryNode(int op, ExpressionParser operand, int options) : base(options)
		{
			this.op = op;
			this.operand = operand;
		}
		protected internal override object Compute(string[] parameters)
		{
			object value = this.operand.Compute(parameters);
			if (ExpressionParser.IsNumber(value))
			{
				double number = ExpressionParser.ToNumber(value);
				switch (this.op)
				{
				case 11:
					return 0.0 - number;
				case 12:
					if (number > 0.0)
					{
						// Logical not treats any value above zero as true, so it returns 0 for
						// those and 1 for zero or negatives.
						return 0;
					}
					return 1;
				case 13:
					// Bitwise not truncates the double to int first, so 2.7 becomes 2 and yields
					// -3.
					return ~(int)number;
				}
			}
			else if (this.op == 12 && this.IsTextMode() && value != null)
			{
				if (SqlFunctions.StringUtil2.EqualsIgnoreCase((string)value, "true"))
				{
					return false;
				}
				if (SqlFunctions.StringUtil2.EqualsIgnoreCase((string)value, "false"))
				{
					return true;
				}
			}
			return "#Error!";
		}
		public override int GetPosition()
		{
			return this.operand.GetPosition();
		}
		private int op;
		private ExpressionParser operand;
	}

	sealed class BinaryOperatorNode : ExpressionParser
	{
		public BinaryOperatorNode(int op, ExpressionParser right, ExpressionParser left, int options) : base(options)
		{
			this.right = right;
			this.left = left;
			this.op = op;
		}
		protected internal override object Compute(string[] parameters)
		{
			// Glob ('=~') and regex ('=#') matches set the raw-mode bit on both children before
			// computing them. Operands then stay text instead of being parsed as numbers. The
			// change is permanent on those nodes.
			if (this.op == 63 || this.op == 64)
			{
				this.right.options |= 2;
				this.left.options |= 2;
			}
			object rightValue = this.right.Compute(parameters);
			object leftValue = this.left.Compute(parameters);
			// Text comparison happens only in text mode. Numbers are formatted back to text, so
			// "2" + "x" concatenates to "2x".
			if (!ExpressionParser.IsNumber(rightValue) || !ExpressionParser.IsNumber(leftValue))
			{
				if (!this.IsTextMode())
				{
					return "#Error!";
				}
				string rightText = ExpressionParser.IsNumber(rightValue) ? ExpressionText.FormatNumber(ExpressionParser.ToNumber(rightValue)) : rightValue.ToString();
				string leftText = ExpressionParser.IsNumber(leftValue) ? ExpressionText.FormatNumber(ExpressionParser.ToNumber(leftValue)) : leftValue.ToString();
				return this.CompareText(rightText, leftText);
			}
			return this.Calculate(ExpressionParser.ToNumber(rightValue), ExpressionParser.ToNumber(leftValue));
		}
		private object CompareText(string right, string left)
		{
			switch (this.op)
			{
			case 41:
				return left + right;
			case 51:
				// Text comparisons use string.CompareTo, which is culture-sensitive ordering, not
				// numeric ordering.
				if (left.CompareTo(right) >= 0)
				{
					return 0;
				}
				return 1;
			case 52:
				if (left.CompareTo(right) > 0)
				{
					return 0;
				}
				return 1;
			case 53:
				if (left.CompareTo(right) < 0)
				{
					return 0;
				}
				return 1;
			case 54:
				if (left.CompareTo(right) > 0)
				{
					return 1;
				}
				return 0;
			case 61:
				if (left.Equals(right))
				{
					return 1;
				}
				return 0;
			case 62:
				if (left.Equals(right))
				{
					return 0;
				}
				return 1;
			case 63:
				return ExpressionText.IsMatch(left, right) ? 1 : 0;
			case 64:
				return new System.Text.RegularExpressions.Regex(right).Match(left).Success ? 1 : 0;
			case 101:
				// A string that ToBool cannot read counts as true when it is non-empty.
				try
				{
					if (!SqlFunctions.StringUtil2.ToBool(left, false) || !SqlFunctions.StringUtil2.ToBool(right, false))
					{
						return 0;
					}
				}
				catch (Exception)
				{
					if (string.IsNullOrEmpty(left) || string.IsNullOrEmpty(right))
					{
						return 0;
					}
				}
				return 1;
			case 111:
				try
				{
					if (!SqlFunctions.StringUtil2.ToBool(left, false) && !SqlFunctions.StringUtil2.ToBool(right, false))
					{
						return 0;
					}
				}
				catch (Exception)
				{
					if (string.IsNullOrEmpty(left) && string.IsNullOrEmpty(right))
					{
						return 0;
					}
				}
				return 1;
			default:
				return "#Error!";
			}
		}
		private object Calculate(double right, double left)
		{
			switch (this.op)
			{
			case 21:
				return Math.Pow(left, right);
			case 31:
				return left * right;
			case 32:
				return left / right;
			case 33:
				return left % right;
			case 34:
				// Integer division truncates toward zero after the floating divide: 7 \ 2 gives 3,
				// and -7 \ 2 gives -3.
				return (int)(left / right);
			case 41:
				return left + right;
			case 42:
				return left - right;
			case 51:
				return (left < right) ? 1 : 0;
			case 52:
				return (left <= right) ? 1 : 0;
			case 53:
				return (left >= right) ? 1 : 0;
			case 54:
				return (left > right) ? 1 : 0;
			case 61:
				return (left == right) ? 1 : 0;
			case 62:
				return (left == right) ? 0 : 1;
			case 71:
			{
				// Bitwise operators truncate both sides to int, so fractional parts are dropped.
				int rightInt = (int)right;
				return (int)left & rightInt;
			}
			case 81:
			{
				int rightInt = (int)right;
				return (int)left ^ rightInt;
			}
			case 91:
			{
				int rightInt = (int)right;
				return (int)left | rightInt;
			}
			case 101:
				return (left > 0.0 && right > 0.0) ? 1 : 0;
			case 111:
				return (left > 0.0 || right > 0.0) ? 1 : 0;
			default:
				return "#Error!";
			}
		}
		public override int GetPosition()
		{
			return this.left.GetPosition();
		}
		private int op;
		private ExpressionParser right;
		private ExpressionParser left;
	}

	sealed class ExpressionTokenizer
	{
		public ExpressionTokenizer(string text, int options)
		{
			this.text = ExpressionText.Trim(text);
			this.position = 0;
			this.tokenType = -1;
			this.options = options;
		}
		public bool HasMore()
		{
			return !string.IsNullOrEmpty(this.text) && this.position < this.text.Length;
		}
		public string NextToken()
		{
			if (!this.HasMore())
			{
				return null;
			}
			this.tokenType = -1;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int quote = 0;
			for (; this.position < this.text.Length; this.position++)
			{
				char c = this.text[this.position];
				// Quote handling only applies in text mode (option bit 1). A backslash escapes the
				// next character inside quotes, and the quotes themselves are not part of the
				// token.
				if ((this.options & 1) != 0)
				{
					if (quote == 0)
					{
						if (c == '\'')
						{
							quote = 1;
						}
						else if (c == '"')
						{
							quote = 2;
						}
						if (quote != 0)
						{
							continue;
						}
					}
					else
					{
						if (c == '\\' && quote != 3 && quote != 4)
						{
							quote = ((quote == 1) ? 3 : 4);
							continue;
						}
						if ((quote == 1 && c == '\'') || (quote == 2 && c == '"'))
						{
							// Skips past the closing quote, so the next token starts after it.
							this.position++;
							if (this.tokenType == -1)
							{
								this.tokenType = 3;
							}
							return builder.ToString();
						}
						if (quote == 3)
						{
							quote = 1;
						}
						if (quote == 4)
						{
							quote = 2;
						}
						builder.Append(c);
						continue;
					}
				}
				if (!char.IsWhiteSpace(c))
				{
					if (char.IsDigit(c) || c == '.' || c == '@')
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 2;
						}
						if (this.tokenType == 2)
						{
							// A leading '.' gets a '0' prepended, so ".5" becomes "0.5".
							if (c == '.' && builder.Length == 0)
							{
								builder.Append('0');
							}
							builder.Append(c);
						}
						else if (this.tokenType == 1)
						{
							return builder.ToString();
						}
					}
					else if (char.IsLetter(c))
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 2;
						}
						if (builder.Length > 0)
						{
							builder.Append(c);
						}
						else
						{
							// "true" and "false" at the start of a word become the numbers "1" and
							// "0", matched case-insensitively. Because only the prefix is checked,
							// a word like "trueX" also yields "1" and leaves "X".
							if (this.TryReadWord("true"))
							{
								return "1";
							}
							if (this.TryReadWord("false"))
							{
								return "0";
							}
							builder.Append(c);
						}
					}
					else
					{
						if (this.tokenType == -1)
						{
							this.tokenType = 1;
						}
						if (this.tokenType == 1)
						{
							builder.Append(c);
							switch (c)
							{
							case '!':
								this.TryAppendNext(builder, '=');
								break;
							case '*':
								this.TryAppendNext(builder, '*');
								break;
							case '&':
								this.TryAppendNext(builder, '&');
								break;
							case '<':
								this.TryAppendNext(builder, '=');
								break;
							case '=':
								// A lone '=' is rejected. Only "==", "=~" and "=#" are operators.
								if (!this.TryAppendNext(builder, '=') && !this.TryAppendNext(builder, '~') && !this.TryAppendNext(builder, '#'))
								{
									throw new ExpressionException(this.position + 1, "Unknown operator.");
								}
								break;
							case '>':
								this.TryAppendNext(builder, '=');
								break;
							case '|':
								this.TryAppendNext(builder, '|');
								break;
							}
							this.position++;
							return builder.ToString();
						}
						if (this.tokenType == 2)
						{
							return builder.ToString();
						}
					}
				}
			}
			return builder.ToString();
		}
		public int GetPosition()
		{
			return this.position;
		}
		public int GetTokenType()
		{
			return this.tokenType;
		}
		private bool TryReadWord(string word)
		{
			int length = word.Length;
			if (this.text.Length >= this.position + length && ExpressionText.Substring(this.text, this.position, this.position + length).ToLower().Equals(word.ToLower()))
			{
				this.position += length;
				return true;
			}
			return false;
		}
		private bool TryAppendNext(System.Text.StringBuilder builder, char expected)
		{
			if (this.position + 1 < this.text.Length && this.text[this.position + 1] == expected)
			{
				builder.Append(expected);
				this.position++;
				return true;
			}
			return false;
		}
		private string text;
		private int position;
		private int tokenType;
		private int options;
	}

	partial class ExpressionException : Exception
	{
		public ExpressionException(int position, string message) : base(message)
		{
			this.position = position;
		}
		public ExpressionException(int position, string message, Exception inner) : base(message, inner)
		{
			this.position = position;
		}
		public int GetPosition()
		{
			return this.position;
		}
		public void SetPosition(int position)
		{
			this.position = position;
		}
		private int position;
	}


	/// <summary>The operand and operator stacks of the parser.</summary>
	sealed class ExpressionStack
	{
		private readonly Stack<object> items = new Stack<object>();
		public void Push(object value) { this.items.Push(value); }
		public object Pop() { return this.items.Pop(); }
		public int GetCount() { return this.items.Count; }
	}

	/// <summary>The text helpers of the evaluator.</summary>
	static class ExpressionText
	{
		/// <summary>A number as text: whole numbers without decimals, others in their shortest form.</summary>
		public static string FormatNumber(double number)
		{
			if (number == Math.Floor(number) && Math.Abs(number) < 1e15)
			{
				return ((long)number).ToString(CultureInfo.InvariantCulture);
			}
			return number.ToString("R", CultureInfo.InvariantCulture);
		}

		public static string Trim(string text) { return text == null ? null : text.Trim(); }

		public static string Substring(string text, int start) { return text.Substring(start); }

		public static string Substring(string text, int start, int end) { return text.Substring(start, end - start); }

		/// <summary>Wildcard match: '*' any run of characters, '?' one character.</summary>
		public static bool IsMatch(string text, string pattern)
		{
			if (text == null || pattern == null)
			{
				return false;
			}
			int t = 0, p = 0, star = -1, mark = 0;
			while (t < text.Length)
			{
				if (p < pattern.Length && (pattern[p] == '?' || pattern[p] == text[t]))
				{
					t++;
					p++;
				}
				else if (p < pattern.Length && pattern[p] == '*')
				{
					star = p++;
					mark = t;
				}
				else if (star >= 0)
				{
					p = star + 1;
					t = ++mark;
				}
				else
				{
					return false;
				}
			}
			while (p < pattern.Length && pattern[p] == '*')
			{
				p++;
			}
			return p == pattern.Length;
		}
	}
}
