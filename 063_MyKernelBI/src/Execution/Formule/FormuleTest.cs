/*
 * Represents a comparison node in a formula tree: it holds two operand formulas and an operator,
 * and evaluates to a boolean through ParseBoolean, the only typed reader here that does not return
 * an error. The value type of the first operand decides how both operands are read (text, integer,
 * decimal, date, time or boolean). Equality and inequality go through EvaluateCollection, which
 * also tries each column of a composite second operand and each row of a zone, so one match makes
 * the test true; inequality negates that result. The ordering operators compare two single values
 * directly. In every branch CompareNullity settles the cases where one or both values are null
 * before the ordinary comparison runs.
 */
using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyTranslation.FW;

namespace MyKernel.BI.Execution.Formule
{
	/// <summary>
	/// Classe de gestion d'un test
	/// </summary>
	public sealed class FormuleTest : FormuleBase
	{
		/// <summary>
		/// Paramètre 1
		/// </summary>
		private readonly FormuleBase firstOperand;

		/// <summary>
		/// Paramètre 2
		/// </summary>
		private readonly FormuleBase secondOperand;

		/// <summary>
		/// Opérateur du test
		/// </summary>
		private readonly EnumOperateur operatorValue;

		/// <summary>
		/// Single shared instance of the stateless comparer that orders false before true, used by
		/// CompareBoolValues when an ordering operator is applied to boolean operands.
		/// </summary>
		private static readonly IComparer<bool> boolComparer = new BoolComparer();

		/// <summary>
		/// Initialisation d'une nouvelle instance de la classe <see cref="FormuleTest" />.
		/// </summary>
		/// <param name="element1">Première valeur à évaluer</param>
		/// <param name="element2">Deuxième valeur à évaluer</param>
		/// <param name="operateur">opérateur de test</param>
		public FormuleTest(FormuleBase element1, FormuleBase element2, EnumOperateur operateur) : base(EnumFormule.Test)
		{
			// Operands and operator are stored as given and are read-only afterwards; the base
			// constructor has already tagged this node as EnumFormule.Test.
			firstOperand = element1;
			secondOperand = element2;
			operatorValue = operateur;
		}

		/// <summary>
		/// Premier paramètre du test
		/// </summary>
		public FormuleBase Parametre1
		{
			get { return firstOperand; }
		}

		/// <summary>
		/// Deuxième paramètre du test
		/// </summary>
		public FormuleBase Parametre2
		{
			get { return secondOperand; }
		}

		/// <summary>
		/// Opérateur du test
		/// </summary>
		public EnumOperateur Operateur
		{
			get { return operatorValue; }
		}

		/// <summary>
		/// A test yields a boolean whatever the operand types are, so a parent formula reads it
		/// through ParseBoolean.
		/// </summary>
		internal override EnumChamp GetChampType()
		{
			return EnumChamp.Booleen;
		}

		/// <summary>
		/// Tells whether the two operands can be compared: true for equality or inequality against
		/// a null literal in the second operand, otherwise it depends on the pair of value types
		/// read from each operand.
		/// </summary>
		internal bool IsComparable()
		{
			// Only the second operand is checked for a null literal; a null literal on the left
			// goes through the type rules below.
			if (Operateur.IsIn(EnumOperateur.EgalA, EnumOperateur.DifferentDe) &&
				Parametre2.Formule.IsIn(EnumFormule.Null, EnumFormule.NullString, EnumFormule.NullDate))
				return true;

			var type1 = Parametre1.GetChampType();
			var type2 = Parametre2.GetChampType();
			switch (type1)
			{
				case EnumChamp.Entier:
				case EnumChamp.Decimal:
					// Integers and decimals mix freely, e.g. Entier against Decimal gives true,
					// Entier against Texte gives false.
					return type2.IsIn(EnumChamp.Entier, EnumChamp.Decimal);
				case EnumChamp.Date:
				case EnumChamp.Heure:
				case EnumChamp.DateHeure:
					// Date, time and date-time values are interchangeable here; the first clause
					// is already covered by the second, since type1 is itself in that set.
					return type1 == type2 || type2.IsIn(EnumChamp.Date, EnumChamp.Heure, EnumChamp.DateHeure);
				default:
					// Any other type, such as Texte or Booleen, needs an exact match.
					return type1 == type2;
			}
		}

		#region Interprétation
		/// <summary>
		/// Decides a comparison where at least one side is null, receiving the two "is null" flags
		/// from CompareNullity: two nulls count as equal for =, &lt;&gt;, &gt;= and &lt;=, while a
		/// strict &lt; or &gt; involving a null gives false. Example: null against 3 with &gt;=
		/// passes (true, false), which gives false.
		/// </summary>
		private bool ApplyEqualityOperator(bool a, bool b)
		{
			switch (Operateur)
			{
				// For DifferentDe this still returns the equality answer, because ParseBoolean
				// negates the whole equality result afterwards.
				case EnumOperateur.EgalA:
				case EnumOperateur.DifferentDe:
				case EnumOperateur.SuperieurEgalA:
				case EnumOperateur.InferieurEgalA:
					return a == b;
				case EnumOperateur.SuperieurStrictA:
				case EnumOperateur.InferieurStrictA:
					return false;
				default:
					throw new InterneException(Traduction.rs_CasNonPrevu);
			}
		}

		/// <summary>
		/// Equality core shared by every value type: interpretation1 reads a single formula as T,
		/// interpretationComposite2 reads one column of a composite formula, and operation compares
		/// two T values. The result is true as soon as any candidate from the second operand
		/// matches the first, so the candidates act as an OR list; an evaluation error stops the
		/// scan and is returned wrapped in a new result.
		/// </summary>
		private RetourAvecErreur<bool?> EvaluateCollection<T>(Func<FormuleBase, RetourAvecErreur<T>> interpretation1, Func<FormuleCompositeBase, int, RetourAvecErreur<T>> interpretationComposite2, Func<T, T, bool> operation)
		{
			// The first operand is read once and reused against every candidate below.
			var op = interpretation1(Parametre1);
			if (!op.IsOperationReussie)
				return new RetourAvecErreur<bool?>(op);

			if (Parametre2 is FormuleCompositeBase fcb)
			{
				// Columns are read by index from 0 to GetNombreColonnes() - 1; a composite with no
				// columns makes the test false.
				for (var i = 0; i < fcb.GetNombreColonnes(); i++)
				{
					var op2 = interpretationComposite2(fcb, i);
					if (!op2.IsOperationReussie)
						return new RetourAvecErreur<bool?>(op2);

					// A column whose value is the rs_Vide text matches anything; this can only
					// trigger when T is string, since the other column readers do not return
					// strings.
					if (op2.Retour is string s && s == Traduction.rs_Vide)
						return true;

					if (operation(op.Retour, op2.Retour))
						return true;
				}
			}
			else
			{
				if (Parametre2 is FormuleZone zone)
				{
					// The zone value is taken as text (empty when null) and split by
					// FichierExcelHelper.EnumerateRows into rows of cells; each row is one
					// candidate.
					foreach (var regex in FichierExcelHelper.EnumerateRows(StringHelper.ToSecureString(zone.Valeur, string.Empty)))
					{
						// A two-cell row is a range: the first operand's text is checked against
						// the two cells by IsBetween.
						if (regex.Count == 2)
						{
							// Leading and trailing double quotes are stripped from each bound,
							// e.g. "10" in quotes becomes 10, before IsBetween parses it by the
							// first operand's type.
							if (IsBetween(StringHelper.ToSecureString(op.Retour, string.Empty), regex[0].TrimEnd('"').TrimStart('"'), regex[1].TrimEnd('"').TrimStart('"')))
								return true;
						}
						else if (regex.Count == 1)
						{
							// A one-cell row becomes a temporary zone with the same formula kind
							// and name but that single cell as its value, so it is read through
							// interpretation1 exactly like a real zone.
							var zoneValeur = new FormuleZone(zone.Formule, zone.NomZone) { Valeur = regex[0].TrimEnd('"').TrimStart('"') };

							var op2 = interpretation1(zoneValeur);
							if (!op2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op2);

							if (operation(op.Retour, op2.Retour))
								return true;
						}
					}
				}

				// Whether or not the second operand is a zone, it is also read as a whole and
				// compared once, after any zone rows have been tried.
				var op3 = interpretation1(Parametre2);
				if (!op3.IsOperationReussie)
					return new RetourAvecErreur<bool?>(op3);

				if (operation(op.Retour, op3.Retour))
					return true;
			}

			// No candidate matched; the bare true and false returns in this method are converted
			// implicitly to the result type.
			return false;
		}

		/// <summary>
		/// Range check for two-cell zone rows; the first operand's type selects the parser, and a
		/// value or bound that fails to parse gives false rather than an error.
		/// </summary>
		private bool IsBetween(string valeurATester, string min, string max)
		{
			switch (Parametre1.GetChampType())
			{
				case EnumChamp.Texte:
					// Text uses ordinal order with an inclusive lower bound and an exclusive upper
					// bound, e.g. "b" lies between "a" and "c" but "c" does not.
					return CompareOrdinal(valeurATester, min) >= 0 && CompareOrdinal(valeurATester, max) < 0;

				case EnumChamp.Entier:
					if (!int.TryParse(valeurATester, out var entierValeurTest))
						return false;
					if (!int.TryParse(min, out var entierMin))
						return false;
					if (!int.TryParse(max, out var entierMax))
						return false;

					// Both bounds are inclusive for numbers, e.g. 5 with bounds 1 and 5 gives
					// true; TryParse without a culture argument uses the current culture.
					return entierMin <= entierValeurTest && entierValeurTest <= entierMax;

				case EnumChamp.Decimal:
					if (!decimal.TryParse(valeurATester, out var decimalValeurTest))
						return false;
					if (!decimal.TryParse(min, out var decimalMin))
						return false;
					if (!decimal.TryParse(max, out var decimalMax))
						return false;

					return decimalMin <= decimalValeurTest && decimalValeurTest <= decimalMax;

				case EnumChamp.Date:
				case EnumChamp.DateHeure:
					// DateTime.TryParse reads the text with the current culture's formats, and
					// both bounds are inclusive.
					if (!DateTime.TryParse(valeurATester, out var dateValeurTest))
						return false;
					if (!DateTime.TryParse(min, out var dateMin))
						return false;
					if (!DateTime.TryParse(max, out var dateMax))
						return false;

					return dateMin <= dateValeurTest && dateValeurTest <= dateMax;
				case EnumChamp.Heure:
					// Times of day are parsed as TimeSpan values, e.g. 08:30, with inclusive
					// bounds.
					if (!TimeSpan.TryParse(valeurATester, out var timeValeurTest))
						return false;
					if (!TimeSpan.TryParse(min, out var timeMin))
						return false;
					if (!TimeSpan.TryParse(max, out var timeMax))
						return false;

					return timeMin <= timeValeurTest && timeValeurTest <= timeMax;

				case EnumChamp.Booleen:
					if (!bool.TryParse(valeurATester, out var boolValeurTest))
						return false;
					if (!bool.TryParse(min, out var boolMin))
						return false;
					if (!bool.TryParse(max, out var boolMax))
						return false;

					// For booleans the range is only the two listed values: the test is true when
					// the value equals either bound.
					return boolMin == boolValeurTest || boolValeurTest == boolMax;

				default:
					// A type with no parser here never falls inside a range.
					return false;
			}
		}

		private string NormalizeNullString(string valeur)
		{
			if (Traduction.rs_Vide == valeur || Traduction.rs_Vide == valeur)
				return string.Empty;
			return valeur;
		}

		/// <summary>
		/// Picks the typed readers for the first operand's type and runs them through
		/// EvaluateCollection; each comparison lets CompareNullity settle null cases first, then
		/// compares the values.
		/// </summary>
		private RetourAvecErreur<bool?> EvaluateEqualityByType(IChampResolver tableur)
		{
			switch (Parametre1.GetChampType())
			{
				case EnumChamp.Texte:
					// Ordinal comparison is case-sensitive; two null texts compare as equal, and a
					// null against a non-null text does not.
					return EvaluateCollection((fb) => fb.GetStringValue(tableur), (fb, i) => fb.EvaluerTexteColonne(tableur, i), (txt1, txt2) => CompareNullity(txt1, txt2) || CompareOrdinal(txt1, txt2) == 0);
				case EnumChamp.Entier:
					// Lifted == on nullable values gives true when both are null and false when
					// only one is, e.g. null against 3 gives false.
					return EvaluateCollection((fb) => fb.ParseInteger(tableur), (fb, i) => fb.EvaluerEntierColonne(tableur, i), (num1, num2) => CompareNullity(num1, num2) || num1 == num2);
				case EnumChamp.Decimal:
					return EvaluateCollection((fb) => fb.ParseDecimal(tableur), (fb, i) => fb.EvaluerDecimalColonne(tableur, i), (num1, num2) => CompareNullity(num1, num2) || num1 == num2);
				case EnumChamp.Date:
				case EnumChamp.DateHeure:
					return EvaluateCollection((fb) => fb.ParseDateTime(tableur), (fb, i) => fb.EvaluerDateHeureColonne(tableur, i), (num1, num2) => CompareNullity(num1, num2) || num1 == num2);
				case EnumChamp.Heure:
					return EvaluateCollection((fb) => fb.ParseTimeSpan(tableur), (fb, i) => fb.EvaluerHeureColonne(tableur, i), (num1, num2) => CompareNullity(num1, num2) || num1 == num2);
				case EnumChamp.Booleen:
					return EvaluateCollection((fb) => fb.ParseBoolean(tableur), (fb, i) => fb.EvaluerBooleenColonne(tableur, i), (num1, num2) => CompareNullity(num1, num2) || num1 == num2);
				default:
					// A type without an equality rule yields an error result instead of throwing.
					return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
			}
		}

		/// <summary>
		/// Evaluates the test. Equality and inequality expand composite and zone candidates; the
		/// ordering operators read each operand as one value and compare them directly. A read
		/// error is returned as a new result wrapping it, and the second operand is not read when
		/// the first one fails.
		/// </summary>
		internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver)
		{
			switch (Operateur)
			{
				case EnumOperateur.EgalA:

					return EvaluateEqualityByType(resolver);

				case EnumOperateur.DifferentDe:

					// Inequality negates the equality result, so with several candidates it is
					// true only when none of them matches.
					var op = EvaluateEqualityByType(resolver);
					if (!op.IsOperationReussie)
						return op;
					// Lifted negation keeps a null result null.
					return !op.Retour;

				case EnumOperateur.SuperieurStrictA:

					// Both operands are read with Parametre1's type, so the second operand goes
					// through its own parser for that type.
					switch (Parametre1.GetChampType())
					{
						case EnumChamp.Texte:
							var op1 = Parametre1.GetStringValue(resolver);
							if (!op1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op1);
							var op2 = Parametre2.GetStringValue(resolver);
							if (!op2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op2);

							// For a strict > CompareNullity never returns true;
							// StringComparer.Ordinal orders null before any string, so a non-null
							// text is greater than a null one.
							return CompareNullity(op1.Retour, op2.Retour) || CompareOrdinal(op1.Retour, op2.Retour) > 0;
						case EnumChamp.Entier:
							var opent1 = Parametre1.ParseInteger(resolver);
							if (!opent1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent1);
							var opent2 = Parametre2.ParseInteger(resolver);
							if (!opent2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent2);

							// Lifted > is false when either side is null, e.g. 5 > null is false,
							// unlike the text case above.
							return CompareNullity(opent1.Retour, opent2.Retour) || opent1.Retour > opent2.Retour;
						case EnumChamp.Decimal:
							var opnum1 = Parametre1.ParseDecimal(resolver);
							if (!opnum1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum1);
							var opnum2 = Parametre2.ParseDecimal(resolver);
							if (!opnum2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum2);

							return CompareNullity(opnum1.Retour, opnum2.Retour) || opnum1.Retour > opnum2.Retour;
						case EnumChamp.Date:
						case EnumChamp.DateHeure:
							var opdate1 = Parametre1.ParseDateTime(resolver);
							if (!opdate1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate1);
							var opdate2 = Parametre2.ParseDateTime(resolver);
							if (!opdate2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate2);

							return CompareNullity(opdate1.Retour, opdate2.Retour) || opdate1.Retour > opdate2.Retour;
						case EnumChamp.Heure:
							var optime1 = Parametre1.ParseTimeSpan(resolver);
							if (!optime1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime1);
							var optime2 = Parametre2.ParseTimeSpan(resolver);
							if (!optime2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime2);

							return CompareNullity(optime1.Retour, optime2.Retour) || optime1.Retour > optime2.Retour;
						case EnumChamp.Booleen:
							var opbool1 = Parametre1.ParseBoolean(resolver);
							if (!opbool1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool1);
							var opbool2 = Parametre2.ParseBoolean(resolver);
							if (!opbool2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool2);

							// Booleans are ordered by BoolComparer with false below true; HasValue
							// is checked first because a single null side still reaches this point
							// when CompareNullity returns false.
							return CompareNullity(opbool1.Retour, opbool2.Retour) || (opbool1.Retour.HasValue && opbool2.Retour.HasValue && CompareBoolValues(opbool1.Retour.Value, opbool2.Retour.Value) > 0);
						default:
							return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
					}
				case EnumOperateur.SuperieurEgalA:

					switch (Parametre1.GetChampType())
					{
						case EnumChamp.Texte:
							var op1 = Parametre1.GetStringValue(resolver);
							if (!op1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op1);
							var op2 = Parametre2.GetStringValue(resolver);
							if (!op2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op2);

							// Two null texts give true through CompareNullity; a non-null text is
							// >= a null one under ordinal order.
							return CompareNullity(op1.Retour, op2.Retour) || CompareOrdinal(op1.Retour, op2.Retour) >= 0;
						case EnumChamp.Entier:
							var opent1 = Parametre1.ParseInteger(resolver);
							if (!opent1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent1);
							var opent2 = Parametre2.ParseInteger(resolver);
							if (!opent2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent2);

							// Both null gives true through CompareNullity; exactly one null gives
							// false through the lifted >=.
							return CompareNullity(opent1.Retour, opent2.Retour) || opent1.Retour >= opent2.Retour;
						case EnumChamp.Decimal:
							var opnum1 = Parametre1.ParseDecimal(resolver);
							if (!opnum1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum1);
							var opnum2 = Parametre2.ParseDecimal(resolver);
							if (!opnum2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum2);

							return CompareNullity(opnum1.Retour, opnum2.Retour) || opnum1.Retour >= opnum2.Retour;
						case EnumChamp.Date:
						case EnumChamp.DateHeure:
							var opdate1 = Parametre1.ParseDateTime(resolver);
							if (!opdate1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate1);
							var opdate2 = Parametre2.ParseDateTime(resolver);
							if (!opdate2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate2);

							return CompareNullity(opdate1.Retour, opdate2.Retour) || opdate1.Retour >= opdate2.Retour;
						case EnumChamp.Heure:
							var optime1 = Parametre1.ParseTimeSpan(resolver);
							if (!optime1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime1);
							var optime2 = Parametre2.ParseTimeSpan(resolver);
							if (!optime2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime2);

							return CompareNullity(optime1.Retour, optime2.Retour) || optime1.Retour >= optime2.Retour;
						case EnumChamp.Booleen:
							var opbool1 = Parametre1.ParseBoolean(resolver);
							if (!opbool1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool1);
							var opbool2 = Parametre2.ParseBoolean(resolver);
							if (!opbool2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool2);

							return CompareNullity(opbool1.Retour, opbool2.Retour) || (opbool1.Retour.HasValue && opbool2.Retour.HasValue && CompareBoolValues(opbool1.Retour.Value, opbool2.Retour.Value) >= 0);
						default:
							return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
					}
				case EnumOperateur.InferieurStrictA:

					switch (Parametre1.GetChampType())
					{
						case EnumChamp.Texte:
							var op1 = Parametre1.GetStringValue(resolver);
							if (!op1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op1);
							var op2 = Parametre2.GetStringValue(resolver);
							if (!op2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op2);

							// Ordinal order puts null before any string, so a null first operand
							// is < any non-null text.
							return CompareNullity(op1.Retour, op2.Retour) || CompareOrdinal(op1.Retour, op2.Retour) < 0;
						case EnumChamp.Entier:
							var opent1 = Parametre1.ParseInteger(resolver);
							if (!opent1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent1);
							var opent2 = Parametre2.ParseInteger(resolver);
							if (!opent2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent2);

							return CompareNullity(opent1.Retour, opent2.Retour) || opent1.Retour < opent2.Retour;
						case EnumChamp.Decimal:
							var opnum1 = Parametre1.ParseDecimal(resolver);
							if (!opnum1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum1);
							var opnum2 = Parametre2.ParseDecimal(resolver);
							if (!opnum2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum2);

							return CompareNullity(opnum1.Retour, opnum2.Retour) || opnum1.Retour < opnum2.Retour;
						case EnumChamp.Date:
						case EnumChamp.DateHeure:
							var opdate1 = Parametre1.ParseDateTime(resolver);
							if (!opdate1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate1);
							var opdate2 = Parametre2.ParseDateTime(resolver);
							if (!opdate2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate2);

							return CompareNullity(opdate1.Retour, opdate2.Retour) || opdate1.Retour < opdate2.Retour;
						case EnumChamp.Heure:
							var optime1 = Parametre1.ParseTimeSpan(resolver);
							if (!optime1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime1);
							var optime2 = Parametre2.ParseTimeSpan(resolver);
							if (!optime2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime2);

							return CompareNullity(optime1.Retour, optime2.Retour) || optime1.Retour < optime2.Retour;
						case EnumChamp.Booleen:
							var opbool1 = Parametre1.ParseBoolean(resolver);
							if (!opbool1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool1);
							var opbool2 = Parametre2.ParseBoolean(resolver);
							if (!opbool2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool2);

							return CompareNullity(opbool1.Retour, opbool2.Retour) || (opbool1.Retour.HasValue && opbool2.Retour.HasValue && CompareBoolValues(opbool1.Retour.Value, opbool2.Retour.Value) < 0);
						default:
							return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
					}
				case EnumOperateur.InferieurEgalA:
					switch (Parametre1.GetChampType())
					{
						case EnumChamp.Texte:
							var op1 = Parametre1.GetStringValue(resolver);
							if (!op1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op1);
							var op2 = Parametre2.GetStringValue(resolver);
							if (!op2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(op2);

							return CompareNullity(op1.Retour, op2.Retour) || CompareOrdinal(op1.Retour, op2.Retour) <= 0;
						case EnumChamp.Entier:
							var opent1 = Parametre1.ParseInteger(resolver);
							if (!opent1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent1);
							var opent2 = Parametre2.ParseInteger(resolver);
							if (!opent2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opent2);

							// Same null rules as >=: two nulls give true, a single null gives
							// false.
							return CompareNullity(opent1.Retour, opent2.Retour) || opent1.Retour <= opent2.Retour;
						case EnumChamp.Decimal:
							var opnum1 = Parametre1.ParseDecimal(resolver);
							if (!opnum1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum1);
							var opnum2 = Parametre2.ParseDecimal(resolver);
							if (!opnum2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opnum2);

							return CompareNullity(opnum1.Retour, opnum2.Retour) || opnum1.Retour <= opnum2.Retour;
						case EnumChamp.Date:
						case EnumChamp.DateHeure:
							var opdate1 = Parametre1.ParseDateTime(resolver);
							if (!opdate1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate1);
							var opdate2 = Parametre2.ParseDateTime(resolver);
							if (!opdate2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opdate2);

							return CompareNullity(opdate1.Retour, opdate2.Retour) || opdate1.Retour <= opdate2.Retour;
						case EnumChamp.Heure:
							var optime1 = Parametre1.ParseTimeSpan(resolver);
							if (!optime1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime1);
							var optime2 = Parametre2.ParseTimeSpan(resolver);
							if (!optime2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(optime2);

							return CompareNullity(optime1.Retour, optime2.Retour) || optime1.Retour <= optime2.Retour;
						case EnumChamp.Booleen:
							var opbool1 = Parametre1.ParseBoolean(resolver);
							if (!opbool1.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool1);
							var opbool2 = Parametre2.ParseBoolean(resolver);
							if (!opbool2.IsOperationReussie)
								return new RetourAvecErreur<bool?>(opbool2);

							return CompareNullity(opbool1.Retour, opbool2.Retour) || (opbool1.Retour.HasValue && opbool2.Retour.HasValue && CompareBoolValues(opbool1.Retour.Value, opbool2.Retour.Value) <= 0);
						default:
							return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
					}
			}
			// Reached only for an operator value outside the six handled cases.
			return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, (string)null);
		}

		/// <summary>
		/// A test has no text value, so this returns an error result with an empty string; the
		/// integer, decimal, date and time readers below also return error results.
		/// </summary>
		internal override RetourAvecErreur<string> GetStringValue(IChampResolver resolver)
		{
			return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, string.Empty);
		}
		internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver)
		{
			return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, (string)null);
		}
		internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver)
		{
			return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, (string)null);
		}
		internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver)
		{
			return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, (string)null);
		}
		internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver)
		{
			return new RetourAvecErreur<TimeSpan?>(Traduction.rs_CasNonPrevu, (string)null);
		}
		#endregion

		#region Méthodes privées
		/// <summary>
		/// Returns true only when at least one value is null and ApplyEqualityOperator accepts that
		/// case; when neither is null it returns false so the caller's ordinary comparison decides.
		/// Nullable arguments arrive boxed, and a nullable without a value boxes to null. Example
		/// with &lt;=: (null, null) gives true, (null, 4) gives false.
		/// </summary>
		private bool CompareNullity(object a, object b)
		{
			var aEstNull = a == null;
			var bEstNull = b == null;

			// si aucun des deux est null, séquence normale
			return (aEstNull || bEstNull) && ApplyEqualityOperator(aEstNull, bEstNull);
		}

		/// <summary>
		/// Ordinal, culture-independent comparison; null sorts before any string and two nulls
		/// compare equal.
		/// </summary>
		private static int CompareOrdinal(string a, string b)
		{
			return StringComparer.Ordinal.Compare(a, b);
		}

		private static int CompareBoolValues(bool a, bool b)
		{
			return boolComparer.Compare(a, b);
		}

		#endregion

		/// <summary>
		/// Lazily yields this test when either direct operand has the requested formula kind, then
		/// walks the first operand's subtree and then the second's, giving depth-first order.
		/// </summary>
		internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? typeFormule)
		{
			if (Parametre1.Formule == typeFormule || Parametre2.Formule == typeFormule)
				yield return this;

			foreach (var fb in Parametre1.EnumerateFormulas(typeFormule))
				yield return fb;
			foreach (var fb in Parametre2.EnumerateFormulas(typeFormule))
				yield return fb;
		}

		#region Classes internes

		/// <summary>
		/// Orders false before true: Compare(true, false) is 1, Compare(false, true) is -1, and
		/// equal values give 0.
		/// </summary>
		private sealed class BoolComparer : IComparer<bool>
		{
			public int Compare(bool a, bool b)
			{
				if (a == b)
					return 0;
				if (a == true)
					return 1;
				return -1;
			}
		}
		#endregion
	}
}
