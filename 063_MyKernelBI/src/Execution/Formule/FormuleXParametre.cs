using System;
using System.Collections.Generic;
using System.Linq;

using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Execution.Formule
{
	/// <summary>Formule appliqué à un ou plusieurs parametres<br/>
	///  Si cette formule est une addition, alors TableauSigne définit les parametres en positif (1) ou negatif (-1), Parametres et TableauSigne ont la même shape<br/>
	///  Exemple si Formule = Addition Et TableauSigne = 1,1,-1 Alors Parametres[0] + Parametres[1] - Parametres[2]
	/// </summary>
	public sealed class FormuleXParametre : FormuleBase
	{
		#region Parametre
		/// <summary>
		/// Operand sub-formulas, evaluated in array order. For CaseWhen, even indexes hold
		/// conditions and odd indexes hold results, and an extra last item acts as the fallback.
		/// </summary>
		private readonly FormuleBase[] Elements;
		/// <summary>
		/// One sign per operand, parallel to Elements. Addition adds a +1 operand and subtracts a
		/// -1 operand. Multiplication multiplies by a 1 operand and divides by any other. Stays
		/// null for every other formula.
		/// </summary>
		private readonly int[] Signs;
		#endregion Parametre

		#region Constructeur
		/// <summary>
		/// Signs are kept only for Addition and Multiplication. The public constructor passes null,
		/// so a formula built through it has a null TableauSigne.
		/// </summary>
		internal FormuleXParametre(EnumFormule typeFormule, FormuleBase[] elements, int[] tableauSigne
			) : base(typeFormule)
		{
			this.Elements = elements;
			if (typeFormule.IsIn(EnumFormule.Addition, EnumFormule.Multiplication))
			{
				this.Signs = tableauSigne;
			}
		}

		/// <inheritdoc cref="FormuleXParametre(EnumFormule, FormuleBase[], int[])"/>
		public FormuleXParametre(EnumFormule typeFormule, params FormuleBase[] elements)
																	 : this(typeFormule, elements, null)
		{
		}
		#endregion Constructeur

		#region Propriete
		/// <summary>Liste des formules sur lesquelles doit être appliqué la formule courante</summary>
		public FormuleBase[] Parametres
		{
			get
			{
				return this.Elements;
			}
		}

		/// <summary>Tableau des signes associés à chaque parametre de <see cref="Parametres"/>.<br/>
		///  Champ seulement renseigné dans le cas d'une addition ou d'une multiplication.
		/// </summary>
		public int[] TableauSigne
		{
			get
			{
				return this.Signs;
			}
		}
		#endregion Propriete

		#region Methode privee
		/// <summary>
		/// Checks that operand idx has the type its position requires, taken from GetParameterType,
		/// allowing a few widenings. For Min/Max an Entier operand is accepted where Decimal is
		/// expected. Where Date (or Date and Heure for Concat and the default case) is expected, a
		/// DateHeure operand is accepted. Example: Max(Entier, Decimal) expects Decimal for both,
		/// so both pass. An unexpected required type returns false rather than throwing.
		/// </summary>
		internal bool IsParameterValid(int idx)
		{
			switch (this.Formule)
			{
				case EnumFormule.Min:
				case EnumFormule.Max:
					switch (this.GetParameterChampType(idx))
					{
						case EnumChamp.Entier:
						case EnumChamp.Heure:
							return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx);
						case EnumChamp.Decimal:
							return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx)
							   || this.Parametres[idx].GetChampType() == EnumChamp.Entier;
						case EnumChamp.Date:
						case EnumChamp.DateHeure:
							return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx)
								|| this.Parametres[idx].GetChampType() == EnumChamp.DateHeure;
						default:
							return false;
					}
				case EnumFormule.Addition:
				case EnumFormule.Multiplication:
					// Only the required type is tested here. For these formulas GetParameterType
					// returns the operand's own type, so any numeric or temporal operand passes.
					return this.GetParameterChampType(idx) switch
					{
						EnumChamp.Entier or EnumChamp.Decimal or EnumChamp.Date or EnumChamp.Heure or EnumChamp.DateHeure => true,
						_ => false,
					};
				// GetParameterType always requires Texte for Concat, so in practice only a Texte
				// operand passes.
				case EnumFormule.Concat:
					switch (this.GetParameterChampType(idx))
					{
						case EnumChamp.Texte:
						case EnumChamp.Entier:
						case EnumChamp.Decimal:
						case EnumChamp.DateHeure:
						case EnumChamp.Booleen:
							return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx);
						case EnumChamp.Date:
						case EnumChamp.Heure:
							return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx)
								|| this.Parametres[idx].GetChampType() == EnumChamp.DateHeure;
						default:
							return false;
					}
				// No widening: the operand type must equal the required type exactly, for example
				// Booleen for a CaseWhen condition.
				case EnumFormule.CaseWhen:
				case EnumFormule.Equals:
				case EnumFormule.NotEquals:
				{
					return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx);
				}
				default:
					switch (this.GetParameterChampType(idx))
					{
						case EnumChamp.Texte:
						case EnumChamp.Entier:
						case EnumChamp.Decimal:
						case EnumChamp.DateHeure:
						case EnumChamp.Booleen:
							return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx);
						case EnumChamp.Date:
						case EnumChamp.Heure:
							return this.Parametres[idx].GetChampType() == this.GetParameterChampType(idx)
								|| this.Parametres[idx].GetChampType() == EnumChamp.DateHeure;
						default:
							return false;
					}
			}
		}

		/// <summary>
		/// Returns the type required at position idx for a given formula, without needing an
		/// instance, so operands can be checked before the formula is built. An unknown formula
		/// throws InterneException instead of returning a default.
		/// </summary>
		internal static EnumChamp GetParameterType(FormuleBase[] parametres, EnumFormule formule, int idx)
		{
			switch (formule)
			{
				case EnumFormule.Max:
				case EnumFormule.Min:
					// Min/Max take their type from the first operand. A Decimal or Heure first
					// operand fixes the type for every position. Any first type other than
					// Decimal, Heure, Date or DateHeure (Entier, for instance) yields Decimal.
					if (parametres[0].GetChampType() == EnumChamp.Decimal
						|| parametres[0].GetChampType() == EnumChamp.Heure)
					{
						return parametres[0].GetChampType();
					}
					else if (parametres[0].GetChampType() == EnumChamp.Date
						|| parametres[0].GetChampType() == EnumChamp.DateHeure)
					{
						// With a temporal first operand, a Date operand keeps Date, and every
						// operand keeps its own type when the first is DateHeure. Otherwise
						// DateHeure is required. Example: first Date, operand idx Heure gives
						// DateHeure.
						return parametres[idx].GetChampType() == EnumChamp.Date
							|| parametres[0].GetChampType() == EnumChamp.DateHeure
								? parametres[idx].GetChampType()
								: EnumChamp.DateHeure;
					}
					else
					{
						return EnumChamp.Decimal;
					}
				case EnumFormule.Addition:
				case EnumFormule.Multiplication:
				case EnumFormule.Equals:
				case EnumFormule.NotEquals:
				return parametres[idx].GetChampType();
				case EnumFormule.And:
				case EnumFormule.Or:
					return EnumChamp.Booleen;
				// Even positions are conditions (Booleen), odd positions are results. The last
				// position, when even, is the fallback and needs the common result type. Example
				// with 5 operands: indexes 0 and 2 are Booleen, indexes 1, 3 and 4 use
				// GetCaseWhenType.
				case EnumFormule.CaseWhen:
					if (idx % 2 == 0)
					{
						if (idx == (parametres.Length - 1))
						{
							return FormuleXParametre.GetCaseWhenType(parametres);
						}
						else
						{
							return EnumChamp.Booleen;
						}
					}
					else
					{
						return FormuleXParametre.GetCaseWhenType(parametres);
					}
				case EnumFormule.Concat:
					return EnumChamp.Texte;
				// ReEncodeDate takes the date text and the separator text at indexes 0 and 1, then
				// integer positions.
				case EnumFormule.ReEncodeDate:
					if (idx == 0 || idx == 1)
					{
						return EnumChamp.Texte;
					}
					else
					{
						return EnumChamp.Entier;
					}
				case EnumFormule.EncodeDateHeure:
					return EnumChamp.Entier;
				default:
					throw new InterneException(Traduction.rs_CasNonPrevu);
			}
		}
		private EnumChamp GetParameterChampType(int idx)
		{
			return FormuleXParametre.GetParameterType(this.Parametres, this.Formule, idx);
		}

		/// <summary>
		/// Finds the common result type of a CaseWhen. Booleen-typed operands (the conditions, but
		/// also any Booleen result) are dropped first. If every remaining operand is Entier or
		/// Decimal, the result is Decimal when at least one is Decimal, otherwise Entier. If
		/// nothing remains, All is true and Any is false, so the result is Entier. In any other
		/// case the return type of operand 1 (the first result) is used.
		/// </summary>
		private static EnumChamp GetCaseWhenType(FormuleBase[] parametres)
		{
			List<FormuleBase> listeValeur = parametres.ToList();
			listeValeur.RemoveAll((item) => item.GetChampType() == EnumChamp.Booleen);
			if (listeValeur.All((item) => item.GetChampType().IsIn(EnumChamp.Entier, EnumChamp.Decimal)))
			{
				if (!listeValeur.Any((item) => item.GetChampType() == EnumChamp.Decimal))
				{
					return EnumChamp.Entier;
				}
				return EnumChamp.Decimal;
			}
			return parametres[1].TypeRetour;
		}

		#region CompareValeurFormule
		/// <summary>
		/// Shared engine for Equals and NotEquals. Operand 0 is evaluated once, then compared with
		/// each later operand in turn. The first match returns sensResultat (true for Equals, false
		/// for NotEquals); if nothing matches, !sensResultat is returned. So Equals means "equals
		/// any of the others" and NotEquals means "equals none". A failed evaluation of any operand
		/// stops the loop and is returned as the result.
		/// </summary>
		private RetourAvecErreur<bool?> CompareOperands<T>(Func<FormuleBase, RetourAvecErreur<T>> executeValeurFormule, Func<FormuleCompositeBase, int, RetourAvecErreur<T>> executeValeurFormule_Idx, Func<T, T, bool> compare, bool sensResultat)
		{
			RetourAvecErreur<T> retourErreurFormule = executeValeurFormule(this.Parametres[0]);
			if (!retourErreurFormule.IsOperationReussie)
			{
				return new RetourAvecErreur<bool?>(retourErreurFormule);
			}
			foreach (FormuleBase parametreFormule in this.Parametres.Skip(1))
			{
				// A composite operand is compared column by column, up to GetNombreColonnes, with
				// the first matching column deciding the result.
				if (parametreFormule is FormuleCompositeBase formuleMultiple)
				{
					for (int idx = 0; idx < formuleMultiple.GetNombreColonnes(); idx++)
					{
						RetourAvecErreur<T> retourErreurFormuleCourante = executeValeurFormule_Idx(formuleMultiple, idx);
						if (!retourErreurFormuleCourante.IsOperationReussie)
						{
							return new RetourAvecErreur<bool?>(retourErreurFormuleCourante);
						}
						if (compare(retourErreurFormule.Retour, retourErreurFormuleCourante.Retour))
						{
							return sensResultat;
						}
					}
				}
				else
				{
					// A zone holding a range is split on the literal separator "-');-(" into a
					// lower and an upper bound. A match on the typed range test on that zone
					// returns sensResultat. If it fails, an ordinal string test with
					// both bounds inclusive is tried before the value comparison below.
					if (parametreFormule is FormuleZone fzone && fzone.HasTwoPoints())
					{
						// Split with a string separator; the text before and after the first
						// separator become min and max.
						string[] borne = fzone.Valeur.ToSecureString(string.Empty).Split("-');-(");
						string min = borne[0];
						string max = borne[1];
						if (this.IsValueInRange(parametreFormule.GetChampType(), retourErreurFormule.Retour.ToSecureString(string.Empty), min, max))
						{
							return sensResultat;
						}
						else if (StringComparer.Ordinal.Compare(retourErreurFormule.Retour.ToSecureString(string.Empty), min) >= 0
								&& StringComparer.Ordinal.Compare(retourErreurFormule.Retour.ToSecureString(string.Empty), max) <= 0)
						{
							return sensResultat;
						}
					}
					else if (parametreFormule is FormuleZone fz && fz.ContainsSemicolon())
					{
						foreach (string elementListe in fz.Valeur.ToSecureString(string.Empty).Split(';'))
						{
							if (StringComparer.Ordinal.Compare(retourErreurFormule.Retour.ToSecureString(string.Empty), elementListe) == 0)
							{
								return sensResultat;
							}
						}
					}
					// Reached when no range or list test matched, so a zone is also compared as a
					// whole value.
					RetourAvecErreur<T> retourErreurFormuleCourante = executeValeurFormule(parametreFormule);
					if (!retourErreurFormuleCourante.IsOperationReussie)
					{
						return new RetourAvecErreur<bool?>(retourErreurFormuleCourante);
					}
					if (compare(retourErreurFormule.Retour, retourErreurFormuleCourante.Retour))
					{
						return sensResultat;
					}
				}
			}
			return !sensResultat;
		}
		/// <summary>
		/// Typed range test on the textual forms. Each bound and the value must parse in the given
		/// type or the result is false. Texte is compared ordinally with the upper bound excluded;
		/// numbers, dates and times include both bounds. Booleen matches when the value equals
		/// either bound. Example: Entier "5" with "1" and "5" returns true.
		/// </summary>
		private bool IsValueInRange(EnumChamp type, string valeurFormule, string min, string max)
		{
			switch (type)
			{
				case EnumChamp.Texte:
					return StringComparer.Ordinal.Compare(valeurFormule, min) >= 0
						&& StringComparer.Ordinal.Compare(valeurFormule, max) < 0;

				case EnumChamp.Entier:
					return int.TryParse(valeurFormule, out int valFormule)
						&& int.TryParse(min, out int min1)
						&& int.TryParse(max, out int max1)
						&& (min1 <= valFormule) && !(valFormule > max1);

				case EnumChamp.Decimal:
					return decimal.TryParse(valeurFormule, out decimal valFormuleDecimal)
						&& decimal.TryParse(min, out decimal minDecimal)
						&& decimal.TryParse(max, out decimal maxDecimal)
						&& (minDecimal <= valFormuleDecimal && valFormuleDecimal <= maxDecimal);

				case EnumChamp.Date:
				case EnumChamp.DateHeure:
					return DateTime.TryParse(valeurFormule, out DateTime valFormuleDate)
						&& DateTime.TryParse(min, out DateTime minDate)
						&& DateTime.TryParse(max, out DateTime maxDate)
						&& (minDate <= valFormuleDate && valFormuleDate <= maxDate);
				case EnumChamp.Heure:
					return TimeSpan.TryParse(valeurFormule, out TimeSpan valFormuleHeure)
						&& TimeSpan.TryParse(min, out TimeSpan minHeure)
						&& TimeSpan.TryParse(max, out TimeSpan maxHeure)
						&& minHeure <= valFormuleHeure && valFormuleHeure <= maxHeure;
				case EnumChamp.Booleen:
					return bool.TryParse(valeurFormule, out bool valeurFormuleBooleen)
						&& bool.TryParse(min, out bool minBooleen)
						&& bool.TryParse(max, out bool maxBooleen)
						&& (minBooleen == valeurFormuleBooleen || valeurFormuleBooleen == maxBooleen);
				default:
					return false;
			}
		}
		#endregion CompareValeurFormule
		#endregion Methode privee

		#region Methode public override

		/// <inheritdoc cref="FormuleBase.GetChampType"/>
		internal override EnumChamp GetChampType()
		{
			switch (this.Formule)
			{
				case EnumFormule.Addition:
					{
						// Signs are summed separately for date parts and time parts. DateHeure
						// counts in both sums, Date only in the date sum, Heure only in the time
						// sum. Numeric operands do not affect either sum.
						int sommeSigneDate = 0;
						int sommeSigneHeure = 0;
						for (int i = 0; i < this.Parametres.Length; i++)
						{
							switch (this.Parametres[i].GetChampType())
							{
								case EnumChamp.DateHeure:
									sommeSigneDate += this.TableauSigne[i];
									sommeSigneHeure += this.TableauSigne[i];
									break;
								case EnumChamp.Date:
									sommeSigneDate += this.TableauSigne[i];
									break;
								case EnumChamp.Heure:
									sommeSigneHeure += this.TableauSigne[i];
									break;
							}
						}
						// Example: Date(+1) + Heure(+1) gives sums 1 and 1, so DateHeure. Date(+1)
						// + Entier gives 1 and 0, so Date. Date(+1) - Date(-1) gives 0 and 0, so a
						// numeric result. Combinations outside the listed cases, such as two added
						// dates (sum 2), throw InterneException.
						if (sommeSigneDate == 1 && sommeSigneHeure == 1)
						{
							return EnumChamp.DateHeure;
						}
						if (sommeSigneDate == 1 && sommeSigneHeure == 0)
						{
							return EnumChamp.Date;
						}
						if (sommeSigneDate == 0 && sommeSigneHeure > 0)
						{
							return EnumChamp.Heure;
						}
						if (sommeSigneDate == 0 && sommeSigneHeure == 0)
						{
							// With no net date or time part the result is numeric: Decimal if any
							// operand is Decimal, else Entier.
							if (this.Parametres.Any((item) => item.GetChampType() == EnumChamp.Decimal))
							{
								return EnumChamp.Decimal;
							}
							return EnumChamp.Entier;
						}
						// Example: Entier - Heure gives a time sum of -1, which is typed Decimal.
						if (sommeSigneDate == 0 && sommeSigneHeure < 0)
						{
							return EnumChamp.Decimal;
						}
						throw new InterneException(Traduction.rs_CasNonPrevu);
					}
				case EnumFormule.Equals:
				case EnumFormule.NotEquals:
				case EnumFormule.And:
				case EnumFormule.Or:
					return EnumChamp.Booleen;
				case EnumFormule.Max:
				case EnumFormule.Min:
					{
						// A numeric or Heure first operand sets the type. Otherwise the result is
						// Date unless some operand is DateHeure.
						if (this.Parametres[0].GetChampType().IsIn(EnumChamp.Decimal, EnumChamp.Heure, EnumChamp.Entier))
						{
							return this.Parametres[0].GetChampType();
						}
						bool hasDateHeure = false;
						for (int i = 0; i < this.Parametres.Length; i++)
						{
							if (this.Parametres[i].GetChampType() == EnumChamp.DateHeure)
							{
								hasDateHeure = true;
								break;
							}
						}
						if (!hasDateHeure)
						{
							return EnumChamp.Date;
						}
						return EnumChamp.DateHeure;
					}
				case EnumFormule.Concat:
					return EnumChamp.Texte;
				case EnumFormule.ReEncodeDate:
					return EnumChamp.Date;
				case EnumFormule.EncodeDateHeure:
					return EnumChamp.DateHeure;
				case EnumFormule.CaseWhen:
					return FormuleXParametre.GetCaseWhenType(this.Parametres);
				case EnumFormule.Multiplication:
					return EnumChamp.Decimal;
				default:
					throw new InterneException(Traduction.rs_CasNonPrevu);
			}
		}

		/// <inheritdoc cref="FormuleBase.ParseBoolean"/>
		internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver contexte)
		{
			switch (this.Formule)
			{
				case EnumFormule.And:
					if (!this.Parametres.IsEnumarableEmpty())
					{
						// Three-valued And. Any false operand returns false at once, skipping the
						// rest. Otherwise a null operand makes the result null, and all-true gives
						// true. An empty operand array falls through to the final return false.
						bool? executeResultatNull = true;
						foreach (FormuleBase parametreFormule in this.Parametres)
						{
							RetourAvecErreur<bool?> retourErreur = parametreFormule.ParseBoolean(contexte);
							if (!retourErreur.IsOperationReussie)
							{
								return retourErreur;
							}
							else if (!retourErreur.Retour.HasValue)
							{
								executeResultatNull = null;
							}
							else if (!retourErreur.Retour.Value)
							{
								//Si un element vaut False, alors on retourne false
								return false;
							}
						}
						return executeResultatNull;
					}
					break;

				case EnumFormule.Or:
					if (!this.Parametres.IsEnumarableEmpty())
					{
						// Three-valued Or, the mirror of And. The first true returns true, a null
						// makes the result null, and all-false gives false.
						bool? executeResultatNull = false;
						foreach (FormuleBase parametreFormule in this.Parametres)
						{
							RetourAvecErreur<bool?> retourErreur = parametreFormule.ParseBoolean(contexte);
							if (!retourErreur.IsOperationReussie)
							{
								return retourErreur;
							}
							else if (!retourErreur.Retour.HasValue)
							{
								executeResultatNull = null;
							}
							else if (retourErreur.Retour.Value)
							{
								//Si un element vaut True, alors on retourne True
								return true;
							}
						}
						return executeResultatNull;
					}
					break;
				case EnumFormule.CaseWhen:
					// Walks the condition/result pairs. The first true condition returns its
					// result evaluated as a boolean. A null condition returns null. The last
					// operand, if reached, is returned as evaluated. Because that check runs
					// before the even-index test, a trailing fallback or a final result is what
					// decides the outcome. If the loop ends without returning, false is returned.
					for (int i = 0; i < this.Parametres.Length; i++)
					{
						RetourAvecErreur<bool?> retourErreur = this.Parametres[i].ParseBoolean(contexte);
						if (!retourErreur.IsOperationReussie)
						{
							return retourErreur;
						}
						if (i == this.Parametres.Length - 1)
						{
							return retourErreur;
						}
						if (i % 2 == 0)
						{
							if (!retourErreur.Retour.HasValue)
							{
								return RetourAvecErreurHelper.Create<bool?>(null);
							}
							if (i == this.Parametres.Length - 1)
							{
								return retourErreur;
							}
							else if (retourErreur.Retour.Value)
							{
								return this.Parametres[i + 1].ParseBoolean(contexte);
							}
						}
					}
					return false;
				case EnumFormule.Equals:
					// The compare function is chosen from the first operand's type, and every
					// other operand is evaluated in that same type. Unsupported types return a
					// CasNonPrevu error instead of throwing.
					switch (this.Parametres[0].GetChampType())
					{
						case EnumChamp.Booleen:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseBoolean(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseBoolean(contexte),
											compare: (boolean1, boolean2) => boolean1 == boolean2,
											true);

						case EnumChamp.Entier:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseInteger(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseInteger(contexte),
											compare: (int1, int2) => int1 == int2,
											true);

						case EnumChamp.Decimal:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseDecimal(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseDecimal(contexte),
											compare: (decimal1, decimal2) => decimal1 == decimal2,
											true);

						case EnumChamp.Texte:
							return this.CompareOperands(executeValeurFormule: (element) => element.GetStringValue(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.GetStringValue(contexte),
											compare: (string1, string2) => string1 == string2,
											true);

						case EnumChamp.Date:
						case EnumChamp.DateHeure:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseDateTime(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseDateTime(contexte),
											compare: (date1, date2) => date1 == date2,
											true);

						case EnumChamp.Heure:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseTimeSpan(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseTimeSpan(contexte),
											compare: (heure1, heure2) => heure1 == heure2,
											true);

						default:
							return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, null);
					}

				case EnumFormule.NotEquals:
					// Same evaluation as Equals, but with sensResultat false: a match on any
					// operand gives false, and true is returned only when no operand matches.
					switch (this.Parametres[0].GetChampType())
					{
						case EnumChamp.Booleen:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseBoolean(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseBoolean(contexte),
											compare: (boolean1, boolean2) => boolean1 == boolean2,
											false);

						case EnumChamp.Entier:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseInteger(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseInteger(contexte),
											compare: (int1, int2) => int1 == int2,
											false);

						case EnumChamp.Decimal:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseDecimal(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseDecimal(contexte),
											compare: (decimal1, decimal2) => decimal1 == decimal2,
											false);

						case EnumChamp.Texte:
							return this.CompareOperands(executeValeurFormule: (element) => element.GetStringValue(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.GetStringValue(contexte),
											compare: (string1, string2) => string1 == string2,
											false);

						case EnumChamp.Date:
						case EnumChamp.DateHeure:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseDateTime(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseDateTime(contexte),
											compare: (date1, date2) => date1 == date2,
											false);

						case EnumChamp.Heure:
							return this.CompareOperands(executeValeurFormule: (element) => element.ParseTimeSpan(contexte), //Execution de la valeur formule
											executeValeurFormule_Idx: (element, idx) => element.ParseTimeSpan(contexte),
											compare: (heure1, heure2) => heure1 == heure2,
											false);

						default:
							return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu, null);
					}
			}
			// Formulas with no boolean meaning return false rather than an error.
			return false;
		}

		/// <inheritdoc cref="FormuleBase.GetStringValue"/>
		internal override RetourAvecErreur<string> GetStringValue(IChampResolver contexte)
		{
			switch (this.Formule)
			{
				case EnumFormule.CaseWhen:
					// The loop stops before the last index, so only conditions that have a
					// following result are tested. If no condition is true, the last operand is
					// returned whether or not it is a fallback. A null condition returns a null
					// string.
					for (int i = 0; i < this.Parametres.Length - 1; i++)
					{
						if (i % 2 == 0)
						{
							RetourAvecErreur<bool?> retourErreurBoolean = this.Parametres[i].ParseBoolean(contexte);
							if (!retourErreurBoolean.IsOperationReussie)
							{
								return new RetourAvecErreur<string>(retourErreurBoolean);
							}
							if (!retourErreurBoolean.Retour.HasValue)
							{
								return RetourAvecErreurHelper.Create<string>(null);
							}
							if (retourErreurBoolean.Retour.Value)
							{
								return this.Parametres[i + 1].GetStringValue(contexte);
							}
						}
					}
					return this.Parametres.Last().GetStringValue(contexte);

				case EnumFormule.Concat:
					string texteConcat = string.Empty;
					// Null or empty operand strings are skipped, so they add nothing; a concat of
					// only null operands gives an empty string, not null.
					foreach (FormuleBase parametreFormule in this.Parametres)
					{
						RetourAvecErreur<string> retourErreur = parametreFormule.GetStringValue(contexte);
						if (!retourErreur.IsOperationReussie)
						{
							return retourErreur;
						}
						else if (!string.IsNullOrEmpty(retourErreur.Retour))
						{
							texteConcat += retourErreur.Retour;
						}
					}
					return texteConcat;
			}
			return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu, string.Empty);
		}

		/// <inheritdoc cref="FormuleBase.ParseInteger"/>
		internal override RetourAvecErreur<int?> ParseInteger(IChampResolver contexte)
		{
			// These formulas are computed as decimals and then converted. Convert.ToInt32 rounds
			// to the nearest integer, with halves going to the even neighbour (2.5 becomes 2), and
			// throws on overflow.
			switch (this.Formule)
			{
				case EnumFormule.Addition:
				case EnumFormule.CaseWhen:
				case EnumFormule.Max:
				case EnumFormule.Min:
				case EnumFormule.Multiplication:
					RetourAvecErreur<decimal?> retourErreur = this.ParseDecimal(contexte);
					if (!retourErreur.IsOperationReussie)
					{
						return new RetourAvecErreur<int?>(retourErreur);
					}
					else if (!retourErreur.Retour.HasValue)
					{
						return RetourAvecErreurHelper.Create<int?>(null);
					}
					else
					{
						return Convert.ToInt32(retourErreur.Retour);
					}
			}
			return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu, null);
		}

		/// <inheritdoc cref="FormuleBase.ParseDecimal"/>
		internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver contexte)
		{
			switch (this.Formule)
			{
				case EnumFormule.Addition:
					#region Addition
					// Numeric operands are summed as decimal in retour. Temporal operands are
					// converted with OADateConverter.GetDouble and summed apart as double in
					// retourDate. Each value is multiplied by its sign, and null operands are
					// skipped. Example: Date(+1) - Date(-1) gives the difference of the two
					// GetDouble values, plus any numeric terms.
					bool isAllParametreNull = true;
					decimal retour = 0;
					double retourDate = 0;
					for (int i = 0; i < this.Parametres.Length; i++)
					{
						RetourAvecErreur<decimal?> retourErreur;
						// Operands of any other type (Texte, Booleen) are ignored by the sum.
						switch (this.Parametres[i].GetChampType())
						{
							case EnumChamp.Entier:
								{
									RetourAvecErreur<int?> retourErreurInt = this.Parametres[i].ParseInteger(contexte);
									if (!retourErreurInt.IsOperationReussie)
									{
										return new RetourAvecErreur<decimal?>(retourErreurInt);
									}
									else if (retourErreurInt.Retour.HasValue)
									{
										isAllParametreNull = false;
										retour += this.TableauSigne[i] * retourErreurInt.Retour.Value;
									}
								}
								break;

							case EnumChamp.Decimal:
								retourErreur = this.Parametres[i].ParseDecimal(contexte);
								if (!retourErreur.IsOperationReussie)
								{
									return new RetourAvecErreur<decimal?>(retourErreur);
								}
								else if (retourErreur.Retour.HasValue)
								{
									isAllParametreNull = false;
									retour += this.TableauSigne[i] * retourErreur.Retour.Value;
								}
								break;

							case EnumChamp.Date:
							case EnumChamp.Heure:
							case EnumChamp.DateHeure:
								{
									RetourAvecErreur<DateTime?> retourErreurDateHeure = this.Parametres[i].ParseDateTime(contexte);
									if (!retourErreurDateHeure.IsOperationReussie)
									{
										return new RetourAvecErreur<decimal?>(retourErreurDateHeure);
									}
									else if (retourErreurDateHeure.Retour.HasValue)
									{
										isAllParametreNull = false;
										retourDate += this.TableauSigne[i] * OADateConverter.GetDouble(retourErreurDateHeure.Retour.Value);
									}
								}
								break;
						}
					}
					// Only when every operand was null is the result null; a partly null addition
					// sums the non-null operands.
					if (isAllParametreNull)
					{
						return RetourAvecErreurHelper.Create<decimal?>(null);
					}
					else if (retourDate != 0)
					{
						return Convert.ToDecimal(retourDate) + retour;
					}
					return retour;
				#endregion Addition
				case EnumFormule.CaseWhen:
					// Uses the same condition/result pairing as the other CaseWhen evaluations. An
					// even last index is the fallback. If no condition matches and there is no
					// fallback, 0 is returned.
					for (int i = 0; i < this.Parametres.Length; i++)
					{
						if (i % 2 == 0)
						{
							if (i == (this.Parametres.Length - 1))
							{
								return this.Parametres[i].ParseDecimal(contexte);
							}
							RetourAvecErreur<bool?> retourErreur = this.Parametres[i].ParseBoolean(contexte);
							if (!retourErreur.IsOperationReussie)
							{
								return new RetourAvecErreur<decimal?>(retourErreur);
							}
							if (!retourErreur.Retour.HasValue)
							{
								return RetourAvecErreurHelper.Create<decimal?>(null);
							}
							if (retourErreur.Retour.Value)
							{
								return this.Parametres[i + 1].ParseDecimal(contexte);
							}
						}
					}
					return 0;

				case EnumFormule.Min:
					#region Min
					//Si toutes les valeurs sont null, on renvoi null
					List<RetourAvecErreur<decimal?>> listeRetourParametre = this.Parametres
							.Select((item) => item.ParseDecimal(contexte)).ToList();
					RetourAvecErreur<decimal?>? retourErronne = listeRetourParametre.FirstOrDefault((item) => !item.IsOperationReussie);
					if (retourErronne != null)
					{
						return retourErronne;
					}
					if (listeRetourParametre.All((item) => !item.Retour.HasValue))
					{
						return RetourAvecErreurHelper.Create<decimal?>(null);
					}
					return listeRetourParametre.Where((item) => item.Retour.HasValue).Min((item) => item.Retour.Value);
				#endregion Min
				case EnumFormule.Max:
					#region Max
					listeRetourParametre = this.Parametres
							.Select((item) => item.ParseDecimal(contexte)).ToList();
					retourErronne = listeRetourParametre.FirstOrDefault((item) => !item.IsOperationReussie);
					if (retourErronne != null)
					{
						return retourErronne;
					}
					if (listeRetourParametre.All((item) => !item.Retour.HasValue))
					{
						return RetourAvecErreurHelper.Create<decimal?>(null);
					}
					return listeRetourParametre.Where((item) => item.Retour.HasValue).Max((item) => item.Retour.Value);
				#endregion Max

				case EnumFormule.Multiplication:
					// Starts from 1. Example: values 6, 3, 2 with signs 1, -1, 1 give 6 / 3 * 2 =
					// 4. Any null operand makes the whole result null, and a zero divisor returns
					// a DivisionZero error instead of throwing.
					decimal returnMultiplication = 1;
					for (int i = 0; i < this.Parametres.Length; i++)
					{
						RetourAvecErreur<decimal?> retourErreur = this.Parametres[i].ParseDecimal(contexte);
						if (!retourErreur.IsOperationReussie)
						{
							return retourErreur;
						}
						else if (!retourErreur.Retour.HasValue)
						{
							return RetourAvecErreurHelper.Create<decimal?>(null);
						}
						else if (this.TableauSigne[i] == 1)
						{
							returnMultiplication *= retourErreur.Retour.Value;
						}
						else
						{
							if (retourErreur.Retour.Value == 0)
							{
								return new RetourAvecErreur<decimal?>(Traduction.rs_DivisionZero, null);
							}
							returnMultiplication /= retourErreur.Retour.Value;
						}
					}
					return returnMultiplication;

				default:
					// Other formulas typed Entier are read through ParseInteger and widened. That
					// call has no case for them, so it returns the CasNonPrevu error, which is
					// passed on.
					if (this.GetChampType() == EnumChamp.Entier)
					{
						RetourAvecErreur<int?> retourErreurInt = this.ParseInteger(contexte);
						if (!retourErreurInt.IsOperationReussie)
						{
							return new RetourAvecErreur<decimal?>(retourErreurInt);
						}
						else if (!retourErreurInt.Retour.HasValue)
						{
							return RetourAvecErreurHelper.Create<decimal?>(null);
						}
						else
						{
							return Convert.ToDecimal(retourErreurInt.Retour);
						}
					}
					break;
			}
			return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu, null);
		}

		/// <inheritdoc cref="FormuleBase.ParseDateTime"/>
		internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver contexte)
		{
			switch (this.Formule)
			{
				case EnumFormule.Addition:
					// Every operand is summed as a decimal. Numbers are added as they are; dates,
					// and times turned into a DateTime of the same ticks, are added through
					// OADateConverter.GetDouble. The total is converted back with
					// GetDateFromDouble. Example: Date(+1) + Entier 1 gives the date's GetDouble
					// value plus 1, converted back to a date.
					bool isAllParametreNull = true;
					decimal retour = 0;
					for (int i = 0; i < this.Parametres.Length; i++)
					{
						switch (this.Parametres[i].GetChampType())
						{
							case EnumChamp.Entier:
							case EnumChamp.Decimal:
								{
									RetourAvecErreur<decimal?> retourErreurDecimal = this.Parametres[i].ParseDecimal(contexte);
									if (!retourErreurDecimal.IsOperationReussie)
									{
										return new RetourAvecErreur<DateTime?>(retourErreurDecimal);
									}
									else if (retourErreurDecimal.Retour.HasValue)
									{
										isAllParametreNull = false;
										retour += this.TableauSigne[i] * retourErreurDecimal.Retour.Value;
									}
								}
								break;
							case EnumChamp.Date:
							case EnumChamp.DateHeure:
								{
									RetourAvecErreur<DateTime?> retourDateHeure = this.Parametres[i].ParseDateTime(contexte);
									if (!retourDateHeure.IsOperationReussie)
									{
										return retourDateHeure;
									}
									else if (retourDateHeure.Retour.HasValue)
									{
										isAllParametreNull = false;
										retour += this.TableauSigne[i] * Convert.ToDecimal(OADateConverter.GetDouble(retourDateHeure.Retour.Value));
									}
								}
								break;
							case EnumChamp.Heure:
								{
									RetourAvecErreur<TimeSpan?> retourErreurHeure = this.Parametres[i].ParseTimeSpan(contexte);
									if (!retourErreurHeure.IsOperationReussie)
									{
										return new RetourAvecErreur<DateTime?>(retourErreurHeure);
									}
									else if (retourErreurHeure.Retour.HasValue)
									{
										isAllParametreNull = false;
										retour += this.TableauSigne[i] * Convert.ToDecimal(OADateConverter.GetDouble(new DateTime(retourErreurHeure.Retour.Value.Ticks)));
									}
								}
								break;
						}
					}
					if (isAllParametreNull)
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					return OADateConverter.GetDateFromDouble(Convert.ToDouble(retour));
				case EnumFormule.Min:
					// Same flow as the decimal Min/Max: evaluate everything, return the first
					// failure, ignore nulls, and return null when all are null.
					List<RetourAvecErreur<DateTime?>> listData = this.Parametres.Select((item) => item.ParseDateTime(contexte)).ToList();
					RetourAvecErreur<DateTime?>? retourFailed = listData.FirstOrDefault((item) => !item.IsOperationReussie);
					if (retourFailed != null)
					{
						return retourFailed;
					}
					if (listData.All((item) => !item.Retour.HasValue))
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					return listData.Where((item) => item.Retour.HasValue).Min((item) => item.Retour.Value);

				case EnumFormule.Max:
					listData = this.Parametres.Select((item) => item.ParseDateTime(contexte)).ToList();
					retourFailed = listData.FirstOrDefault((item) => !item.IsOperationReussie);
					if (retourFailed != null)
					{
						return retourFailed;
					}
					if (listData.All((item) => !item.Retour.HasValue))
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					return listData.Where((item) => item.Retour.HasValue).Max((item) => item.Retour.Value);

				case EnumFormule.CaseWhen:
					// Same condition/result walk as in ParseDecimal, except that a loop with no
					// match falls back to the last operand instead of returning 0.
					for (int i = 0; i < this.Parametres.Length; i++)
					{
						if (i % 2 == 0)
						{
							if (i == (this.Parametres.Length - 1))
							{
								return this.Parametres[i].ParseDateTime(contexte);
							}
							RetourAvecErreur<bool?> retourBool = this.Parametres[i].ParseBoolean(contexte);
							if (!retourBool.IsOperationReussie)
							{
								return new RetourAvecErreur<DateTime?>(retourBool);
							}
							else if (!retourBool.Retour.HasValue)
							{
								return RetourAvecErreurHelper.Create<DateTime?>(null);
							}
							else if (retourBool.Retour.Value)
							{
								return this.Parametres[i + 1].ParseDateTime(contexte);
							}
						}
					}
					return this.Parametres.Last().ParseDateTime(contexte);

				case EnumFormule.EncodeDateHeure:
					// Operands 0 to 5 give year, month, day, hour, minute and second, read in that
					// order. The first failure or null stops the evaluation. The DateTime
					// constructor throws ArgumentOutOfRangeException for impossible values;
					// nothing here catches it.
					RetourAvecErreur<int?> retourAnnee = this.Parametres[0].ParseInteger(contexte);
					if (!retourAnnee.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourAnnee);
					}
					else if (!retourAnnee.Retour.HasValue)
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					RetourAvecErreur<int?> retourMois = this.Parametres[1].ParseInteger(contexte);
					if (!retourMois.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourMois);
					}
					else if (!retourMois.Retour.HasValue)
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					RetourAvecErreur<int?> retourJour = this.Parametres[2].ParseInteger(contexte);
					if (!retourJour.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourJour);
					}
					else if (!retourJour.Retour.HasValue)
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					RetourAvecErreur<int?> retourHeure = this.Parametres[3].ParseInteger(contexte);
					if (!retourHeure.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourHeure);
					}
					else if (!retourHeure.Retour.HasValue)
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					RetourAvecErreur<int?> retourMinute = this.Parametres[4].ParseInteger(contexte);
					if (!retourMinute.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourMinute);
					}
					else if (!retourMinute.Retour.HasValue)
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					RetourAvecErreur<int?> retourSeconde = this.Parametres[5].ParseInteger(contexte);
					if (!retourSeconde.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourSeconde);
					}
					else if (!retourSeconde.Retour.HasValue)
					{
						return RetourAvecErreurHelper.Create<DateTime?>(null);
					}
					return new DateTime(retourAnnee.Retour.Value,
									retourMois.Retour.Value,
									retourJour.Retour.Value,
									retourHeure.Retour.Value,
									retourMinute.Retour.Value,
									retourSeconde.Retour.Value);

				case EnumFormule.ReEncodeDate:
					// Only the first character of operand 1 is used as the separator. Operand 0 is
					// split on it, and its first three parts are read as integers with
					// Convert.ToInt32.
					RetourAvecErreur<string> retourSeparateur = this.Parametres[1].GetStringValue(contexte);
					if (!retourSeparateur.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourSeparateur);
					}
					char separateur = Convert.ToChar(retourSeparateur.Retour.Substring(0, 1));
					RetourAvecErreur<string> retourDate = this.Parametres[0].GetStringValue(contexte);
					if (!retourDate.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourDate);
					}
					string[] datePart = retourDate.Retour.Split(separateur);

					RetourAvecErreur<int?> retourJourPosition = this.Parametres[2].ParseInteger(contexte);
					if (!retourJourPosition.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourJourPosition);
					}
					RetourAvecErreur<int?> retourMoisPosition = this.Parametres[3].ParseInteger(contexte);
					if (!retourMoisPosition.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourMoisPosition);
					}
					RetourAvecErreur<int?> retourAnneePosition = this.Parametres[4].ParseInteger(contexte);
					if (!retourAnneePosition.IsOperationReussie)
					{
						return new RetourAvecErreur<DateTime?>(retourAnneePosition);
					}

					int annee = Convert.ToInt32(datePart[0]);
					int mois = Convert.ToInt32(datePart[1]);
					int jour = Convert.ToInt32(datePart[2]);
					int anneeDecouper, moisDecouper, jourDecouper;
					// Operands 2, 3 and 4 each hold a position from 1 to 3 choosing one of the
					// three split parts. Operand 2 chooses the part passed as the DateTime year,
					// operand 3 the month and operand 4 the day. Any other position, including
					// null, returns CasNonPrevu.
					switch (retourJourPosition.Retour)
					{
						case 1:
							anneeDecouper = annee;
							break;
						case 2:
							anneeDecouper = mois;
							break;
						case 3:
							anneeDecouper = jour;
							break;
						default:
							return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, null);
					}
					switch (retourMoisPosition.Retour)
					{
						case 1:
							moisDecouper = annee;
							break;
						case 2:
							moisDecouper = mois;
							break;
						case 3:
							moisDecouper = jour;
							break;
						default:
							return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, null);
					}
					switch (retourAnneePosition.Retour)
					{
						case 1:
							jourDecouper = annee;
							break;
						case 2:
							jourDecouper = mois;
							break;
						case 3:
							jourDecouper = jour;
							break;
						default:
							return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, null);
					}

					// An invalid combination, such as month 13, is caught and returned as a
					// DateInvalide error carrying the three numbers.
					try
					{
						return new DateTime(anneeDecouper, moisDecouper, jourDecouper);
					}
					catch (Exception)
					{
						return new RetourAvecErreur<DateTime?>(string.Format(Traduction.rs_DateInvalide, anneeDecouper, moisDecouper, jourDecouper), null);
					}
			}
			return new RetourAvecErreur<DateTime?>(Traduction.rs_CasNonPrevu, null);
		}

		/// <inheritdoc cref="FormuleBase.ParseTimeSpan"/>
		internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver contexte)
		{
			// The time is taken as the distance between the computed DateTime and
			// DateTime.FromOADate(0), which is midnight, 30 December 1899. So a result at that
			// date plus 2 hours gives 02:00:00.
			RetourAvecErreur<DateTime?> retourErreur = this.ParseDateTime(contexte);
			if (!retourErreur.IsOperationReussie)
			{
				return new RetourAvecErreur<TimeSpan?>(retourErreur);
			}
			else if (!retourErreur.Retour.HasValue)
			{
				return RetourAvecErreurHelper.Create<TimeSpan?>(null);
			}
			else
			{
				System.DateTime dateMin = System.DateTime.FromOADate(0); // on prend la date min dans tc dateTime
				return retourErreur.Retour.HasValue ? new TimeSpan?(retourErreur.Retour.Value - dateMin) : null;
			}
		}

		/// <inheritdoc cref="FormuleBase.IsCompatibleSQL"/>
		protected override bool IsCompatibleSQL(EnumTypeExecution execution, bool isTraductionSQLPossible)
		{
			// EncodeDateHeure counts as SQL-compatible when every operand is fully compatible. In
			// all other cases the base rule decides.
			switch (this.Formule)
			{
				case EnumFormule.EncodeDateHeure:
					if (this.Parametres.All((item) => item.IsFormuleEntierementCompatibleSQL(execution, isTraductionSQLPossible)))
					{
						return true;
					}
					break;

				default: break;
			}
			return base.IsCompatibleSQL(execution, isTraductionSQLPossible);
		}

		/// <summary>
		/// Flattens nested formulas of the requested kind. When the filter is null or equals this
		/// formula, this node is replaced by what its operands enumerate; otherwise it is yielded
		/// as a single item. Example: Addition(Addition(a, b), c) filtered on Addition yields the
		/// enumerations of a, b and c, not the two additions.
		/// </summary>
		internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? formule)
		{
			if (formule == null || this.Formule == formule.Value)
			{
				foreach (FormuleBase element in this.Parametres)
				{
					foreach (FormuleBase allEvaluable in element.EnumerateFormulas(formule))
					{
						yield return allEvaluable;
					}
				}
			}
			else
			{
				yield return this;
			}
		}
		#endregion Methode public override

		#region Methode public
		/// <summary>Determine si la formule en cours contient une division</summary>
		/// <returns>true si la formule contient une division</returns>
		public bool HasDivision()
		{
			// Any sign other than 1 is treated as a divisor, matching the rule in ParseDecimal's
			// Multiplication case.
			return this.Formule == EnumFormule.Multiplication
							   && this.TableauSigne.Any((element) => element != 1);
		}
		#endregion Methode public
	}
}
