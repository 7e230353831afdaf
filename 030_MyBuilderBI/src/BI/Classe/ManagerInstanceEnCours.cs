/*
 * Loads and keeps the data sources stored inside the current workbook, holding them in a local
 * server. ChargerSourceInstanceEnCours must run first: it creates the InstanceEnCoursHelper that
 * every other method here dereferences with `!`. It then opens the workbook if none was passed,
 * reads the provider groups through the helper and turns each valid group into a SourceLocale.
 * Removing, saving, complement loading and export are passed to the same helper under each
 * source's persistence name.
 */
using System.Diagnostics.CodeAnalysis;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;
using MyBuilder.BI.BI.Classe.Chargement;
using MyBuilder.BI.BI.Classe.Constantes;
using MyBuilder.BI.BI.Classe.Source.Complement;
using MyBuilder.BI.BI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.MyEnum;

namespace MyBuilder.BI.BI.Classe;

public sealed class ManagerInstanceEnCours
{
  private InstanceEnCoursHelper _InstanceEnCoursHelper;
  /// <summary>
  /// Set once loading starts, so repeat calls do nothing unless isForcerRecuperation is true.
  /// </summary>
  private bool _IsInstanceEnCoursCharged;
  private readonly ServeurLocal _ServeurInstanceEnCours;

  public ManagerInstanceEnCours()
  {
    // The flag passed to ServeurLocal is true here, and false for the plain local-source server in
    // ManagerProjetBuilder.
    _ServeurInstanceEnCours = new ServeurLocal(true);
  }

  public ServeurLocal ServeurInstanceEnCours => _ServeurInstanceEnCours;

  public IRetourAvecErreur ChargerSourceInstanceEnCours(TableurBase? tableur, bool isForcerRecuperation)
  {
    if (!_IsInstanceEnCoursCharged || isForcerRecuperation)
    {
      _IsInstanceEnCoursCharged = true;
      // Keeps the caller's workbook so the finally block disposes only a workbook opened by this
      // method.
      TableurBase? localTableur = tableur;
      try
      {
        if (tableur == null)
        {
          var retour = FabriqueTableur.SeConnecter(TableurApplication.Tableur, default(MyTableur.FW.FW.MyEnum.EnumFiger), true, false);
          if (!retour.IsOperationReussie)
            return retour.ToRetourAvecErreur();

          tableur = retour.Retour;
        }

        // The helper is created lazily, so the internal methods below are valid only after a first
        // load reaches this line.
        _InstanceEnCoursHelper ??= new InstanceEnCoursHelper();
        var retourSource = GetListSourceLocaleInstanceEnCours(tableur);
        if (!retourSource.IsOperationReussie)
          return retourSource;

        // The list is replaced only after a successful read; on failure the previous sources stay
        // in place.
        _ServeurInstanceEnCours.SourceLocales.Clear();
        _ServeurInstanceEnCours.SourceLocales.AddRange(retourSource.Retour);
      }
      finally
      {
        // A workbook supplied by the caller stays open, because the caller owns it.
        if (localTableur == null)
          tableur?.Dispose();
      }
    }

    return RetourAvecErreur.OperationReussie;
  }

  [SuppressMessage("ReSharper", "ConvertIfStatementToNullCoalescingAssignment")]
  internal RetourAvecErreur<List<SourceLocale>> GetListSourceLocaleInstanceEnCours(TableurBase tableur)
  {
    var retour = _InstanceEnCoursHelper!.ChargerProviders(tableur);
    if (!retour.IsOperationReussie)
      return retour.ToRetour<List<SourceLocale>>();

    List<SourceLocale> listRetour = [];
    var cheminClasseur = tableur.CheminClasseur;
    foreach (var groupe in retour.Retour)
    {
      // GetProvider returns null when the connection data is missing or invalid, and such a source
      // is skipped.
      var provider = GetProvider((GroupePersistantDico)groupe.GetDonnee(StringConstante.Provider));
      if (provider == null)
        continue;
      // The group key becomes the persistence name, which later identifies the source for delete,
      // save and export.
      provider.NomFichierPersistance = groupe.Cle;
      var configuration = provider.Configuration;
      ((StructureExcel)configuration.StructureFichier).IsInstanceEnCours = true;
      ((AccesLocal)configuration.AccesFichier).CheminFichier.StringToPath(cheminClasseur);
      ((AccesLocal)configuration.AccesFichier).CheminFichierServeur.StringToPath(cheminClasseur);
      // Each kept provider is marked as an in-workbook structure, and both file paths get
      // StringToPath applied with the workbook's path.
      listRetour.Add(provider);
    }

    return listRetour;
  }

  /// <summary>
  /// Returns null when the group has no connection subgroup, or when the access or structure type
  /// is missing or not a defined enum value.
  /// </summary>
  private static SourceLocale? GetProvider(GroupePersistantDico groupePersistantDico)
  {
    var groupeConnexion = (GroupePersistantDico?)groupePersistantDico.GetDonnee(StringConstante.Connexion);
    if (groupeConnexion == null)
      return null;

    SourceLocale? source;
    EnumStructure? type;
    EnumAcces? typeAcces;
    // A combined Configuration entry takes precedence over the separate TypeAcces and
    // TypeStructure properties.
    if (groupeConnexion.Contains(StringConstante.Configuration))
    {
      (type, typeAcces) = ConfigurationHelper.GetConfiguration(groupeConnexion, StringConstante.Configuration);
    }
    else
    {
      typeAcces = groupeConnexion.GetPropriete<EnumAcces>(StringConstante.TypeAcces);
      type = groupeConnexion.GetPropriete<EnumStructure>(StringConstante.TypeStructure);
    }

    if (!typeAcces.HasValue || !Enum.IsDefined(typeof(EnumAcces), typeAcces))
      return null;

    if (!type.HasValue || !Enum.IsDefined(typeof(EnumStructure), type))
      return null;

    var connexion = new ConfigurationFichier(type.Value, typeAcces.Value);
    var nomProvider = groupeConnexion.GetProprieteAndRemove(StringConstante.ProjetNomConnexion, string.Empty);
    source = new SourceLocale(connexion, nomProvider);
    source.Charger(groupePersistantDico, EnumEnregistrerArgs.Tous, false);
    // When the loaded data carries no name, the connection's project name is used as the source
    // name.
    if (string.IsNullOrEmpty(source.Nom))
      source.SetNom(nomProvider);

    return source;
  }

  /// <summary>
  /// Deletes the persisted provider first, then removes the source from the in-memory list.
  /// </summary>
  internal void SupprimerSourceProvider(SourceLocale source)
  {
    _InstanceEnCoursHelper!.SupprimerSourceProvider(source.NomFichierPersistance);
    ServeurInstanceEnCours.SourceLocales.Remove(source);
  }

  [SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "<En attente>")]
  internal RetourAvecErreur EnregistrerSourceProvider(SourceLocale source)
  {
    // The source is serialized in full under its own key before the helper writes it under its
    // persistence name.
    GroupePersistantDico groupe = new(source.Cle);
    source.Enregistrer(groupe, EnumEnregistrerArgs.Tous);
    return _InstanceEnCoursHelper!.EnregistrerSourceProvider(groupe, source.NomFichierPersistance);
  }

  internal RetourAvecErreur<GroupePersistantDico> ChargerComplementModeleSource(string nomFichierPersistance)
  {
    return _InstanceEnCoursHelper!.ChargerComplementModeleSource(nomFichierPersistance);
  }

  internal RetourAvecErreur EnregistrerComplementModeleSource(GroupePersistantDico groupePersistantDico,
    string nomFichierPersistance)
  {
    return _InstanceEnCoursHelper!.EnregistrerComplementModeleSource(groupePersistantDico, nomFichierPersistance);
  }

  internal RetourAvecErreur ExporterSource(string filename, string nomFichierPersistance, bool isInclureModeleSource,
    string cheminFichierSource)
  {
    return _InstanceEnCoursHelper!.ExporterSource(filename, nomFichierPersistance, isInclureModeleSource,
      cheminFichierSource);
  }
}
