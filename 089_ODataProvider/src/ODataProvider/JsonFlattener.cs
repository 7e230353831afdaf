/*
 * Flattens a JSON event stream into path/value pairs held in elementStack, which GetFlattenedMap
 * returns. HandleStartElement keeps two paths: pathBuilder, the plain path, and flatPath, which
 * carries array indexes limited by arrayLimit. A container entered deeper than the element-stack
 * root is passed to arrayTracker and, with WildcardPaths, recorded in pathTypes as 'object' or
 * 'array'. HandleValue gathers text into valueText, and HandleEndElement emits indexed leaf values
 * or, on ']' and '}', the tracker's completed container through EmitProperty. Exceptions go into
 * pendingError, and HandleStartElement returns early once it is set.
 */
namespace ODataProvider
{
	using System;
	using System.Runtime.CompilerServices;

	internal partial class JsonFlattener : JsonStream
	{
		public override KeyValueMap<string, string> GetFlattenedMap()
		{
			return this.elementStack.K();
		}

		public override void SetElementMap(ArgumentList map)
		{
			// Throws on every call: this flattener takes no element map, and the message names the
			// stream types that do.
			throw new ConnectorException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
		}

		public override void SetCaseInsensitive(bool value)
		{
			base.SetCaseInsensitive(value);
			this.flatPath.j(value);
		}

		public override void HandleValue(string value)
		{
			// Text is appended only while arrayTracker.i() is false; HandleEndElement resets
			// valueText in its finally block, so it holds the text since the last end event.
			base.HandleValue(value);
			try
			{
				if (!this.arrayTracker.i())
				{
					this.valueText.OGI(value);
				}
			}
			catch (Exception ex)
			{
				this.pendingError = ex;
			}
		}

		public override void HandleStartElement(string name)
		{
			if (this.pendingError != null)
			{
				return;
			}
			base.HandleStartElement(name);
			name = this.NormalizeName(name);
			if (!this.elementStack.N())
			{
				return;
			}
			// Inside an array with wildcard names, an element whose path length equals that of
			// elementStack.R() is skipped.
			if (this.HasWildcardNames && this.inArray2 && this.pathBuilder.j() == this.elementStack.R().Length)
			{
				return;
			}
			try
			{
				if (this.arrayTracker.i())
				{
					if (this.inObject && !this.nestedObject)
					{
						// Only containers whose path is longer than the element-stack root are
						// tracked.
						if (this.pathBuilder.j() > this.elementStack.R().Length)
						{
							string objectPath = this.pathBuilder.ToString();
							this.arrayTracker.A(objectPath);
							if (this.WildcardPaths)
							{
								this.pathTypes.N(objectPath, "object");
							}
						}
					}
					else if (this.inArray2 && this.pathBuilder.j() > this.elementStack.R().Length)
					{
						string arrayPath = this.pathBuilder.ToString();
						this.arrayTracker.A(arrayPath);
						if (this.WildcardPaths)
						{
							this.pathTypes.N(arrayPath, "array");
						}
						// With an array limit, flatPath starts from the array path when it is
						// empty, or otherwise gets the name at parser depth m() - 2.
						if (this.HasLimit())
						{
							if (this.flatPath.j() > 0)
							{
								this.flatPath.l(this.GetNameAt(this.parser.m() - 2, null));
							}
							else
							{
								this.flatPath.H(arrayPath);
							}
						}
					}
				}
				else if (this.flatPath.j() > 0)
				{
					if (this.inArray2 || this.inObject)
					{
						// Steps back from parser.m() - 2 past every level IsInsideArray reports,
						// to find the level whose index shapes flatPath.
						int index = this.parser.m() - 2;
						while (JsonPathUtil.IsInsideArray(this.parser, index))
						{
							index--;
						}
						// An index under the limit goes to flatPath.A when that level is '[',
						// otherwise flatPath.f() is called; an index at or past the limit resets
						// flatPath with C().
						if (this.IsWithinLimit(this.parser.v(index)))
						{
							if (this.parser.l(index).Equals("["))
							{
								this.flatPath.A(this.parser.v(index));
							}
							else
							{
								this.flatPath.f();
							}
							if (this.arrayTracker.t() < 2)
							{
								if (this.inObject && !this.nestedObject)
								{
									string objectPath = this.flatPath.ToString();
									this.arrayTracker.A(objectPath);
									if (this.WildcardPaths)
									{
										this.pathTypes.N(objectPath, "object");
									}
								}
								else if (this.inArray2 && this.HasLimit())
								{
									string arrayPath = this.flatPath.ToString();
									this.arrayTracker.A(arrayPath);
									if (this.WildcardPaths)
									{
										this.pathTypes.N(arrayPath, "array");
									}
								}
							}
						}
						else
						{
							this.flatPath.C();
						}
					}
					else
					{
						this.flatPath.l(name);
					}
				}
				if (!this.arrayTracker.i())
				{
					if (this.inArray2)
					{
						this.arrayTracker.v(this.GetNameAt(this.parser.m() - 2, null));
					}
					else if (this.inObject)
					{
						this.arrayTracker.u(this.GetNameAt(this.parser.m() - 2, null));
					}
				}
			}
			catch (Exception ex)
			{
				this.pendingError = ex;
			}
		}

		public override void HandleEndElement(string name)
		{
			try
			{
				string normalized = this.NormalizeName(name);
				bool noName = StringUtil.Nm(normalized);
				if (!this.arrayTracker.i())
				{
					// On ']' or '}' the tracker is closed, and when E() then holds, the tracked
					// path and its text are emitted as one property.
					if (normalized.Equals("]"))
					{
						this.arrayTracker.X();
						if (this.arrayTracker.E())
						{
							this.EmitProperty(this.arrayTracker.C(), this.arrayTracker.A());
							this.arrayTracker.K();
							this.inArray = false;
						}
					}
					else if (normalized.Equals("}"))
					{
						this.arrayTracker.H();
						if (this.arrayTracker.E())
						{
							this.EmitProperty(this.arrayTracker.C(), this.arrayTracker.A());
							this.arrayTracker.K();
						}
					}
					else if (noName || this.parser.d() != 0 && this.parser.d() != 1)
					{
						// Leaf values reach EmitProperty here only while arrayTracker.t() is below
						// 2 and flatPath is non-empty; a nameless value, an array item, gets its
						// parser index appended only within the limit.
						if (this.arrayTracker.t() < 2 && this.flatPath.j() > 0)
						{
							if (noName)
							{
								int index = this.parser.v(this.parser.m() - 1);
								if (this.IsWithinLimit(index))
								{
									this.flatPath.A(index);
									this.EmitProperty(this.flatPath.ToString(), this.currentValue);
									this.flatPath.m();
								}
							}
							else
							{
								this.EmitProperty(this.flatPath.ToString(), this.currentValue);
							}
						}
						if (!this.arrayTracker.E())
						{
							this.arrayTracker.i(normalized, this.valueText.ToString());
						}
					}
				}
				else if (noName && this.pathBuilder.j() == this.elementStack.R().Length)
				{
					int index = this.parser.v(this.parser.m() - 1);
					if (this.IsWithinLimit(index))
					{
						this.pathBuilder.A(index);
						this.EmitProperty(this.pathBuilder.ToString(), this.currentValue);
						this.pathBuilder.m();
					}
				}
				if (!noName)
				{
					this.flatPath.m();
				}
				base.HandleEndElement(name);
			}
			catch (Exception ex)
			{
				this.pendingError = ex;
			}
			finally
			{
				// Reset even after an exception, so the next element starts with empty text.
				this.valueText.C(0);
			}
		}

		protected internal override void StoreValue(string value)
		{
			string path = this.pathBuilder.ToString();
			// The first value whose path PathBuilder.l accepts against MatchPaths becomes
			// MatchedValue; later matches are ignored once HasMatched is set.
			if (!this.HasMatched && base.MatchPaths.N() > 0 && PathBuilder.l(base.MatchPaths, path))
			{
				this.MatchedValue = this.currentValue;
			}
			// Plain values go to elementStack only while arrayTracker.i() holds; otherwise their
			// text reaches the store through HandleEndElement.
			if (this.elementStack.N() && this.arrayTracker.i())
			{
				this.elementStack.Q(path, this.currentValue);
			}
		}

		protected internal virtual void EmitProperty(string name, string value)
		{
			this.elementStack.Q(name, value);
		}

		private bool HasLimit()
		{
			// Zero turns array indexing off.
			return this.arrayLimit != 0;
		}

		private bool IsWithinLimit(int index)
		{
			// A negative limit allows every index; with arrayLimit 3, indexes 0 to 2 pass and 3
			// does not.
			return this.arrayLimit < 0 || index < this.arrayLimit;
		}
	}
}
