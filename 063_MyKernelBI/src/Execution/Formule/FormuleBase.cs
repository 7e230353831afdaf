using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.Execution.Formule;

/// <summary>
/// Représente une formule.</summary>
public abstract partial class FormuleBase
{
  #region Champs privés

  /// <summary>
  /// Formule.
  /// </summary>
  private EnumFormule formule;

  #endregion Champs privés

  #region Constructeurs

  /// <summary>
  /// Initialise une nouvelle instance de la classe <see cref="FormuleBase"/>.
  /// </summary>
  /// <param name="typeFormule">Type de formule.</param>
  protected FormuleBase(EnumFormule typeFormule)
  {
    // The formula type is set before any derived constructor body runs, so TypeRetour can already
    // be resolved from it.
    Formule = typeFormule;
  }

  #endregion Constructeurs

  #region Propriétés

  /// <summary>
  /// Obtient la formule.
  /// </summary>
  public EnumFormule Formule { get => formule; protected set => formule = value; }

  /// <summary>
  /// Obtient le type de retour de la formule.
  /// </summary>
  public EnumChamp TypeRetour => GetChampType();

  #endregion Propriétés

  #region Méthodes

  /// <inheritdoc />
  internal abstract EnumChamp GetChampType();

  /// <inheritdoc />
  internal abstract RetourAvecErreur<bool?> ParseBoolean(IChampResolver resolver);

  /// <inheritdoc />
  internal abstract RetourAvecErreur<string?> GetStringValue(IChampResolver resolver);

  /// <inheritdoc />
  internal abstract RetourAvecErreur<int?> ParseInteger(IChampResolver resolver);

  /// <inheritdoc />
  internal abstract RetourAvecErreur<decimal?> ParseDecimal(IChampResolver resolver);

  /// <inheritdoc />
  internal abstract RetourAvecErreur<DateTime?> ParseDateTime(IChampResolver resolver);

  /// <inheritdoc />
  internal abstract RetourAvecErreur<TimeSpan?> ParseTimeSpan(IChampResolver resolver);

  /// <summary>
  /// Énumerer les formules à évaluer.
  ///
  /// </summary>
  /// <remarks>
  /// Le paramètre <paramref name="typeFormule"/>permet de savoir si,
  /// par exemple, dans le cas d'une formule composite
  /// il faut également retourner les principales formules qui la composent.
  ///
  /// </remarks>
  /// <example>
  /// Dans le cas d'une formule <see cref="FormuleAfterField"/>, les formules <see cref="FormuleChamp"/> et <see cref="FormuleIfThenElse"/> seront retournées.
  /// De même que les <see cref="FormuleContexteCumul"/> pour chacune des formules où il faut l'évaluer.
  /// </example>
  /// <param name="typeFormule">Type de formule.</param>
  /// <returns>Formule à évaluer.</returns>
  internal abstract IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? typeFormule);

  /// <summary>
  /// Énumerer les formules à évaluer pour l'excel.
  /// </summary>
  /// <returns>Formules à évaluer.</returns>
  public IEnumerable<FormuleBase> EnumererToutesFormules()
  {
    // A null filter asks derived formulas to return every nested formula with no exclusion.
    return EnumerateFormulas(null);
  }

  /// <summary>
  /// Énumerer les formules à évaluer pour l'excel.
  /// </summary>
  /// <returns>Formules à évaluer.</returns>
  public IEnumerable<FormuleZone> EnumererFormulesZone()
  {
    // The OfType and Where filters below all go through this full enumeration, so a derived
    // EnumerateFormulas that omits children hides them from all of these queries.
    return EnumererToutesFormules().OfType<FormuleZone>();
  }

  /// <summary>
  /// Énumerer les formules à évaluer pour l'excel.
  /// </summary>
  /// <returns>Formules à évaluer.</returns>
  public IEnumerable<FormuleBase> EnumererFormulesSaufPreviousRecord()
  {
    // PreviousRecord is passed as the filter, so the nested formulas of that type are handled
    // according to the derived EnumerateFormulas.
    return EnumerateFormulas(EnumFormule.PreviousRecord);
  }

  /// <summary>
  /// Énumérer les formules champ.
  /// </summary>
  /// <returns>Formules champ.</returns>
  public IEnumerable<FormuleChamp> EnumererFormulesChamp()
  {
    return EnumererToutesFormules().OfType<FormuleChamp>();
  }

  /// <summary>
  /// Énumérer les toutes les formules contextes.
  /// </summary>
  /// <returns>Formules contextes.</returns>
  internal IEnumerable<FormuleBase> EnumerateFilteredFormules() => EnumererToutesFormules().Where(formule => formule is FormuleContexteBase);

  /// <summary>
  /// Énumérer les formules attribut.
  /// </summary>
  /// <returns>Formules attribut.</returns>
  public IEnumerable<FormuleAttribut> EnumererFormulesAttribut()
  {
    return EnumererToutesFormules().OfType<FormuleAttribut>();
  }

  /// <summary>
  /// Énumérer les formules DatabaseName.
  /// </summary>
  /// <returns>Formules DatabaseName.</returns>
  public IEnumerable<FormuleString> EnumererFormulesDatabaseName()
  {
    // OfType already narrows to FormuleString; the Where then keeps only the FormuleContextDBName
    // subtype.
    return EnumererToutesFormules().OfType<FormuleString>().Where(formule =>
      formule is FormuleContextDBName);
  }

  /// <summary>
  /// Énumérer les formules variable.
  /// </summary>
  /// <returns>Formules variable.</returns>
  public IEnumerable<FormuleVariable> EnumererFormulesVariable()
  {
    return EnumererToutesFormules().OfType<FormuleVariable>();
  }

  /// <summary>
  /// Détermine si la formule utilise une formule champ.
  /// </summary>
  /// <returns>Vrai s'il utilise au moins une formule champ.</returns>
  internal bool HasChampFormules() => EnumererFormulesChamp().Any();

  /// <summary>
  /// Détermine si la formule utilise au moins une formule de type SQLAgrege.
  /// </summary>
  /// <returns>Vrai s'il utilise au moins une formule de type SQLAgrege.</returns>
  public bool IsUtiliseFormuleSQLAgrege() => EnumererFormulesSaufPreviousRecord().Any(formule
    => formule.IsUtiliseFormuleSQLAgregeHanSolo());

  /// <summary>
  /// Détermine si la formule est de type SQLAgrege.
  /// </summary>
  /// <returns>Vrai si la formule est de type SQLAgrege.</returns>
  internal bool IsSqlAggregateOnly() => FormuleBIHelper.IsFormuleSQLAgrege(Formule);

  /// <summary>
  /// Détermine si la formule utilise une fonction agrège SQL qui est utilisée seule.<br />
  /// Exemple :
  /// <br />sum + field.accessible inaccessible et donc ne pourra pas être calculé par le SQL.
  /// <br />II + sum + field.accessible est, quant à lui, accessible et sera calculé par le SQL.
  /// </summary>
  /// <remarks>
  /// Ne pas virer le virtual sinon on ne peut plus accéder à la méthode
  /// dans le MyBIGroupementLigneFormuleAgregeDetail ! De toute façon,
  /// elle doit être dans FormuleBase car elle est appelée dans FormuleAfterFile et la
  /// classe est abstraite.
  /// </remarks>
  /// <returns>Vrai, s'il utilise une fonction agrège HanSolo.</returns>
  protected virtual bool IsUtiliseFormuleSQLAgregeHanSolo() => FormuleBIHelper.IsFormuleSQLAgrege(Formule);

  /// <summary>
  /// Énumérer les formules compatibles uniquement SQL à évaluer dans un excel.
  /// </summary>
  /// <returns>Formules SQL à évaluer.</returns>
  public IEnumerable<FormuleBase> EnumererFormuleUniquementSQL()
  {
    // Tested one formula at a time; the whole tree is not required to be SQL-only.
    return EnumererToutesFormules().Where(formule => formule.IsUniquementSQL());
  }

  /// <summary>
  /// Énumérer les formules compatibles uniquement SQL à évaluer dans un excel.
  /// </summary>
  /// <remarks>
  /// Dans certains cas non clairement identifiés (AfterField) il ne faut pas tenir
  /// compte de la compatibilité SQL venant de la source et forcer la compatiblité de
  /// toutes les formules sans prendre en compte la source.
  /// </remarks>
  /// <param name="execution"></param>
  /// <param name="isTraductionFonctionSQLPossible"></param>
  /// <returns>Formules SQL à évaluer.</returns>
  internal IEnumerable<FormuleBase> EnumerateFormulesForExecution(EnumTypeExecution execution, bool isTraductionFonctionSQLPossible) => EnumererToutesFormules().Where(formule =>
      formule.IsCompatibleSQL(execution, isTraductionFonctionSQLPossible));

  /// <summary>
  /// Énumérer les formules compatibles uniquement WINDEV à évaluer dans un excel.
  /// </summary>
  /// <returns>Formules WINDEV à évaluer.</returns>
  public IEnumerable<FormuleBase> EnumererFormuleUniquementExcel()
  {
    // Contextual formula types are the ones treated as Excel-only here.
    return EnumererToutesFormules().Where(formule => formule.IsUniquementExcel());
  }

  /// <summary>
  /// Énumérer les formules non compatibles avec Excel à évaluer dans un excel.
  /// </summary>
  /// <returns>Formules à évaluer.</returns>
  internal IEnumerable<FormuleBase> EnumerateFilteredByKind() => EnumererToutesFormules().Where(formule => !formule.IsCompatibleExcel());

  /// <summary>
  /// Énumérer les formules de correspondance.
  /// </summary>
  /// <returns>Formules de correspondance.</returns>
  internal IEnumerable<FormuleCorrespondance> EnumerateCorrespondances() => EnumererToutesFormules().OfType<FormuleCorrespondance>();

  /// <summary>
  /// Énumérer les formules à évaluer pour l'excel.
  /// </summary>
  /// <returns>Formules à évaluer.</returns>
  public IEnumerable<FormuleBase> EnumererFormuleDynamique()
  {
    // IsDynamique is declared in code not shown here; this only filters the full enumeration by
    // it.
    return EnumererToutesFormules().Where(formule => formule.IsDynamique());
  }

  /// <summary>
  /// Détermine si tous les formules composites sont compatibles.
  /// </summary>
  /// <returns>Vrai, si les formules composites sont compatibles.</returns>
  internal bool AreAllFormulesSupported() => EnumererToutesFormules().All(formule => formule.IsCompatibleExcel());

  /// <summary>
  /// Détermine si cette formule est compatible On prend en compte les formules utilisées
  /// par cette formule.
  /// </summary>
  /// <remarks>
  /// Ne pas virer le virtual sinon on ne peut plus accéder à la méthode
  /// dans le MyBIGroupementLigneFormuleAgregeDetail ! De toute façon,
  /// elle doit être dans FormuleBase car elle est appelée dans FormuleAfterFile et la
  /// classe est abstraite.
  /// </remarks>
  /// <returns>Vrai, si cette formule est compatible avec Excel.</returns>
  protected virtual bool IsCompatibleExcel() => FormuleBIHelper.IsCompatibleExcel(Formule);

  /// <summary>
  /// Détermine si toutes les formules utilisées par cette formule sont compatibles avec le SQL.
  /// </summary>
  /// <param name="execution">Type d'exécution.</param>
  /// <param name="isTraductionFonctionSQLPossible"></param>
  /// <returns>Vrai, si toutes les formules sont compatibles avec le SQL.</returns>
  public bool IsFormuleEntierementCompatibleSQL(EnumTypeExecution execution, bool isTraductionFonctionSQLPossible)
  {
    // The whole tree must pass; one formula that is not SQL-compatible makes the result false.
    return EnumererToutesFormules().All(formule => formule.IsCompatibleSQL(execution, isTraductionFonctionSQLPossible));
  }

  /// <summary>
  /// Détermine si cette formule est compatible avec le SQL On prend en compte les formules
  /// utilisées par cette formule.
  /// </summary>
  /// <remarks>
  /// Ne pas virer le virtual sinon on ne peut plus accéder à la méthode
  /// dans le MyBIGroupementLigneFormuleAgregeDetail ! De toute façon,
  /// elle doit être dans FormuleBase car elle est appelée dans FormuleAfterFile et la
  /// classe est abstraite.
  /// </remarks>
  /// <returns>Vrai, si cette formule est compatible avec le SQL.</returns>
  protected virtual bool IsCompatibleSQL(EnumTypeExecution execution, bool isTraductionFonctionSQLPossible)
  {
    // The base version ignores the execution type and decides from the formula type and the
    // translation flag only; overrides may use the execution type.
    return FormuleBIHelper.IsCompatibleSQL(Formule, isTraductionFonctionSQLPossible);
  }

  /// <summary>
  /// Détermine si toutes les formules utilisées par cette formule sont compatibles avec l'interne.
  /// </summary>
  /// <returns>Vrai, si toutes les formules sont compatibles avec l'interne.</returns>
  public bool IsFormuleEntierementCompatibleInterne()
  {
    // IsCompatibleInterne is declared outside this file and is tested on each formula, this one
    // included.
    return EnumererToutesFormules().All(formule => formule.IsCompatibleInterne());
  }

  /// <summary>
  /// Détermine si la formule est compatible uniquement SQL à évaluer dans un excel.
  /// </summary>
  /// <returns>Vrai, si la formule est compatible uniquement SQL.</returns>
  private bool IsUniquementSQL() => FormuleBIHelper.IsOutsideReservedRange(Formule);

  /// <summary>
  /// Détermine si la formule est compatible uniquement WINDEV à évaluer dans un excel.
  /// </summary>
  /// <returns>Vrai, si la formule est compatible uniquement WINDEV.</returns>
  private bool IsUniquementExcel() => FormuleBIHelper.IsContextualFormula(Formule);

  #endregion Méthodes
}
