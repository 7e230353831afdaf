/*
 * Node of a path tree over EDI segments, linked to a parent and to next and previous siblings,
 * with children supplied by subclasses such as NodeList. SelectNode evaluates one path step, a
 * name with an optional bracketed predicate, either against this node itself or by searching its
 * children. GetPath builds the reverse, a slash path of name[position] steps. Attribute and value
 * predicates look up a field of the node's context segment and compare its current value.
 */
using System;
namespace DataAccess
{
	internal class PathNode3 : BaseCommand
	{
		private PathNode3 nextSibling;

		private PathNode3 parent;

		private PathNode3 previousSibling;

		public PathNode3 GetParent()
		{
			return this.parent;
		}

		public void SetParent(PathNode3 d)
		{
			this.parent = d;
		}

		public virtual int GetChildCount()
		{
			return 0;
		}

		public virtual PathNode3 GetFirstChild()
		{
			return null;
		}

		public virtual PathNode3 GetLastChild()
		{
			return null;
		}

		public virtual string GetNodeName()
		{
			return "";
		}

		public virtual string GetNodeText()
		{
			return "";
		}

		public virtual int GetNodeKind()
		{
			return 0;
		}

		public PathNode3 GetNextSibling()
		{
			return this.nextSibling;
		}

		/// <summary>
		/// Also points d back at this node, so forward linking sets both directions.
		/// </summary>
		public void SetNextSibling(PathNode3 d)
		{
			this.nextSibling = d;
			if (d != null)
			{
				d.previousSibling = this;
			}
		}

		public void SetPreviousSibling(PathNode3 d)
		{
			this.previousSibling = d;
			if (d != null)
			{
				d.nextSibling = d;
			}
		}

		public virtual void AddChild(PathNode3 d)
		{
			return;
		}

		public virtual void AddChildAt(PathNode3 d, int d1)
		{
			return;
		}

		public virtual EdiSegment GetDocumentNode()
		{
			return null;
		}

		public virtual EdiSegment GetContextNode()
		{
			return null;
		}

		/// <summary>
		/// False when there is no context segment or no field for d; otherwise compares d1 with the
		/// field's current value through StringUtil2.Gd.
		/// </summary>
		public bool MatchesAttribute(string d, string d1)
		{
			EdiSegment segment = this.GetContextNode();
			if (segment == null)
			{
				return false;
			}
			EdiField field = segment.b(d);
			if (field == null)
			{
				return false;
			}
			return StringUtil2.Gd(d1, field.GetCurrentValue());
		}

		/// <summary>
		/// Like MatchesAttribute, except that a null d1 matches any existing field.
		/// </summary>
		public bool MatchesValue(string d, string d1)
		{
			EdiSegment segment = this.GetContextNode();
			if (segment == null)
			{
				return false;
			}
			EdiField field = segment.b(d);
			if (field == null)
			{
				return false;
			}
			return d1 == null || StringUtil2.Gd(d1, field.GetCurrentValue());
		}

		/// <summary>
		/// Null, empty and * match any node; otherwise the name or the text must satisfy
		/// StringUtil2.Gd.
		/// </summary>
		public virtual bool MatchesName(string d)
		{
			return d == null || d.Length == 0 || d.Equals("*") || StringUtil2.Gd(d, this.GetNodeName()) || StringUtil2.Gd(d, this.GetNodeText());
		}

		public PathNode3 SelectNode(PathStep d, bool b)
		{
			PathNode3 node = null;
			string text = d.V();
			if (text.Equals("."))
			{
				node = this;
			}
			else
			{
                if (text.Equals(".."))
				{
					node = this.parent;
				}
				else
				{
					int num = 0;
					int num2 = 0;
					string text2 = "";
					// Splits name[pred] at the first [ and the next ], trimming both parts.
					if ((num = text.IndexOf("[", StringComparison.Ordinal)) > -1)
					{
                        num2 = text.IndexOf("]", num, StringComparison.Ordinal);
						text2 = StringUtil2.o(text, num + 1, num2).Trim();
						text = StringUtil2.o(text, 0, num).Trim();
					}
					if (text.Length > 0 & b && !this.MatchesName(text))
					{
						return null;
					}
					if (text2.Length > 0 && this.GetFirstChild() != null)
					{
						// Positions are 1-based among name-matching children and are first checked
						// against the total child count; TX[2] returns the second TX child. In
						// self-test mode only [1] passes.
						if (IsNumeric(text2))
						{
							num = ParseNumber(text2);
							if (num < 1 || num > this.GetChildCount())
							{
								return null;
							}
							if (!b)
							{
								for (node = this.GetFirstChild(); node != null; node = node.GetNextSibling())
								{
									if (node.MatchesName(text))
									{
										num--;
									}
									if (num == 0)
									{
										break;
									}
								}
							}
							else if (num != 1)
							{
								return null;
							}
						}
						else
						{
                            if (text2.StartsWith("@", StringComparison.Ordinal))
							{
								string text3 = "";
								string text4 = "";
                                // An = directly after @ does not count as a separator; the field
                                // then comes from StringUtil2.GO(text2, 1) and the value stays
                                // empty.
                                if ((num = text2.IndexOf("=", 1, StringComparison.Ordinal)) > 1)
								{
									text3 = StringUtil2.o(text2, 1, num).Trim();
									num++;
									num2 = text2.Length - 1;
                                    // The quote character is taken from the last position and its
                                    // repeats are skipped at both ends; in @REF="ABC" the start
                                    // index moves past the opening quote and the end index back
                                    // before the closing one.
                                    char ch = text2[num2];
									if (ch == '"' || ch == '\'')
									{
										while (text2[num] == ch)
										{
											num++;
										}
									}
                                    ch = text2[num2];
									if (ch == '"' || ch == '\'')
									{
										while (text2[num2] == ch)
										{
											num2--;
										}
									}
									text4 = StringUtil2.o(text2, num, num2 + 1).Trim();
								}
								else
								{
									text3 = StringUtil2.GO(text2, 1).Trim();
								}
								if (!b)
								{
									for (node = this.GetFirstChild(); node != null; node = node.GetNextSibling())
									{
										if (node.MatchesName(text) && node.MatchesAttribute(text3, text4))
										{
											break;
										}
									}
								}
								else if (!this.MatchesAttribute(text3, text4))
								{
									return null;
								}
							}
							else
							{
                                if (text2.StartsWith("last()", StringComparison.Ordinal))
								{
									num2 = 0;
                                    if ((num = text2.IndexOf("-", StringComparison.Ordinal)) > -1)
									{
										string text5 = StringUtil2.GO(text2, num + 1).Trim();
										if (IsNumeric(text5))
										{
											num2 = ParseNumber(text5);
										}
										else
										{
											return null;
										}
									}
									// Walks backwards from the last child, skipping k
									// name-matching children, so last()-1 returns the
									// second-to-last match; a non-numeric k returns null.
									for (node = this.GetLastChild(); node != null; node = node.previousSibling)
									{
										if (node.MatchesName(text))
										{
											if (num2 == 0)
											{
												break;
											}
											num2--;
										}
									}
								}
								else
								{
									string text6 = "";
									string text7 = "";
                                    // A bare field name with no = gives an empty value, which
                                    // MatchesValue still compares instead of accepting any field.
                                    if ((num = text2.IndexOf("=", StringComparison.Ordinal)) > 0)
									{
										text6 = StringUtil2.o(text2, 0, num).Trim();
										num++;
										num2 = text2.Length - 1;
                                        char ch2 = text2[num2];
										if (ch2 == '"' || ch2 == '\'')
										{
											while (text2[num] == ch2)
											{
												num++;
											}
										}
                                        ch2 = text2[num2];
										if (ch2 == '"' || ch2 == '\'')
										{
											while (text2[num2] == ch2)
											{
												num2--;
											}
										}
										text7 = StringUtil2.o(text2, num, num2 + 1).Trim();
									}
									else
									{
										text6 = text2.Trim();
										text7 = "";
									}
									if (!b)
									{
										for (node = this.GetFirstChild(); node != null; node = node.GetNextSibling())
										{
											if (node.MatchesName(text) && node.MatchesValue(text6, text7))
											{
												break;
											}
										}
									}
									else if (!this.MatchesValue(text6, text7))
									{
										return null;
									}
								}
							}
						}
					}
					else if (!b)
					{
						for (node = this.GetFirstChild(); node != null; node = node.GetNextSibling())
						{
							if (node.MatchesName(text))
							{
								break;
							}
						}
					}
				}
			}
			// In self-test mode every check that could fail has already returned null, so the
			// result is this node.
			if (b)
			{
				node = this;
			}
			if (d.q() && node != null)
			{
				return node.SelectNode(d, false);
			}
			return node;
		}

		/// <summary>
		/// A node without a parent yields an empty string; otherwise each level adds /name[k], k
		/// being the 1-based position among siblings of the same name, so children TX, FG, TX give
		/// TX[2] for the last.
		/// </summary>
		public virtual string GetPath()
		{
			if (this.parent != null)
			{
				return this.parent.GetPathTo(this);
			}
			return "";
		}

		/// <summary>
		/// If d is not among this node's children, only this node's own path is returned.
		/// </summary>
		protected internal string GetPathTo(PathNode3 d)
		{
			string text = this.GetPath();
			int num = 0;
			string text2 = d.GetNodeName();
			for (PathNode3 node = this.GetFirstChild(); node != null; node = node.GetNextSibling())
			{
				if (StringUtil2.Gd(text2, node.GetNodeName()))
				{
					num++;
				}
				if (node == d)
				{
					return string.Concat(text, "/", text2, "[", num, "]");
				}
			}
			return text;
		}

		/// <summary>
		/// An empty string counts as numeric and parses as 0.
		/// </summary>
		private static bool IsNumeric(string d)
		{
            int num = d.Length;
            for (int i = 0; i < num; i++)
			{
				if (!char.IsDigit(d[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Accumulates decimal digits as offsets from '0', so "12" gives 12.
		/// </summary>
		private static int ParseNumber(string d)
		{
			int num = 0;
            int num2 = d.Length;
            for (int i = 0; i < num2; i++)
			{
				num = num * 10 + (d[i] - '0');
			}
			return num;
		}
	}
}
