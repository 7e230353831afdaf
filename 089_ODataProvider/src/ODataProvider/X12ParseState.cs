/*
 * Tracks the position inside the nested tree being read back into EDI segments, as a stack of
 * X12ParseState objects linked through parent. Advance pushes a child whose state number comes
 * from the parent's state and the opening tag, compared against the converter's tag names.
 * Complete acts on the child's own state, writing text, elements, components or finished segments
 * into its parent or grandparent, then returns the child to the pool and hands back the parent.
 * Finished segments end up in resultItem, where X12Converter.TakeTransactionItem collects them,
 * and parsed delimiters end up in pendingDelimiters.
 */
namespace ODataProvider
{
	using System;

	internal sealed class X12ParseState
	{
		private int state;
		private X12ParseState parent;
		private X12ParseState root;
		private EdiSegment segment;
		private EdiCompositeElement element;
		private EdiDataComponent component;
		private ObjectList2 pool;
		private X12Converter converter;
		/// <summary>
		/// Set by Complete on a parent state and consumed by the converter: resultItem by
		/// TakeTransactionItem, pendingDelimiters by NotifyConnected.
		/// </summary>
		public EdiSegment resultItem;
		public EdiDelimiters pendingDelimiters;
		/// <summary>
		/// Only the root gets a pool; states made by Advance use the root's, so the root must be
		/// initialized before the first Advance.
		/// </summary>
		public void Initialize(X12ParseState rootState, X12Converter owner)
		{
			this.root = rootState;
			this.pool = new ObjectList2();
			this.converter = owner;
		}

		/// <summary>
		/// Clears what a state collected but keeps parent, root and converter, which Advance
		/// overwrites on reuse.
		/// </summary>
		private X12ParseState Reset()
		{
			this.state = 0;
			this.segment = null;
			this.element = null;
			this.component = null;
			this.currentTag = "";
			this.currentText = "";
			this.resultItem = null;
			this.pendingDelimiters = null;
			return this;
		}

		/// <summary>
		/// Takes from the root pool last in, first out; returns null when the pool is empty so
		/// Advance allocates a new state.
		/// </summary>
		private X12ParseState TakeFromPool()
		{
			if (this.root.pool.Count > 0)
			{
				int last = this.root.pool.Count - 1;
				X12ParseState pooled = (X12ParseState)this.root.pool[last];
				this.root.pool.RemoveAt(last);
				return pooled;
			}
			return null;
		}

		private void ReturnToPool(X12ParseState item)
		{
			this.root.pool.Add(item.Reset());
		}

		/// <summary>
		/// With the default tags, the segmentTag array goes 1 → 16, and each of its empty-tag items
		/// goes to 17 with a new EdiSegment. Under that item, "name" goes to 19, "type" to 18,
		/// "desc" is skipped, and any other key goes to 20 as an element. A tag no case matches
		/// leaves the child at state 0, for which Complete does nothing.
		/// </summary>
		public X12ParseState Advance(string tag)
		{
			X12ParseState next = TakeFromPool();
			if (next == null)
			{
				next = new X12ParseState();
			}
			next.currentTag = tag;
			next.root = this.root;
			next.parent = this;
			next.converter = this.converter;
			switch (this.state)
			{
				case 0:
					next.state = 1;
					break;
				case 1:
					if (tag.Equals(this.converter.metaTag))
					{
						next.state = 2;
						next.segment = new EdiSegment();
					}
					else if (tag.Equals(this.converter.functionalGroupTag))
					{
						next.state = 6;
					}
					else if (tag.Equals(this.converter.transactionSetTag))
					{
						next.state = 11;
					}
					else if (tag.Equals(this.converter.segmentTag))
					{
						next.state = 16;
					}
					else if (this.converter.GetInnerHandler().TL(tag))
					{
						next.state = 28;
						next.segment = new EdiSegment();
						next.segment.f("/Interchange");
					}
					break;
				case 2:
					if (tag.Equals(this.converter.typeTag))
					{
						next.state = 3;
					}
					else if (tag.Equals(this.converter.delimitersTag))
					{
						next.state = 4;
					}
					else
					{
						next.state = 5;
						next.element = new EdiCompositeElement();
						next.element.C(tag);
					}
					break;
				case 5:
				case 10:
				case 15:
				case 20:
					// Inside an element, typeTag marks a composite, valueTag carries the element
					// text, and an empty tag is an array item of a repeated element.
					if (tag.Equals(this.converter.typeTag))
					{
						next.state = 24;
					}
					else if (tag.Equals(this.converter.valueTag))
					{
						next.state = 23;
					}
					else if (!tag.Equals(this.converter.descTag) && tag.Equals(""))
					{
						next.state = 29;
					}
					break;
				case 29:
					if (tag.Equals(this.converter.typeTag))
					{
						next.state = 31;
					}
					else if (tag.Equals(this.converter.valueTag))
					{
						next.state = 30;
					}
					break;
				case 6:
					if (tag.Length == 0)
					{
						next.state = 7;
					}
					break;
				case 7:
					if (tag.Equals(this.converter.metaTag))
					{
						next.state = 8;
						next.segment = new EdiSegment();
					}
					else if (tag.Equals(this.converter.transactionSetTag))
					{
						next.state = 11;
					}
					else if (this.converter.GetInnerHandler().Th(tag))
					{
						next.state = 28;
						next.segment = new EdiSegment();
						next.segment.f("/FunctionalGroup");
					}
					break;
				case 8:
					if (tag.Equals(this.converter.typeTag))
					{
						next.state = 9;
					}
					else
					{
						next.state = 10;
						next.element = new EdiCompositeElement();
						next.element.C(tag);
					}
					break;
				case 11:
					if (tag.Length == 0)
					{
						next.state = 12;
					}
					break;
				case 12:
					if (tag.Equals(this.converter.metaTag))
					{
						next.state = 13;
						next.segment = new EdiSegment();
					}
					else if (tag.Equals(this.converter.segmentTag))
					{
						next.state = 16;
					}
					else if (this.converter.GetInnerHandler().Te(tag))
					{
						next.state = 28;
						next.segment = new EdiSegment();
						next.segment.f("/TransactionSet");
					}
					break;
				case 13:
					if (tag.Equals(this.converter.typeTag))
					{
						next.state = 14;
					}
					else
					{
						next.state = 15;
						next.element = new EdiCompositeElement();
						next.element.C(tag);
					}
					break;
				case 16:
				case 22:
					if (tag.Length == 0)
					{
						next.state = 17;
						next.segment = new EdiSegment();
					}
					break;
				case 17:
				case 28:
					if (tag.Equals(this.converter.typeTag))
					{
						next.state = 18;
					}
					else if (!tag.Equals(this.converter.descTag))
					{
						if (tag.Equals(this.converter.nameTag))
						{
							next.state = 19;
						}
						else
						{
							next.state = 20;
							next.element = new EdiCompositeElement();
						}
					}
					break;

				case 21:
					// Reached only after Complete saw type "Loop" and rewrote the parent to 21;
					// any key under the loop leads to 22, whose empty-tag items become new
					// segments.
					next.state = 22;
					break;
				case 25:
					if (!tag.Equals(this.converter.descTag))
					{
						next.component = new EdiDataComponent();
						next.component.f(tag);
						next.state = 26;
					}
					break;

				case 26:
					if (tag.Equals(this.converter.valueTag))
					{
						next.state = 27;
					}
					break;
			}
			return next;
		}

		public X12ParseState Complete()
		{
			int current = this.state;
			switch (current)
			{
				case 3:
					MarkType("Interchange");
					this.parent.segment.f(this.currentText);
					break;
				case 4:
					// The five characters written by WriteDelimiters plus "UNA" make at least 8;
					// shorter text is dropped and no delimiters are set.
					string una = "UNA" + this.currentText;
					if (una.Length >= 8)
					{
						EdiDelimiters delimiters = new EdiDelimiters();
						EdifactStandard.ParseUnaChars(una, delimiters);
						this.parent.pendingDelimiters = delimiters;
					}
					break;
				case 9:
					MarkType("FunctionalGroup");
					this.parent.segment.f(this.currentText);
					break;
				case 14:
					MarkType("TransactionSet");
					this.parent.segment.f(this.currentText);
					break;
				case 18:
					// A segment typed "Loop" is discarded, and its parent switches to state 21 so
					// the segments nested inside it are collected instead.
					if (this.currentText.Equals("Loop"))
					{
						this.parent.segment = null;
						this.parent.state = 21;
					}
					else
					{
						MarkType("Segment");
					}
					break;
				case 19:
					this.parent.segment.f(this.currentText);
					break;
				case 5:
				case 10:
				case 15:
				case 20:
				case 25:
					// A repeated element (y() above 1) gets TE() before it is added to the
					// segment.
					if (this.element.y() > 1)
					{
						this.element.TE();
					}
					this.parent.segment.Tr(this.element);
					break;
				case 23:
					this.parent.element.f(this.currentText);
					break;
				case 27:
					this.parent.component.P(this.currentText);
					break;
				case 26:
					this.parent.element.E(this.component);
					break;
				case 24:
					MarkType("Composite");
					// Rewriting the parent to 25 turns the enclosing element into a composite so
					// its later children are read as components. Case 31 does the same two levels
					// up with 32, which adds the element without the TE() step.
					this.parent.state = 25;
					break;
				case 31:
					MarkType("Composite");
					this.parent.parent.state = 32;
					break;
				case 30:
					this.parent.parent.element.f(this.currentText);
					break;
				case 32:
					this.parent.segment.Tr(this.element);
					break;
				case 29:
					this.parent.element.TH();
					break;
				case 2:
				case 8:
				case 13:
				case 17:
					this.parent.resultItem = this.segment;
					break;
				case 28:
					// Stores the segment on the same state that cases 1, 7 and 12 check. An
					// explicit closing segment therefore suppresses the synthetic /Interchange,
					// /FunctionalGroup or /TransactionSet end they would otherwise create.
					this.parent.parent.resultItem = this.segment;
					break;
				case 12:
					if (this.parent.resultItem == null)
					{
						this.parent.resultItem = CreateTransactionSetEnd();
					}
					break;
				case 7:
					if (this.parent.resultItem == null)
					{
						this.parent.resultItem = CreateFunctionalGroupEnd();
					}
					break;
				case 1:
					if (this.parent.resultItem == null)
					{
						this.parent.resultItem = CreateInterchangeEnd();
					}
					break;
			}

			// The completed state is reset into the pool, but Reset keeps the parent link, so
			// returning this.parent afterwards still works.
			ReturnToPool(this);
			return this.parent;
		}

		private void MarkType(string type)
		{
		}

		private EdiSegment CreateTransactionSetEnd()
		{
			EdiSegment end = new EdiSegment();
			end.f("/TransactionSet");
			return end;
		}

		private EdiSegment CreateFunctionalGroupEnd()
		{
			EdiSegment end = new EdiSegment();
			end.f("/FunctionalGroup");
			return end;
		}

		private EdiSegment CreateInterchangeEnd()
		{
			EdiSegment end = new EdiSegment();
			end.f("/Interchange");
			return end;
		}

		public string currentTag = "";
		public string currentText = "";
	}

}
