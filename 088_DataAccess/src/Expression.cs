/*
 * Parses infix expression text into a tree of Expression nodes and turns an evaluated result into
 * text. ParseWithFlags reads tokens from ExpressionTokenizer and runs an operator-precedence pass
 * with two stacks. The operand stack holds nodes; the operator stack holds int codes whose tens
 * digit is the precedence level, where a lower level binds tighter. ApplyOperator pops one or two
 * operand nodes and pushes a UnaryNode or BinaryNode. Every node gets the flags, where bit 1 means
 * string mode and bit 2 raw mode, and evaluation errors travel as the string "#Error!".
 */
using System;

namespace DataAccess
{
	internal abstract class Expression
	{
		protected internal Expression(int flags)
		{
			this.Flags = flags;
		}

		public static Expression Parse(string text)
		{
			return Expression.ParseWithFlags(text, 0);
		}

		public static Expression ParseWithFlags(string text, int flags)
		{
			if (StringUtil.IsNullOrEmpty(text))
			{
				return null;
			}
			int lastOperator = -1;
			ObjectStack operands = new ObjectStack();
			ObjectStack operators = new ObjectStack();
			// 100000 is a bottom sentinel above every operator code, so the precedence loops stop
			// at it and the final loop ends there.
			operators.h(100000);
			ExpressionTokenizer tokenizer = new ExpressionTokenizer(text, flags);
			int code = 100000;
			int previousType = -1;
			try
			{
				while (tokenizer.HasMore())
				{
					string token = tokenizer.NextToken();
					int tokenType = tokenizer.GetTokenType();
					switch (tokenType)
					{
						case 2:
							operands.h(new ParameterNode(tokenizer.GetPosition(), token, flags));
							break;
						case 3:
							operands.h(new StringNode(tokenizer.GetPosition(), token, flags));
							break;
						case 1:
							// previousType and the previous code let GetOperatorCode tell unary
							// minus from subtraction.
							code = Expression.GetOperatorCode(token, previousType, code);
							int popped;
							if (code > 10)
							{
								// Pops and applies every pending operator whose code is below the
								// next multiple of ten, meaning it binds at least as tightly: for
								// + (41) the limit is 50, so pending unary, **, multiplicative and
								// additive operators are reduced, which makes equal levels
								// left-associative. Unary codes 11 to 13 get limit 10, so they
								// reduce nothing.
								int limit = (code / 10 + 1) * 10;
								if (limit == 20)
								{
									limit = 10;
								}
								int top;
								while ((top = Expression.PopInt(operators)) < limit && top > 10)
								{
									Expression.ApplyOperator(operands, top, flags);
								}
								// The value that stopped the loop ('(', the sentinel or a looser
								// operator) is pushed back before the new code.
								popped = top;
								operators.h(popped);
								operators.h(code);
							}
							else if (code == 1)
							{
								operators.h(code);
							}
							else if (code == 2)
							{
								// Reduces back to the matching '(' (code 1), which is popped and
								// dropped.
								while ((popped = Expression.PopInt(operators)) > 10)
								{
									// lastOperator holds the operator applied last in this loop or
									// the final one; EvaluateToString uses it to print comparison
									// results as true or false.
									lastOperator = popped;
									Expression.ApplyOperator(operands, popped, flags);
								}
							}
							break;
						default:
							throw new ExpressionException(tokenizer.GetPosition(), "Unknown token: " + token + ".");
					}
					previousType = tokenizer.GetTokenType();
				}
				// Applies the remaining operators, most recent first, until the sentinel.
				while ((code = Expression.PopInt(operators)) < 100000)
				{
					lastOperator = code;
					Expression.ApplyOperator(operands, code, flags);
				}
			}
			catch (ExpressionException ex)
			{
				// An error raised without a position (-1) gets the tokenizer's current offset.
				if (ex.GetPosition() == -1)
				{
					ex.SetPosition(tokenizer.GetPosition());
				}
				throw;
			}
			catch (System.Exception ex)
			{
				throw new ExpressionException(tokenizer.GetPosition(), StringUtil.sw(ex));
			}
			// Exactly one node must remain; otherwise the text held operands that no operator
			// joined.
			if (operands.Xtt() != 1)
			{
				throw new ExpressionException(-1, "Invalid expression");
			}
			Expression root = (Expression)operands.Xty();
			root.OperatorCode = lastOperator;
			return root;
		}

		public string EvaluateToString(string[] values)
		{
			object result = this.Evaluate(values);
			if (result.Equals("#Error!"))
			{
				throw new ExpressionException(this.GetPosition(), "Unable to evaluate the expr. Index: " + this.GetPosition() + ".");
			}
			// In string mode, non-numeric results are returned as text unchanged.
			if (this.IsStringMode() && !Expression.IsNumber(result))
			{
				return result.ToString();
			}
			double number = Expression.ToNumber(result);
			if (Expression.IsNumber(result))
			{
				// When the root operator is a comparison, logical, ! or match operator, numbers
				// print as booleans: 1 gives "true" and 0 gives "false".
				if (this.OperatorCode == 51 || this.OperatorCode == 52 || this.OperatorCode == 53 || this.OperatorCode == 54 || this.OperatorCode == 61 || this.OperatorCode == 62 || this.OperatorCode == 101 || this.OperatorCode == 111 || this.OperatorCode == 12 || this.OperatorCode == 63 || this.OperatorCode == 64)
				{
					if (!(number > 0.0))
					{
						return "false";
					}
					return "true";
				}
			}
			return StringUtil.aJ(number);
		}

		protected internal bool IsStringMode()
		{
			return (this.Flags & 1) == 1;
		}

		protected internal bool IsRawMode()
		{
			return (this.Flags & 2) == 2;
		}

		private static int PopInt(ObjectStack stack)
		{
			return (int)stack.Xty();
		}

		private static int GetOperatorCode(string token, int previousType, int previousCode)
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
				// A minus after a type-2 token or after ')' is subtraction (42). At the start,
				// after '(' or after another operator it is negation (11), so "3 - -2" reads the
				// second minus as 11. The Unicode minus sign works the same way.
				if (previousType != 2 && (previousCode >= 10 || (previousType == 1 && previousCode == 1)))
				{
					return 11;
				}
				return 42;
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

		private static string GetOperatorText(int code)
		{
			switch (code)
			{
				case 1:
					return "(";
				case 2:
					return ")";
				default:
					switch (code)
					{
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
					}
					throw new ExpressionException(-1, "Unknown operator index.");
			}
		}

		private static void ApplyOperator(ObjectStack operands, int code, int flags)
		{
			if (operands.Xtt() < 1)
			{
				throw new ExpressionException(-1, "Missing operands for " + Expression.GetOperatorText(code) + ".");
			}
			Expression first = (Expression)operands.Xty();
			// A unary code takes the one node already popped; a binary code pops a second node,
			// which becomes the left operand.
			if (code == 11 || code == 12 || code == 13)
			{
				operands.h(new UnaryNode(code, first, flags));
				return;
			}
			if (operands.Xtt() < 1)
			{
				throw new ExpressionException(-1, "Missing operands for " + Expression.GetOperatorText(code) + ".");
			}
			Expression second = (Expression)operands.Xty();
			operands.h(new BinaryNode(code, first, second, flags));
		}

		protected internal static bool IsNumber(object value)
		{
			// Only boxed double and int count as numbers; for any other value ToNumber gives NaN.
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

		protected internal abstract object Evaluate(string[] p0);

		/// <summary>
		/// Root operator code set by ParseWithFlags; it stays -1 when neither the ')' loop nor the
		/// final loop recorded one.
		/// </summary>
		internal int OperatorCode = -1;

		protected internal int Flags;
	}
}
