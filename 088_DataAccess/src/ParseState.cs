/*
 * Tracks one level of nesting while a scanner walks a nested object-and-array document and
 * rebuilds EDI segments, fields and elements from it. Each child property or array item gets its
 * own ParseState from Advance, and its numeric state is chosen from the parent's state and the
 * child's name. Values arrive in CurrentValue, and Complete then applies the finished child to its
 * parent or grandparent and returns the parent. A finished segment lands in an ancestor's Result,
 * where the reader picks it up. Finished states are cleared and pooled on the root, so every
 * Advance must be matched by a Complete in strict nesting order.
 */
#pragma warning disable 00109
namespace DataAccess
{
	using System;

	internal sealed class ParseState
	{
		/// <summary>
		/// Position code: 0 is the root and 1 the top-level object, while the other values mark
		/// meta objects, arrays, segments, fields, composites and array items as Advance assigns
		/// them. A name that Advance does not recognise leaves 0, and Complete has no case for 0.
		/// </summary>
		private int state;

		/// <summary>
		/// Enclosing state. Clear keeps this reference, so Complete can still return it after
		/// pooling itself.
		/// </summary>
		private ParseState parent;

		/// <summary>
		/// Every state copies this from its parent, so only the root's pool is ever used.
		/// </summary>
		private ParseState root;

		/// <summary>
		/// Segment, field and element under construction at this level; children fill them through
		/// their parent or grandparent reference.
		/// </summary>
		private EdiSegment segment;

		private EdiField field;

		private EdiElement element;

		/// <summary>
		/// Set only by Initialize, so it exists on the root alone.
		/// </summary>
		private ObjectList3 pool;

		private X12Reader reader;

		/// <summary>
		/// Segment handed up by a finished child; the reader takes it and sets this back to null.
		/// </summary>
		public EdiSegment Result;

		/// <summary>
		/// Delimiters read from a meta object, held here until the reader's ExitState applies them.
		/// </summary>
		public Delimiters PendingDelimiters;

		public string CurrentTag = "";

		public string CurrentValue = "";

		/// <summary>
		/// Must run on the root before any Advance, because TakeFromPool and ReturnToPool both go
		/// through root.pool.
		/// </summary>
		public void Initialize(ParseState rootState, X12Reader owner)
		{
			this.root = rootState;
			this.pool = new ObjectList3();
			this.reader = owner;
		}

		/// <summary>
		/// Resets everything except parent, root and reader, so a pooled state can be reused and
		/// Complete can still return its parent afterwards.
		/// </summary>
		private ParseState Clear()
		{
			this.state = 0;
			this.segment = null;
			this.field = null;
			this.element = null;
			this.CurrentTag = "";
			this.CurrentValue = "";
			this.Result = null;
			this.PendingDelimiters = null;
			return this;
		}

		/// <summary>
		/// Takes the most recently returned state (last in, first out) and returns null when the
		/// pool is empty, so Advance builds a new one.
		/// </summary>
		private ParseState TakeFromPool()
		{
			if (this.root.pool.Count > 0)
			{
				int last = this.root.pool.Count - 1;
				ParseState pooled = (ParseState) this.root.pool[last];
				this.root.pool.RemoveAt(last);
				return pooled;
			}
			return null;
		}

		private void ReturnToPool(ParseState finished)
		{
			this.root.pool.Add(finished.Clear());
		}

		/// <summary>
		/// Example: at state 1 a child named MetaName gets state 2 and a new segment. Under it,
		/// TypeName gets state 3, and any other name becomes a field in state 5 whose raw value is
		/// that name.
		/// </summary>
		public ParseState Advance(string name)
		{
			ParseState next = this.TakeFromPool();
			if (next == null)
			{
				next = new ParseState();
			}
			next.CurrentTag = name;
			next.root = this.root;
			next.parent = this;
			next.reader = this.reader;
			int current = this.state;
			if (current == 0)
			{
				next.state = 1;
			}
			else if (current == 1)
			{
				if (name.Equals(this.reader.MetaName))
				{
					next.state = 2;
					next.segment = new EdiSegment();
				}
				else if (name.Equals(this.reader.FunctionalGroupsName))
				{
					next.state = 6;
				}
				else if (name.Equals(this.reader.TransactionSetsName))
				{
					next.state = 11;
				}
				else if (name.Equals(this.reader.SegmentsName))
				{
					next.state = 16;
				}
				else if (this.reader.GetInnerHandler().IsInterchangeEnd(name))
				{
					next.state = 28;
					next.segment = new EdiSegment();
					next.segment.SetTag("/Interchange");
				}
			}
			else if (current == 2)
			{
				if (name.Equals(this.reader.TypeName))
				{
					next.state = 3;
				}
				else if (name.Equals(this.reader.DelimitersName))
				{
					next.state = 4;
				}
				else
				{
					next.state = 5;
					next.field = new EdiField();
					next.field.SetRawValue(name);
				}
			}
			else if (current == 5 || current == 10 || current == 15 || current == 20)
			{
				if (name.Equals(this.reader.TypeName))
				{
					next.state = 24;
				}
				else if (name.Equals(this.reader.ValueName))
				{
					next.state = 23;
				}
				else if (!name.Equals(this.reader.DescName) && name.Equals(""))
				{
					next.state = 29;
				}
			}
			else if (current == 29)
			{
				if (name.Equals(this.reader.TypeName))
				{
					next.state = 31;
				}
				else if (name.Equals(this.reader.ValueName))
				{
					next.state = 30;
				}
			}
			else if (current == 6)
			{
				// Unnamed children of an array are its items; under 6 and 11 each item is a group
				// or transaction object.
				if (name.Length == 0)
				{
					next.state = 7;
				}
			}
			else if (current == 7)
			{
				if (name.Equals(this.reader.MetaName))
				{
					next.state = 8;
					next.segment = new EdiSegment();
				}
				else if (name.Equals(this.reader.TransactionSetsName))
				{
					next.state = 11;
				}
				else if (this.reader.GetInnerHandler().IsGroupEnd(name))
				{
					next.state = 28;
					next.segment = new EdiSegment();
					next.segment.SetTag("/FunctionalGroup");
				}
			}
			else if (current == 8)
			{
				if (name.Equals(this.reader.TypeName))
				{
					next.state = 9;
				}
				else
				{
					next.state = 10;
					next.field = new EdiField();
					next.field.SetRawValue(name);
				}
			}
			else if (current == 11)
			{
				if (name.Length == 0)
				{
					next.state = 12;
				}
			}
			else if (current == 12)
			{
				if (name.Equals(this.reader.MetaName))
				{
					next.state = 13;
					next.segment = new EdiSegment();
				}
				else if (name.Equals(this.reader.SegmentsName))
				{
					next.state = 16;
				}
				else if (this.reader.GetInnerHandler().IsTransactionEnd(name))
				{
					next.state = 28;
					next.segment = new EdiSegment();
					next.segment.SetTag("/TransactionSet");
				}
			}
			else if (current == 13)
			{
				if (name.Equals(this.reader.TypeName))
				{
					next.state = 14;
				}
				else
				{
					next.state = 15;
					next.field = new EdiField();
					next.field.SetRawValue(name);
				}
			}
			else if (current == 16 || current == 22)
			{
				// 16 and 22 are segment arrays, and each unnamed item starts a new segment.
				if (name.Length == 0)
				{
					next.state = 17;
					next.segment = new EdiSegment();
				}
			}
			else if (current == 17 || current == 28)
			{
				if (name.Equals(this.reader.TypeName))
				{
					next.state = 18;
				}
				else if (!name.Equals(this.reader.DescName))
				{
					if (name.Equals(this.reader.NameKey))
					{
						next.state = 19;
					}
					else
					{
						next.state = 20;
						next.field = new EdiField();
					}
				}
			}
			else if (current == 21)
			{
				next.state = 22;
			}
			else if (current == 25)
			{
				if (!name.Equals(this.reader.DescName))
				{
					next.element = new EdiElement();
					next.element.SetRawValue(name);
					next.state = 26;
				}
			}
			else if (current == 26)
			{
				if (name.Equals(this.reader.ValueName))
				{
					next.state = 27;
				}
			}
			return next;
		}

		/// <summary>
		/// Applies this finished level to its ancestors, then pools itself and returns its parent
		/// as the new current state.
		/// </summary>
		public ParseState Complete()
		{
			switch (this.state)
			{
				case 3:
				{
					this.parent.segment.SetTag(this.CurrentValue);
					break;
				}
				case 4:
				{
					// Rebuilds a UNA service string. Five delimiter characters give UNA plus 5 = 8
					// characters, the minimum accepted; shorter values are ignored.
					string una = "UNA" + this.CurrentValue;
					if (una.Length >= 8)
					{
						Delimiters delimiters = new Delimiters();
						EdifactStandard.ParseUnaString(una, delimiters);
						this.parent.PendingDelimiters = delimiters;
					}
					break;
				}
				case 9:
				{
					this.parent.segment.SetTag(this.CurrentValue);
					break;
				}
				case 14:
				{
					this.parent.segment.SetTag(this.CurrentValue);
					break;
				}
				case 18:
				{
					// A Loop type drops the parent's segment and switches the parent to 21. Its
					// later children then hold nested segment arrays, and the parent yields no
					// Result.
					if (this.CurrentValue.Equals("Loop"))
					{
						this.parent.segment = null;
						this.parent.state = 21;
					}
					break;
				}
				case 19:
				{
					this.parent.segment.SetTag(this.CurrentValue);
					break;
				}
				case 5:
				case 10:
				case 15:
				case 20:
				case 25:
				{
					// Each array item (state 29) calls AddRepeat on this field; when more than one
					// repeat exists, one is removed before the field joins the segment.
					if (this.field.GetRepeatCount() > 1)
					{
						this.field.RemoveRepeat();
					}
					this.parent.segment.AddField(this.field);
					break;
				}
				case 23:
				{
					this.parent.field.SetCurrentValue(this.CurrentValue);
					break;
				}
				case 27:
				{
					this.parent.element.SetValue(this.CurrentValue);
					break;
				}
				case 26:
				{
					this.parent.field.AddNode(this.element);
					break;
				}
				// A type inside a field turns that field into a composite (25), so its later named
				// children become elements (26).
				case 24:
				{
					this.parent.state = 25;
					break;
				}
				// A type inside an array item switches the field itself, two levels up, to 32,
				// which adds the field without removing a repeat.
				case 31:
				{
					this.parent.parent.state = 32;
					break;
				}
				case 30:
				{
					this.parent.parent.field.SetCurrentValue(this.CurrentValue);
					break;
				}
				case 32:
				{
					this.parent.segment.AddField(this.field);
					break;
				}
				case 29:
				{
					this.parent.field.AddRepeat();
					break;
				}
				case 2:
				case 8:
				case 13:
				case 17:
				{
					this.parent.Result = this.segment;
					break;
				}
				// Trailer objects sit one level deeper, so the segment goes to the grandparent,
				// and the closing checks below then add no second end segment.
				case 28:
				{
					this.parent.parent.Result = this.segment;
					break;
				}
				// Closing a transaction, group or interchange object for which no trailer was
				// reported yields a built end segment with the matching slash tag.
				case 12:
				{
					if (this.parent.Result == null)
					{
						this.parent.Result = this.CreateTransactionEnd();
					}
					break;
				}
				case 7:
				{
					if (this.parent.Result == null)
					{
						this.parent.Result = this.CreateGroupEnd();
					}
					break;
				}
				case 1:
				{
					if (this.parent.Result == null)
					{
						this.parent.Result = this.CreateInterchangeEnd();
					}
					break;
				}
			}
			this.ReturnToPool(this);
			return this.parent;
		}

		private EdiSegment CreateTransactionEnd()
		{
			EdiSegment segment = new EdiSegment();
			segment.SetTag("/TransactionSet");
			return segment;
		}

		private EdiSegment CreateGroupEnd()
		{
			EdiSegment segment = new EdiSegment();
			segment.SetTag("/FunctionalGroup");
			return segment;
		}

		private EdiSegment CreateInterchangeEnd()
		{
			EdiSegment segment = new EdiSegment();
			segment.SetTag("/Interchange");
			return segment;
		}
	}
}
