namespace MyETL.Engine.Moteur;

//Alias
using Ressources = MyETL.Kernel.Engine.Ressources.Ressources;

//Namespace
using global::MyException.FW.Classe;
using global::GalroVik.FW.Interface;
using global::MyKernel.BI.BI.Classe;
using global::MyKernel.BI.BI.Interface;
using global::MyKernel.BI.Execution.Classe;
using global::MyKernel.BI.Execution.Interface;
using global::MyKernel.BI.Moteur;
using global::MyKernel.BI.Moteur.Classe;
using global::MyKernel.BI.Moteur.Generateur;
using global::MyKernel.BI.Moteur.MyEnum;
using global::MyKernel.Engine.Moteur;
using global::MyKernel.Engine.Moteur.Helper;
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;

public static partial class GenerateurListeEnregistrementETL
{
  internal static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementSQL(
    Modele                                             modeleSource,
    ConnexionBaseDeDonnee                              connexionBddSource,
    IReadOnlyBaseDeDonnee                              baseDeDonneeSource,
    IReadOnlyList<IFormuleExecutionBI<Champ>>          champUtilisesPourRequete,
    IFiltreGroupeExecution                             filtreSource,
    IFiltreGroupeExecution                             filtreGroupeHaving,
    ConfigurationServeur                               configuration)
  {
    EnumTypeExecution typeExecutionSource = EnumTypeExecution.ETL;
    var preparationSource = new PreparationMoteurSQL(false);
    PreparateurMoteurSQL.PreparerGenererListeEnregistrementSource(preparationSource, modeleSource, modeleSource, champUtilisesPourRequete, filtreSource, filtreGroupeHaving, true, typeExecutionSource);

    RetourAvecErreur<string> resultRequete = GenerateurSQL.GetRequeteSQL(modeleSource, connexionBddSource, baseDeDonneeSource, champUtilisesPourRequete, filtreSource, false, false);
    if (!resultRequete.IsOperationReussie)
    {
      return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(resultRequete);
    }

    TimeSpan timeout = modeleSource.GetTimeOut();
    return MyKernel.Engine.Moteur.GenerateurListeEnregistrementKernel.GenererListeEnregistrementUneRequete(
      preparationSource,
      resultRequete.Retour,
      connexionBddSource,
      baseDeDonneeSource,
      champUtilisesPourRequete,
      null,
      filtreSource,
      filtreGroupeHaving,
      configuration,
      false,
      true,
      true,
      () => false,
      timeout,
      TypeExecutionHelper.IsArreterSelectSiErreur(typeExecutionSource));
  }

#if MODELE_CONSO_DELTA_CAPTURE
  /// <summary>
  /// Builds the consolidated records: one list per prepared source, assembled and calculated into
  /// the destination fields; when isRecupererQuePk is set, only the foreign-key columns are kept.
  /// </summary>
  public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementETLConso(
    Action<string, int, EnumEtatProgression>         raiseOnErreurQualite,
    IdentifiantConnexion                             identifiantConnexion,
    ModeleConso                                      modele,
    IReadOnlyBaseDeDonnee                            baseDeDonnee,
    IFiltreGroupeExecution                           filtreWhere,
    IFiltreGroupeExecution                           filtreHaving,
    ConfigurationServeur                             configuration,
    bool                                             isRecupererQuePk)
  {
    // Materialized with ToList because the preparations are enumerated three times: the failure
    // check, the per-source generation and the list handed to assembly.
    List<RetourAvecErreur<PreparationMoteurSQLConso>> preparation = PreparateurMoteurSQL.PreparerGenererListeEnregistrementConso(modele, null, null, null, null).ToList();

    // Any single failed preparation aborts the whole consolidation before a source is read.
    var erreur = preparation.FirstOrDefault(x => !x.IsOperationReussie);
    if (erreur != null)
    {
      return erreur.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
    }

    // Deferred: no source is queried here; each source runs only when the assembly enumerates this
    // sequence.
    var listeEnregistrementConsoSource = preparation.Select(x => GenererListeEnregistrementConsoSource(
      x.Retour,
      raiseOnErreurQualite,
      identifiantConnexion,
      modele,
      baseDeDonnee,
      filtreWhere,
      filtreHaving,
      configuration));

    var calculateur     = new Calculateur(false, Ressources.EngineCalcul_ErreurChampConso);
    // The index of each field in this list is its column position in the consolidated record,
    // which the foreign-key filter below relies on.
    var listeChampDest  = modele.EnumererChampDest<Champ>().ToEnumerableChampFormule().ToList<IFormuleExecutionBI<Champ>>();
    var listeChampDestCalcul = listeChampDest.Select(x => new ChampCalculateur(x)).ToList();
    var listeEnregistrementConso = GenerateurListeEnregistrementKernel.AssemblerEtCalculerConsolidation(
      listeEnregistrementConsoSource,
      preparation.Select(x => x.Retour).ToList(),
      listeChampDest,
      null,
      listeEnregistrement => calculateur.Calculer(listeEnregistrement, listeChampDestCalcul, raiseOnErreurQualite));

    if (isRecupererQuePk)
    {
      // Keeps the positions of foreign-key fields in destination order; an empty list yields
      // records with zero columns.
      List<int> listeIndexForeignKey = listeChampDest.EnumererAvecIndex().Where(x => x.Element.IsChampForeignKey()).Select(x => x.Index).ToList();
      listeEnregistrementConso = FiltrerListeEnregistrementIndex(listeEnregistrementConso, listeIndexForeignKey);
    }

    return RetourAvecErreurHelper.Create(listeEnregistrementConso);
  }

  /// <summary>
  /// Lazily projects each successful record onto the given column positions, in list order; failed
  /// records pass through unchanged.
  /// </summary>
  private static IEnumerable<RetourAvecListErreur<Enregistrement>> FiltrerListeEnregistrementIndex(IEnumerable<RetourAvecListErreur<Enregistrement>> consoEnregistrement, IReadOnlyList<int> listeIndexFk)
  {
    foreach (var enregistrement in consoEnregistrement)
    {
      if (!enregistrement.IsOperationReussie)
      {
        yield return enregistrement;
        continue;
      }

      // For example, indexes [2, 5] turn a record into a two-column record holding its old columns
      // 2 and 5.
      Enregistrement enregistrementEnAttente = new Enregistrement(listeIndexFk.Count);
      for (int i = 0; i < listeIndexFk.Count; i++)
      {
        var indexFk = listeIndexFk[i];
        enregistrementEnAttente[i] = enregistrement.Retour[indexFk];
      }
      // The projected record replaces the result's content in place, so the caller's result
      // objects are modified rather than copied.
      enregistrement.SetRetour(enregistrementEnAttente);
      yield return enregistrement;
    }
  }

  /// <summary>
  /// Produces one source's records: read straight from the warehouse when the model says so,
  /// otherwise read from a file or database and compared with the warehouse to capture changes.
  /// </summary>
  private static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GenererListeEnregistrementConsoSource(
    PreparationMoteurSQLConso                          preparation,
    Action<string, int, EnumEtatProgression>           raiseOnErreurQualite,
    IdentifiantConnexion                               identifiantConnexion,
    ModeleConso                                        modele,
    IReadOnlyBaseDeDonnee                              baseDeDonnee,
    IFiltreGroupeExecution                             filtreWhere,
    IFiltreGroupeExecution                             filtreHaving,
    ConfigurationServeur                               configuration)
  {
    Modele        modeleSource        = preparation.TableDWpourConso.ModeleSource;

    if (modele.IsRequeterDW(preparation.TableDWpourConso))
    {
      var connexionBaseDeDonnee = modele.GetConnexionBaseDeDonneeParent();
      EnumTypeExecution typeExecution = EnumTypeExecution.None;
      TimeSpan timeout = modele.GetTimeOut();
      // A failed query generation is returned as is, like the failure path taken by the database
      // source branch.
      RetourAvecErreur<string> resultRequeteDW = GenerateurSQL.GetRequeteSQL(modele, preparation.TableDWpourConso);
      if (!resultRequeteDW.IsOperationReussie)
      {
        return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(resultRequeteDW);
      }
      return MyKernel.Engine.Moteur.GenerateurListeEnregistrementKernel.GenererListeEnregistrementUneRequete(
        preparation,
        resultRequeteDW.Retour,
        connexionBaseDeDonnee,
        baseDeDonnee,
        preparation.ChampUtilises,
        null,
        filtreWhere,
        filtreHaving,
        configuration,
        false,
        false,
        true,
        () => Ressources.ErreurETLGenerateurSourceBaseDeDonnee_Load,
        timeout,
        TypeExecutionHelper.IsArreterSelectSiErreur(typeExecution));
    }

    Projet        projet              = modele.GetProjet();
    var connexionBddSource    = modeleSource.GetConnexionBaseDeDonneeParent();
    RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> resultListEnregistrementSource;

    // A source without a database connection is treated as a file model; the cast throws if the
    // model is anything else.
    if (connexionBddSource == null)
    {
      IdentifiantConnexion?   identifiantConnexionSourceFichier = null;
      ModeleFichier           modeleSourceFichier               = (ModeleFichier) modeleSource;
      // The caller's connection identity is passed on only for a local absolute path; relative
      // paths and other access types read with no identity.
      if (modeleSourceFichier.Configuration.AccesFichier is AccesLocal accesLocal && !accesLocal.IsCheminFichierRelatif())
      {
        identifiantConnexionSourceFichier  = identifiantConnexion;
      }

      var resultGestionnaireFichierSource = GestionnaireFichierSource.Creer(projet, modeleSourceFichier);
      if (!resultGestionnaireFichierSource.IsOperationReussie)
      {
        return resultGestionnaireFichierSource.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
      }

      resultListEnregistrementSource = GenerateurListeEnregistrementSourceLocale.GenererListeEnregistrementSourceLocale(
        modeleSourceFichier,
        identifiantConnexionSourceFichier,
        preparation.ChampUtilises,
        modeleSource.FiltreWhere,
        modeleSource.FiltreHaving,
        false,
        resultGestionnaireFichierSource.Retour,
        configuration,
        false,
        () => Ressources.ErreurETLGenerateurSourceBaseDeDonnee_Load);
    }
    else
    {
      var baseDeDonneeSource = connexionBddSource.GetPremiereBaseDeDonnees;

      // Runs before the SQL is generated so the database name is resolved into the filters and
      // destination fields used by the query.
      RecuperateurValeursNomBaseDeDonneeUtilisationHelper.RecupererValeursNomBaseDeDonnee(baseDeDonneeSource.Nom, modeleSource.FiltreWhere, modeleSource.FiltreHaving, modeleSource.GetChampDestinationPourCreerDW());

      resultListEnregistrementSource = GenererListeEnregistrementSQL(
        modeleSource,
        connexionBddSource,
        baseDeDonneeSource,
        preparation.ChampUtilises,
        modeleSource.FiltreWhere,
        modeleSource.FiltreHaving,
        configuration);
    }

    // A failed source read is returned as is, before any delta table is created in the warehouse.
    if (!resultListEnregistrementSource.IsOperationReussie)
    {
      return resultListEnregistrementSource;
    }

    // The delta-capture table must exist before comparing; a creation failure is returned in place
    // of the records.
    CalculationPipeline deltaCapture   = new CalculationPipeline(projet, projet.GetDatawarehouse(), modeleSource.GetChampDestinationPourCreerDW());
    var                 resultDelta    = deltaCapture.CreerTableDeltaCapture();
    if (!resultDelta.IsOperationReussie)
    {
      return resultDelta.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
    }

    return RetourAvecErreurHelper.Create(deltaCapture.ComparerEnregistrementSourceEntrepot(raiseOnErreurQualite, resultListEnregistrementSource.Retour));
  }
#endif
}
