/*
 * Evaluates localisation formulas over up to four sub-formulas, producing a boolean for existence
 * checks or a text for lookups and name normalisations. Each evaluation first reads the first
 * sub-formula as a string and stops early when it is empty. The remaining sub-formulas are read
 * only for formulas that need them, and country arguments pass through GetRetourLocalisation
 * before reaching LocalisationHelper. The integer, decimal, date and time accessors only return
 * the unplanned-case error. EnumerateFormulas walks the same four sub-formulas recursively.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Formule de localisation retournant un booléen ou un texte.
/// </summary>
internal sealed class FormuleBoolTextSwitch : FormuleBase
{
  /// <summary>
  /// Dereferenced with ! at the start of both ParseBoolean and GetStringValue, so every formula
  /// that is evaluated needs it set.
  /// </summary>
  private readonly FormuleBase? firstFormule;
  /// <summary>
  /// Read only after the one-argument cases have been ruled out, so one-argument formulas may leave
  /// it null.
  /// </summary>
  private readonly FormuleBase? secondFormule;
  /// <summary>
  /// Read as a boolean and passed to ResolveCommuneName; NormalizeMunicipality3Param tolerates it
  /// being null.
  /// </summary>
  private readonly FormuleBase? flagFormule;
  /// <summary>
  /// Supplies the country for NormalizeMunicipality only, and is read after the flag.
  /// </summary>
  private readonly FormuleBase? thirdFormule;

  /// <summary>
  /// Constructeur
  /// </summary>
  /// <param name="formule">nom de la formule</param>
  /// <param name="firstFormule">1 er element de la formule</param>
  /// <param name="secondFormule">2 eme element de la formule</param>
  /// <param name="flagFormule">element booléen de la formule</param>
  /// <param name="thirdFormule">3 eme element de la formule</param>
  internal FormuleBoolTextSwitch(EnumFormule formule, FormuleBase? firstFormule, FormuleBase? secondFormule, FormuleBase? flagFormule,
    FormuleBase? thirdFormule) : base(formule)
  {
    this.firstFormule = firstFormule;
    this.secondFormule = secondFormule;
    this.flagFormule = flagFormule;
    this.thirdFormule = thirdFormule;
    // When EstUnaire() holds, Formule is replaced by the result of DefinirFormuleDecimal(), and
    // every later switch in this class works on that replaced value.
    if (EstUnaire())
      Formule = DefinirFormuleDecimal();
  }

  /// <summary>
  /// Unlike the Parse methods, which return an error result, an unlisted formula here throws
  /// InterneException.
  /// </summary>
  internal override EnumChamp GetChampType()
  {
    switch (Formule)
    {
      case EnumFormule.MunicipalityNameExist:
      case EnumFormule.PostalCodeExist:
      case EnumFormule.MunicipalityExist:
      case EnumFormule.DepartmentNameExist1Param:
      case EnumFormule.DepartmentNameExist:
      case EnumFormule.DepartmentNumberExist:
      case EnumFormule.RegionNameExist1Param:
      case EnumFormule.RegionNameExist:
      case EnumFormule.CountryNameExist:
      {
        return EnumChamp.Booleen;
      }
      case EnumFormule.DepartmentNumberOfMunicipality:
      case EnumFormule.DepartmentNameFromNumber:
      case EnumFormule.DepartmentNumberFromName:
      case EnumFormule.PrefectureOfDepartment:
      case EnumFormule.RegionOfDepartment:
      case EnumFormule.CapitalOfCountry:
      case EnumFormule.NormalizeCountry:
      case EnumFormule.NormalizeRegion1Param:
      case EnumFormule.NormalizeRegion:
      case EnumFormule.NormalizeDepartment1Param:
      case EnumFormule.NormalizeDepartment:
      case EnumFormule.NormalizeMunicipality3Param:
      case EnumFormule.NormalizeMunicipality:
      case EnumFormule.MunicipalityNameFromPostalCode:
      {
        return EnumChamp.Texte;
      }
      default:
      {
        throw new MyCore.FW.Classe.InterneException(Traduction.rs_CasNonPrevu);
      }
    }
  }

  /// <summary>
  /// Execute la formule.
  /// </summary>
  /// <param name="ligneParam">Ligne auquel exécuté la formule.</param>
  /// <returns>Le resultat de la formule.</returns>
  internal override RetourAvecErreur<bool?> ParseBoolean(IChampResolver ligneParam)
  {
    var resRetourHelpString1 = firstFormule!.GetStringValue(ligneParam);
    if (!resRetourHelpString1.IsOperationReussie)
      return new RetourAvecErreur<bool?>(resRetourHelpString1);

    // An empty first value answers false without reading any other sub-formula, so a bad second
    // argument is never reported in that case.
    if (string.IsNullOrEmpty(resRetourHelpString1.Retour))
    {
      return RetourAvecErreurHelper.Create<bool?>(false);
    }

    // One-argument checks are fixed to France (EnumPays.FR), except CountryNameExist, which checks
    // against the world list.
    switch (Formule)
    {
      case EnumFormule.MunicipalityNameExist:
      {
        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.CommuneExiste(resRetourHelpString1.Retour, EnumPays.FR));
      }
      case EnumFormule.PostalCodeExist:
      {
        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.PostalCodeExists(resRetourHelpString1.Retour, EnumPays.FR));
      }
      case EnumFormule.DepartmentNameExist1Param:
      {
        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.NomDepartementExiste(resRetourHelpString1.Retour, EnumPays.FR));
      }
      case EnumFormule.DepartmentNumberExist:
      {
        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.NumeroDepartementExiste(resRetourHelpString1.Retour, EnumPays.FR));
      }
      case EnumFormule.RegionNameExist1Param:
      {
        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.RegionExiste(resRetourHelpString1.Retour, EnumPays.FR));
      }
      case EnumFormule.CountryNameExist:
      {
        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.MondeExiste(resRetourHelpString1.Retour));
      }
    }
    // Only formulas from GetFormules2Element go on to read the second sub-formula; any other
    // formula reaching this point gets the unplanned-case error.
    if (!FormuleBIHelper.GetFormules2Element().Contains(Formule))
      return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu);

    var resRetourHelpString2 = secondFormule!.GetStringValue(ligneParam);
    if (!resRetourHelpString2.IsOperationReussie)
      return new RetourAvecErreur<bool?>(resRetourHelpString2);

    EnumFormule formule = Formule;
    switch (formule)
    {
      case EnumFormule.DepartmentNameExist:
      {
        // The second value is turned into a country through GetRetourLocalisation, and its Retour
        // is passed to the helper.
        var resRetourNormalizeCountry = GetRetourLocalisation(resRetourHelpString2.Retour!);

        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.NomDepartementExiste(resRetourHelpString1.Retour, resRetourNormalizeCountry.Retour!));
      }
      case EnumFormule.MunicipalityExist:
      {
        // Here the second value goes to the helper as it is, with no country normalisation, and
        // the country is fixed to France.
        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.CommuneExists(resRetourHelpString1.Retour, resRetourHelpString2.Retour, EnumPays.FR));
      }
      case EnumFormule.RegionNameExist:
      {
        var resRetourNormalizeCountry = GetRetourLocalisation(resRetourHelpString2.Retour!);

        return RetourAvecErreurHelper.Create<bool?>(LocalisationHelper.RegionExiste(resRetourHelpString1.Retour, resRetourNormalizeCountry.Retour!));
      }
    }
    // Reached by a formula that is in the two-element list but has no case above.
    return new RetourAvecErreur<bool?>(Traduction.rs_CasNonPrevu);
  }

  /// <summary>
  /// Execute la formule.
  /// </summary>
  /// <param name="ligneParam">Ligne auquel exécuté la formule.</param>
  /// <returns>Le resultat de la formule.</returns>
  internal override RetourAvecErreur<string> GetStringValue(IChampResolver ligneParam)
  {
    var retourHelp21 = firstFormule!.GetStringValue(ligneParam);
    if (!retourHelp21.IsOperationReussie)
      return new RetourAvecErreur<string>(retourHelp21);

    // An empty first value gives a successful empty string rather than an error.
    if (string.IsNullOrEmpty(retourHelp21.Retour))
    {
      return RetourAvecErreurHelper.Create<string>(string.Empty);
    }

    // Lookups that return a RetourAvecErreur themselves pass their own success or error straight
    // through. Normalisations return a plain string that is wrapped as a success.
    switch (Formule)
    {
      case EnumFormule.DepartmentNameFromNumber:
      {
        return LocalisationHelper.GetDepartementNameByCode(retourHelp21.Retour, EnumPays.FR);
      }
      case EnumFormule.DepartmentNumberFromName:
      {
        return LocalisationHelper.GetDepartementCodeByName(retourHelp21.Retour, EnumPays.FR);
      }
      case EnumFormule.PrefectureOfDepartment:
      {
        return LocalisationHelper.GetDepartementChefLieu(retourHelp21.Retour, EnumPays.FR);
      }
      case EnumFormule.RegionOfDepartment:
      {
        return LocalisationHelper.GetDepartementRegionName(retourHelp21.Retour, EnumPays.FR);
      }
      case EnumFormule.CapitalOfCountry:
      {
        return LocalisationHelper.GetCountryCapital(retourHelp21.Retour);
      }
      case EnumFormule.NormalizeCountry:
      {
        return RetourAvecErreurHelper.Create<string>(LocalisationHelper.ResolveCountryName(retourHelp21.Retour));
      }
      case EnumFormule.NormalizeRegion1Param:
      {
        return RetourAvecErreurHelper.Create<string>(LocalisationHelper.ResolveRegionName(retourHelp21.Retour, EnumPays.FR));
      }
      case EnumFormule.NormalizeDepartment1Param:
      {
        return RetourAvecErreurHelper.Create<string>(LocalisationHelper.ResolveDepartementName(retourHelp21.Retour, EnumPays.FR));
      }
      case EnumFormule.MunicipalityNameFromPostalCode:
      {
        return LocalisationHelper.GetCommuneByPostalCode(retourHelp21.Retour, EnumPays.FR);
      }
    }

    // Second value read only for these five formulas, after every one-argument case has been
    // tried.
    if (Formule.IsIn(new[] { EnumFormule.NormalizeRegion, EnumFormule.NormalizeDepartment, EnumFormule.DepartmentNumberOfMunicipality, EnumFormule.NormalizeMunicipality3Param, EnumFormule.NormalizeMunicipality }))
    {
      var retourHelp22 = secondFormule!.GetStringValue(ligneParam);
      if (!retourHelp22.IsOperationReussie)
        return new RetourAvecErreur<string>(retourHelp22);

      // Region and department normalisation and the municipality's department number need only two
      // values. The two municipality normalisations fall through to the flag handling below.
      switch (Formule)
      {
        case EnumFormule.NormalizeRegion:
        {
          var resRetourNormalizeCountry = GetRetourLocalisation(retourHelp22.Retour!);

          return RetourAvecErreurHelper.Create<string>(LocalisationHelper.ResolveRegionName(retourHelp21.Retour, resRetourNormalizeCountry.Retour!));
        }
        case EnumFormule.NormalizeDepartment:
        {
          var resRetourNormalizeCountry = GetRetourLocalisation(retourHelp22.Retour!);

          return RetourAvecErreurHelper.Create<string>(LocalisationHelper.ResolveDepartementName(retourHelp21.Retour, resRetourNormalizeCountry.Retour!));
        }
        case EnumFormule.DepartmentNumberOfMunicipality:
        {
          return LocalisationHelper.GetDepartementCodeOfCommune(retourHelp21.Retour, retourHelp22.Retour!, EnumPays.FR);
        }
      }

      RetourAvecErreur<bool?> formuleResRetour;
      // With NormalizeMunicipality3Param and no flag formula, the flag defaults to false.
      // NormalizeMunicipality has no such default and always evaluates the flag.
      if (Formule == EnumFormule.NormalizeMunicipality3Param && flagFormule == null)
      {
        formuleResRetour = new RetourAvecErreur<bool?>(false);
      }
      else
      {
        formuleResRetour = flagFormule!.ParseBoolean(ligneParam);
        if (!formuleResRetour.IsOperationReussie)
        {
          return new RetourAvecErreur<string>(formuleResRetour);
        }

        // A flag that evaluates successfully to null stops here, and its boolean result is handed
        // to the string result's constructor, so no municipality is resolved.
        if (!formuleResRetour.Retour.HasValue)
        {
          return new RetourAvecErreur<string>(formuleResRetour);
        }
      }

      // The three-parameter form is fixed to France. The other form takes its country from the
      // third sub-formula.
      if (Formule == EnumFormule.NormalizeMunicipality3Param)
      {
        return (RetourAvecErreur<string>)LocalisationHelper.ResolveCommuneName(retourHelp21.Retour, retourHelp22.Retour!, formuleResRetour.Retour!.Value, EnumPays.FR);
      }
      // Evaluated after the flag, so an error or null in the flag means the third sub-formula is
      // never read.
      var resRetourHelp23 = thirdFormule!.GetStringValue(ligneParam);
      if (!resRetourHelp23.IsOperationReussie)
        return new RetourAvecErreur<string>(resRetourHelp23);

      // As for regions and departments, the country text is normalised before it reaches
      // ResolveCommuneName.
      var resRetourNormalizeCountry2 = GetRetourLocalisation(resRetourHelp23.Retour!);
      return (RetourAvecErreur<string>)LocalisationHelper.ResolveCommuneName(retourHelp21.Retour, retourHelp22.Retour!, formuleResRetour.Retour!.Value, resRetourNormalizeCountry2.Retour!);
    }
    // Reached by any formula matched by none of the cases above.
    return new RetourAvecErreur<string>(Traduction.rs_CasNonPrevu);
  }

  /// <summary>
  /// Execute la formule.
  /// </summary>
  /// <param name="ligneParam">Ligne auquel exécuté la formule.</param>
  /// <returns>Le resultat de la formule.</returns>
  internal override RetourAvecErreur<int?> ParseInteger(IChampResolver ligneParam)
  {
    // These formulas only produce booleans or texts, so an integer request always returns the
    // unplanned-case error.
    return new RetourAvecErreur<int?>(Traduction.rs_CasNonPrevu);
  }

  /// <summary>
  /// Execute la formule.
  /// </summary>
  /// <param name="ligneParam">Ligne auquel exécuté la formule.</param>
  /// <returns>Le resultat de la formule.</returns>
  internal override RetourAvecErreur<decimal?> ParseDecimal(IChampResolver ligneParam)
  {
    // Always an error, as for the integer accessor.
    return new RetourAvecErreur<decimal?>(Traduction.rs_CasNonPrevu);
  }

  /// <summary>
  /// Execute la formule.
  /// </summary>
  /// <param name="ligneParam">Ligne auquel exécuté la formule.</param>
  /// <returns>Le resultat de la formule.</returns>
  internal override RetourAvecErreur<System.DateTime?> ParseDateTime(IChampResolver ligneParam)
  {
    // Always an error, as for the integer accessor.
    return new RetourAvecErreur<System.DateTime?>(Traduction.rs_CasNonPrevu);
  }

  /// <summary>
  /// Execute la formule.
  /// </summary>
  /// <param name="ligneParam">Ligne auquel exécuté la formule.</param>
  /// <returns>Le resultat de la formule.</returns>
  internal override RetourAvecErreur<System.TimeSpan?> ParseTimeSpan(IChampResolver ligneParam)
  {
    // Always an error, as for the integer accessor.
    return new RetourAvecErreur<System.TimeSpan?>(Traduction.rs_CasNonPrevu);
  }

  /// <summary>
  /// Permet de récupérer la liste des colonnes utilisées.
  /// </summary>
  /// <param name="enumMasque">Masque pour récupérer les colonnes.</param>
  /// <returns>La liste des formules base</returns>
  internal override IEnumerable<FormuleBase> EnumerateFormulas(EnumFormule? enumMasque)
  {
    // The non-null sub-formulas are expanded recursively in the order first, second, flag, third,
    // and their results come before this instance. This instance is added only when the mask
    // equals Formule. Otherwise AppendUnique receives null, which the final NotNull removes. With
    // no mask, only the descendants' own results are returned.
    return
      new FormuleBase?[] { firstFormule, secondFormule, flagFormule, thirdFormule }.NotNull()
        .SelectMany(f => f!.EnumerateFormulas(enumMasque))
        .AppendUnique(enumMasque.HasValue && enumMasque.Value == Formule ? this : null)
        .NotNull();
  }
}
