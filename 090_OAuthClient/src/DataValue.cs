/*
 * Wraps one runtime value with a kind tag and performs addition, subtraction, comparison and
 * conversion between such values through a 14-by-14 table of operator singletons. The constructor
 * runs Normalize on the raw object, and KindOf derives a DataKind whose ordinal GetItemHash
 * returns. The static Add, Subtract and ConvertTo and the instance CompareItem index the table
 * with the left operand's ordinal as the row and the right operand's or target's ordinal as the
 * column. Mixed-kind cells either widen the narrower side or parse a string side, handing the
 * parsed value to SetItemKey. The Negated and Reversed variants swap the operands, reuse their
 * base class's logic and flip the sign where needed. Empty items are filtered out before the table
 * is consulted.
 */
using System;
using System.Text;
using System.Globalization;

namespace OAuthClient
{
	/// <summary>
	/// Subclasses supply GetItemLength. The value and kind fields are written only through Assign,
	/// so kind always reflects the runtime type of the value that was stored last.
	/// </summary>
	abstract internal class DataValue : IItem
	{
		/// <summary>
		/// Holds prototype items returned by ResultTypeOf. CastTo reads only their GetItemHash to
		/// pick a target column, so their kind matters more than their content. Each item is
		/// created once, when the static fields first initialize, and the same instance is shared
		/// by every caller.
		/// </summary>
		private sealed class Defaults
		{
			public Defaults()
			{
			}
			public static IItem ByteZero = new LiteralValue((object) (byte) 0);
			public static IItem ShortZero = new LiteralValue((object) (short) 0);
			public static IItem IntegerZero = new LiteralValue((object) (int) 0);
			public static IItem LongZero = new LiteralValue((object) (long) 0);
			public static IItem FloatZero = new LiteralValue((object) (float) 0);
			public static IItem DoubleZero = new LiteralValue((object) (double) 0);
			public static IItem EmptyString = new LiteralValue((object) "");
			public static IItem TrueValue = new LiteralValue((object) true);
			/// <summary>
			/// DateTime.Now is read once, during static initialization, so this item keeps that
			/// moment rather than the time of each later cast.
			/// </summary>
			public static IItem CurrentDateTime = new LiteralValue((object) new DateTimeValue(System.DateTime.Now));
			public static IItem DecimalZero = new LiteralValue((object) decimal.Zero);
			/// <summary>
			/// This is a one-element array holding a zero byte, not a zero-length array; KindOf
			/// classifies it as Binary either way.
			/// </summary>
			public static IItem EmptyBinary = new LiteralValue((object) new byte[] { 0 });
			public static IItem ZeroTime = new LiteralValue((object) TimeValue.FromHourMinuteSecondMillis(0, 0, 0, 0));
			/// <summary>
			/// KindOf maps null to DataKind.Null. The Null column of Operators holds ObjectOperator
			/// in every row, and ObjectOperator.Convert returns its input unchanged.
			/// </summary>
			public static IItem NullValue = new LiteralValue((object) null);
		}

		/// <summary>
		/// Works like an ordered enumeration built from singletons. Each private construction takes
		/// the next value of counter, so the ordinals follow declaration order from Byte = 0 to
		/// Null = 13. The ordinals are the row and column indexes of Operators, so reordering or
		/// inserting a field shifts every index, and the table must be changed to match.
		/// </summary>
		public sealed class DataKind: IComparable<DataKind>
		{
			/// <summary>
			/// Must stay declared before the instances below. C# runs static field initializers in
			/// textual order, so counter is 0 when Byte is constructed.
			/// </summary>
			private static int counter = 0;
			private int ordinal;
			private DataKind ()
			{
				// The post-increment hands out the current count and then advances it, so the
				// first instance gets 0.
				ordinal = counter ++;
			}
			
			/// <summary>
			/// DataValue.GetItemHash returns this value, and TypeName compares against it to pick a
			/// readable name.
			/// </summary>
			public int GetOrdinal ()
			{
				return ordinal;
			}

			/// <summary>
			/// Byte gets ordinal 0, Short 1, Integer 2 and so on. These numbers must match the row
			/// order and the header column order of Operators.
			/// </summary>
			public static DataKind Byte = new DataKind ();
			public static DataKind Short = new DataKind ();
			public static DataKind Integer = new DataKind ();
			public static DataKind Long = new DataKind ();
			public static DataKind Float = new DataKind ();
			public static DataKind Double = new DataKind ();
			public static DataKind String = new DataKind ();
			public static DataKind Boolean = new DataKind ();
			public static DataKind Date = new DataKind ();
			public static DataKind Decimal = new DataKind ();
			public static DataKind Binary = new DataKind ();
			public static DataKind Time = new DataKind ();
			public static DataKind Uuid = new DataKind ();
			/// <summary>
			/// Null gets ordinal 13, the last row and column. KindOf also returns it for any
			/// runtime type it does not recognize.
			/// </summary>
			public static DataKind Null = new DataKind ();

			/// <summary>
			/// Orders kinds by declaration position, for example Byte (0) before Long (3). b must
			/// not be null, because its field is read directly.
			/// </summary>
			public int CompareTo ( DataKind b ) 
			{
				return ordinal.CompareTo ( b.ordinal );
			}
		}

		/// <summary>
		/// Holds the payload after Normalize has run. A null here means the item is empty, as
		/// IsItemEmpty reports.
		/// </summary>
		private object value;
		/// <summary>
		/// Kept in step with value by Assign and not set anywhere else.
		/// </summary>
		private DataKind kind;

		/// <summary>
		/// Abstract. DateAddOperator and DateSubtractOperator pass the date operand's value of this
		/// length to ParseDate when they parse the string operand.
		/// </summary>
		public abstract int GetItemLength ();

		/// <summary>
		/// Dispatch table indexed [left kind ordinal][right kind ordinal] for Add, Subtract and
		/// Compare, and [source ordinal][target ordinal] for ConvertTo, in the order given by the
		/// header comments. For example, an int compared with a string uses row 2, column 6,
		/// IntOperator, which parses the string as an int. A string compared with an int uses row
		/// 6, column 2, NegatedIntOperator, which swaps the operands, delegates and negates. Pairs
		/// with no dedicated handling fall back to ObjectOperator.
		/// </summary>
		private static ValueOperator [][] Operators = new ValueOperator [][] 
		{     /* byte */ /* short */ /* int */ /* long */ /* float */ /* double */ /* string */ /* boolean */ /* date */ /* decimal */ /* binary */ /* time */ /* uuid */ /* null */ 
	/* byte */    new ValueOperator [] { BytePairOperator.Instance, ByteShortOperator.Instance, ByteIntOperator.Instance, ByteLongOperator.Instance, ByteFloatOperator.Instance, ByteDoubleOperator.Instance, ByteOperator.Instance, ByteBoolOperator.Instance, ObjectOperator.Instance, NegatedByteDecimalOperator.Instance14, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* short */   new ValueOperator [] { NegatedByteShortOperator.Instance9, ShortSameOperator.Instance, ShortIntOperator.Instance, ShortLongOperator.Instance, ShortFloatOperator.Instance, ShortDoubleOperator.Instance, ShortOperator.Instance, ShortBoolOperator.Instance, ObjectOperator.Instance, NegatedDecimalShortOperator.Instance39, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* int */     new ValueOperator [] { NegatedByteIntOperator.Instance16, NegatedShortIntOperator.Instance34, IntPairOperator.Instance, IntLongOperator.Instance, IntFloatOperator.Instance, IntDoubleOperator.Instance, IntOperator.Instance, IntBoolOperator.Instance, ObjectOperator.Instance, NegatedDecimalIntOperator.Instance48, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* long */    new ValueOperator [] { NegatedByteLongOperator.Instance17, NegatedShortLongOperator.Instance45, NegatedIntLongOperator.Instance40, LongPairOperator.Instance, FloatLongOperator.Instance, DoubleLongOperator.Instance, LongOperator.Instance, LongBoolOperator.Instance, ObjectOperator.Instance, NegatedDecimalLongOperator.Instance36, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* float */   new ValueOperator [] { NegatedByteFloatOperator.Instance10, NegatedShortFloatOperator.Instance46, NegatedIntFloatOperator.Instance43, NegatedFloatLongOperator.Instance47, FloatPairOperator.Instance, NegatedDoubleFloatOperator.Instance44, FloatOperator.Instance, FloatBoolOperator.Instance, ObjectOperator.Instance, NegatedDecimalFloatOperator.Instance5, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* double */  new ValueOperator [] { NegatedByteDoubleOperator.Instance3, NegatedShortDoubleOperator.Instance37, NegatedIntDoubleOperator.Instance41, NegatedDoubleLongOperator.Instance42, DoubleFloatOperator.Instance, DoublePairOperator.Instance, DoubleOperator.Instance, DoubleBoolOperator.Instance, ObjectOperator.Instance, NegatedDecimalDoubleOperator.Instance12, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* string */  new ValueOperator [] { NegatedByteOperator.Instance15, NegatedShortOperator.Instance25, NegatedIntOperator.Instance23, NegatedLongOperator.Instance28, NegatedFloatOperator.Instance20, NegatedDoubleOperator.Instance19, StringOperator.Instance, StringBoolOperator.Instance, DateAddOperator.Instance, NegatedDecimalStringOperator.Instance11, ObjectOperator.Instance, ReversedTimeStringOperator.Instance30, GuidStringOperator.Instance32, ObjectOperator.Instance },  
	/* boolean */ new ValueOperator [] { NegatedByteBoolOperator.Instance7, NegatedShortBoolOperator.Instance, NegatedIntBoolOperator.Instance24, NegatedLongBoolOperator.Instance22, NegatedFloatBoolOperator.Instance26, NegatedDoubleBoolOperator.Instance21, NegatedStringBoolOperator.Instance27, ObjectOperator.Instance, ObjectOperator.Instance, NegatedDecimalBoolOperator.Instance8, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance }, 
	/* date */    new ValueOperator [] { ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, DateSubtractOperator.Instance, ObjectOperator.Instance, DateTimeOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ReversedDateTimeToTimeOperator.Instance29, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* decimal */ new ValueOperator [] { ByteDecimalOperator.Instance13, DecimalShortOperator.Instance38, DecimalIntOperator.Instance, DecimalLongOperator.Instance35, DecimalFloatOperator.Instance4, DecimalDoubleOperator.Instance6, DecimalStringOperator.Instance2, DecimalBoolOperator.Instance, ObjectOperator.Instance, DecimalOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* binary */  new ValueOperator [] { ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, BinaryOperator.Instance18, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* time */    new ValueOperator [] { ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, TimeStringOperator.Instance, ObjectOperator.Instance, DateTimeToTimeOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, TimeOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance },  
	/* uuid */    new ValueOperator [] { ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ReversedGuidStringOperator.Instance33, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, GuidOperator.Instance31, ObjectOperator.Instance },  
	/* null */    new ValueOperator [] { ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance, ObjectOperator.Instance }
		};

		/// <summary>
		/// Contract for one table cell. Add and Subtract return a boxed result or null. Compare
		/// returns a signed int, and only its sign is consistent: several cells return a raw
		/// difference rather than -1, 0 or 1. Convert turns b into the column's kind and receives
		/// an extra int, which DateAddOperator forwards to ParseDate and the other cells ignore.
		/// </summary>
		private abstract class ValueOperator {
			public ValueOperator ( )
			{
			}

			public abstract object Add ( IItem b, IItem c, IQueryContext i );

			public abstract object Subtract ( IItem b, IItem c, IQueryContext i );
			
			public abstract int Compare ( IItem b, IItem c, IQueryContext i );

			public abstract IItem Convert ( IItem b, int c, IQueryContext i );
		}

		/// <summary>
		/// Fallback cell, and the base class for the date, string, binary and guid cells. Add
		/// yields null, Subtract and Compare both return the CompareObjects result, and Convert
		/// returns b unchanged, so a conversion through a fallback cell leaves the value in its
		/// original kind.
		/// </summary>
		private class ObjectOperator: ValueOperator {
			public static ObjectOperator Instance = new ObjectOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return null;
			}

			/// <summary>
			/// Requires the two runtime types to be related by assignment in one direction or the
			/// other; otherwise it throws with both kind names. Both values must be non-null,
			/// because GetType is called on them. The empty checks in Add, Subtract and CompareItem
			/// keep null payloads away from the table.
			/// </summary>
			private int CompareObjects ( IItem b, IItem c )
			{
				object o = b.GetItemValue ();
				object v = c.GetItemValue ();
				if (!(o.GetType().IsAssignableFrom(v.GetType()))
					&& !(v.GetType().IsAssignableFrom(o.GetType())))
				{
					string s = TypeName ( b );
					string t = TypeName ( c );
					throw new System.Exception("Impossible to cast type of "+s+" to "+t+" for value '"+o+"'");
				}
				// Comparable values such as two bools use IComparable.CompareTo, so false orders
				// before true. Anything else is ordered by the difference of the hash codes, which
				// gives a stable order with no meaning beyond that.
				if ( o is IComparable && v is IComparable )
					return ((IComparable) o).CompareTo ( v );
				else
					return o.GetHashCode () - v.GetHashCode ();
			}

			/// <summary>
			/// Subtract on unrelated kinds yields a comparison result boxed as an int, not an
			/// arithmetic difference.
			/// </summary>
			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return CompareObjects ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return CompareObjects ( b, c );
			}

			/// <summary>
			/// Returning b unchanged means a cast through this cell keeps the source kind and
			/// value.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal Date cell, and the base class for the string-versus-date cells. It supplies a
		/// comparison that can be cut down to whole days, and the parsing of date literals.
		/// </summary>
		private class DateTimeOperator: ObjectOperator {
			public static DateTimeOperator Instance = new DateTimeOperator();

			/// <summary>
			/// The number of 100-nanosecond ticks in 24 hours, 24 × 3600 × 10,000,000.
			/// </summary>
			private static long TicksPerDay = 864000000000L;

			/// <summary>
			/// Compares the N() values of two dates and returns -1, 0 or 1. When p is true, both
			/// values are first rounded down to a multiple of TicksPerDay, so only the day counts.
			/// For example, 864000000005 and 864000000900 both become 864000000000 and compare as
			/// 0.
			/// </summary>
			protected int CompareDates ( DateTimeValue b, DateTimeValue c, bool p )
			{
				long B = b.N();
				long C = c.N();
				if ( p )
				{
					B -= B % TicksPerDay;
					C -= C % TicksPerDay;
				}
				if (B != C)
				{
					if (B > C)
					{
						return 1;
					}
					else
					{
						return -1;
					}
				}
				else 
				{
					return 0;
				}
			}

			/// <summary>
			/// Returns the comparison sign boxed as an int, not a duration, so Subtract on two
			/// dates gives -1, 0 or 1. The context's IsContextBusy flag selects the day-only
			/// comparison.
			/// </summary>
			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return CompareDates ( (DateTimeValue) b.GetItemValue (), (DateTimeValue) c.GetItemValue (), i.IsContextBusy () );
			}
			
			/// <summary>
			/// Converts the value with Convert.ToString and then parses it through the context's
			/// format object. When IsContextBusy is true it calls Dh with the text alone; otherwise
			/// it calls x with the text, c and 0 and casts the result to DateTimeValue.
			/// </summary>
			protected DateTimeValue ParseDate ( IItem b, int c, IQueryContext i )
			{
				String v = System.Convert.ToString ( b.GetItemValue() );
				DateTimeValue p = i.IsContextBusy () ? i.GetContextFormat ( true ).Dh ( v ) : (DateTimeValue) i.GetContextFormat ( true ).x (v, c, 0);
				// A null parse result is reported as a bad literal instead of being returned. A
				// non-null result of another type makes the cast above throw.
				if ( p == null ) 
				{
					throw new Exception ( "Wrong date/time/timestamp literal." );
				}
				return p;
			}
			
			/// <summary>
			/// Both operands must already hold a DateTimeValue; the casts throw for anything else,
			/// and CompareItem wraps that exception in its own message.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				DateTimeValue s = (DateTimeValue) b.GetItemValue();
				DateTimeValue t = (DateTimeValue) c.GetItemValue();
				return CompareDates(s, t, i.IsContextBusy());
			}		    
		}

		/// <summary>
		/// Sits at row String, column Date, so b is the string and c is the date.
		/// </summary>
		private sealed class DateAddOperator: DateTimeOperator {
			public static DateAddOperator Instance = new DateAddOperator();
			
			/// <summary>
			/// Parses the string operand, passing the date operand's GetItemLength to ParseDate. It
			/// hands the parsed value to b.SetItemKey and then compares the two dates in the usual
			/// way, with day rounding when the context is busy.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				DateTimeValue B = ParseDate ( b, c.GetItemLength(), i );
				DateTimeValue C = (DateTimeValue) c.GetItemValue ();
				b.SetItemKey ( B );
				return CompareDates ( B, C, i.IsContextBusy () );
			}

			/// <summary>
			/// Converts a string to the Date kind. c is the caller's int, which CastTo fills with
			/// its type code, and it is passed on to ParseDate; an unparsable string throws.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) ParseDate ( b, c, i ) );
			}
		}

		/// <summary>
		/// Sits at row Date, column String and mirrors DateAddOperator with the string on the
		/// right. The string is parsed using the length of b, the date operand.
		/// </summary>
		private sealed class DateSubtractOperator: DateTimeOperator {
			public static DateSubtractOperator Instance = new DateSubtractOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				DateTimeValue B = (DateTimeValue) b.GetItemValue ();
				DateTimeValue C = ParseDate ( c, b.GetItemLength(), i );
				c.SetItemKey ( C );
				return CompareDates ( B, C, i.IsContextBusy () );
			}

			/// <summary>
			/// Converting a date to the String kind returns the date item unchanged; no formatting
			/// happens in this cell.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal String cell. Comparison depends on the context's strictness, and conversion can
		/// lower-case the text.
		/// </summary>
		private sealed class StringOperator: ObjectOperator {
			public static StringOperator Instance = new StringOperator();

			/// <summary>
			/// Concatenates the two strings. Both values must be strings, or the cast throws.
			/// </summary>
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((String) b.GetItemValue()) + ((String) c.GetItemValue());
			}

			/// <summary>
			/// IsContextStrict alone decides which TextCollation routine is used: B when the flag
			/// is false, q when it is true.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				if (!i.IsContextStrict())
				{
					return TextCollation.B ( (String) b.GetItemValue(), (String) c.GetItemValue() );
				}
				else
				{
					return TextCollation.q ( (String) b.GetItemValue(), (String) c.GetItemValue() );
				}
			}

			/// <summary>
			/// Any value converted to the String kind goes through Convert.ToString. In a strict
			/// context the text is also lower-cased, so "ABC" becomes "abc"; otherwise it is kept
			/// as is.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				String x = System.Convert.ToString ( b.GetItemValue() );
				return new LiteralValue ( (object) (i.IsContextStrict() ? x.ToLower() : x) );
			}
		}

		/// <summary>
		/// Sits at row Short, column Float. The short is widened to float, and all three operations
		/// are done in float arithmetic.
		/// </summary>
		private class ShortFloatOperator: ValueOperator {
			public static ShortFloatOperator Instance = new ShortFloatOperator();
			
			private float Difference ( IItem b, IItem c )
			{
				return ((short) b.GetItemValue()) - ((float) c.GetItemValue());
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((short) b.GetItemValue()) + ((float) c.GetItemValue());
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			/// <summary>
			/// Returns only -1, 0 or 1; for example, short 3 against 2.5f gives 1. A NaN on the
			/// right fails both tests and gives -1.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				float f = (short) b.GetItemValue();
				float s = (float) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			/// <summary>
			/// Converts to the Float kind: short 7 becomes 7.0f in a new literal.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (float)(short) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Integer, column Float. Ints with a magnitude above 2^24 lose precision when
		/// widened, so 16777217 compares equal to 16777216f.
		/// </summary>
		private class IntFloatOperator: ValueOperator {
			public static IntFloatOperator Instance = new IntFloatOperator();
			
			private float Difference ( IItem b, IItem c )
			{
				return ((int) b.GetItemValue()) - ((float) c.GetItemValue());
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((int) b.GetItemValue()) + ((float) c.GetItemValue());
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				// The int is widened to float before comparing, so the rounding described above
				// applies here.
				float f = (int) b.GetItemValue();
				float s = (float) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts to the Float kind with the same widening, so large ints may change
				// value.
				return new LiteralValue ( (object) (float)(int) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Short, column Double. Every short converts to double exactly, so no rounding
		/// is involved.
		/// </summary>
		private class ShortDoubleOperator: ValueOperator {
			public static ShortDoubleOperator Instance = new ShortDoubleOperator();
			
			private double Difference ( IItem b, IItem i )
			{
				return ((short) b.GetItemValue()) - ((double) i.GetItemValue());
			}

			public override object Add ( IItem b, IItem i, IQueryContext l )
			{
				return ((short) b.GetItemValue()) + ((double) i.GetItemValue());
			}

			public override object Subtract ( IItem b, IItem i, IQueryContext l )
			{
				return Difference ( b, i );
			}

			public override int Compare ( IItem b, IItem i, IQueryContext l )
			{
				double f = (short) b.GetItemValue();
				double s = (double) i.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int i, IQueryContext l )
			{
				return new LiteralValue ( (object) (double)(short) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Integer, column Double. Every int converts to double exactly, so Compare
		/// involves no rounding.
		/// </summary>
		private class IntDoubleOperator: ValueOperator {
			public static IntDoubleOperator Instance = new IntDoubleOperator();
			
			private double Difference ( IItem b, IItem i )
			{
				return ((int) b.GetItemValue()) - ((double) i.GetItemValue());
			}

			public override object Add ( IItem b, IItem i, IQueryContext l )
			{
				return ((int) b.GetItemValue()) + ((double) i.GetItemValue());
			}

			public override object Subtract ( IItem b, IItem i, IQueryContext l )
			{
				return Difference ( b, i );
			}

			public override int Compare ( IItem b, IItem i, IQueryContext l )
			{
				double f = (int) b.GetItemValue();
				double s = (double) i.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int i, IQueryContext l )
			{
				return new LiteralValue ( (object) (double)(int) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Base class for the number-or-string-versus-boolean cells. Add and Subtract throw a cast
		/// error naming both kinds, so only Compare and Convert have a meaning in these cells.
		/// </summary>
		private abstract class CastErrorOperator: ValueOperator {
			protected CastErrorOperator ()
			{
			}

			/// <summary>
			/// Always throws. The message uses TypeName for both operands and includes b's raw
			/// value.
			/// </summary>
			private void ThrowCastError (IItem b, IItem c)
			{
				string s = TypeName ( b );
				string t = TypeName ( c );
				throw new System.Exception ("Cannot cast data type of "+s+" to "+t+" for value '"+b.GetItemValue()+"'");
			}

			public override object Add (IItem b, IItem c, IQueryContext i)
			{
				ThrowCastError(b,c);
				return null;
			}

			public override object Subtract (IItem b, IItem c, IQueryContext i)
			{
				ThrowCastError(b,c);
				return null;
			}
		}

		/// <summary>
		/// Sits at row Short, column Boolean. Arithmetic is rejected by the base class.
		/// </summary>
		private class ShortBoolOperator: CastErrorOperator {
			public static ShortBoolOperator Instance = new ShortBoolOperator();
			
			/// <summary>
			/// Maps the short to 0 or 1, with any nonzero value counting as 1, and the bool to 1 or
			/// 0, then subtracts. Short 5 against false gives 1 - 0 = 1; short 0 against true gives
			/// -1.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int s = ((short) b.GetItemValue() == 0) ? 0 : 1;
				int f = ((bool) c.GetItemValue()) ? 1 : 0;
				return s - f;
			}

			/// <summary>
			/// Only exactly 1 converts to true. The values 0, 2 and -1 all give false, even though
			/// Compare treats every nonzero value as 1.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (((short) b.GetItemValue()) == 1) );
			}
		}

		/// <summary>
		/// Sits at row Integer, column Boolean, with the same 0/1 mapping as the short version.
		/// </summary>
		private class IntBoolOperator: CastErrorOperator {
			public static IntBoolOperator Instance = new IntBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int s = ((int) b.GetItemValue() == 0) ? 0 : 1;
				int f = ((bool) c.GetItemValue()) ? 1 : 0;
				return s - f;
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// As with shorts, only the value 1 becomes true; int 2 becomes false.
				return new LiteralValue ( (object) (((int) b.GetItemValue()) == 1) );
			}
		}

		/// <summary>
		/// Sits at row Boolean, column Short.
		/// </summary>
		private sealed class NegatedShortBoolOperator: ShortBoolOperator {
			public static NegatedShortBoolOperator Instance = new NegatedShortBoolOperator();
			
			/// <summary>
			/// Swaps the operands so that the short comes first for the base logic, then negates.
			/// True against short 0 gives -(0 - 1) = 1.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			/// <summary>
			/// Converting a boolean to the Short kind returns the boolean item unchanged.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Boolean, column Integer. It swaps and negates like the short version, and
		/// conversion returns b unchanged.
		/// </summary>
		private sealed class NegatedIntBoolOperator: IntBoolOperator {
			public static NegatedIntBoolOperator Instance24 = new NegatedIntBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Long, column Boolean. Compare uses the same nonzero-is-1 rule; Convert
		/// yields true only for exactly 1.
		/// </summary>
		private class LongBoolOperator: CastErrorOperator {
			public static LongBoolOperator Instance = new LongBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int s = ((long) b.GetItemValue() == 0) ? 0 : 1;
				int f = ((bool) c.GetItemValue()) ? 1 : 0;
				return s - f;
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (((long) b.GetItemValue()) == 1) );
			}
		}

		/// <summary>
		/// Sits at row Boolean, column Long. It swaps, delegates and negates.
		/// </summary>
		private sealed class NegatedLongBoolOperator: LongBoolOperator {
			public static NegatedLongBoolOperator Instance22 = new NegatedLongBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Float, column Boolean.
		/// </summary>
		private class FloatBoolOperator: CastErrorOperator {
			public static FloatBoolOperator Instance = new FloatBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int s = ((float) b.GetItemValue() == 0) ? 0 : 1;
				int f = ((bool) c.GetItemValue()) ? 1 : 0;
				return s - f;
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Uses exact equality with 1.0f, so 0.999f converts to false.
				return new LiteralValue ( (object) (((float) b.GetItemValue()) == 1) );
			}
		}

		/// <summary>
		/// Sits at row Boolean, column Float.
		/// </summary>
		private sealed class NegatedFloatBoolOperator: FloatBoolOperator {
			public static NegatedFloatBoolOperator Instance26 = new NegatedFloatBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Double, column Boolean. Any nonzero value, including NaN, counts as 1 in
		/// Compare.
		/// </summary>
		private class DoubleBoolOperator: CastErrorOperator {
			public static DoubleBoolOperator Instance = new DoubleBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int s = ((double) b.GetItemValue() == 0) ? 0 : 1;
				int f = ((bool) c.GetItemValue()) ? 1 : 0;
				return s - f;
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (((double) b.GetItemValue()) == 1) );
			}
		}

		/// <summary>
		/// Sits at row Boolean, column Double.
		/// </summary>
		private sealed class NegatedDoubleBoolOperator: DoubleBoolOperator {
			public static NegatedDoubleBoolOperator Instance21 = new NegatedDoubleBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row String, column Boolean. The string operand is parsed into a bool before
		/// comparing.
		/// </summary>
		private class StringBoolOperator: CastErrorOperator {
			public static StringBoolOperator Instance = new StringBoolOperator();
			
			/// <summary>
			/// Compares x with "true", "t" and "1" through TextCollation.W to get a true result,
			/// and with "false", "f" and "0" to accept false. Any other text goes to base.Subtract,
			/// which throws the cast error, so the method returns only for recognized text. c is
			/// used only in that error message.
			/// </summary>
			private bool ParseBool ( IItem b, IItem c, IQueryContext i )
			{
				String x = (String) b.GetItemValue ();
				bool l = TextCollation.W ( x, "true" ) || TextCollation.W ( x, "t" ) || TextCollation.W ( x, "1");
				if ( ! l && ! TextCollation.W ( x, "false" ) && ! TextCollation.W ( x, "f" ) && ! TextCollation.W ( x, "0") ) 
				{
					base.Subtract(b, c, i);
				}
				return l;
			}

			/// <summary>
			/// Stores the parsed bool on b through SetItemKey, then compares the two sides as 1 or
			/// 0; "t" against false gives 1.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				bool f = ParseBool ( b, c, i );
				b.SetItemKey ( f );
				int s = (f ? 1 : 0);
				int t = ((bool) c.GetItemValue()) ? 1 : 0;
				return s - t;
			}

			/// <summary>
			/// Passes b as both operands, so an error from a failed parse names b's kind twice.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) ParseBool ( b, b, i ) );
			}
		}

		/// <summary>
		/// Sits at row Boolean, column String. It swaps the operands so that the string is parsed,
		/// then negates.
		/// </summary>
		private sealed class NegatedStringBoolOperator: StringBoolOperator {
			public static NegatedStringBoolOperator Instance27 = new NegatedStringBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			/// <summary>
			/// Converting a boolean to the String kind returns the item unchanged.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Short, column String. The string operand is parsed with short.Parse each
		/// time it is used.
		/// </summary>
		private class ShortOperator: ValueOperator {
			public static ShortOperator Instance = new ShortOperator();
			
			/// <summary>
			/// Both operands are widened to int before the subtraction, so -32768 - 32767 gives
			/// -65535 without overflow.
			/// </summary>
			private int Difference ( IItem b, IItem c )
			{
				return (short) b.GetItemValue() - ParseShort (c);
			}

			/// <summary>
			/// Parses the value's ToString under the current culture. On success it also passes the
			/// parsed short to SetItemKey. On failure it throws a new exception carrying the text
			/// and the parser's message, without the original as inner exception.
			/// </summary>
			protected short ParseShort ( IItem b )
			{
				try
				{
					short f = short.Parse(b.GetItemValue().ToString());
					b.SetItemKey ( f );
					return f;
				}
				catch ( System.Exception e )
				{
					throw new System.Exception ( "Error parsing '" + b.GetItemValue() + "' as short: " + e.Message );
				}
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				// Short plus short yields an int, so "30000" added to short 30000 gives int 60000.
				return ((short) b.GetItemValue()) + ParseShort(c);
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			/// <summary>
			/// Returns the raw difference rather than -1, 0 or 1: short 10 against "3" gives 7.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}
		}

		/// <summary>
		/// Sits at row Integer, column String. The string operand is parsed with int.Parse each
		/// time it is used.
		/// </summary>
		private class IntOperator: ValueOperator {
			public static IntOperator Instance = new IntOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return (int) b.GetItemValue() - ParseInt ( c );
			}

			/// <summary>
			/// Uses the same parse, store and rethrow pattern as ParseShort, for int values.
			/// </summary>
			protected int ParseInt ( IItem b )
			{
				try
				{
					int a = int.Parse(b.GetItemValue().ToString());
					b.SetItemKey ( a );
					return a;
				}
				catch ( System.Exception e )
				{
					throw new System.Exception ( "Error parsing '" + b.GetItemValue() + "' as integer: " + e.Message );
				}
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((int) b.GetItemValue()) + ParseInt ( c );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			/// <summary>
			/// Compares directly instead of subtracting, so only -1, 0 or 1 come back; 4 against
			/// "12" gives -1.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int f = (int) b.GetItemValue();
				int s = ParseInt ( c );
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Sits at row String, column Short. The base class parses whichever operand ends up
		/// second.
		/// </summary>
		private sealed class NegatedShortOperator: ShortOperator {
			public static NegatedShortOperator Instance25 = new NegatedShortOperator();
			
			/// <summary>
			/// Adds with the short first. The sum is the same, because addition is symmetric.
			/// </summary>
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			/// <summary>
			/// Goes through Compare, which in ShortOperator is the same raw difference as Subtract,
			/// and negates it: "10" minus short 3 gives -(3 - 10) = 7.
			/// </summary>
			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			/// <summary>
			/// Converts a string to the Short kind by parsing b, which also calls SetItemKey on b;
			/// an unparsable string throws.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) ParseShort(b) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row String, column Integer.
		/// </summary>
		private sealed class NegatedIntOperator: IntOperator {
			public static NegatedIntOperator Instance23 = new NegatedIntOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				// Unboxes the base result for the swapped operands and negates it: "10" minus int
				// 3 gives -(3 - 10) = 7.
				return - ((int) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a string to the Integer kind by parsing b; the parse also records the
				// parsed int through SetItemKey.
				return new LiteralValue ( (object) ParseInt(b) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Long, column String. Parsed values go through long.Parse.
		/// </summary>
		private class LongOperator: ValueOperator {
			public static LongOperator Instance = new LongOperator();

			private long Difference ( IItem b, IItem c )
			{
				return ((long) b.GetItemValue()) - ParseLong ( c );
			}

			/// <summary>
			/// Uses the same parse, store and rethrow pattern as the short and int versions, for
			/// long values.
			/// </summary>
			protected long ParseLong ( IItem b )
			{
				try
				{
					long i = long.Parse(b.GetItemValue().ToString());
					b.SetItemKey ( i );
					return i;
				}
				catch ( System.Exception e )
				{
					throw new System.Exception ( "Error parsing '" + b.GetItemValue() + "' as long: " + e.Message );
				}
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((long) b.GetItemValue()) + this.ParseLong ( c );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			/// <summary>
			/// Compares directly and returns -1, 0 or 1; long 5 against "5" gives 0.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				long f = (long) b.GetItemValue();
				long s = this.ParseLong(c);
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Sits at row String, column Long.
		/// </summary>
		private sealed class NegatedLongOperator: LongOperator {
			public static NegatedLongOperator Instance28 = new NegatedLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				// Unboxes the long difference for the swapped operands and negates it.
				return - ((long) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) ParseLong(b) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Float, column String.
		/// </summary>
		private class FloatOperator: ValueOperator {
			public static FloatOperator Instance = new FloatOperator();
			
			private float Difference ( IItem b, IItem c )
			{
				return ((float) b.GetItemValue()) - ParseFloat ( c );
			}

			/// <summary>
			/// float.Parse uses the current culture, so which decimal separator is accepted depends
			/// on the thread's culture.
			/// </summary>
			protected float ParseFloat ( IItem b )
			{
				try
				{
					float f = float.Parse(b.GetItemValue().ToString());
					b.SetItemKey ( f );
					return f;
				}
				catch ( System.Exception e )
				{
					throw new System.Exception ( "Error parsing '" + b.GetItemValue() + "' as float: " + e.Message );
				}
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((float) b.GetItemValue()) + ParseFloat ( c );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			/// <summary>
			/// A NaN on either side gives -1, because both comparisons are false when NaN is
			/// involved.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				float f = (float) b.GetItemValue();
				float s = ParseFloat ( c );
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Sits at row String, column Float.
		/// </summary>
		private sealed class NegatedFloatOperator: FloatOperator {
			public static NegatedFloatOperator Instance20 = new NegatedFloatOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((float) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) ParseFloat(b) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Double, column String. The parsing is culture-dependent in the same way as
		/// for float.
		/// </summary>
		private class DoubleOperator: ValueOperator {
			public static DoubleOperator Instance = new DoubleOperator();
			
			private double Difference ( IItem b, IItem c )
			{
				return ((double) b.GetItemValue()) - ParseDouble ( c );
			}

			protected double ParseDouble ( IItem b )
			{
				try
				{
					double a = double.Parse(b.GetItemValue().ToString());
					b.SetItemKey ( a );
					return a;
				}
				catch ( System.Exception e )
				{
					throw new System.Exception ( "Error parsing '" + b.GetItemValue() + "' as double: " + e.Message );
				}
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((double) b.GetItemValue()) + ParseDouble ( c );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				double f = (double) b.GetItemValue();
				double s = ParseDouble ( c );
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Sits at row String, column Double.
		/// </summary>
		private sealed class NegatedDoubleOperator: DoubleOperator {
			public static NegatedDoubleOperator Instance19 = new NegatedDoubleOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((double) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) ParseDouble(b) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Long, column Float. The long is widened to float, so large longs round;
		/// 16777217 and 16777216 both become 16777216f.
		/// </summary>
		private class FloatLongOperator: ValueOperator {
			public static FloatLongOperator Instance = new FloatLongOperator();
			
			private float Difference ( IItem b, IItem c )
			{
				return ((long) b.GetItemValue()) - (((float) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((long) b.GetItemValue()) + (((float) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				float f = (long) b.GetItemValue();
				float s = (float) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (float)(long) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Long, column Double. Longs beyond 2^53 lose precision when widened to
		/// double.
		/// </summary>
		private class DoubleLongOperator: ValueOperator {
			public static DoubleLongOperator Instance = new DoubleLongOperator();
			
			private double Difference ( IItem b, IItem c )
			{
				return ((long) b.GetItemValue()) - (((double) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((long) b.GetItemValue()) + (((double) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				double f = (long) b.GetItemValue();
				double s = (double) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (double)(long) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Diagonal Short cell. Compare returns the raw int difference, so 5 against 3 gives 2.
		/// </summary>
		private sealed class ShortSameOperator: ValueOperator {
			public static ShortSameOperator Instance = new ShortSameOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return ((short) b.GetItemValue()) - (((short) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				// Short plus short is computed in int, so the boxed result has the Integer kind's
				// type, not short.
				return ((short) b.GetItemValue()) + (((short) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal Integer cell. Subtract returns the int difference, while Compare returns only
		/// -1, 0 or 1.
		/// </summary>
		private sealed class IntPairOperator: ValueOperator {
			public static IntPairOperator Instance = new IntPairOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return ((int) b.GetItemValue()) - (((int) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((int) b.GetItemValue()) + (((int) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int f = (int) b.GetItemValue();
				int s = (int) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Short, column Integer. The short is widened to int.
		/// </summary>
		private class ShortIntOperator: ValueOperator {
			public static ShortIntOperator Instance = new ShortIntOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return ((short) b.GetItemValue()) - (((int) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((short) b.GetItemValue()) + (((int) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int f = (short) b.GetItemValue();
				int s = (int) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			/// <summary>
			/// Converts a short to the Integer kind: short 7 becomes int 7.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (int)(short) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Short, column Long. The short is widened to long.
		/// </summary>
		private class ShortLongOperator: ValueOperator {
			public static ShortLongOperator Instance = new ShortLongOperator();
			
			private long Difference ( IItem b, IItem c )
			{
				return ((short) b.GetItemValue()) - (((long) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((short) b.GetItemValue()) + (((long) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				long f = (short) b.GetItemValue();
				long s = (long) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (long)(short) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Integer, column Short.
		/// </summary>
		private sealed class NegatedShortIntOperator: ShortIntOperator {
			public static NegatedShortIntOperator Instance34 = new NegatedShortIntOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				// Unboxes the base int result for the swapped operands and negates it: int 10
				// minus short 3 gives -(3 - 10) = 7.
				return - ((int) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			/// <summary>
			/// Converting an int to the Short kind returns the int item unchanged; no narrowing
			/// happens.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Integer, column Long. The int is widened to long.
		/// </summary>
		private class IntLongOperator: ValueOperator {
			public static IntLongOperator Instance = new IntLongOperator();
			
			private long Difference ( IItem b, IItem c )
			{
				return ((int) b.GetItemValue()) - (((long) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((int) b.GetItemValue()) + (((long) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				long f = (int) b.GetItemValue();
				long s = (long) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (long)(int) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Long, column Short. Conversion to the Short kind returns the long unchanged.
		/// </summary>
		private sealed class NegatedShortLongOperator: ShortLongOperator {
			public static NegatedShortLongOperator Instance45 = new NegatedShortLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((long) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Long, column Integer. Conversion to the Integer kind returns the long
		/// unchanged.
		/// </summary>
		private sealed class NegatedIntLongOperator: IntLongOperator {
			public static NegatedIntLongOperator Instance40 = new NegatedIntLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((long) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal Long cell. Compare returns only -1, 0 or 1.
		/// </summary>
		private sealed class LongPairOperator: ValueOperator {
			public static LongPairOperator Instance = new LongPairOperator();
			
			private long Difference ( IItem b, IItem c )
			{
				return ((long) b.GetItemValue()) - (((long) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((long) b.GetItemValue()) + (((long) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				long f = (long) b.GetItemValue();
				long s = (long) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Float, column Short.
		/// </summary>
		private sealed class NegatedShortFloatOperator: ShortFloatOperator {
			public static NegatedShortFloatOperator Instance46 = new NegatedShortFloatOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((float) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Float, column Integer.
		/// </summary>
		private sealed class NegatedIntFloatOperator: IntFloatOperator {
			public static NegatedIntFloatOperator Instance43 = new NegatedIntFloatOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((float) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Double, column Short.
		/// </summary>
		private sealed class NegatedShortDoubleOperator: ShortDoubleOperator {
			public static NegatedShortDoubleOperator Instance37 = new NegatedShortDoubleOperator();
			
			public override object Add ( IItem b, IItem i, IQueryContext l )
			{
				return base.Add ( i, b, l );
			}

			public override object Subtract ( IItem b, IItem i, IQueryContext l )
			{
				return - ((double) base.Subtract ( i, b, l ));
			}

			public override int Compare ( IItem b, IItem i, IQueryContext l )
			{
				return - base.Compare ( i, b, l );
			}

			public override IItem Convert ( IItem b, int i, IQueryContext l )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Double, column Integer.
		/// </summary>
		private sealed class NegatedIntDoubleOperator: IntDoubleOperator {
			public static NegatedIntDoubleOperator Instance41 = new NegatedIntDoubleOperator();
			
			public override object Add ( IItem b, IItem i, IQueryContext l )
			{
				return base.Add ( i, b, l );
			}

			public override object Subtract ( IItem b, IItem i, IQueryContext l )
			{
				return - ((double) base.Subtract ( i, b, l ));
			}

			public override int Compare ( IItem b, IItem i, IQueryContext l )
			{
				return - base.Compare ( i, b, l );
			}

			public override IItem Convert ( IItem b, int i, IQueryContext l )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Float, column Long. Conversion to the Long kind returns the float unchanged.
		/// </summary>
		private sealed class NegatedFloatLongOperator: FloatLongOperator {
			public static NegatedFloatLongOperator Instance47 = new NegatedFloatLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((float) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Double, column Long. Conversion to the Long kind returns the double
		/// unchanged.
		/// </summary>
		private sealed class NegatedDoubleLongOperator: DoubleLongOperator {
			public static NegatedDoubleLongOperator Instance42 = new NegatedDoubleLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((double) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal Float cell. A NaN on either side makes Compare return -1.
		/// </summary>
		private sealed class FloatPairOperator: ValueOperator {
			public static FloatPairOperator Instance = new FloatPairOperator();
			
			private float Difference ( IItem b, IItem c )
			{
				return ((float) b.GetItemValue()) - (((float) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((float) b.GetItemValue()) + (((float) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				float f = (float) b.GetItemValue();
				float s = (float) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Double, column Float. The float is widened to double exactly, and converting
		/// to the Float kind returns the double unchanged.
		/// </summary>
		private class DoubleFloatOperator: ValueOperator {
			public static DoubleFloatOperator Instance = new DoubleFloatOperator();
			
			private double Difference ( IItem b, IItem c )
			{
				return ((double) b.GetItemValue()) - (((float) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((double) b.GetItemValue()) + (((float) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				double f = (double) b.GetItemValue();
				double s = (float) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Float, column Double.
		/// </summary>
		private sealed class NegatedDoubleFloatOperator: DoubleFloatOperator {
			public static NegatedDoubleFloatOperator Instance44 = new NegatedDoubleFloatOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((double) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a float to the Double kind: 2.5f becomes 2.5, while 0.1f keeps its
				// float rounding and becomes about 0.10000000149.
				return new LiteralValue ( (object) (double) (float) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Diagonal Double cell.
		/// </summary>
		private sealed class DoublePairOperator: ValueOperator {
			public static DoublePairOperator Instance = new DoublePairOperator();
			
			private double Difference ( IItem b, IItem c )
			{
				return ((double) b.GetItemValue()) - (((double) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((double) b.GetItemValue()) + (((double) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				double f = (double) b.GetItemValue();
				double s = (double) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal Decimal cell. Decimal arithmetic is always checked, so a sum or difference
		/// beyond decimal's range throws OverflowException.
		/// </summary>
		private class DecimalOperator: ValueOperator {
			public static DecimalOperator Instance = new DecimalOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + ((decimal) c.GetItemValue());
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - ((decimal) c.GetItemValue());
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = (decimal) c.GetItemValue();
				return f.CompareTo ( s );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Decimal, column Long. The long side converts to decimal exactly.
		/// </summary>
		private class DecimalLongOperator: DecimalOperator {
			public static DecimalLongOperator Instance35 = new DecimalLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + new decimal ( (long) c.GetItemValue() );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - new decimal ( (long) c.GetItemValue() );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = new decimal ( (long) c.GetItemValue() );
				return f.CompareTo ( s );
			}
		}

		/// <summary>
		/// Sits at row Long, column Decimal.
		/// </summary>
		private sealed class NegatedDecimalLongOperator: DecimalLongOperator {
			public static NegatedDecimalLongOperator Instance36 = new NegatedDecimalLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((decimal) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a long to the Decimal kind exactly: 12 becomes 12m.
				return new LiteralValue ( (object) new decimal ( (long) b.GetItemValue() ) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Decimal, column Short. The short is widened to int and then to decimal.
		/// </summary>
		private class DecimalShortOperator: DecimalOperator {
			public static DecimalShortOperator Instance38 = new DecimalShortOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + new decimal ( (int)(short) c.GetItemValue() );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - new decimal ( (int)(short) c.GetItemValue() );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = new decimal ( (int)(short) c.GetItemValue() );
				return f.CompareTo ( s );
			}
		}

		/// <summary>
		/// Sits at row Decimal, column Integer.
		/// </summary>
		private class DecimalIntOperator: DecimalOperator {
			public static DecimalIntOperator Instance = new DecimalIntOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + new decimal ( (int) c.GetItemValue() );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - new decimal ( (int) c.GetItemValue() );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = new decimal ( (int) c.GetItemValue() );
				return f.CompareTo ( s );
			}
		}

		/// <summary>
		/// Sits at row Short, column Decimal.
		/// </summary>
		private sealed class NegatedDecimalShortOperator: DecimalShortOperator {
			public static NegatedDecimalShortOperator Instance39 = new NegatedDecimalShortOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((decimal) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) new decimal ( (int)(short) b.GetItemValue() ) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Integer, column Decimal.
		/// </summary>
		private sealed class NegatedDecimalIntOperator: DecimalIntOperator {
			public static NegatedDecimalIntOperator Instance48 = new NegatedDecimalIntOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((decimal) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) new decimal ( (int) b.GetItemValue() ) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Decimal, column Float. new decimal(float) rounds to about 7 significant
		/// digits and throws OverflowException for NaN, infinities and values outside decimal's
		/// range.
		/// </summary>
		private class DecimalFloatOperator: DecimalOperator {
			public static DecimalFloatOperator Instance4 = new DecimalFloatOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + new decimal ( (float) c.GetItemValue() );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - new decimal ( (float) c.GetItemValue() );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = new decimal ( (float) c.GetItemValue() );
				return f.CompareTo ( s );
			}
		}

		/// <summary>
		/// Sits at row Float, column Decimal. Conversion follows the same float-to-decimal rules,
		/// so NaN throws.
		/// </summary>
		private sealed class NegatedDecimalFloatOperator: DecimalFloatOperator {
			public static NegatedDecimalFloatOperator Instance5 = new NegatedDecimalFloatOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((decimal) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) new decimal ( (float) b.GetItemValue() ) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Decimal, column Double. new decimal(double) keeps about 15 significant
		/// digits and throws for NaN, infinities and out-of-range values.
		/// </summary>
		private class DecimalDoubleOperator: DecimalOperator {
			public static DecimalDoubleOperator Instance6 = new DecimalDoubleOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + new decimal ( (double) c.GetItemValue() );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - new decimal ( (double) c.GetItemValue() );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = new decimal ( (double) c.GetItemValue() );
				return f.CompareTo ( s );
			}
		}

		/// <summary>
		/// Sits at row Double, column Decimal.
		/// </summary>
		private sealed class NegatedDecimalDoubleOperator: DecimalDoubleOperator {
			public static NegatedDecimalDoubleOperator Instance12 = new NegatedDecimalDoubleOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((decimal) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) new decimal ( (double) b.GetItemValue() ) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Decimal, column String. The string side is parsed with decimal.Parse under
		/// the current culture.
		/// </summary>
		private class DecimalStringOperator: DecimalOperator {
			public static DecimalStringOperator Instance2 = new DecimalStringOperator();
			
			/// <summary>
			/// On failure this rethrows with only the parser's message, not the offending text.
			/// </summary>
			protected decimal ParseDecimal ( IItem b )
			{
				try
				{
					decimal f = decimal.Parse(b.GetItemValue().ToString());
					b.SetItemKey ( f );
					return f;
				}
				catch ( System.Exception e )
				{
					throw new System.Exception ( "Parsing error " + e.Message );
				}
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + ParseDecimal ( c );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - ParseDecimal ( c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal _b = (decimal) b.GetItemValue();
				decimal _c = ParseDecimal ( c );
				c.SetItemKey ( _c );
				return _b.CompareTo ( _c );
			}
		}

		/// <summary>
		/// Sits at row String, column Decimal.
		/// </summary>
		private sealed class NegatedDecimalStringOperator: DecimalStringOperator {
			public static NegatedDecimalStringOperator Instance11 = new NegatedDecimalStringOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((decimal) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a string to the Decimal kind by parsing b: "1.5" becomes 1.5m under a
				// culture whose decimal separator is a dot.
				return new LiteralValue ( (object) ParseDecimal(b) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Decimal, column Boolean. Unlike the integer cells, the decimal is not
		/// reduced to 0 or 1: 2.5 against true compares 2.5 with 1 and is positive.
		/// </summary>
		private class DecimalBoolOperator: CastErrorOperator {
			public static DecimalBoolOperator Instance = new DecimalBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = ((bool) c.GetItemValue()) ? new decimal(1) : new decimal(0);
				return f.CompareTo ( s );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Yields true only when the value equals one by decimal comparison, so 1.00m
				// counts as true and 2m does not.
				return new LiteralValue ( (object) (decimal.Compare((decimal) b.GetItemValue(), decimal.One) == 0) );
			}
		}

		/// <summary>
		/// Sits at row Boolean, column Decimal.
		/// </summary>
		private sealed class NegatedDecimalBoolOperator: DecimalBoolOperator {
			public static NegatedDecimalBoolOperator Instance8 = new NegatedDecimalBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal Byte cell. Bytes are promoted to int, so Add can exceed 255: 200 + 100 gives
		/// int 300. Compare returns the raw difference.
		/// </summary>
		private sealed class BytePairOperator: ValueOperator {
			public static BytePairOperator Instance = new BytePairOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return ((byte) b.GetItemValue()) - ((byte) c.GetItemValue());
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((byte) b.GetItemValue()) + ((byte) c.GetItemValue());
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Byte, column Short. Compare returns the raw int difference.
		/// </summary>
		private class ByteShortOperator: ValueOperator {
			public static ByteShortOperator Instance = new ByteShortOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return ((byte) b.GetItemValue()) - (((short) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((byte) b.GetItemValue()) + (((short) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (short) (byte) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Byte, column Integer. Compare returns only -1, 0 or 1.
		/// </summary>
		private class ByteIntOperator: ValueOperator {
			public static ByteIntOperator Instance = new ByteIntOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return ((byte) b.GetItemValue()) - (((int) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((byte) b.GetItemValue()) + (((int) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int f = (byte) b.GetItemValue();
				int s = (int) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (int)(byte) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Byte, column Long.
		/// </summary>
		private class ByteLongOperator: ValueOperator {
			public static ByteLongOperator Instance = new ByteLongOperator();
			
			private long Difference ( IItem b, IItem c )
			{
				return ((byte) b.GetItemValue()) - (((long) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((byte) b.GetItemValue()) + (((long) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				long f = (byte) b.GetItemValue();
				long s = (long) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (long)(byte) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Byte, column Float.
		/// </summary>
		private class ByteFloatOperator: ValueOperator {
			public static ByteFloatOperator Instance = new ByteFloatOperator();
			
			private float Difference ( IItem b, IItem c )
			{
				return ((byte) b.GetItemValue()) - (((float) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((byte) b.GetItemValue()) + (((float) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				float f = (byte) b.GetItemValue();
				float s = (float) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (float)(byte) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Byte, column Double.
		/// </summary>
		private class ByteDoubleOperator: ValueOperator {
			public static ByteDoubleOperator Instance = new ByteDoubleOperator();
			
			private double Difference ( IItem b, IItem c )
			{
				return ((byte) b.GetItemValue()) - (((double) c.GetItemValue()));
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return ((byte) b.GetItemValue()) + (((double) c.GetItemValue()));
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				double f = (byte) b.GetItemValue();
				double s = (double) c.GetItemValue();
				if (f != s)
				{
					if (f > s) {
						return 1;
					} else {
						return -1;
					}
				} else {
					return 0;
				}
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) (double)(byte) b.GetItemValue() );
			}
		}

		/// <summary>
		/// Sits at row Short, column Byte. Conversion to the Byte kind returns the short unchanged.
		/// </summary>
		private sealed class NegatedByteShortOperator: ByteShortOperator {
			public static NegatedByteShortOperator Instance9 = new NegatedByteShortOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((int) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Integer, column Byte.
		/// </summary>
		private sealed class NegatedByteIntOperator: ByteIntOperator {
			public static NegatedByteIntOperator Instance16 = new NegatedByteIntOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((int) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Long, column Byte.
		/// </summary>
		private sealed class NegatedByteLongOperator: ByteLongOperator {
			public static NegatedByteLongOperator Instance17 = new NegatedByteLongOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((long) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Float, column Byte.
		/// </summary>
		private sealed class NegatedByteFloatOperator: ByteFloatOperator {
			public static NegatedByteFloatOperator Instance10 = new NegatedByteFloatOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((float) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Double, column Byte.
		/// </summary>
		private sealed class NegatedByteDoubleOperator: ByteDoubleOperator {
			public static NegatedByteDoubleOperator Instance3 = new NegatedByteDoubleOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((double) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Treats b as the decimal and c as the byte, because it sits at row Decimal, column Byte.
		/// </summary>
		private class ByteDecimalOperator: DecimalOperator {
			public static ByteDecimalOperator Instance13 = new ByteDecimalOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() + new decimal ( (int)(byte) c.GetItemValue() );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return (decimal) b.GetItemValue() - new decimal ( (int)(byte) c.GetItemValue() );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				decimal f = (decimal) b.GetItemValue();
				decimal s = new decimal ( (int)(byte) c.GetItemValue() );
				return f.CompareTo ( s );
			}
		}

		/// <summary>
		/// Sits at row Byte, column Decimal.
		/// </summary>
		private sealed class NegatedByteDecimalOperator: ByteDecimalOperator {
			public static NegatedByteDecimalOperator Instance14 = new NegatedByteDecimalOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return - ((decimal) base.Subtract ( c, b, i ));
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a byte to the Decimal kind: 200 becomes 200m.
				return new LiteralValue ( (object) new decimal ( (int)(byte) b.GetItemValue() ) );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}
		}

		/// <summary>
		/// Sits at row Byte, column String.
		/// </summary>
		private class ByteOperator: ValueOperator {
			public static ByteOperator Instance = new ByteOperator();
			
			private int Difference ( IItem b, IItem c )
			{
				return ((byte) b.GetItemValue()) - ParseByte(c);
			}

			/// <summary>
			/// NumberStyles.Integer accepts surrounding whitespace and a leading sign, but values
			/// outside 0 to 255 fail and are rethrown as a parsing error. " 12 " parses; "256" and
			/// "-1" fail.
			/// </summary>
			protected byte ParseByte ( IItem b )
			{
				try
				{
					byte a = byte.Parse(b.GetItemValue().ToString(),System.Globalization.NumberStyles.Integer);
					b.SetItemKey ( a );
					return a;
				}
				catch ( System.Exception e )
				{
					throw new System.Exception ( "Parsing error " + e.Message );
				}
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				// Byte plus byte is computed in int, so 250 plus "10" gives int 260.
				return ((byte) b.GetItemValue()) + ParseByte(c);
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return Difference ( b, c );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row String, column Byte.
		/// </summary>
		private sealed class NegatedByteOperator: ByteOperator {
			public static NegatedByteOperator Instance15 = new NegatedByteOperator();
			
			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return base.Add ( c, b, i );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				// Unboxes the int difference for the swapped operands and negates it: "20" minus
				// byte 5 gives -(5 - 20) = 15.
				return - ((int) base.Subtract ( c, b, i ));
			}

			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return new LiteralValue ( (object) ParseByte(b) );
			}
		}

		/// <summary>
		/// Sits at row Byte, column Boolean.
		/// </summary>
		private class ByteBoolOperator: CastErrorOperator {
			public static ByteBoolOperator Instance = new ByteBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				int s = ((byte) b.GetItemValue()) == 0 ? 0 : 1;
				int f = ((bool) c.GetItemValue()) ? 1 : 0;
				return s - f;
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Any nonzero byte converts to true, so 2 becomes true, unlike the short, int and
				// long cells, which require exactly 1.
				return new LiteralValue ( (object) (((byte) b.GetItemValue()) != 0) );
			}
		}

		/// <summary>
		/// Sits at row Boolean, column Byte.
		/// </summary>
		private sealed class NegatedByteBoolOperator: ByteBoolOperator {
			public static NegatedByteBoolOperator Instance7 = new NegatedByteBoolOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Diagonal Binary cell. Subtract returns the same value as Compare.
		/// </summary>
		private sealed class BinaryOperator: ObjectOperator {
			public static BinaryOperator Instance18 = new BinaryOperator();
			
			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Compare ( b, c, i );
			}

			/// <summary>
			/// Orders by length first, so a shorter array sorts before a longer one whatever its
			/// content. Arrays of equal length are compared byte by byte until the first
			/// difference: {1,2} against {1,5} gives 2 - 5 = -3, and {9} against {0,0} gives 1 - 2
			/// = -1.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				byte[] B = (byte[]) b.GetItemValue();
				byte[] C = (byte[]) c.GetItemValue();
				int len1 = B.Length;
				int len2 = C.Length;
				if (len1 != len2)
				{
					return len1-len2;
				}
				int r = 0;
				for ( int x = 0; r == 0 && x < len1; x ++ )
				{
					r = B [ x ] - C [ x ];
				}
				return r;
			}

			/// <summary>
			/// Produces an int literal from the bytes. r starts at 1 and each byte is folded in as
			/// r = 31r + byte, so {1,2} gives 31·1 + 1 = 32, then 31·32 + 2 = 994. Long arrays make
			/// the products wrap around the int range.
			/// </summary>
			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				byte[] B = (byte[]) b.GetItemValue();
				int r = 1;
				foreach ( byte bb in B )
				{
					r = 31 * r + bb;
				}
				return new LiteralValue ( (object) r );
			}
		}

		/// <summary>
		/// Diagonal Time cell. Add yields null, and Subtract returns the comparison result.
		/// </summary>
		private sealed class TimeOperator: ValueOperator {
			public static TimeOperator Instance = new TimeOperator();
			
			private int CompareTimes ( TimeValue b, TimeValue c )
			{
				return b.CompareTo2 ( c );
			}

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Compare ( b, c, i );
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return null;
			}

			/// <summary>
			/// Both values must already be TimeValue; the ordering comes from TimeValue.CompareTo2.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				TimeValue B = (TimeValue) b.GetItemValue ();
				TimeValue C = (TimeValue) c.GetItemValue ();
				return CompareTimes(B, C);
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Time, column String. The string operand is parsed into a TimeValue before
		/// comparing.
		/// </summary>
		private class TimeStringOperator: ValueOperator {
			public static TimeStringOperator Instance = new TimeStringOperator();

			/// <summary>
			/// Parses through the context's format object, passing the fixed code 17. A TimeValue
			/// result is used directly; any other result is cast to DateTimeValue and cut down to
			/// its time fields by ExtractTime. A null result falls into the second branch and
			/// raises the wrong-literal error, and a non-null result of another type makes the cast
			/// throw.
			/// </summary>
			protected TimeValue ParseTime (IItem b, IQueryContext i)
			{
				String s = System.Convert.ToString ( b.GetItemValue() );
				object wb = i.GetContextFormat(true).x(s, 17, 0);
				if(wb is TimeValue)
				{
					TimeValue p = (TimeValue) wb;
					if (p == null) 
					{
						throw new Exception ( "Wrong time literal." );
					}
					return p;
				}
				else
				{
					DateTimeValue p = (DateTimeValue) wb;
					if (p == null) 
					{
						throw new Exception ( "Wrong time literal." );
					}
					return DataValue.ExtractTime(p);
				}
			}
			
			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Compare ( b, c, i );
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return null;
			}
		
			/// <summary>
			/// Stores the parsed time on c with SetItemKey before comparing.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				TimeValue B = (TimeValue) b.GetItemValue ();
				TimeValue C = ParseTime(c, i);
				c.SetItemKey ( C );
				return B.CompareTo2 ( C );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row String, column Time. The string is on the left, so b is the operand that
		/// gets parsed.
		/// </summary>
		private sealed class ReversedTimeStringOperator: TimeStringOperator {
			public static ReversedTimeStringOperator Instance30 = new ReversedTimeStringOperator();

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Compare ( b, c, i );
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return null;
			}
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				TimeValue B = ParseTime(b, i);
				TimeValue C = (TimeValue) c.GetItemValue ();
				b.SetItemKey ( B );
				return B.CompareTo2 ( C );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a string to the Time kind, building a literal from the parsed time and
				// the extra arguments 17 and false.
				return new LiteralValue ( (object) ParseTime(b, i), 17, false);
			}
		}

		/// <summary>
		/// Sits at row Time, column Date. The date is reduced to its time of day, so only hour,
		/// minute, second and millisecond take part.
		/// </summary>
		private class DateTimeToTimeOperator: ValueOperator {
			public static DateTimeToTimeOperator Instance = new DateTimeToTimeOperator();

			protected TimeValue ToTime (IItem b)
			{
				return DataValue.ExtractTime((DateTimeValue) b.GetItemValue());
			}
			
			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Compare ( b, c, i );
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return null;
			}
		
			/// <summary>
			/// The date on the right is cut down to a time and stored back on c through SetItemKey.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				TimeValue B = (TimeValue) b.GetItemValue ();
				TimeValue C = ToTime(c);
				c.SetItemKey ( C );
				return B.CompareTo2 ( C );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Sits at row Date, column Time. The date on the left is reduced to its time.
		/// </summary>
		private sealed class ReversedDateTimeToTimeOperator: DateTimeToTimeOperator {
			public static ReversedDateTimeToTimeOperator Instance29 = new ReversedDateTimeToTimeOperator();

			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Compare ( b, c, i );
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return null;
			}
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				TimeValue B = ToTime(b);
				TimeValue C = (TimeValue) c.GetItemValue ();
				b.SetItemKey ( B );
				return B.CompareTo2 ( C );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a date to the Time kind: the time part is kept, the date part is
				// dropped, and the literal gets the same extra arguments as the string-to-time
				// conversion.
				return new LiteralValue ( (object) ToTime(b), 17, false);
			}
		}

		/// <summary>
		/// Diagonal Uuid cell. Add yields null, Subtract returns the comparison result, and Convert
		/// comes from ObjectOperator and returns b.
		/// </summary>
		private class GuidOperator: ObjectOperator {
			public static GuidOperator Instance31 = new GuidOperator();

			/// <summary>
			/// The value must be a string, or the cast throws. The text is handed to the context
			/// format's DW call.
			/// </summary>
			protected System.Guid ParseGuid ( IItem b, IQueryContext i )
			{
				String s = (String) b.GetItemValue ();
				return i.GetContextFormat(true).DW(s);
			}
			
			public override object Subtract ( IItem b, IItem c, IQueryContext i )
			{
				return Compare ( b, c, i );
			}

			public override object Add ( IItem b, IItem c, IQueryContext i )
			{
				return null;
			}
		
			/// <summary>
			/// Compares through Guid.CompareTo; both values must already be Guid.
			/// </summary>
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				System.Guid B = (System.Guid) b.GetItemValue ();
				System.Guid C = (System.Guid) c.GetItemValue ();
				return B.CompareTo ( C );
			}
		}

		/// <summary>
		/// Sits at row String, column Uuid. The string operand is parsed and stored on b through
		/// SetItemKey.
		/// </summary>
		private class GuidStringOperator: GuidOperator {
			public static GuidStringOperator Instance32 = new GuidStringOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				System.Guid B = ParseGuid(b, i);
				System.Guid C = (System.Guid) c.GetItemValue ();
				b.SetItemKey ( B );
				return B.CompareTo ( C );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				// Converts a string to the Uuid kind, building a literal from the parsed Guid with
				// the extra arguments 9 and false.
				return new LiteralValue ( (object) ParseGuid(b, i), 9, false);
			}
		}

		/// <summary>
		/// Sits at row Uuid, column String. It swaps the operands so the string is parsed, then
		/// negates.
		/// </summary>
		private sealed class ReversedGuidStringOperator: GuidStringOperator {
			public static ReversedGuidStringOperator Instance33 = new ReversedGuidStringOperator();
			
			public override int Compare ( IItem b, IItem c, IQueryContext i )
			{
				return - base.Compare ( c, b, i );
			}

			public override IItem Convert ( IItem b, int c, IQueryContext i )
			{
				return b;
			}
		}

		/// <summary>
		/// Maps a runtime object to its DataKind by testing types in a fixed order. Boxed value
		/// types match only their exact type, so sbyte, unsigned integers, char, DateTime that has
		/// not been normalized and every other type fall through to DataKind.Null. Such values meet
		/// ObjectOperator in both the Null row and the Null column.
		/// </summary>
		private static DataKind KindOf ( object b )
		{
			if ( b == null )
				return DataKind.Null;
			if ( b is long )
				return DataKind.Long;
			if ( b is int )
				return DataKind.Integer;
			if ( b is double )
				return DataKind.Double;
			if ( b is float )
				return DataKind.Float;
			if ( b is bool )
				return DataKind.Boolean;
			if ( b is String )
				return DataKind.String;
			if ( b is DateTimeValue )
				return DataKind.Date;
			// Int16 and short are the same type, so the second test never adds a case.
			if ( b is Int16 || b is short )
				return DataKind.Short;
			if ( b is byte )
				return DataKind.Byte;
			if ( b is decimal )
				return DataKind.Decimal;
			if ( b is byte[] )
				return DataKind.Binary;
			if ( b is TimeValue )
				return DataKind.Time;
			if ( b is System.Guid )
				return DataKind.Uuid;
			return DataKind.Null;
		}

		/// <summary>
		/// c is passed to Normalize, where it allows a date to be reduced to its time fields.
		/// </summary>
		protected DataValue ( object b, bool c )
		{
			b = Normalize ( b, c );
			Assign ( b );
		}
		
		/// <summary>
		/// Wraps a DateTime in a DateTimeValue and passes other non-date objects through untouched.
		/// A DateTimeValue is replaced by its time fields only when c is true and its Ek() returns
		/// 2; otherwise it is kept as it is.
		/// </summary>
		private static object Normalize ( object b, bool c )
		{
			if (!(b is DateTimeValue))
			{
				if (b is System.DateTime)
				{
					return new DateTimeValue ((System.DateTime) b);
				}
				return b;
			}
			DateTimeValue a = (DateTimeValue) b;
			if ( c && a.Ek() == 2 ) 
			{
				return ExtractTime(a);
			}
			return a;
		}

		/// <summary>
		/// Builds a TimeValue from EG, Et, EI and Eq, passed as hour, minute, second and
		/// millisecond; the date part is dropped.
		/// </summary>
		private static TimeValue ExtractTime (DateTimeValue b)
		{
			return TimeValue.FromHourMinuteSecondMillis(b.EG(), b.Et(), b.EI(), b.Eq());
		}
		
		/// <summary>
		/// If either operand is empty, the result is a literal with a null payload. Otherwise the
		/// cell at [b kind][c kind] computes a boxed result, which is wrapped in a new literal. For
		/// example, byte 200 plus byte 100 reaches BytePairOperator and yields int 300.
		/// </summary>
		public static IItem Add ( IItem b, IItem c, IQueryContext i )
		{
			// Both empty checks come before the table lookup, so a null payload never reaches an
			// operator from here.
			if ( !b.IsItemEmpty() && !c.IsItemEmpty() )
				return new LiteralValue( Operators [ b.GetItemHash() ] [ c.GetItemHash() ].Add(b, c, i));
			else
				return new LiteralValue( (object) null );
		}

		/// <summary>
		/// Uses the same empty handling and dispatch as Add. For the date, time, binary, uuid and
		/// fallback cells the boxed result is a comparison value rather than a difference.
		/// </summary>
		public static IItem Subtract ( IItem b, IItem c, IQueryContext i )
		{
			if ( !b.IsItemEmpty() && !c.IsItemEmpty() )
			{
				return new LiteralValue( Operators [ b.GetItemHash() ] [ c.GetItemHash() ].Subtract(b, c, i));
			}
			else
				return new LiteralValue( (object) null );
		}

		/// <summary>
		/// Looks up a prototype for type code c and uses its kind ordinal as the target column,
		/// then forwards c itself as Convert's int argument. For example, c = 11 gives IntegerZero,
		/// which holds an int, so the column is Integer; a string "42" then lands in
		/// NegatedIntOperator and becomes int 42.
		/// </summary>
		public static IItem CastTo ( IItem b, int c, IQueryContext i )
		{
			return ConvertTo ( b, ResultTypeOf(c, i).GetItemHash(), c, i );
		}

		/// <summary>
		/// Returns EmptyValue.y for a null or empty item, a zero divisor or an unsupported kind.
		/// Floating and integer kinds are divided as double, so int 7 / 2 gives 3.5, while decimal
		/// stays decimal, so 7m / 2 gives 3.5m.
		/// </summary>
		public static IItem Divide ( IItem b, long c )
		{
			if ( b == null || b.IsItemEmpty () || c == 0 )
			{
		      	return EmptyValue.y;
			}
			object o = b.GetItemValue ();
			if ( o is float ) 
			{
				// The float is promoted to double, so the result holds a double rather than a
				// float.
				return new LiteralValue ( (object) (((float) o) / ((double) c)) );
			}
			else if ( o is double ) 
			{
				return new LiteralValue ( (object) (((double) o) / ((double) c)) );
			}
		    else if (o is Int16 || o is short)
		    {
				return new LiteralValue ( (object) (((Int16) o) / ((double) c)) );
		    }
		    else if (o is int)
		    {
				return new LiteralValue ( (object) (((int) o) / ((double) c)) );
		    }
		    else if (o is long)
		    {
				return new LiteralValue ( (object) (((long) o) / ((double) c)) );
		    }
		    else if (o is byte )
		    {
				return new LiteralValue ( (object) (((byte) o) / ((double) c)) );
		    }
		    else if (o is decimal )
		    {
				// Decimal division is exact where possible and throws OverflowException only if
				// the quotient exceeds decimal's range.
				return new LiteralValue ( (object) (((decimal) o) / new decimal(c)) );
		    }
		    else
		    {
		      	return EmptyValue.y;
		    }
		}

		/// <summary>
		/// Maps a numeric type code to a prototype item; CastTo uses only the prototype's kind.
		/// Codes 7 and 21 share DecimalZero, codes 5, 6 and 17 all yield CurrentDateTime, and any
		/// unlisted code gives NullValue.
		/// </summary>
		public static IItem ResultTypeOf ( int b, IQueryContext c )
		{
		    // Checked before the switch so that, in an open context, code 2 yields the Time
		    // prototype instead of ByteZero.
		    if ( b == 2 && c.IsContextOpen() )
		    {
		      	return Defaults.ZeroTime;
			}
			switch ( b )
			{
				case 2:
					return Defaults.ByteZero;
				case 16:
					return Defaults.EmptyString;
				case 11:
					return Defaults.IntegerZero;
				case 12:
					return Defaults.LongZero;
				case 10:
					return Defaults.ShortZero;
				case 3:
					return Defaults.TrueValue;
				case 15:
					return Defaults.FloatZero;
			    case 8:
					return Defaults.DoubleZero;
			    case 7:
			    case 21:
					return Defaults.DecimalZero;
			    case 6:
					return Defaults.CurrentDateTime;
		    	case 5:
					return Defaults.CurrentDateTime;
			    case 17:
					return Defaults.CurrentDateTime;
			    case 1:
					return Defaults.EmptyBinary;
			    default:
					return Defaults.NullValue;
			}
		}

		/// <summary>
		/// c is the target column, a kind ordinal, and i is the int forwarded to Convert. Null or
		/// empty items are returned as they are. Any exception is rethrown with b's kind name and
		/// the inner message, and the original is kept as InnerException.
		/// </summary>
		public static IItem ConvertTo ( IItem b, int c, int i, IQueryContext l )
		{
			try
			{
				return (b == null || b.IsItemEmpty() ) ?
						b : Operators [ b.GetItemHash() ] [ c ].Convert(b, i, l);
			}
			catch (Exception e)
			{
				string o = TypeName(b);
				throw new Exception("Cannot convert value of type " + o + 
					" [" + e.Message + "]", e);
			}
		}

		/// <summary>
		/// Empty values order before all others. Two empty items give 0; an empty this against a
		/// value gives -2147483647, that is, -Int32.MaxValue; a value against an empty or null b
		/// gives Int32.MaxValue. Otherwise the cell [this kind][b kind] compares with this as the
		/// left operand.
		/// </summary>
		public virtual int CompareItem ( IItem b, IQueryContext c )
		{
			try
			{
				return ( b == null || b.IsItemEmpty() ) ?
						IsItemEmpty () ? 0 : Int32.MaxValue : 
						( IsItemEmpty () ? -2147483647 : Operators [ GetItemHash() ] [ b.GetItemHash() ].Compare(this, b, c));
			}
			catch (Exception e)
			{
				// The message names b's kind first and this item's kind second.
				string s = TypeName(this);
				string o = TypeName(b);
				throw new Exception("Cannot compare data type of " + o + 
					" to " + s + " [" + e.Message + "]", e);
			}
		}
		
		/// <summary>
		/// Maps the kind ordinal to a readable name. Any other hash, including Null's, falls back
		/// to the CLR type name of the value.
		/// </summary>
		private static string TypeName(IItem b)
		{
			int i = b.GetItemHash();
			if (i == DataKind.Byte.GetOrdinal())
			{
				return "byte";
			}
			if (i == DataKind.Short.GetOrdinal())
			{
				return "short";
			}
			if (i == DataKind.Integer.GetOrdinal())
			{
				return "integer";
			}
			if (i == DataKind.Long.GetOrdinal())
			{
				return "long";
			}
			if (i == DataKind.Float.GetOrdinal())
			{
				return "float";
			}
			if (i == DataKind.Double.GetOrdinal())
			{
				return "double";
			}
			if (i == DataKind.String.GetOrdinal())
			{
				return "string";
			}
			if (i == DataKind.Boolean.GetOrdinal())
			{
				return "boolean";
			}
			if (i == DataKind.Date.GetOrdinal())
			{
				return "date";
			}
			if (i == DataKind.Decimal.GetOrdinal())
			{
				return "decimal";
			}
			if (i == DataKind.Binary.GetOrdinal())
			{
				return "binary";
			}
			if (i == DataKind.Time.GetOrdinal())
			{
				return "time";
			}
			if (i == DataKind.Uuid.GetOrdinal())
			{
				return "uuid";
			}
			// Reached for Null-kind items, so the value's own type is reported, for example
			// System.UInt32 for a uint.
			return b.GetItemValue().GetType().ToString();
		}
		
		/// <summary>
		/// The kind is derived from the object before the object is stored. SetItemValue also comes
		/// through here but skips Normalize, so a DateTime set later gets the Null kind rather than
		/// Date.
		/// </summary>
		private void Assign(object b)
		{
			kind = KindOf(b);
			value = b;
		}

		/// <summary>
		/// Returns the kind ordinal, not an object hash. It is the row or column index into
		/// Operators.
		/// </summary>
		public int GetItemHash(){
			return this.kind.GetOrdinal ();
		}

		public virtual object GetItemValue (){
			return value;
		}

		public virtual void SetItemValue(object b){
			Assign ( b );
		}

		/// <summary>
		/// Operators call this with the parsed form of a string operand. The base implementation
		/// ignores it, so only overriding classes can keep that value.
		/// </summary>
		public virtual void SetItemKey(object b){
		}
		
		/// <summary>
		/// XORs the high and low 32 bits: 0x0000000100000002 gives 1 ^ 2 = 3.
		/// </summary>
		private static int FoldHash(long b)
		{
			return (int)(b >> 32) ^ ((int) b);
		}

		/// <summary>
		/// Empty items hash to -1. Dates hash from their N() value through FoldHash, and other
		/// values use their own GetHashCode. Values that CompareItem treats as equal across kinds,
		/// such as int 1 and double 1.0, can therefore hash differently.
		/// </summary>
		public override int GetHashCode()
		{
			return IsItemEmpty () ? -1 : ( 
				value is DateTimeValue ? FoldHash ( ((DateTimeValue) value).N() ) : value.GetHashCode() );
		}

		/// <summary>
		/// Equality means CompareItem returns exactly 0, so it inherits the cross-kind rules: int 3
		/// equals string "3" through IntOperator, and two empty items are equal.
		/// </summary>
		public virtual bool IsEqualTo(IItem b, IQueryContext c)
		{
			return CompareItem(b, c) == 0;
		}

		/// <summary>
		/// An item is empty when its payload is null, whether it started as null or was later set
		/// with SetItemValue(null).
		/// </summary>
		public virtual bool IsItemEmpty(){
			return value == null;
		}
	}
}
