/*
 * Extends the base project manager with two local servers: one for sources kept in local
 * configuration and one for sources stored in the current workbook, the latter owned by a
 * ManagerInstanceEnCours. Most operations check SourceLocale.IsInstanceEnCours and route workbook
 * sources to that manager and the others to _PersistanceConfiguration. ChargerServeurs loads the
 * base servers first, then the local server, migrating older stored sources when the persistence
 * layer reports that a migration is pending. Lookups and enumerations combine base sources with
 * both local lists.
 */
using MyBuilder.BI.BI.Classe.Chargement;
using MyBuilder.BI.BI.Classe.Constantes;
using MyBuilder.BI.BI.Classe.Helper;
using MyBuilder.BI.BI.Classe.ModeleSource;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.MyPreference.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.FW.Interface.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyIdentite;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.PersistanceConfiguration.Interface;
using MyKernel.BI.PersistanceConfiguration.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;

namespace MyBuilder.BI.BI.Classe;

public partial class ManagerProjetBuilder : ManagerProjetBuilderBase
{
  private readonly ManagerInstanceEnCours _ManagerInstanceEnCours;
  private readonly List<ServeurLocal> _ServeursLocals;
  private readonly ServeurLocal _ServeurSourcesLocales;

  private ManagerProjetBuilder(bool isLoadReportScheduler, EnumProduit produit, bool isChargerPreference)
    : base(isLoadReportScheduler, produit, isChargerPreference)
  {
    // Must be created before the list below, because ServeurInstanceEnCours reads the server from
    // this manager.
    _ManagerInstanceEnCours = new ManagerInstanceEnCours();
    _ServeurSourcesLocales = new ServeurLocal(false);
    // The list holds the local-source server first and the workbook server second.
    _ServeursLocals = new List<ServeurLocal>(2)
                      {
                        ServeurSourcesLocales,
                        ServeurInstanceEnCours
                      };
  }

  public ManagerProjetBuilder(EnumProduit produit, bool isChargerPreference) : this(false, produit, isChargerPreference)
  {
  }

  public List<ServeurLocal> ServeursLocals => _ServeursLocals;

  public ServeurLocal ServeurSourcesLocales => _ServeurSourcesLocales;

  public ServeurLocal ServeurInstanceEnCours => _ManagerInstanceEnCours.ServeurInstanceEnCours;


  /// <summary>
  /// Returns -1 when the loaded preferences are not builder preferences.
  /// </summary>
  public int GetPreferenceMaxAllowedMemory()
  {
    if (Preference is PreferenceBuilder preferenceBuilder)
      return preferenceBuilder.MaxAllowedMemory;

    return -1;
  }

  public override IEnumerable<SourceBase> GetSources()
  {
    // Order is base sources, then workbook sources, then local sources.
    return base.GetSources().Concat([
                                      ..ServeurInstanceEnCours.SourceLocales,
                                      ..ServeurSourcesLocales.SourceLocales
                                    ]);
  }

  public IRetourAvecErreur ChargerSourceInstanceEnCours(TableurBase? tableur, bool isForcerRecuperation)
  {
    return _ManagerInstanceEnCours.ChargerSourceInstanceEnCours(tableur, isForcerRecuperation);
  }

  /// <summary>
  /// Reads the workbook providers without storing them; ChargerSourceInstanceEnCours must have run
  /// first so the helper exists.
  /// </summary>
  public RetourAvecErreur<List<SourceLocale>> GetNomProvidersInstanceEnCours(TableurBase tableur)
  {
    return _ManagerInstanceEnCours.GetListSourceLocaleInstanceEnCours(tableur);
  }

  public override IRetourAvecErreur ChargerServeurs()
  {
    var retourBase = base.ChargerServeurs();
    if (!retourBase.IsOperationReussie)
      return retourBase;

    return ChargerServerLocal();
  }

  /// <summary>
  /// Workbook sources are deleted through the workbook manager. Any other source is removed from
  /// both lists, its complement folder is deleted and the whole local server is saved again.
  /// </summary>
  public void SupprimerSourceLocale(SourceLocale source)
  {
    if (source.IsInstanceEnCours())
    {
      _ManagerInstanceEnCours.SupprimerSourceProvider(source);
    }
    else
    {
      ServeurSourcesLocales.SourceLocales.Remove(source);
      ServeurInstanceEnCours.SourceLocales.Remove(source);
      SupprimerDossierComplementModele(source.NomFichierPersistance);
      EnregistrerServeurLocal();
    }
  }

  /// <summary>
  /// A workbook source is saved on its own; a local source is saved by rewriting the whole local
  /// server.
  /// </summary>
  public RetourAvecErreur EnregistrerSourceLocale(SourceLocale source)
  {
    if (source.IsInstanceEnCours())
      return _ManagerInstanceEnCours.EnregistrerSourceProvider(source);

    return EnregistrerServeurLocal().ToRetourAvecErreur();
  }

  public override RetourAvecListErreur ChargerSource(SourceBase source, bool isForcerChargement = false)
  {
    // Without the force flag nothing is loaded and an empty error list is returned.
    if (!isForcerChargement)
      return [];

    // Only plain local sources go to the base loader. Workbook sources and any source that is not
    // a SourceLocale trigger a forced reload of all workbook sources, using a workbook opened for
    // this call.
    if (source is SourceLocale sourceLocale && !sourceLocale.IsInstanceEnCours())
      return base.ChargerSource(source, true);

    var retour = _ManagerInstanceEnCours.ChargerSourceInstanceEnCours(null, true);
    if (!retour.IsOperationReussie)
      return [retour.ToRetourAvecErreur()];

    return [];
  }

  public override SourceBase? GetSource(string nomProjet, string? nomServeur, bool isUniquementMySystem)
  {
    var source = base.GetSource(nomProjet, nomServeur, isUniquementMySystem);
    // When lookup is not limited to MySystem and the base finds nothing, the name is searched in
    // the workbook sources and then in the local sources.
    if (!isUniquementMySystem)
      source ??= ServeurInstanceEnCours.SourceLocales.GetByNomOrDefault(nomProjet) ??
                 ServeurSourcesLocales.SourceLocales.GetByNomOrDefault(nomProjet);

    return source;
  }

  /// <summary>
  /// Imports a source file as a new local source and returns it. It fails when a local source
  /// already has that name, with a null Nom compared as an empty string.
  /// </summary>
  public RetourAvecErreur<SourceLocale> ImporterSource(string filename)
  {
    string nomProjet = PathHelper.GetNomFichier(filename, false);
    if (ServeurSourcesLocales.SourceLocales.Any(x => (x.Nom ?? "") == nomProjet))
    {
      return new RetourAvecErreur<SourceLocale>(null,
        false,
        string.Format(Traduction.rs_Projet0DejaPresenteDansProjets, nomProjet));
    }

    // Adding a new Guid gives each import its own persistence name, even when file names repeat.
    var newNomFichier = nomProjet + "_" + Guid.NewGuid();
    var retour = _PersistanceConfiguration.ImporterSource(newNomFichier, filename, true);
    // A null result from the import is treated as a failure to load.
    if (retour == null)
    {
      return new RetourAvecErreur<SourceLocale>(string.Format(Traduction.rs_ImpossibleDeChargerLaSourceX, nomProjet),
        null);
    }

    if (!retour.IsOperationReussie)
      return new RetourAvecErreur<SourceLocale>(retour);

    var groupeSource = GetSourceLocale(retour.Retour.Item1);
    if (groupeSource == null)
    {
      return new RetourAvecErreur<SourceLocale>(string.Format(Traduction.rs_ImpossibleDeChargerLaSourceX, nomProjet),
        null);
    }

    // The persistence name from the import replaces whatever the loaded data set, so later saves
    // and deletes target the imported file.
    groupeSource.NomFichierPersistance = newNomFichier;
    ServeurSourcesLocales.SourceLocales.Add(groupeSource);
    return RetourAvecErreurHelper.Create(groupeSource);
  }

  /// <summary>
  /// Same checks as ManagerInstanceEnCours.GetProvider: null without a connection group or a
  /// defined access and structure type, with Configuration taking precedence over the separate
  /// properties.
  /// </summary>
  private static SourceLocale? GetSourceLocale(GroupePersistantDico groupePersistantDico)
  {
    var groupeConnexion = (GroupePersistantDico?)groupePersistantDico.GetDonnee(StringConstante.Connexion);
    if (groupeConnexion == null)
      return null;

    SourceLocale? source;
    EnumStructure? type;
    EnumAcces? typeAcces;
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
    if (string.IsNullOrEmpty(source.Nom))
      source.SetNom(nomProvider);

    return source;
  }

  protected override RetourAvecErreur<GroupePersistantDico> InterneChargerComplementModeleGetGroupePersistantDico(
    ComplementModele complement, SourceBase source)
  {
    // Complements of workbook sources are read from the workbook under the source's persistence
    // name.
    if (source is SourceLocale sourceLocale && sourceLocale.IsInstanceEnCours())
    {
      return _ManagerInstanceEnCours.ChargerComplementModeleSource(source.NomFichierPersistance);
    }

    return base.InterneChargerComplementModeleGetGroupePersistantDico(complement, source);
  }

  protected override RetourAvecErreur InterneEnregistrerComplementModele(SourceBase source,
    GroupePersistantDico groupe, string nomFichierPersistance, bool isInstanceEnCours)
  {
    // Workbook complements are stored under the source's own persistence name rather than the
    // nomFichierPersistance argument.
    if (isInstanceEnCours)
    {
      var retour = _ManagerInstanceEnCours.EnregistrerComplementModeleSource(groupe, source.NomFichierPersistance);
      if (!retour.IsOperationReussie)
        return retour;

      return RetourAvecErreur.OperationReussie;
    }

    return base.InterneEnregistrerComplementModele(source, groupe, nomFichierPersistance, false);
  }

  /// <summary>
  /// Workbook sources are exported by the workbook manager. Other sources are serialized with the
  /// Exporter option and written by the persistence configuration.
  /// </summary>
  public IRetourAvecErreur ExporterSource(SourceLocale source, string nomFichierPersistance, string filename,
    bool isInclureModeleSource,
    string cheminFichierSource, bool isInstanceEnCours)
  {
    var groupe = new GroupePersistantDico(source.Cle);
    source.Enregistrer(groupe, EnumEnregistrerArgs.Exporter);
    if (isInstanceEnCours)
    {
      return _ManagerInstanceEnCours.ExporterSource(filename, nomFichierPersistance, isInclureModeleSource,
        cheminFichierSource);
    }

    return _PersistanceConfiguration.ExporterSource(groupe, filename, nomFichierPersistance, isInclureModeleSource,
      cheminFichierSource);
  }

  /// <summary>
  /// Returns true only when each source group matches exactly one choosable source of the same
  /// SourceType. A multi-report group with no dependency entries returns true.
  /// </summary>
  public bool IsSourceValide(GroupePersistantDico groupeNouveau)
  {
    bool isGroupesMultiSource = ReportExecutableBase.IsGroupeMultiReport(groupeNouveau);
    List<GroupePersistantDico> groupes = [];
    if (isGroupesMultiSource)
    {
      // Dependency groups are read at indexed keys 0, 1, 2 and so on, stopping at the first index
      // that has no group.
      int i = 0;
      while (groupeNouveau.GetDonnee(ProjetSerialisation.ListSourceDependance + i,
        nameof(GroupePersistantDico.CleType) + i) is GroupePersistantDico groupeSource)
      {
        groupes.Add(groupeSource);
        i++;
      }
    }
    else
    {
      groupes.Add(groupeNouveau);
    }

    foreach (var groupeSource in groupes)
    {
      var nomTypeBaseConnexion = groupeSource.GetPropriete(ProjetSerialisation.ProjetNomBaseDonnees,
          nameof(SourceBase.SourceType), string.Empty);
      var nomConnexionConnexion = groupeSource.GetPropriete(ProjetSerialisation.ProjetConnexionConnexion,
          string.Empty);
      // A non-empty TypeClient class marks a client-server source, which changes both flags passed
      // to GetSourcesChoisissables.
      var isServeurClient = !string.IsNullOrEmpty(groupeSource.GetPropriete(ProjetSerialisation.TypeClient,
        ProjetSerialisation.PropertyClasse, string.Empty));
      var source = GetSourcesChoisissables(isServeurClient && !Editeur.IsEditeurFreemium, isServeurClient == false)
        .Where(x => x.SourceType == nomTypeBaseConnexion)
        .ToList();
      if (source.Count == 0)
        return false;

      // For a client-server source with a connection name, the candidates narrow to
      // SourceProjetClient entries when any exist. For example, two candidates of one type where
      // only one is a SourceProjetClient leave one, which is valid.
      if (isServeurClient && !string.IsNullOrEmpty(nomConnexionConnexion))
      {
        var listSourceProjetClient = source.OfType<SourceProjetClient>().ToList();
        if (listSourceProjetClient.Count > 0)
          source = listSourceProjetClient.Where(x => x.SourceType == nomTypeBaseConnexion).Cast<SourceBase>().ToList();
      }

      if (source.Count != 1)
        return false;
    }

    return true;
  }

  public RetourAvecErreur ChargerServerLocal()
  {
    return ChargerServerLocalV2().ToRetourAvecErreur();
  }

  /// <summary>
  /// Migration path: each stored group is split into provider, connection and access subgroups and
  /// rebuilt as a SourceLocale. The new list then replaces the local sources and is saved in the
  /// current format.
  /// </summary>
  private RetourAvecListErreur ChargerServerLocalV2(IPersistanceConfigurationProjet persistanceConfigurationProjet)
  {
    var retourMigration = persistanceConfigurationProjet.ChargerSourceV2LocalClient();
    if (!retourMigration.IsOperationReussie)
    {
      return new RetourAvecListErreur(retourMigration);
    }

    List<SourceLocale> listSourceLocales = [];
    foreach (var groupePersistantDico in retourMigration.Retour.ToList())
    {
      var groupeProvider = groupePersistantDico.GetGroupeDicoAndRemove(StringConstante.Provider);
      var groupeConnexion = groupeProvider.GetGroupeDicoAndRemove(StringConstante.Connexion);
      var groupeAcces = groupePersistantDico.GetGroupeDicoAndRemove(StringConstante.Acces);
      EnumStructure? modeStructure;
      EnumAcces? typeAcces;
      if (groupeConnexion.Contains(StringConstante.Configuration))
      {
        (modeStructure, typeAcces) =
          ConfigurationHelper.GetConfiguration(groupeConnexion, StringConstante.Configuration);
      }
      else
      {
        typeAcces = groupeConnexion.GetPropriete<EnumAcces>(StringConstante.TypeAcces);
        modeStructure = groupeConnexion.GetPropriete<EnumStructure>(StringConstante.TypeStructure);
      }

      // Entries whose access or structure type is missing or undefined are dropped without an
      // error.
      if (typeAcces.HasValue && Enum.IsDefined(typeof(EnumAcces), typeAcces) && modeStructure.HasValue &&
          Enum.IsDefined(typeof(EnumStructure), modeStructure))
      {
        // Only file-access sources are migrated; other access types are skipped.
        if (typeAcces != EnumAcces.Fichier)
          continue;

        ConfigurationFichier connexion = new(modeStructure.Value, typeAcces.Value);
        connexion.Charger(groupeConnexion, EnumEnregistrerArgs.Tous, false);
        var nomProvider = groupeConnexion.GetProprieteAndRemove(ProjetSerialisation.ProjetNomConnexion, string.Empty);
        SourceLocale provider = new(connexion, nomProvider)
                                {
                                  NomFichierPersistance = groupeProvider.GetProprieteAndRemove(
                                    StringConstante.ProjetCheminFichierSource, string.Empty)
                                };
        // The complement comes from the access subgroup and is marked as loaded, so it is not read
        // again before being saved under the new layout.
        provider.ComplementModele.Charger(groupeAcces, EnumEnregistrerArgs.Tous, false);
        provider.ComplementModele.IsCharged = true;
        listSourceLocales.Add(provider);
        EnregistrerComplementModele(provider, provider.ComplementModele, provider.IsInstanceEnCours());
      }
    }

    ServeurSourcesLocales.SourceLocales = listSourceLocales;
    return EnregistrerServeurLocal();
  }

  private RetourAvecListErreur ChargerServerLocalV2()
  {
    // Runs the migration when the persistence layer reports one is pending; otherwise loads the
    // stored local server directly.
    if (_PersistanceConfiguration.MigrationSourcesLocalesAEffectuer())
      return ChargerServerLocalV2(_PersistanceConfiguration);

    RetourAvecListErreur retourAvecErreur = new();
    var retourLocal = _PersistanceConfiguration.ChargerServeurLocal();
    if (!retourLocal.IsOperationReussie)
      retourAvecErreur.Add(retourLocal);

    ServeurSourcesLocales.Charger(retourLocal.Retour, EnumEnregistrerArgs.Tous, false);
    return retourAvecErreur;
  }

  public RetourAvecListErreur EnregistrerServeurLocal()
  {
    // The whole local server is serialized under its key and written in one step. The returned
    // error list is always empty.
    GroupePersistantDico groupePersistantDico = new(ServeurSourcesLocales.Cle);
    ServeurSourcesLocales.Enregistrer(groupePersistantDico, EnumEnregistrerArgs.Tous);
    _PersistanceConfiguration.EnregistrerServeurLocal(groupePersistantDico);
    return [];
  }
}
