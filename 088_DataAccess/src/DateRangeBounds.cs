using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// A named date literal (L_TODAY, L_LAST_N_DAYS(7) ...) as a range of two bounds: XNv the start (inclusive), XNe the
	/// end (exclusive), both written at midnight as the connection writes source datetimes. LegacyFunctionRewriter takes
	/// XNe where 087's twin ComparisonRewriter takes DateLiteral.EndValue and XNv where it takes StartValue.
	/// </summary>
	internal abstract class DateRangeBounds
	{
		protected internal DateRangeBounds(IConnectionHost a)
		{
			Context = a;
		}

		public abstract string LiteralName();

		/// <summary>The start of the range (087's DateLiteral.StartValue).</summary>
		public abstract SqlValueExpression XNv();

		/// <summary>The end of the range (087's DateLiteral.EndValue).</summary>
		public abstract SqlValueExpression XNe();

		protected internal void SetAmount(int a)
		{
			Amount = a;
		}

		/// <summary>A bound as a DATETIME value: 087's literals format it with GetNamingRules (the source converter), which is 088's GetTraceSink.</summary>
		protected SqlValueExpression Bound(DateTimeValue current)
		{
			return new SqlValueExpression(SqlValueType.DATETIME, Context.GetTraceSink().FormatForOutput(current));
		}

		/// <summary>Midnight so many days from today (087's literals rebuild the value from its date parts).</summary>
		protected SqlValueExpression DayStart(int days)
		{
			DateTimeValue current = new DateTimeValue();
			current.AddDays(days);
			return Bound(new DateTimeValue(current.J(), current.f(), current.b()));
		}

		/// <summary>The first day of the month so many months from now.</summary>
		protected SqlValueExpression MonthStart(int months)
		{
			DateTimeValue current = new DateTimeValue();
			current.AddMonths(months);
			return Bound(new DateTimeValue(current.J(), current.f(), 1));
		}

		/// <summary>1 January so many years from now.</summary>
		protected SqlValueExpression YearStart(int years)
		{
			DateTimeValue current = new DateTimeValue();
			current.AddYears(years);
			return Bound(new DateTimeValue(current.J(), 1, 1));
		}

		/// <summary>Today's day of the week, Sunday 0.</summary>
		protected static int DayOfWeek() { return new DateTimeValue().iY(); }

		/// <summary>Months since the start of the current quarter (0 to 2).</summary>
		protected static int QuarterMonth() { return (new DateTimeValue().f() - 1) % 3; }

		protected internal IConnectionHost Context;

		/// <summary>The N of the parameterised literals, set by ColumnFormulaResolver.o just before use.</summary>
		protected internal int Amount;
	}

	/// <summary>
	/// The one process-wide list of date literals (087's LiteralRegistry): o finds the literal that a formula column
	/// "L_&lt;NAME&gt;" names, or null (LegacyFunctionRewriter's call, as its twin calls LiteralRegistry.FindLiteral).
	/// </summary>
	internal sealed class ColumnFormulaResolver
	{
		/// <summary>Builds the list once (087's InitializeLiterals): only when AllowDateLiterals is "All" (the default).</summary>
		private static void InitializeLiterals(IConnectionHost b)
		{
			if (Literals != null)
			{
				return;
			}
			string text = AppConfig.l.GetConfigAsString(DbOptions.AllowDateLiterals, "All");
			if (StringUtil.IsNullOrEmpty(text))
			{
				return;
			}
			lock (SyncRoot)
			{
				if (Literals == null && StringUtil.Iq("All", text))
				{
					Literals = new DateRangeBounds[]
					{
						new YesterdayLiteral(b), new TodayLiteral(b), new TomorrowLiteral(b),
						new LastWeekLiteral(b), new ThisWeekLiteral(b), new NextWeekLiteral(b),
						new LastMonthLiteral(b), new ThisMonthLiteral(b), new NextMonthLiteral(b),
						new LastQuarterLiteral(b), new ThisQuarterLiteral(b), new NextQuarterLiteral(b),
						new LastYearLiteral(b), new ThisYearLiteral(b), new NextYearLiteral(b),
						new Last90DaysLiteral(b), new Next90DaysLiteral(b),
						new LastNDaysLiteral(b), new NextNDaysLiteral(b), new LastNWeeksLiteral(b), new NextNWeeksLiteral(b),
						new LastNMonthsLiteral(b), new NextNMonthsLiteral(b), new LastNQuartersLiteral(b), new NextNQuartersLiteral(b),
						new LastNYearsLiteral(b), new NextNYearsLiteral(b)
					};
				}
			}
		}

		/// <summary>087's FindLiteral: "L_" prefix, name ignoring case; a literal with arguments takes exactly one positive integer.</summary>
		public static DateRangeBounds o(SqlFormulaColumn b, IConnectionHost d)
		{
			if (b != null && b.GetColumnName() != null)
			{
				string text = b.GetColumnName();
				if (StringSlicer.StartsWith(text, "L_"))
				{
					text = StringSlicer.T(text, 2, text.Length);
				}
				else
				{
					return null;
				}
				InitializeLiterals(d);
				if (Literals != null)
				{
					foreach (DateRangeBounds literal in Literals)
					{
						if (StringUtil.Iq(text, literal.LiteralName()))
						{
							SqlCollection<SqlExpression> parameters = b.GetParameters();
							if (parameters.Size() > 0)
							{
								SqlValue sqlValue = parameters.Get(0).Evaluate();
								if (parameters.Size() != 1 || sqlValue.GetDataType() != 11 || sqlValue.GetValueAsInt(0) <= 0)
								{
									throw new System.Exception(string.Format(SqlErrors.w("Invalid parameter in literal '{0}'", new object[0]), b.GetColumnName()));
								}
								literal.SetAmount(sqlValue.GetValueAsInt(1));
							}
							return literal;
						}
					}
				}
			}
			return null;
		}

		private static DateRangeBounds[] Literals;

		private static object SyncRoot = new object();
	}

	// The 27 literals of 087's LiteralRegistry, each with 087's bounds (its YesterdayLiteral ... NextNYearsFunction).
	internal sealed class YesterdayLiteral : DateRangeBounds
	{
		public YesterdayLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "YESTERDAY"; }
		public override SqlValueExpression XNv() { return DayStart(-1); }
		public override SqlValueExpression XNe() { return DayStart(0); }
	}

	internal sealed class TodayLiteral : DateRangeBounds
	{
		public TodayLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "TODAY"; }
		public override SqlValueExpression XNv() { return DayStart(0); }
		public override SqlValueExpression XNe() { return DayStart(1); }
	}

	internal sealed class TomorrowLiteral : DateRangeBounds
	{
		public TomorrowLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "TOMORROW"; }
		public override SqlValueExpression XNv() { return DayStart(1); }
		public override SqlValueExpression XNe() { return DayStart(2); }
	}

	internal sealed class LastWeekLiteral : DateRangeBounds
	{
		public LastWeekLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_WEEK"; }
		public override SqlValueExpression XNv() { return DayStart(-1 * (DayOfWeek() + 7)); }
		public override SqlValueExpression XNe() { return DayStart(-1 * DayOfWeek()); }
	}

	internal sealed class ThisWeekLiteral : DateRangeBounds
	{
		public ThisWeekLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "THIS_WEEK"; }
		public override SqlValueExpression XNv() { return DayStart(-1 * DayOfWeek()); }
		public override SqlValueExpression XNe() { return DayStart(7 - DayOfWeek()); }
	}

	internal sealed class NextWeekLiteral : DateRangeBounds
	{
		public NextWeekLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_WEEK"; }
		public override SqlValueExpression XNv() { return DayStart(7 - DayOfWeek()); }
		public override SqlValueExpression XNe() { return DayStart(7 - DayOfWeek() + 7); }
	}

	internal sealed class LastMonthLiteral : DateRangeBounds
	{
		public LastMonthLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_MONTH"; }
		public override SqlValueExpression XNv() { return MonthStart(-1); }
		public override SqlValueExpression XNe() { return MonthStart(0); }
	}

	internal sealed class ThisMonthLiteral : DateRangeBounds
	{
		public ThisMonthLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "THIS_MONTH"; }
		public override SqlValueExpression XNv() { return MonthStart(0); }
		public override SqlValueExpression XNe() { return MonthStart(1); }
	}

	internal sealed class NextMonthLiteral : DateRangeBounds
	{
		public NextMonthLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_MONTH"; }
		public override SqlValueExpression XNv() { return MonthStart(1); }
		public override SqlValueExpression XNe() { return MonthStart(2); }
	}

	internal sealed class LastQuarterLiteral : DateRangeBounds
	{
		public LastQuarterLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_QUARTER"; }
		public override SqlValueExpression XNv() { return MonthStart(-1 * (QuarterMonth() + 3)); }
		public override SqlValueExpression XNe() { return MonthStart(-1 * QuarterMonth()); }
	}

	internal sealed class ThisQuarterLiteral : DateRangeBounds
	{
		public ThisQuarterLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "THIS_QUARTER"; }
		public override SqlValueExpression XNv() { return MonthStart(-1 * QuarterMonth()); }
		public override SqlValueExpression XNe() { return MonthStart(3 - QuarterMonth()); }
	}

	internal sealed class NextQuarterLiteral : DateRangeBounds
	{
		public NextQuarterLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_QUARTER"; }
		public override SqlValueExpression XNv() { return MonthStart(3 - QuarterMonth()); }
		public override SqlValueExpression XNe() { return MonthStart(6 - QuarterMonth()); }
	}

	internal sealed class LastYearLiteral : DateRangeBounds
	{
		public LastYearLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_YEAR"; }
		public override SqlValueExpression XNv() { return YearStart(-1); }
		public override SqlValueExpression XNe() { return YearStart(0); }
	}

	internal sealed class ThisYearLiteral : DateRangeBounds
	{
		public ThisYearLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "THIS_YEAR"; }
		public override SqlValueExpression XNv() { return YearStart(0); }
		public override SqlValueExpression XNe() { return YearStart(1); }
	}

	internal sealed class NextYearLiteral : DateRangeBounds
	{
		public NextYearLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_YEAR"; }
		public override SqlValueExpression XNv() { return YearStart(1); }
		public override SqlValueExpression XNe() { return YearStart(2); }
	}

	internal sealed class Last90DaysLiteral : DateRangeBounds
	{
		public Last90DaysLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_90_DAYS"; }
		public override SqlValueExpression XNv() { return DayStart(-90); }
		public override SqlValueExpression XNe() { return DayStart(0); }
	}

	internal sealed class Next90DaysLiteral : DateRangeBounds
	{
		public Next90DaysLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_90_DAYS"; }
		public override SqlValueExpression XNv() { return DayStart(0); }
		public override SqlValueExpression XNe() { return DayStart(90); }
	}

	internal sealed class LastNDaysLiteral : DateRangeBounds
	{
		public LastNDaysLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_N_DAYS"; }
		public override SqlValueExpression XNv() { return DayStart(-1 * Amount); }
		public override SqlValueExpression XNe() { return DayStart(0); }
	}

	internal sealed class NextNDaysLiteral : DateRangeBounds
	{
		public NextNDaysLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_N_DAYS"; }
		public override SqlValueExpression XNv() { return DayStart(0); }
		public override SqlValueExpression XNe() { return DayStart(Amount); }
	}

	internal sealed class LastNWeeksLiteral : DateRangeBounds
	{
		public LastNWeeksLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_N_WEEKS"; }
		public override SqlValueExpression XNv() { return DayStart(-1 * (DayOfWeek() + 7 * Amount)); }
		public override SqlValueExpression XNe() { return DayStart(-1 * DayOfWeek()); }
	}

	internal sealed class NextNWeeksLiteral : DateRangeBounds
	{
		public NextNWeeksLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_N_WEEKS"; }
		public override SqlValueExpression XNv() { return DayStart(7 - DayOfWeek()); }
		public override SqlValueExpression XNe() { return DayStart(7 - DayOfWeek() + 7 * Amount); }
	}

	internal sealed class LastNMonthsLiteral : DateRangeBounds
	{
		public LastNMonthsLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_N_MONTHS"; }
		public override SqlValueExpression XNv() { return MonthStart(-1 * Amount); }
		public override SqlValueExpression XNe() { return MonthStart(0); }
	}

	internal sealed class NextNMonthsLiteral : DateRangeBounds
	{
		public NextNMonthsLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_N_MONTHS"; }
		public override SqlValueExpression XNv() { return MonthStart(1); }
		public override SqlValueExpression XNe() { return MonthStart(1 + Amount); }
	}

	internal sealed class LastNQuartersLiteral : DateRangeBounds
	{
		public LastNQuartersLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_N_QUARTERS"; }
		public override SqlValueExpression XNv() { return MonthStart(-1 * (QuarterMonth() + 3 * Amount)); }
		public override SqlValueExpression XNe() { return MonthStart(-1 * QuarterMonth()); }
	}

	internal sealed class NextNQuartersLiteral : DateRangeBounds
	{
		public NextNQuartersLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_N_QUARTERS"; }
		public override SqlValueExpression XNv() { return MonthStart(3 - QuarterMonth()); }
		public override SqlValueExpression XNe() { return MonthStart(3 - QuarterMonth() + 3 * Amount); }
	}

	internal sealed class LastNYearsLiteral : DateRangeBounds
	{
		public LastNYearsLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "LAST_N_YEARS"; }
		public override SqlValueExpression XNv() { return YearStart(-1 * Amount); }
		public override SqlValueExpression XNe() { return YearStart(0); }
	}

	internal sealed class NextNYearsLiteral : DateRangeBounds
	{
		public NextNYearsLiteral(IConnectionHost a) : base(a) { }
		public override string LiteralName() { return "NEXT_N_YEARS"; }
		public override SqlValueExpression XNv() { return YearStart(1); }
		public override SqlValueExpression XNe() { return YearStart(1 + Amount); }
	}
}
