/*
 * Runs one ETL load inside an in-memory project. A caller sets the jeton, then initialises the run
 * (configuration, persistence, extensions, an empty project). It then adds folders, connections,
 * drives and models, and turns chosen model identifiers into jobs. A launch runs on a long-running
 * task: it notifies the start, links each job to the jobs whose models feed its TableDW sources,
 * sorts the jobs by model rank, and loads them one by one or through a bounded task manager.
 * Shared counters and folded job states feed the progress callbacks; the end callback and the
 * persistence disconnect follow the load. Pause, resume and cancel act only on jobs whose model
 * has BlocageModelesParallele set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Interface;
using MyKernel.BI.Service.Persistance;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyETL.Engine.Processus;

/// <summary>
/// Holds the state of a single run between InitialiserETL and the end of the launch; every callback
/// carries GetIdEtl, _programId and _schedulesId so the receiver can tell runs apart.
/// </summary>
public sealed class ETL : IETLSimple
{
    /// <summary>
    /// Jobs of the current run, appended by PreparerETL and cleared by InitialiserETL; the folded
    /// run state, the task list and every progress count are computed over this list in its
    /// preparation order.
    /// </summary>
    private readonly List<EtlJob> _modeles = new();
    /// <summary>
    /// Bound on concurrent tasks handed to the task manager when parallelisation is Task; it is
    /// fixed at construction and ignored by the sequential path.
    /// </summary>
    private readonly int _nbThreadsPourETL;
    /// <summary>
    /// Shared value resolver set by InitialiserETL; every job's filters, calculated fields, range
    /// models and correspondence tables are generated or bound into this one instance.
    /// </summary>
    private RecuperateurValeurs _recuperateur;
    private EnumParallelisation _parallelisation;
    private ConfigurationMySystemLocal _configuration;
    private DateTime? _schedulesStartDateTime;
    private string _launcherId;
    private string _launcherName;
    private string _launcherMachine;
    private string _schedulesName;
    private string _versionClient;
    private string _programId;
    private string _programName;
    private string _schedulesId;
    private DateTime _dateLancement;
    /// <summary>
    /// Incremented when a job starts loading and decremented again, with _nbModelesTermines
    /// incremented, once its initialisation returns; both counts go out with every
    /// CallBack_EtatETL.
    /// </summary>
    private int _nbModelesEnCours;
    private int _nbModelesTermines;
    /// <summary>
    /// PasLanced after InitialiserETL, EnCours once NotifierDebutEtl or ReprendreETL runs, EnPause
    /// after PauseETL and the enum default after TerminerEtl; ExecuterEtl reads it to tell a first
    /// launch from a re-entry.
    /// </summary>
    private EnumEtatTraitement _etatTraitement = EnumEtatTraitement.PasLanced;
    /// <summary>
    /// Set by NotifierDebutEtl and cleared by InitialiserETL; AnnulerETL chooses its returned
    /// result from it.
    /// </summary>
    private bool _isLance;
    /// <summary>
    /// Last run-level state sent to the callback; NotifierEtatEtl compares against it so an
    /// unchanged folded state is not sent twice.
    /// </summary>
    private EnumEtatProgression _etatProgression;
    /// <summary>
    /// Created by InitialiserETL and used for the CSV and error logs; Desabonner disposes it and
    /// TerminerLancement disconnects it, and both skip when it is null.
    /// </summary>
    private PersistanceMySystemClientProgramation _persistance;
    /// <summary>
    /// When non-empty, each error log is written a second time to this path after the default
    /// location.
    /// </summary>
    private string _cheminLogErreurSecondaire;
    internal bool CreerTablesAVide;
    private int _idEtl;
    private int _nbLigneALire;
    private Projet _projet;
    private Jeton _jeton;
    private readonly IServiceETLCallBack _callBack;
    private IdentifiantConnexion _identifiantConnexion;
    private string _dossierDestinationServeur;
    private bool _isSimulation;
    private List<ExtensionDTO> _extensions;

    /// <summary>
    /// Constructeur
    /// </summary>
    public ETL(IServiceETLCallBack callBack, int nbThreadsPourETL)
    {
        _nbThreadsPourETL = nbThreadsPourETL;
        _callBack = callBack;
    }

    private readonly static object _verrou = new();

    /// <summary>
    /// Finaliseur.
    /// </summary>
    ~ETL()
    {
        //Si le processus est supprimé du cache, il doit libérer son abonnement avec persistance sinon elle consommera le thread maximum possible avec persistance.
        Desabonner();
    }

    internal int GetIdEtl() => _idEtl;

    private void SetIdEtl(int idEtl) => _idEtl = idEtl;

    internal int GetNbLigneALire() => _nbLigneALire;

    private void SetNbLigneALire(int nbLigneALire) => _nbLigneALire = nbLigneALire;

    internal Projet GetProjet() => _projet;

    private void SetProjet(Projet projet) => _projet = projet;

    internal Jeton GetJeton() => _jeton;

    private void SetJeton(Jeton jeton) => _jeton = jeton;

    internal IServiceETLCallBack GetCallBack() => _callBack;

    internal IdentifiantConnexion GetIdentifiantConnexion() => _identifiantConnexion;

    private void SetIdentifiantConnexion(IdentifiantConnexion identifiantConnexion) => _identifiantConnexion = identifiantConnexion;

    internal string GetDossierDestinationServeur() => _dossierDestinationServeur;

    private void SetDossierDestinationServeur(string dossierDestinationServeur) => _dossierDestinationServeur = dossierDestinationServeur;

    /// <summary>
    /// Reads the flag given to InitialiserETL, so it needs the project that InitialiserETL creates;
    /// before that GetProjet returns null and the call throws.
    /// </summary>
    internal bool IsCsvBom() => GetProjet().IsCSVBOM;

    internal ConfigurationMySystemLocal GetConfiguration() => _configuration;

    internal string GetProgramId() => _programId;

    internal string GetSchedulesId() => _schedulesId;

    internal bool GetIsSimulation() => _isSimulation;

    private void SetIsSimulation(bool isSimulation) => _isSimulation = isSimulation;

    internal List<ExtensionDTO> GetExtensions() => _extensions;

    private void SetExtensions(List<ExtensionDTO> extensions) => _extensions = extensions;

    /// <summary>
    /// Prepares and loads one job. It generates the formulas of the where and having filters, the
    /// calculated destination fields and, in update modes, the ETL filter, and binds the
    /// correspondence tables into the shared resolver. A consolidation model also prepares each
    /// source model it does not query from the datawarehouse. Then the parent connection is cloned
    /// and the job is initialised synchronously. Exceptions are not caught here and end the
    /// caller's loop.
    /// </summary>
    private void LancerModele(EtlJob job)
    {
        // A job that already reached Termine is skipped, so launching again never reloads a
        // model that finished loading.
        if (job.GetEtatExecution() == EnumEtatProgression.Termine)
            return;

        _nbModelesEnCours++;

        var stopwatchModele = Stopwatch.StartNew();
        job.ChangerEtat(EnumEtatProgression.EnCours, null);
        ConnexionBaseDeDonnee datawarehouse = GetProjet().GetDatawarehouse();
        // With no schedule start given to InitialiserETL, the first job loaded copies the launch
        // date here and later jobs keep it; for example a null start and a launch at 10:00 give
        // every CSV log row a start of 10:00.
        if (_schedulesStartDateTime == null)
            _schedulesStartDateTime = _dateLancement;

        var columns = job.GetModele().GetChampDestinationPourCreerDW();
        // A fresh root group per job receives the model's where conditions, so one job's
        // conditions never carry over into another job's filter.
        var whereFilter = new FiltreGroupe("⌂", null);

        job.GetModele().RemplirFiltreWherePourSelect(whereFilter, null, null, true, false);
        var havingFilter = job.GetModele().FiltreHaving;

        //Filtre de l'ETL :
        var identifiantChamp = new ContainerGenerateurIdentifiantChamp(job.GetModele());
        //#52579 VALIDATION ETL AVEC FILTRE SAISIE MANUELLE (NIVEAU 1) - Filtre de l'ETL
        if (job.GetModele().ConfigurationETL.ModeInsertion.Valeur.ModeInsertion.IsIn(new[] { EnumModeInsertion.MiseAJourLigneInsertion, EnumModeInsertion.InsertUpdate }))
        {
            Filtre z = job.GetModele().ConfigurationETL.ModeInsertion.Valeur.FiltreETL;
            if (!string.IsNullOrEmpty((z.TexteFormuleTelbeZa).TexteOrigine))
            {
                z.IsActif = true;
                ExecutionHelper.GenererFormuleFiltre(z, identifiantChamp, job.GetModele(), _recuperateur, true, true, EnumTypeExecution.ETL);
            }
        }

        ConnexionBaseDeDonnee cbd = job.GetModele().GetConnexionBaseDeDonneeModele(EnumTypeExecution.ETL);
        // SQL translation is allowed only when the model has an ETL connection that translates
        // functions; with a null connection every formula below is generated without SQL
        // translation.
        bool isSqlPossbile = cbd != null && cbd.IsTraductionFonctionSQL;
        ExecutionHelper.GenererFormuleFiltreGroupe(whereFilter, identifiantChamp, job.GetModele(), _recuperateur, true, isSqlPossbile, EnumTypeExecution.ETL);
        if (havingFilter != null)
            ExecutionHelper.GenererFormuleFiltreGroupe(havingFilter, identifiantChamp, job.GetModele(), _recuperateur, true, isSqlPossbile, EnumTypeExecution.ETL);

        foreach (Champ ch in columns) {
            ExecutionHelper.GenererFormulesChampsCalculed(ch, true, true, false, _recuperateur, isSqlPossbile, EnumTypeExecution.ETL);
        }

        // Binding runs after all formulas exist, so the correspondence tables used by the where
        // filter, the having filter and the destination fields are all registered in the resolver
        // before loading.
        RecuperateurValeursTablesDeCorrespondancesUtilisationHelper.AffecterTableDeCorrespondances(_recuperateur, whereFilter, havingFilter, columns);

        // For a consolidation model, each TableDW that is not queried from the datawarehouse has
        // its source model prepared the same way, with its own field identifiers and its own SQL
        // flag; tables queried from the datawarehouse are skipped.
        if (job.GetModele().GetTypeModele() == EnumTypeModele.Conso) {
            foreach (TableDW t in job.GetModele().Tables.OfType<TableDW>()) {
                if (!((ModeleConso)job.GetModele()).IsRequeterDW(t)) {
                    var tColumns = t.ModeleSource.GetChampDestinationPourCreerDW();
                    var tWhereFilter = new FiltreGroupe("⌂", null);

                    t.ModeleSource.RemplirFiltreWherePourSelect(tWhereFilter, null, null, true, false);
                    var tHavingFilter = t.ModeleSource.FiltreHaving;

                    bool tIsSqlPossbile = t.ModeleSource.IsTraductionSQLPossible(EnumTypeExecution.ETL);
                    // The outer model's identifier container is no longer needed once its formulas
                    // were generated, so the variable is reused for each source model.
                    identifiantChamp = new ContainerGenerateurIdentifiantChamp(t.ModeleSource);
                    ExecutionHelper.GenererFormuleFiltreGroupe(tWhereFilter, identifiantChamp, t.ModeleSource, _recuperateur, true, tIsSqlPossbile, EnumTypeExecution.ETL);
                    if (tHavingFilter != null)
                        ExecutionHelper.GenererFormuleFiltreGroupe(tHavingFilter, identifiantChamp, t.ModeleSource, _recuperateur, true, tIsSqlPossbile, EnumTypeExecution.ETL);

                    foreach (Champ tch in tColumns) {
                        ExecutionHelper.GenererFormulesChampsCalculed(tch, true, true, false, _recuperateur, tIsSqlPossbile, EnumTypeExecution.ETL);
                    }

                    RecuperateurValeursTablesDeCorrespondancesUtilisationHelper.AffecterTableDeCorrespondances(_recuperateur, tWhereFilter, tHavingFilter, tColumns);
                }
            }
        }

        #region Requeteur sur modèle
        var stopwatch = Stopwatch.StartNew();
        var connexionParent = job.GetModele().GetConnexionBaseParent();
        // Only database connections get a clone built for this job; other connection kinds and a
        // null parent are passed to the job as they are.
        if (connexionParent is { IsConnexionDatabase: true })
        {
            connexionParent = ((ConnexionBaseDeDonnee)connexionParent).GetConnexionClonedPourRequeteETL(job.GetModele());
        }
        stopwatch.Stop(); EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performances, stopwatch, () => "SelectFirstColumnTest : CloneConnexionForEtl");
        // The job's asynchronous initialisation is awaited on this thread, so the chronometer and
        // counters below change only after the load returns; with no datawarehouse the job is not
        // initialised but is still counted as finished.
        AsyncHelper.CallAndWait(async () =>
            {
                if (datawarehouse != null)
                    await job.Initialiser(datawarehouse, connexionParent);
            });
        stopwatchModele.Stop(); EnumLogHelper.Ecrire(EnumJournalDiagnostic.Performances, stopwatchModele, () => "SelectFirstColumnTest : Initialisation ModeleETL(await x.Initialiser + var connexionParent)");
        job.GetChronometre().Stop();
        _nbModelesEnCours--; _nbModelesTermines++;
        #endregion
    }

    /// <summary>
    /// Lance le traitement de l'ETL
    /// </summary>
    /// <param name="idETL">idETL</param>
    public Task<RetourAvecErreur> LancerETLAsync(int idETL)
    {
        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.MethodeName, () => $"LancerETLAsync({idETL})");
            return Task<RetourAvecErreur>.Factory.StartNew(() => ExecuterEtl(),
                TaskCreationOptions.LongRunning).ContinueWith(t => TerminerLancement(t.Result.IsOperationReussie));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return Task.Factory.StartNew(() => new RetourAvecErreur(ex, true));
        }
    }

    /// <summary>
    /// Méthode à appeler au début du thread dédié long running de lancer du modele.
    /// </summary>
    private RetourAvecErreur ExecuterEtl()
    {
        try
        {
            _dateLancement = DateTime.Now;
            // Re-entry while a load is running only releases the jobs still waiting (state
            // EnPause) and returns at once; dependency building, notification and scheduling below
            // are skipped, so they run once per load.
            if (_etatTraitement == EnumEtatTraitement.EnCours)
            {
                foreach (var aLancerModele in _modeles.Where(x => x.GetEtatExecution() == EnumEtatProgression.EnPause))
                {
                    aLancerModele.PauseOuReprise(true);
                }
                return RetourAvecErreur.OperationReussie;
            }

            NotifierDebutEtl();

            // Builds the job graph. A TableDW whose source model belongs to a job of this run
            // makes that job a predecessor. Otherwise, for a consolidation table not queried from
            // the datawarehouse, the jobs feeding the source model's own TableDW become
            // predecessors. Example: C reads a table of B, B is not in the run, and B reads from
            // A, which is; C then waits for A. Contains checks keep each predecessor listed once.
            foreach (var job in _modeles)
            {
                foreach (TableDW table in job.GetModele().Tables.OfType<TableDW>())
                {
                    var dependance = _modeles.FirstOrDefault(x => x.GetModele() == table.ModeleSource);
                    if (dependance != null && !job.GetPrecedents().Contains(dependance))
                    {
                        job.GetPrecedents().Add(dependance);
                    }
                    else if (job.GetModele().GetTypeModele() == EnumTypeModele.Conso && !((ModeleConso)job.GetModele()).IsRequeterDW(table))
                    {
                        foreach (TableDW tableSource in table.ModeleSource.Tables.OfType<TableDW>())
                        {
                            var dependanceSource = _modeles.FirstOrDefault(x => x.GetModele() == tableSource.ModeleSource);
                            if (dependanceSource != null && !job.GetPrecedents().Contains(dependanceSource))
                                job.GetPrecedents().Add(dependanceSource);
                        }
                    }
                }

                // A quality field checked against a range needs the range model ready before any
                // job runs: its formulas are generated and its correspondence tables and variables
                // bound into the shared resolver; an identifier that finds no model is ignored.
                foreach (IChampQualite champQualite in job.GetModele().EnumererChampQualites)
                {
                    if (champQualite.QualiteIsDansPlage)
                    {
                        var modelePlage = GetProjet().GetModeleByIdentifiant(champQualite.QualitePlageModeleId);
                        if (modelePlage != null)
                        {
                            ExecutionHelper.GenererFormuleChampsDestinationEtFiltre(modelePlage);
                            RecuperateurValeursTablesDeCorrespondancesUtilisationHelper.AffecterTableDeCorrespondances(_recuperateur, modelePlage.FiltreWhere, modelePlage.FiltreHaving, modelePlage.GetChampDestinationPourCreerDW());
                            RecuperateurValeursVariablesUtilisationHelper.AffecterValeursVariables(_recuperateur, modelePlage.FiltreWhere, modelePlage.FiltreHaving, modelePlage.GetChampDestinationPourCreerDW());
                        }
                    }
                }
            }

            // The rank calculator sees the models of every job, and the comparer orders two jobs
            // by what its DefinitionBToanB returns for their models; both execution paths use this
            // order.
            var calculateurRangModele = new CalculateurRangModele(_modeles.Select(x => x.GetModele()));

            //Trie
            Comparer<EtlJob> modelecomparer = Comparer<EtlJob>.Create((x, y) => calculateurRangModele.DefinitionBToanB(x.GetModele(), y.GetModele()));
            // Parallelisation Sequentiel runs models one after another on this thread; Task hands them
            // to a task manager bounded by _nbThreadsPourETL. Any other value throws and is
            // returned to the caller as an error.
            bool resultat;
            switch (_parallelisation)
            {
                case EnumParallelisation.Sequentiel:
                    resultat = LancerModelesSequentiel(modelecomparer);
                    break;
                case EnumParallelisation.Task:
                    resultat = LancerModelesParallele(modelecomparer);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The message is empty in both cases; only the boolean tells whether every job ended
            // in Termine.
            return new RetourAvecErreur(resultat, string.Empty);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Sends the end notification first, then disconnects persistence when present; the returned
    /// value is success whatever resultat was.
    /// </summary>
    private RetourAvecErreur TerminerLancement(bool resultat)
    {
        TerminerEtl(resultat);

        ((PersistanceMySystemClientLecture)_persistance)?.Deconnecter();

        return RetourAvecErreur.OperationReussie;
    }

    /// <inheritdoc />
    public RetourAvecErreur LancerMiseAJourIndex(int idETL)
    {
        try
        {
            NotifierDebutEtl();
            var cbdDW = GetProjet().GetDatawarehouse();
            _modeles.First().RecreerIndex(cbdDW);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    private bool LancerModelesSequentiel(IComparer<EtlJob> comparer)
    {
        // Sorting a copy leaves _modeles in its preparation order, which the state folding and
        // IsOperationEnCours keep using.
        var modelesTries = _modeles.ToList();
        modelesTries.Sort(comparer);
        // A job that throws stops the loop, so later jobs in the sorted order are not loaded and
        // the exception reaches ExecuterEtl's catch.
        foreach (var job in modelesTries)
            LancerModele(job);
        // Success only if every job, not only the sorted ones, ended in Termine.
        return _modeles.All(y => y.GetEtatExecution() == EnumEtatProgression.Termine);
    }

    private bool LancerModelesParallele(IComparer<EtlJob> comparer)
    {
        // The task manager receives every job, the rank comparer, the per-job callback and the
        // thread bound; GetTravaux returns the tasks that are waited on below.
        var gt = new GestionnaireTache<EtlJob>(_modeles, comparer, LancerModeleTache, _nbThreadsPourETL);
        gt.Lancer();
        var travaux = gt.GetTravaux();
        try
        {
            // When any task faults, WaitAll throws; each faulted task's exception is logged and
            // its job marked TermineAvecErreur. This assumes the task array is in the same order as
            // _modeles.
            Task.WaitAll(travaux);
            return _modeles.All(y => y.GetEtatExecution() == EnumEtatProgression.Termine);
        }
        catch (Exception)
        {
            // Jobs whose task did not fault keep the state they reached, yet the method still
            // returns false once any task faulted.
            for (int i = 0; i < travaux.Length; i++)
            {
                if (!travaux[i].IsFaulted) continue;
                if (travaux[i].Exception != null)
                   Journal.EcrireException(travaux[i].Exception);
                _modeles[i].ChangerEtat(EnumEtatProgression.TermineAvecErreur);
            }
        }

        return false;
    }

    /// <summary>
    /// Must run before InitialiserETL, which reads the jeton's project name and client version.
    /// </summary>
    public void Initialiser(Jeton jeton)
    {
        SetJeton(jeton);
    }

    /// <summary>
    /// Retourne le numéro de version du service sous la forme X.Y.Z.W
    /// </summary>
    public string GetVersion()
    {
        return Editeur.VersionComplete;
    }

    /// <summary>
    /// Subscription needs no work in this class, so both subscription methods report success at
    /// once.
    /// </summary>
    public RetourAvecErreur AbonnerService()
    {
        return RetourAvecErreur.OperationReussie;
    }

    public async Task<RetourAvecErreur> AbonnerEcouteur()
    {
        return await Task.FromResult(RetourAvecErreur.OperationReussie);
    }

    /// <summary>
    /// Also called from the finaliser, so the persistence subscription is released when the
    /// instance is collected; it does nothing when InitialiserETL never created one.
    /// </summary>
    public void Desabonner()
    {
        ((PersistanceMySystemClientLecture)_persistance)?.Dispose();
    }

    public void SupprimerSession()
    {
    }

    /// <summary>
    /// Initialise l'ETL
    /// </summary>
    public RetourAvecErreur<int> InitialiserETL(int idETL, RecuperateurValeurs recuperateur,
        EnumParallelisation parallelisation, string nomConfiguration, GroupePersistantBinaire gpConfiguration,
        string launcherId, string launcherName, string launcherMachine, string programId,
        string programName, string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire,
        EnumProduit produit, bool isAvecBOM, bool isSimulation, int nbLigneALire, GroupePersistantBinaire? gpIdentifiantConnexion, 
        bool isCreerTablesAVide, string dossierDestinationServeur)
    {
        if (_configuration == null)
        {
            _configuration = new ConfigurationMySystemLocal(string.Empty, EnumProduit.Data);
            EnregistrableHelper.Charger(_configuration, gpConfiguration, EnumEnregistrerArgs.SansCache, false);
        }

        CreerTablesAVide = isCreerTablesAVide;
        ConfigurationMySystemBase cmsS = _configuration;
        //Récupérer le configuration serveur si elle existe
        if (ControleurServeurSecondaire.ServeurPrincipal != null)
        {
            cmsS = Cloneur.Cloner(ControleurServeurSecondaire.ServeurPrincipal);
            // Persistence towards the principal server gets a new Data jeton built from the
            // project name, while the local branch reuses the caller's jeton as it is.
            var j = new Jeton(GetJeton().NomProjet, EnumProduit.Data);
            _persistance = new PersistanceMySystemClientProgramation(new ServicePersistanceCallBackBouchon(false), cmsS, j, true);
        }
        else
        {
            _persistance = new PersistanceMySystemClientProgramation(new ServicePersistanceCallBackBouchon(false), _configuration, GetJeton(), true);
        }

        EnumLogHelper.Ecrire(EnumJournalDiagnostic.MethodeName, () => $"InitialiserETL({idETL})");

        SetIdEtl(idETL);
        _recuperateur = recuperateur;
        _parallelisation = parallelisation;
        _launcherId = launcherId;
        _launcherName = launcherName;
        _launcherMachine = launcherMachine;
        _programId = programId;
        _programName = programName;
        _schedulesId = schedulesId;
        _schedulesName = schedulesName;
        _schedulesStartDateTime = schedulesStartDateTime;
        _cheminLogErreurSecondaire = cheminLogErreurSecondaire;
        _versionClient = GetJeton().VersionCompleteClient;
        SetIsSimulation(isSimulation);
        SetNbLigneALire(nbLigneALire);
        _etatTraitement = EnumEtatTraitement.PasLanced;
        _isLance = false;

        #region Fonctionnel
        // Clearing the jobs and replacing the project means every folder, connection, drive and
        // model has to be added again after each initialisation, before PreparerETL.
        _modeles.Clear();
        SetProjet(new Projet(produit)
        {
            IsCSVBOM = isAvecBOM
        });
        SetIdentifiantConnexion(new IdentifiantConnexion());
        // With no identifier group supplied, an empty group is loaded instead, so the connection
        // identifier object always exists.
        EnregistrableHelper.Charger(GetIdentifiantConnexion(), gpIdentifiantConnexion ?? GroupePersistantBinaire.Empty, EnumEnregistrerArgs.SansCache, false);
        SetDossierDestinationServeur(dossierDestinationServeur);
        #endregion

        // The using declaration disposes the authentication client at method exit, on the early
        // error returns as well.
        using var sa = new ServiceAuthentificationClient(cmsS, EnumProduit.Data);
        var retour = sa.Initialiser(true);
        if (retour.Resultat == MyException.FW.Classe.EnumRetour.Echec)
            return new RetourAvecErreur<int>(retour.ToRetourAvecErreur());

        var re = sa.GetExtensions(GetJeton().NomProjet);
        if (!re.TryGetRetour(out var li))
            return re.ToRetour<int>()!;

        SetExtensions(li);

        return RetourAvecErreurHelper.Create(idETL);
    }

    /// <inheritdoc />
    public RetourAvecErreur AjouterDossier(GroupePersistantBinaire gDossier, string idParent)
    {
        var dossier = new Dossier();
        EnregistrableHelper.Charger(dossier, gDossier, EnumEnregistrerArgs.SansCache, false);
        AjouterAuParent(dossier, idParent);
        return RetourAvecErreur.OperationReussie;
    }

    /// <inheritdoc />
    public RetourAvecErreur AjouterConnexion(GroupePersistantBinaire gConnexion, string idParent)
    {
        // Web service and database connections are both stored as folders in the project tree, so
        // models added later can name them as parent.
        var connexion = new ConnexionBaseDeDonnee();
        EnregistrableHelper.Charger(connexion, gConnexion, EnumEnregistrerArgs.SansCache, false);
        AjouterAuParent((Dossier)connexion, idParent);
        return RetourAvecErreur.OperationReussie;
    }

    /// <inheritdoc />
    public RetourAvecErreur AjouterConnexionWebService(GroupePersistantBinaire gConnexion, string idParent)
    {
        var connexion = new ConnexionWebService();
        EnregistrableHelper.Charger(connexion, gConnexion, EnumEnregistrerArgs.SansCache, false);
        AjouterAuParent((Dossier)connexion, idParent);
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Resolves the parent by identifier inside the project; an empty identifier, an unknown one or
    /// one that names something other than a Dossier puts the item at the project root with the
    /// project as its parent. Example: "" or an id that names a model both attach to the root.
    /// </summary>
    private void AjouterAuParent(Dossier x, string y)
    {
        Dossier? dossierParent = null;
        if (!string.IsNullOrEmpty(y)) {
            dossierParent = GetProjet().GetByIdentifiant(y) as Dossier;
        }

        if (dossierParent != null) {
            dossierParent.Liste.Add(x);
            x.Parent = dossierParent;
        }
        else {
            GetProjet().Liste.Add(x);
            x.Parent = GetProjet();
        }
    }

    /// <inheritdoc />
    public RetourAvecErreur AjouterModele(int idETL, string nom, GroupePersistantBinaire gModele, string idModele,
        string idConnexion)
    {
        // The model's binary group goes through its dictionary form and back before loading, and
        // is placed under the connection named by idConnexion when that folder is found.
        var m = Dossier.CreerEtChargerModele(gModele.ToGroupePersistantDico().ToGroupePersistantBinaire(), nom, null, false, EnumEnregistrerArgs.SansCache);

        var dossierParent = GetProjet().GetByIdentifiant(idConnexion) as Dossier;
        if (dossierParent != null)
        {
            dossierParent.Liste.Add(m);
        }
        else
        {
            GetProjet().Liste.Add(m);
        }

        // Parent is the connection folder that was found, or null when the model went to the
        // project root.
        m.Parent = dossierParent;

        //Les liaisons de type liaison Non Modifier par l'utilisateur et disparu des modèles de type DW et il faut le restaurer
        //#53582 Lien entre sources de type TableDW pour ETL
        var cbdParent = m.GetConnexionBaseDeDonneeParent();
        // For a model under a datawarehouse connection, each TableDW is linked again to its source
        // model found by identifier, so source models must already be in the project when this
        // model is added.
        if (dossierParent != null && cbdParent is { IsDatawarehouse: true })
        {
            foreach (var t in m.Tables.OfType<TableDW>())
            {
                var st = GetProjet().GetModeleByIdentifiant(t.IdModele);
                t.SetLienModeleSource(st);
            }
        }

        return RetourAvecErreur.OperationReussie;
    }
    
    /// <summary>
    /// The drive is loaded and appended to the project's drive list; it takes no parent in the
    /// folder tree.
    /// </summary>
    public RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire gOneDrive)
    {
        var drive = new Drive();
        EnregistrableHelper.Charger(drive, gOneDrive, EnumEnregistrerArgs.SansCache, false);
        GetProjet().Drives.Add(drive);
        return RetourAvecErreur.OperationReussie;
    }

    /// <inheritdoc />
    public RetourAvecErreur<List<JetonEtatTraitement>> PreparerETL(IEnumerable<string> idModeleETL)
    {
        foreach (var id in idModeleETL)
        {
            var modele = GetProjet().GetModeleByIdentifiant(id)!;
            var l = new EtlJob(this, modele);
            _modeles.Add(l);
        }

        return RetourAvecErreurHelper.Create(new List<JetonEtatTraitement>());
    }
    
    /// <inheritdoc />
    public Task<RetourAvecErreur> PauseETL(int idETL)
    {
        // Only jobs whose model sets BlocageModelesParallele are paused; others keep running, and
        // the returned task only carries the result already decided here.
        try
        {
            _etatTraitement = EnumEtatTraitement.EnPause;
            foreach (var job in _modeles.Where(x => x.GetModele().BlocageModelesParallele))
            {
                job.PauseOuReprise(false);
            }
            return Task.Factory.StartNew(()=>RetourAvecErreur.OperationReussie);

        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return Task.Factory.StartNew(() => new RetourAvecErreur(ex, true));
        }
    }

    /// <inheritdoc />
    public Task<RetourAvecErreur> ReprendreETL(int idETL)
    {
        // Setting EnCours makes a later ExecuterEtl take its re-entry branch, which restarts the
        // jobs still in EnPause.
        try
        {
            _etatTraitement = EnumEtatTraitement.EnCours;
            foreach (var job in _modeles.Where(x => x.GetModele().BlocageModelesParallele))
            {
                job.PauseOuReprise(true);
            }
            return Task.Factory.StartNew(() => RetourAvecErreur.OperationReussie);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return Task.Factory.StartNew(() => new RetourAvecErreur(ex, true));
        }
    }

    /// <inheritdoc />
    public Task<RetourAvecErreur> AnnulerETL(int idETL)
    {
        // Cancels only jobs whose model sets BlocageModelesParallele. Before a launch the result
        // is built from true and an empty message; after a launch it is the standard success.
        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.MethodeName, () => $"AnnulerETL({idETL})");
            foreach (var job in _modeles.Where(x => x.GetModele().BlocageModelesParallele))
            {
                job.Annuler();
            }

            if (!_isLance)
            {
                return Task.Factory.StartNew(() => new RetourAvecErreur(true, string.Empty));
            }

            return Task.Factory.StartNew(() => RetourAvecErreur.OperationReussie);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return Task.Factory.StartNew(() => new RetourAvecErreur(ex, true));
        }
    }

    /// <summary>
    /// Appends the parameter to the translated greeting, with no separator added.
    /// </summary>
    public string Hello(string parametre)
    {
        return MyI18n.Sentences.DisplayHello + parametre;
    }

    public RetourAvecErreur Fermer()
    {
        return RetourAvecErreur.OperationReussie;
    }

    /// <inheritdoc />
    public RetourAvecErreur<OperationsEnCours> IsOperationEnCours()
    {
        var temp = new List<TacheEnCours>();
        foreach (var x in _modeles)
        {
            temp.Add(new TacheEnCours(GetJeton(), _schedulesId, x.GetModele().NomComplet, _dateLancement, EnumTypeTache.Modele, x.GetEtatExecution(), GetIdEtl(), x.GetModele().Identifiant, _programId));
        }

        return (RetourAvecErreur<OperationsEnCours>)new OperationsEnCours(string.Empty, temp);
    }

    /// <summary>
    /// Writes one CSV log row per model, and nothing in simulation. Missing chronometer bounds are
    /// replaced by the current time and a missing schedule start by DateTime.MinValue. Any
    /// exception is logged and swallowed, so a log failure never fails the model's load.
    /// </summary>
    internal void EcrireLogEtlCsv(Modele modele, CompteurContainer res, Chronometre chrono, string message, EnumEtatProgression etat)
    {
        if (GetIsSimulation())
            return;
        try
        {
            var tv = message;
            var nv = modele.NomComplet;
            var tm = modele.GetTypeModele().GetLibelle();
            var mi = modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion.GetLibelle();
            var ln = res.sp();
            var or = res.sr();
            var on = res.sq();
            var im = res.ss();
            var un = res.st();
            // Counts the destination fields of the whole field tree except those marked as not
            // importable into a datawarehouse; for example five fields with two marked give 4
            // minus 1, that is three.
            var cn = ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>().Count(champ =>
                //Les champs sans représentation valide pour les modèles de type DW ne sont pas des erreurs
                !champ.IsOptionActive(EnumOptionChampsDonnees.DonneesNonImportableDansDW));
            var de = chrono.Debut ?? DateTime.Now;
            var da = chrono.Fin ?? DateTime.Now;
            var dee = chrono.Duree;
            var ice = etat.IsErreur();
            var ido = etat.IsProbleme();
            var dp = _dateLancement;

            #region Remplissage Log ETL

            var logEtlCsv = new LogETLCSV(tv, nv, tm, mi, ln, or, on, im, un, cn, de, da, dee, ice, ido, dp,
                Editeur.GetLibelle(GetJeton().Produit),
                _launcherId, _launcherName, _programId, _programName,
                _schedulesId, _schedulesName, _schedulesStartDateTime ?? DateTime.MinValue, _versionClient);

            #endregion Remplissage Log ETL

            _persistance?.EcrireLogETLCSV(logEtlCsv, IsCsvBom());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, Sentences.LogError);
        }
    }
    
    /// <summary>
    /// Enregistre les logs d'erreur du modele
    /// </summary>
    internal void EcrireLogErreur(LogDetailErreur logs)
    {
        // Error rows are skipped in simulation; otherwise they go to the default location, then
        // again to the secondary path when one was given.
        if (GetIsSimulation())
            return;

        _persistance?.EcrireLogETLErrorCSV(logs, IsCsvBom(), null);
        if (!string.IsNullOrEmpty(_cheminLogErreurSecondaire))
            _persistance?.EcrireLogETLErrorCSV(logs, IsCsvBom(), _cheminLogErreurSecondaire);
    }

    /// <summary>
    /// State and launch flag are set before logging, so the launch message shows EnCours; a
    /// callback failure is logged and swallowed, so the load still runs.
    /// </summary>
    private void NotifierDebutEtl()
    {
        try
        {
            _etatTraitement = EnumEtatTraitement.EnCours;
            _isLance = true;
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.MethodeName, GetMessageLancement);
            GetCallBack().CallBack_LancerETL(GetIdEtl(), _programId, GetJeton(), _schedulesId, _dateLancement, _programName);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// A successful run sends Termine. Otherwise the folded job state is sent, for example
    /// TermineAvecErreur when every job is EnAttente or TermineAvecErreur. Callback failures are
    /// logged and not thrown.
    /// </summary>
    internal void TerminerEtl(bool resultats)
    {
        try
        {
            _etatTraitement = default;

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.MethodeName, GetMessageFin);
            GetCallBack().CallBack_ETLTermined(GetIdEtl(), _programId, GetJeton(), _schedulesId, resultats ? EnumEtatProgression.Termine : GetEtatProgressionEtl());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Folds job states into one run state. A single job in Termine or Annule
    /// decides the result at once. Otherwise, if any job is loading, the worst loading state wins
    /// (error over problem over in progress); if not, the worst pre-load state wins (error over
    /// problem over start). An empty list gives EnAttente, and an unknown state throws.
    /// </summary>
    private EnumEtatProgression GetEtatProgressionEtl()
    {
        // Example: jobs in EnAttente and TermineAvecProbleme give TermineAvecProbleme; adding a
        // job in Erreur gives Erreur.
        EnumEtatProgression tres = EnumEtatProgression.Inconnu;
        // tres folds the finished and waiting states, pres the loading ones; any loading job
        // forces tres to EnCours, which hands the answer to pres.
        EnumEtatProgression pres = EnumEtatProgression.Inconnu;

        //Verification si la liste des modeles est vide
        if (_modeles.Count == 0) return EnumEtatProgression.EnAttente;

        //On récupere l'état de chaque modele
        foreach (var x in _modeles)
        {
            switch (x.GetEtatExecution())
            {
                case EnumEtatProgression.Inconnu:
                    tres = EnumEtatProgression.EnCours;
                    break;
                case EnumEtatProgression.EnCours:
                    tres = EnumEtatProgression.EnCours;
                    if (pres == EnumEtatProgression.Inconnu)
                        pres = EnumEtatProgression.EnCours;
                    break;
                case EnumEtatProgression.Erreur:
                    tres = EnumEtatProgression.EnCours;
                    if (pres == EnumEtatProgression.Inconnu || pres == EnumEtatProgression.EnCours)
                        pres = EnumEtatProgression.Erreur;
                    break;
                case EnumEtatProgression.Probleme:
                    tres = EnumEtatProgression.EnCours;
                    if (pres == EnumEtatProgression.Inconnu || pres == EnumEtatProgression.EnCours)
                        pres = EnumEtatProgression.Probleme;
                    break;
                case EnumEtatProgression.Termine:
                    return EnumEtatProgression.Termine;
                case EnumEtatProgression.Annule:
                    return EnumEtatProgression.Annule;
                case EnumEtatProgression.EnAttente:
                    if (tres == EnumEtatProgression.Inconnu)
                        tres = EnumEtatProgression.EnAttente;
                    break;
                case EnumEtatProgression.TermineAvecProbleme:
                    if (tres == EnumEtatProgression.Inconnu || tres == EnumEtatProgression.EnAttente)
                        tres = EnumEtatProgression.TermineAvecProbleme;
                    break;
                case EnumEtatProgression.TermineAvecErreur:
                    if (tres == EnumEtatProgression.Inconnu || tres == EnumEtatProgression.EnAttente ||
                        tres == EnumEtatProgression.TermineAvecProbleme)
                        tres = EnumEtatProgression.TermineAvecErreur;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        if (tres != EnumEtatProgression.EnCours) return tres;
        return pres;
    }

    /// <summary>
    /// Sends the model's own state with the run counts, then folds all job states and sends a
    /// second, run-level notification with an empty model name only when that folded state changed
    /// since the last one; the first call after construction sends it whenever the folded state
    /// differs from the enum default.
    /// </summary>
    internal void NotifierEtatEtl(string modele, EnumEtatProgression etat, LogDetailErreur? logDetailErreur)
    {
        GetCallBack().CallBack_EtatETL(GetIdEtl(), _programId, modele, etat, _modeles.Count, _nbModelesTermines, _nbModelesEnCours, GetJeton(), _schedulesId, logDetailErreur);
        var etlE = GetEtatProgressionEtl();
        if (_etatProgression != etlE)
        {
            GetCallBack().CallBack_EtatETL(GetIdEtl(), _programId, string.Empty, etlE, _modeles.Count, _nbModelesTermines, _nbModelesEnCours, GetJeton(), _schedulesId, logDetailErreur);
            _etatProgression = etlE;
        }
    }

    /// <summary>
    /// Forwards model start, model end and index notifications to the callback with this run's
    /// identifiers added.
    /// </summary>
    internal void NotifierLancementModele(string name, DateTime debut, string id)
    {
        GetCallBack().CallBack_LancerModele(GetIdEtl(), _programId, name, debut, _schedulesId, id, GetJeton());
    }

    internal void NotifierModeleTermine(EnumEtatProgression etat, string id)
    {
        GetCallBack().CallBack_ModeleTermined(GetIdEtl(), _programId, id, etat, _schedulesId, GetJeton());
    }

    internal void NotifierMiseAJourIndex(string name)
    {
        GetCallBack().CallBack_LancerMiseAJourIndex(GetIdEtl(), _programId, name, _schedulesId);
    }

    internal void NotifierMiseAJourIndexTerminee(EnumEtatProgression etat, string id, string des, string tot)
    {
        GetCallBack().CallBack_MiseAJourIndexTermined(GetIdEtl(), _programId, id, etat, _schedulesId, des, tot);
    }

    /// <summary>
    /// Gives the task manager a per-job delegate that runs the same preparation and load as the
    /// sequential path.
    /// </summary>
    private void LancerModeleTache(EtlJob x)
    {
        LancerModele(x);
    }

    /// <summary>
    /// Both diagnostic messages fold the job states again each time they are built, so they report
    /// the state at the moment of logging.
    /// </summary>
    private string GetMessageLancement()
    {
        return $"LancerETL(GetIdETL() = {GetIdEtl()}, EtatTraitement = {_etatTraitement}, GetEtatProgression() = {GetEtatProgressionEtl()}, pg = {_programId}, pt = {_programName}, sg = {_schedulesId}, pr = {GetJeton().ToDebugString()}";
    }

    private string GetMessageFin()
    {
        return $"TerminerETL(EtatTraitement = {_etatTraitement}, GetEtatProgression() = {GetEtatProgressionEtl()}";
    }
}
