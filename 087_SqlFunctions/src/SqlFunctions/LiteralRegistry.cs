/*
 * Holds one shared, lazily built list of DateLiteral instances and finds the one named by an "L_"
 * formula column. InitializeLiterals fills the list once per process under a lock, using the
 * context from its first call. FindLiteral triggers that setup, matches the name and sets Amount
 * on the shared instance before returning it. Callers therefore read StartValue and EndValue from
 * an object that later lookups also reuse.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class LiteralRegistry
	{
		/// <summary>
		/// Builds the list only when the AllowDateLiterals setting (default "All") equals "All",
		/// ignoring case. An empty or any other value leaves Literals null, so FindLiteral returns
		/// null and no literal gets rewritten. The null check is repeated inside the lock so that
		/// concurrent first callers create only one list.
		/// </summary>
		protected internal static void InitializeLiterals(IDataContext b)
		{
			if (Literals != null)
			{
				return;
			}
			string text = ConfigStore.ConfigSource.GetConfigAsString(DbOptions.AllowDateLiterals, "All");
			if (StringUtil2.IsNullOrEmpty(text))
			{
				return;
			}
			lock (SyncRoot)
			{
				if (Literals == null)
				{
					if (StringUtil2.EqualsIgnoreCase("All", text))
					{
						Literals = new ItemList<DateLiteral>();
						Literals.Add(new YesterdayLiteral(b));
						Literals.Add(new TodayLiteral(b));
						Literals.Add(new TomorrowLiteral(b));
						Literals.Add(new LastWeekLiteral(b));
						Literals.Add(new ThisWeekLiteral(b));
						Literals.Add(new NextWeekLiteral(b));
						Literals.Add(new LastMonthLiteral(b));
						Literals.Add(new ThisMonthLiteral(b));
						Literals.Add(new NextMonthLiteral(b));
						Literals.Add(new LastQuarterLiteral(b));
						Literals.Add(new ThisQuarterLiteral(b));
						Literals.Add(new NextQuarterLiteral(b));
						Literals.Add(new LastYearLiteral(b));
						Literals.Add(new ThisYearLiteral(b));
						Literals.Add(new NextYearLiteral(b));
						Literals.Add(new Last90DaysLiteral(b));
						Literals.Add(new Next90DaysLiteral(b));
						Literals.Add(new LastNDaysLiteral(b));
						Literals.Add(new NextNDaysLiteral(b));
						Literals.Add(new LastNWeeksLiteral(b));
						Literals.Add(new NextNWeeksLiteral(b));
						Literals.Add(new LastNMonthsFunction(b));
						Literals.Add(new NextNMonthsLiteral(b));
						Literals.Add(new LastNQuartersFunction(b));
						Literals.Add(new NextNQuartersFunction(b));
						Literals.Add(new LastNYearsFunction(b));
						Literals.Add(new NextNYearsFunction(b));
					}
				}
			}
		}

		/// <summary>
		/// Strips the "L_" prefix and matches the rest against each LiteralName, ignoring case, so
		/// L_LAST_N_DAYS finds LAST_N_DAYS. If parameters are present there must be exactly one,
		/// with data type code 11 and a positive value, or an exception is thrown. That value sets
		/// Amount. With no parameters, Amount keeps whatever value it had before.
		/// </summary>
		protected internal static DateLiteral FindLiteral(SqlFormulaColumn b, IDataContext d)
		{
			if (b != null && b.GetColumnName() != null)
			{
				string text = b.GetColumnName();
				if (StringUtil2.StartsWith(text, "L_"))
				{
					text = StringHelper.Substring(text, 2, text.Length);
				}
				else
				{
					return null;
				}
				LiteralRegistry.InitializeLiterals(d);
				if (LiteralRegistry.Literals != null)
				{
					for (int i = 0; i < LiteralRegistry.Literals.Count(); i++)
					{
						DateLiteral literal = LiteralRegistry.Literals.Get(i);
						if (StringUtil2.EqualsIgnoreCase(text, literal.LiteralName()))
						{
							SqlCollection<SqlExpression> parameters = b.GetParameters();
							if (parameters.Size() > 0)
							{
								SqlValue sqlValue = parameters.Get(0).Evaluate();
								if (parameters.Size() != 1 || sqlValue.GetDataType() != 11 || sqlValue.GetValueAsInt(0) <= 0)
								{
									throw new Exception(string.Format(ErrorFactory.GetMessage("Invalid parameter in literal '{0}'", Array.Empty<object>()), b.GetColumnName()));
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

		public LiteralRegistry()
		{
		}

		protected internal static ItemList<DateLiteral> Literals;

		private static object SyncRoot = new object();
	}
}
