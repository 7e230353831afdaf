/*
 * Evaluates a two-operand node of a parsed expression. The right operand is evaluated first, then
 * the left. When both are numbers the numeric table applies. Otherwise string mode (flag bit 1)
 * turns any numbers into text and the string table applies; without string mode the sentinel
 * "#Error!" is returned. Comparison and logical operators yield int 1 or 0, not bool.
 */
using System;
using System.Text.RegularExpressions;

namespace DataAccess
{
	internal sealed class BinaryNode : Expression
	{
		/// <summary>
		/// Expression.ApplyOperator passes the node it popped first (the top of the operand stack)
		/// as right, so the arguments come in right-then-left order.
		/// </summary>
		public BinaryNode(int op, Expression right, Expression left, int flags) : base(flags)
		{
			this.right = right;
			this.left = left;
			this.op = op;
		}

		protected internal override object Evaluate(string[] values)
		{
			// =~ and =# set raw mode (bit 2) on both children, so parameter values stay text and
			// are not converted to numbers; the flag stays set on those nodes afterwards.
			if (this.op == 63 || this.op == 64)
			{
				this.right.Flags |= 2;
				this.left.Flags |= 2;
			}
			object rightValue = this.right.Evaluate(values);
			object leftValue = this.left.Evaluate(values);
			if (!Expression.IsNumber(rightValue) || !Expression.IsNumber(leftValue))
			{
				if (!this.IsStringMode())
				{
					return "#Error!";
				}
				return this.EvaluateStrings(Expression.IsNumber(rightValue) ? StringUtil.aJ(Expression.ToNumber(rightValue)) : rightValue.ToString(), Expression.IsNumber(leftValue) ? StringUtil.aJ(Expression.ToNumber(leftValue)) : leftValue.ToString());
			}
			return this.EvaluateNumbers(Expression.ToNumber(rightValue), Expression.ToNumber(leftValue));
		}

		private object EvaluateStrings(string right, string left)
		{
			int code = this.op;
			switch (code)
			{
				case 41:
					return left + right;
				default:
					switch (code)
					{
						case 51:
							// String ordering uses String.CompareTo, while == and != use Equals.
							return (left.CompareTo(right) < 0) ? 1 : 0;
						default:
							switch (code)
							{
								case 54:
									return (left.CompareTo(right) > 0) ? 1 : 0;
								default:
									switch (code)
									{
										case 52:
											return (left.CompareTo(right) <= 0) ? ((object)1) : ((object)0);
										case 53:
											return (left.CompareTo(right) >= 0) ? ((object)1) : ((object)0);
										case 61:
											return left.Equals(right) ? 1 : 0;
										case 62:
											return !left.Equals(right) ? 1 : 0;
										case 63:
											return WildcardMatcher.MatchesCore(left, right) ? 1 : 0;
										case 64:
											// The right operand is the regular expression and the
											// left is the text searched; a match anywhere gives 1.
											return new Regex(right).Match(left).Success ? 1 : 0;
										case 71:
										case 81:
										case 91:
											return "#Error!";
										// && gives 1 only if StringUtil.Id holds for both sides;
										// if Id throws, the test falls back to both sides being
										// non-empty.
										case 101:
											try
											{
												object result;
												if (!StringUtil.Id(left, false) || !StringUtil.Id(right, false))
												{
													result = 0;
												}
												else
												{
													result = 1;
												}
												return result;
											}
											catch (System.Exception)
											{
												object result;
												if (StringUtil.IsNullOrEmpty(left) || StringUtil.IsNullOrEmpty(right))
												{
													result = 0;
												}
												else
												{
													result = 1;
												}
												return result;
											}
										// || breaks out to the block after the switch, which runs
										// the same test but needs only one side to pass.
										case 111:
											break;
										default:
											return "#Error!";
									}
									break;
							}
							break;
					}
					break;
			}
			try
			{
				object result;
				if (!StringUtil.Id(left, false) && !StringUtil.Id(right, false))
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
				return result;
			}
			catch (System.Exception)
			{
				object result;
				if (StringUtil.IsNullOrEmpty(left) && StringUtil.IsNullOrEmpty(right))
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
				return result;
			}
		}

		private object EvaluateNumbers(double right, double left)
		{
			int code = this.op;
			switch (code)
			{
				case 21:
					return System.Math.Pow(left, right);
				default:
					switch (code)
					{
						case 31:
							return left * right;
						case 32:
							return left / right;
						case 33:
							return left % right;
						case 34:
							// The cast makes integer division truncate toward zero: 7 \ 2 gives 3,
							// and -7 \ 2 gives -3.
							return (int)(left / right);
						default:
							switch (code)
							{
								case 41:
									return left + right;
								case 42:
									return left - right;
								case 51:
									return (left < right) ? 1 : 0;
								default:
									switch (code)
									{
										case 54:
											return (left > right) ? 1 : 0;
										default:
											switch (code)
											{
												case 52:
													return (left <= right) ? ((object)1) : ((object)0);
												case 53:
													return (left >= right) ? ((object)1) : ((object)0);
												case 61:
													return (left == right) ? 1 : 0;
												case 62:
													return (left != right) ? 1 : 0;
												case 71:
												case 81:
												case 91:
													break;
												case 101:
													// The logical operators treat any value above zero
													// as true: 0.5 && 2 gives 1, and -1 || 0 gives 0.
													return (left > 0.0 && right > 0.0) ? 1 : 0;
												case 111:
													return (left > 0.0 || right > 0.0) ? 1 : 0;
												default:
													return "#Error!";
											}
											break;
									}
									break;
							}
							break;
					}
					break;
			}
			// &, ^ and | fall through to here and work on the operands truncated to int, so 6.9 &
			// 3 becomes 6 & 3, which is 2.
			int rightInt = (int)right;
			int leftInt = (int)left;
			if (this.op == 71)
			{
				return leftInt & rightInt;
			}
			if (this.op == 81)
			{
				return leftInt ^ rightInt;
			}
			return leftInt | rightInt;
		}

		public override int GetPosition()
		{
			// Uses the position of the left operand, which comes first in the text.
			return this.left.GetPosition();
		}

		private int op;

		private Expression right;

		private Expression left;
	}
}
