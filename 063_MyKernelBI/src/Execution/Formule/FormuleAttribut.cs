/*
 * Holds the values of one named attribute and turns them into typed results for formula
 * evaluation. AffecterValeurs replaces the list of AttributExecution items and caches the first
 * string of the first item as the current value. The Parse and GetStringValue methods work on that
 * cached string, while the Evaluer…Colonne methods index into every string of every item,
 * flattened in list order. The current value is null until AffecterValeurs runs with at least one
 * string. A null or empty value gives a success result holding null, and text that cannot be
 * parsed gives an error result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Execution.Formule;

/// <summary>
/// Représente une formule attribut.
/// </summary>
public sealed class FormuleAttribut : FormuleCompositeBase
{
  #region Champs privés

  /// <summary>
  /// Identifiant de l'attribut.
  /// </summary>
  private readonly string identifier;

  /// <summary>
  /// Valeurs de l'attribut.
  /// </summary>
  private readonly List<AttributExecution> values;

  /// <summary>
  /// Valeur de l'attribut.
  /// </summary>
  private string? currentValue;

  #endregion Champs privés

  #region Constructeurs

  /// <summary>
  /// Constructeur.
  /// </summary>
  /// <param name="typeFormule">Type de formule (String, Integer, Float, Date ou bien DateTime).</param>
  /// <param name="identifiant">Identifiant de l'attribut.</param>
  public FormuleAttribut(EnumFormule typeFormule, string identifiant)
    : base(typeFormule)
  {
    // Kept exactly as given and exposed unchanged through Identifiant.
    identifier = identifiant;
    // Starts empty, so GetNombreColonnes returns 0 and the current value stays null until
    // AffecterValeurs is called.
    values = [];
  }

  #endregion Constructeurs

  #region Accesseurs

  /// <summary>
  /// Obtient l'identifiant de l'attribut.
  /// </summary>
  public string Identifiant => identifier;

  /// <summary>
  /// Obtient les valeurs de l'attribut.
  /// </summary>
  public List<AttributExecution> Valeurs => values;

  /// <summary>
  /// Valeur de l'attribut.
  /// </summary>
  internal string? GetCurrentValue() => currentValue;

  /// <summary>
  /// Valeur de l'attribut.
  /// </summary>
  private void SetCurrentValue(string? valeur) => currentValue = valeur;

  #endregion Accesseurs

  #region Méthodes

  /// <summary>
  /// Affecte les valeurs de l'attribut.
  /// </summary>
  /// <param name="valeurs">Valeurs de l'attribut à affecter.</param>
  public void AffecterValeurs(IEnumerable<AttributExecution> valeurs)
  {
    // Clearing before adding replaces the previous values instead of appending to them; Valeurs
    // returns this same list instance, so anyone already holding it sees the new content.
    Valeurs.Clear();
    Valeurs.AddRange(valeurs);

    // Both counts are checked so that the [0][0] access below cannot go out of range, for example
    // when the input is empty or its first item has no strings.
    if (Valeurs.Count > 0 && Valeurs[0].Valeurs.Count > 0)
    {
      // Only this one string feeds the Parse and GetStringValue methods; every other string is
      // reachable only through the column methods.
      SetCurrentValue(Valeurs[0].Valeurs[0].Valeur);
    }
  }

  /// <inheritdoc />
  internal override EnumChamp GetChampType() =>
    Formule switch
    {
      EnumFormule.AttributString => EnumChamp.Texte,

      EnumFormule.AttributInteger => EnumChamp.Entier,

      EnumFormule.AttributFloat => EnumChamp.Decimal,

      EnumFormule.AttributDate => EnumChamp.Date,

      EnumFormule.AttributDateTime => EnumChamp.DateHeure,

      EnumFormule.AttributTime => EnumChamp.Heure,

      EnumFormule.AttributBoolean => EnumChamp.Booleen,

      _ => throw new InterneException(StringResources.arw(-2049142472)),
    };

  /// <inheritdoc />
  internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver)
  {
    // A null or empty value counts as missing and gives a success result holding null, not a
    // conversion error.
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<bool?>(default!);
    }

    // bool.TryParse accepts "true" or "false" in any letter case, so "True" gives true while "1"
    // or "oui" fails.
    if (bool.TryParse(GetCurrentValue(), out bool result))
    {
      return RetourAvecErreurHelper.Create<bool?>(result);
    }

    // The error message is built from the raw text and the label of the target field type, and it
    // is returned instead of thrown.
    return new RetourAvecErreur<bool?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Booleen.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<string?> GetStringValue(IChampResolver resolver) => RetourAvecErreurHelper.Create(GetCurrentValue());

  /// <inheritdoc />
  internal override RetourAvecErreur<int?> ParseInteger(IChampResolver resolver)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<int?>(default!);
    }

    // int.TryParse follows the current culture and the Int32 range, so "42" gives 42 but "4.2" and
    // "3000000000" both fail.
    if (int.TryParse(GetCurrentValue(), out int result))
    {
      return RetourAvecErreurHelper.Create<int?>(result);
    }

    return new RetourAvecErreur<int?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Entier.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<decimal?>(default!);
    }

    // decimal.TryParse uses the current culture, so whether "1,5" or "1.5" parses depends on where
    // the code runs.
    if (decimal.TryParse(GetCurrentValue(), out decimal result))
    {
      return RetourAvecErreurHelper.Create<decimal?>(result);
    }

    return new RetourAvecErreur<decimal?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Decimal.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<DateTime?>(default!);
    }

    // DateTime.TryParse uses the current culture; the message always names the DateHeure label,
    // even for a date-only attribute.
    if (DateTime.TryParse(GetCurrentValue(), out DateTime result))
    {
      return RetourAvecErreurHelper.Create<DateTime?>(result);
    }

    return new RetourAvecErreur<DateTime?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.DateHeure.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<TimeSpan?>(default!);
    }

    // TimeSpan.TryParse reads forms such as "08:30" (8 hours 30 minutes) or "1.02:00:00" (1 day 2
    // hours).
    if (TimeSpan.TryParse(GetCurrentValue(), out TimeSpan result))
    {
      return RetourAvecErreurHelper.Create<TimeSpan?>(result);
    }

    return new RetourAvecErreur<TimeSpan?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Heure.GetLibelle()));
  }

  /// <inheritdoc />
  internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? typeFormule)
  {
    // An attribute has no sub-formulas, so it yields only itself whatever typeFormule is, and a
    // tree walk counts it once.
    yield return this;
  }

  /// <summary>
  /// Enumérer les valeurs de l'attribut.
  /// </summary>
  /// <returns>Valeurs de l'attribut.</returns>
  private IEnumerable<string> GetAllValueStrings() => Valeurs.SelectMany(s => s.Valeurs).Select(s => s.Valeur)!;

  /// <inheritdoc />
  internal override int GetNombreColonnes() => GetAllValueStrings().Count();

  /// <inheritdoc />
  internal override RetourAvecErreur<bool?> EvaluerBooleenColonne(IChampResolver resolver, int colonne)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<bool?>(default!);
    }

    // The strings of all items are flattened in list order on every call, then indexed by colonne.
    // For example, items holding ["a","b"] and ["c"] give three columns, and column 2 is "c". An
    // index outside that range makes the list indexer throw ArgumentOutOfRangeException.
    if (bool.TryParse(GetAllValueStrings().ToList()[colonne], out bool result))
    {
      return RetourAvecErreurHelper.Create<bool?>(result);
    }

    return new RetourAvecErreur<bool?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Booleen.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<string?> EvaluerTexteColonne(IChampResolver resolver, int colonne) => RetourAvecErreurHelper.Create(GetAllValueStrings().ToList()[colonne]);

  /// <inheritdoc />
  internal override RetourAvecErreur<int?> EvaluerEntierColonne(IChampResolver resolver, int colonne)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<int?>(default!);
    }

    // The flattened list is rebuilt the same way as in EvaluerBooleenColonne, and the chosen entry
    // is parsed with int.TryParse.
    if (int.TryParse(GetAllValueStrings().ToList()[colonne], out int result))
    {
      return RetourAvecErreurHelper.Create<int?>(result);
    }

    return new RetourAvecErreur<int?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Entier.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<decimal?> EvaluerDecimalColonne(IChampResolver resolver, int colonne)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<decimal?>(default!);
    }

    // The same column lookup is used, and the chosen entry is parsed as a decimal in the current
    // culture.
    if (decimal.TryParse(GetAllValueStrings().ToList()[colonne], out decimal result))
    {
      return RetourAvecErreurHelper.Create<decimal?>(result);
    }

    return new RetourAvecErreur<decimal?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Decimal.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<DateTime?> EvaluerDateHeureColonne(IChampResolver resolver, int colonne)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<DateTime?>(default!);
    }

    // The same column lookup is used, and the chosen entry is parsed as a date and time in the
    // current culture.
    if (DateTime.TryParse(GetAllValueStrings().ToList()[colonne], out DateTime result))
    {
      return RetourAvecErreurHelper.Create<DateTime?>(result);
    }

    return new RetourAvecErreur<DateTime?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.DateHeure.GetLibelle()));
  }

  /// <inheritdoc />
  internal override RetourAvecErreur<TimeSpan?> EvaluerHeureColonne(IChampResolver resolver, int colonne)
  {
    if (string.IsNullOrEmpty(GetCurrentValue()))
    {
      return RetourAvecErreurHelper.Create<TimeSpan?>(default!);
    }

    // The same column lookup is used, and the chosen entry is parsed as a TimeSpan, for example
    // "08:30".
    if (TimeSpan.TryParse(GetAllValueStrings().ToList()[colonne], out TimeSpan result))
    {
      return RetourAvecErreurHelper.Create<TimeSpan?>(result);
    }

    return new RetourAvecErreur<TimeSpan?>(string.Format(format: Traduction.rs_LaValeurXNestPasConvertibleEnYE, arg0: GetCurrentValue(), arg1: EnumChamp.Heure.GetLibelle()));
  }

  #endregion Méthodes
}
