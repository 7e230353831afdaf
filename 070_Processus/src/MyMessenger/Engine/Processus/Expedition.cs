using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyException.FW.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Service;
using MyPersistance.FW.Persistance.Interface;
using MyMessenger.BI.Service.Interface;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MyMessenger.Engine.Processus
{
    /// <summary>
    /// Expédition exécutée par le serveur : une expédition préparée reçoit ses serveurs et ses diffusions, puis est lancée,
    /// suspendue, reprise ou annulée, diffusion par diffusion, en rendant compte de son état au callback.
    /// </summary>
    public sealed class Expedition : IExpeditionSimple
    {
        private readonly IServiceExpeditionCallBack _callBack;
        private readonly object _verrou = new object();
        private Jeton _jeton;
        private int _idExpedition = -1;
        private string _idProgrammation;
        private string _nomProgrammation;
        private DateTime _lancement;
        private readonly List<GroupePersistantBinaire> _serveursFtp = new List<GroupePersistantBinaire>();
        private readonly List<GroupePersistantBinaire> _oneDrives = new List<GroupePersistantBinaire>();
        private readonly Dictionary<string, EnumEtatProgression> _diffusions = new Dictionary<string, EnumEtatProgression>();
        private readonly List<string> _diffusionsSimulees = new List<string>();
        private readonly Dictionary<string, GroupePersistantBinaire> _diffusionsDico = new Dictionary<string, GroupePersistantBinaire>();
        private GroupePersistantBinaire _configuration;
        private GroupePersistantBinaire _infoCompte;
        private Guid _auditGuid;
        private CancellationTokenSource _annulation = new CancellationTokenSource();

        public Expedition(IServiceExpeditionCallBack callBack)
        {
            _callBack = callBack;
        }

        public void Initialiser(Jeton jeton, bool isPourExpedition)
        {
            _jeton = jeton;
        }

        public string GetVersion()
        {
            return typeof(Expedition).Assembly.GetName().Version?.ToString();
        }

        public IEnumerable<string> GetNomsDiffusions()
        {
            lock (_verrou)
                return _diffusions.Keys.ToList();
        }

        public RetourAvecErreur AbonnerEcouteur()
        {
            return RetourAvecErreur.OperationReussie;
        }

        public void Desabonner()
        {
        }

        public RetourAvecErreur<int> InitialiserExpedition(int idExpedition, EnumParallelisation parallelisation, GroupePersistantBinaire gpConfiguration, GroupePersistantBinaire gpInfoCompte, GroupePersistantBinaire serveurSmtpDico, GroupePersistantBinaire identifiantConnexionDico, string cheminCenter, string launcherId, string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire, bool isAvecBOM, Jeton jeton, Guid auditGuid)
        {
            if (jeton == null && _jeton == null)
                return new RetourAvecErreur<int>(-1, false, "Expedition: no token");
            lock (_verrou)
            {
                _idExpedition = idExpedition;
                _jeton = jeton ?? _jeton;
                _idProgrammation = schedulesId;
                _nomProgrammation = schedulesName;
                _configuration = gpConfiguration;
                _infoCompte = gpInfoCompte;
                _auditGuid = auditGuid;
                _diffusionsDico.Clear();
                _diffusions.Clear();
                _diffusionsSimulees.Clear();
                _annulation = new CancellationTokenSource();
            }
            return new RetourAvecErreur<int>(idExpedition);
        }

        public RetourAvecErreur AjouterServeurFTP(GroupePersistantBinaire serveurFtpDico)
        {
            lock (_verrou)
                _serveursFtp.Add(serveurFtpDico);
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire oneDriveDico)
        {
            lock (_verrou)
                _oneDrives.Add(oneDriveDico);
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur AjouterDiffusion(string nom, GroupePersistantBinaire diffusionDico, List<string> parents, bool isSimulation)
        {
            if (string.IsNullOrEmpty(nom))
                return new RetourAvecErreur("Expedition: distribution without a name");
            lock (_verrou)
            {
                if (_idExpedition == -1)
                    return new RetourAvecErreur("Expedition: not initialised");
                _diffusions[nom] = EnumEtatProgression.EnAttente;
                _diffusionsDico[nom] = diffusionDico;
                if (isSimulation)
                    _diffusionsSimulees.Add(nom);
            }
            return RetourAvecErreur.OperationReussie;
        }

        public Task<RetourAvecErreur> LancerAsync(int idExpedition)
        {
            if (idExpedition != _idExpedition)
                return Task.FromResult(new RetourAvecErreur("Expedition: unknown expedition " + idExpedition));
            CancellationToken annulation = _annulation.Token;
            return Task.Run(() =>
            {
                _lancement = DateTime.Now;
                _callBack?.CallBack_LancerExpedition(idExpedition, _idProgrammation, _jeton, _lancement, _nomProgrammation);
                List<string> noms;
                lock (_verrou)
                    noms = _diffusions.Keys.ToList();
                int fini = 0;
                foreach (string nom in noms)
                {
                    EnumEtatProgression etat;
                    if (annulation.IsCancellationRequested || Etat(nom) == EnumEtatProgression.Annule)
                        etat = EnumEtatProgression.Annule;
                    else
                    {
                        _callBack?.CallBack_LancerDiffusion(idExpedition, nom, DateTime.Now, _idProgrammation, _jeton, nom);
                        lock (_verrou)
                            _diffusions[nom] = EnumEtatProgression.EnCours;
                        etat = _diffusionsSimulees.Contains(nom) ? EnumEtatProgression.Termine : Envoyer(nom, annulation);
                    }
                    lock (_verrou)
                        _diffusions[nom] = etat;
                    fini++;
                    _callBack?.CallBack_DiffusionTermined(idExpedition, nom, etat, _idProgrammation, _jeton);
                    _callBack?.CallBack_EtatExpedition(idExpedition, nom, etat, noms.Count, fini, noms.Count - fini, string.Empty, string.Empty, null, _idProgrammation, _jeton);
                }
                _callBack?.CallBack_ExpeditionTermined(idExpedition, _idProgrammation, _jeton);
                return annulation.IsCancellationRequested ? new RetourAvecErreur(true, true, null) : RetourAvecErreur.OperationReussie;
            });
        }

        /// <summary>
        /// Sends one distribution: the distribution and the served project are loaded, then DiffusionLocalJob sends it and
        /// its end state is the distribution's.
        /// </summary>
        private EnumEtatProgression Envoyer(string nom, CancellationToken annulation)
        {
            RetourAvecErreur<ManagerReportExpedition> manager = CreerManagerReport(_configuration, _jeton);
            if (!manager.IsOperationReussie)
                return EnumEtatProgression.TermineAvecErreur;
            var configurationProjet = ((SourceProjetServeur)manager.Retour.GetSource(_jeton.NomProjet, null, true)).Configuration;
            var infoCompte = new InfoCompte();
            if (!_infoCompte.IsEmpty())
                infoCompte.Charger(_infoCompte);
            PersistanceProjetServeur persistance = FabriquePersistanceProjet.Creer(EnumProduit.Server, configurationProjet, _jeton.NomProjet, infoCompte);
            var projet = new Projet(_jeton.Produit);
            if (!persistance.GetPersistance().ChargerProjet(projet, true).IsOperationReussie)
                return EnumEtatProgression.TermineAvecErreur;
            persistance.Projet = projet;
            var diffusion = FabriqueDiffusion.Creer(_diffusionsDico[nom].ToGroupePersistantDico().GetPropriete("Type", EnumTypeDiffusion.ReseauLocal), nom, null);
            if (!diffusion.Charger(_diffusionsDico[nom]).IsOperationReussie)
                return EnumEtatProgression.TermineAvecErreur;
            var projetMessenger = new ProjetMessenger(projet);
            lock (_verrou)
                projetMessenger.ServeursFTP.AddRange(_serveursFtp.Select(ChargerServeurFTP));
            var job = new DiffusionLocalJob(this, diffusion, false, _auditGuid, _idProgrammation, _nomProgrammation);
            return job.ExpedierAsync(persistance, projetMessenger, manager.Retour, annulation).GetAwaiter().GetResult();
        }

        private EnumEtatProgression Etat(string nom)
        {
            lock (_verrou)
                return _diffusions.TryGetValue(nom, out EnumEtatProgression etat) ? etat : EnumEtatProgression.Inconnu;
        }

        /// <summary>
        /// Changes the state of one distribution, or of the whole expedition when idDiffusion is empty.
        /// </summary>
        private RetourAvecErreur Changer(int idExpedition, string idDiffusion, EnumEtatProgression etat)
        {
            lock (_verrou)
            {
                if (idExpedition != _idExpedition)
                    return new RetourAvecErreur("Expedition: unknown expedition " + idExpedition);
                if (string.IsNullOrEmpty(idDiffusion))
                {
                    foreach (string nom in _diffusions.Keys.ToList())
                        _diffusions[nom] = etat;
                    if (etat == EnumEtatProgression.Annule)
                        _annulation.Cancel();
                    return RetourAvecErreur.OperationReussie;
                }
                if (!_diffusions.ContainsKey(idDiffusion))
                    return new RetourAvecErreur("Expedition: unknown distribution " + idDiffusion);
                _diffusions[idDiffusion] = etat;
            }
            return RetourAvecErreur.OperationReussie;
        }

        public Task<RetourAvecErreur> Pause(int idExpedition, string idDiffusion)
        {
            return Task.FromResult(Changer(idExpedition, idDiffusion, EnumEtatProgression.EnPause));
        }

        public Task<RetourAvecErreur> Reprendre(int idExpedition, string idDiffusion)
        {
            return Task.FromResult(Changer(idExpedition, idDiffusion, EnumEtatProgression.EnAttente));
        }

        public Task<RetourAvecErreur> Annuler(int idExpedition, string idDiffusion)
        {
            return Task.FromResult(Changer(idExpedition, idDiffusion, EnumEtatProgression.Annule));
        }

        public RetourAvecErreur<List<int>> ExpeditionIdPrecedentes()
        {
            return new RetourAvecErreur<List<int>>(_idExpedition == -1 ? new List<int>() : new List<int> { _idExpedition });
        }

        public RetourWelcomeFTP TesterConnexionFTP(GroupePersistantBinaire serveur)
        {
            return FtpSupport.TesterConnexion(ChargerServeurFTP(serveur));
        }

        public RetourAvecErreur<List<string>> ListDirectoryFTP(GroupePersistantBinaire serveur, string cheminDossier)
        {
            return FtpSupport.ListerDossier(ChargerServeurFTP(serveur), cheminDossier);
        }

        private static ServeurFTP ChargerServeurFTP(GroupePersistantBinaire groupe)
        {
            var serveur = new ServeurFTP(string.Empty);
            serveur.Charger(groupe, EnumEnregistrerArgs.Service);
            return serveur;
        }

        /// <summary>
        /// Scans one diffused workbook (ScanneurClasseur) on the served project named by the token, whose configuration comes with
        /// the call: its models and fields, obsolete elements, extension errors and attribute formulas.
        /// </summary>
        public Task<RetourAvecListErreur<ScanInfoClasseur>> LancerAnalyseContenuFichier(string dossierDiffusion, GroupePersistantBinaire fichier, string identifiantLangue, bool isExport, GroupePersistantBinaire configuration, Jeton jeton, GroupePersistantBinaire identifiantConnexionDico, bool isCalculedModelesEtChampsUtilised, CancellationToken token)
        {
            return Task.Run(() =>
            {
                RetourAvecErreur<ManagerReportExpedition> manager = CreerManagerReport(configuration, jeton);
                if (!manager.IsOperationReussie)
                    return new RetourAvecListErreur<ScanInfoClasseur>(manager.ToRetourAvecErreur());
                var fichierDiffused = new FichierDiffused();
                fichierDiffused.Charger(fichier);
                var identifiantConnexion = new IdentifiantConnexion();
                if (!identifiantConnexionDico.IsEmpty())
                    identifiantConnexion.Charger(identifiantConnexionDico);
                var scanneur = new ScanneurClasseur(source => CheminFichier(dossierDiffusion, source), manager.Retour, isExport ? EnumEtatScanneur.ScanneurExport : EnumEtatScanneur.ScanneurServeur);
                IRetourAvecErreur scan = scanneur.ScannerClasseur(fichierDiffused, identifiantLangue, identifiantConnexion, token);
                if (!scan.IsOperationReussie)
                    return new RetourAvecListErreur<ScanInfoClasseur>(scan.ToRetourAvecErreur());
                return new RetourAvecListErreur<ScanInfoClasseur>(scanneur.GetInformationsClasseur(fichierDiffused).ToScanInfoClasseur());
            }, token);
        }

        /// <summary>
        /// Counts the charts of a diffused workbook whose type can't be diffused (ScanneurClasseur.CountObsoleteElements).
        /// </summary>
        public RetourAvecListErreur<int> CompterNombreGrapheAvecProblemeDiffusion(string dossierDiffusion, string fichier, string identifiantLangue, GroupePersistantBinaire configuration, Jeton jeton)
        {
            RetourAvecErreur<ManagerReportExpedition> manager = CreerManagerReport(configuration, jeton);
            if (!manager.IsOperationReussie)
                return new RetourAvecListErreur<int>(manager.ToRetourAvecErreur());
            return ScanneurClasseur.CountObsoleteElements(CheminFichier(dossierDiffusion, fichier), manager.Retour);
        }

        /// <summary>The reports of a diffused workbook run on the served project that the configuration describes.</summary>
        private static RetourAvecErreur<ManagerReportExpedition> CreerManagerReport(GroupePersistantBinaire configuration, Jeton jeton)
        {
            if (jeton == null || configuration.IsEmpty())
                return new RetourAvecErreur<ManagerReportExpedition>(null, false, "Expedition: no served project");
            var configurationProjet = new ConfigurationMySystemLocal(EnumProduit.Server);
            RetourAvecListErreur chargement = configurationProjet.Charger(configuration, EnumEnregistrerArgs.Complet);
            if (!chargement.IsOperationReussie)
                return chargement.ToRetourAvecErreur().ToRetour<ManagerReportExpedition>();
            return new RetourAvecErreur<ManagerReportExpedition>(new ManagerReportExpedition(new SourceProjetServeur(configurationProjet, jeton.NomProjet)));
        }

        /// <summary>A file of the project's diffusion folder, or a file given by its full path.</summary>
        private static string CheminFichier(string dossierDiffusion, string fichier)
        {
            return System.IO.Path.IsPathRooted(fichier) ? fichier : System.IO.Path.Combine(dossierDiffusion ?? string.Empty, fichier);
        }

        public RetourAvecErreur<OperationsEnCours> IsOperationEnCours()
        {
            lock (_verrou)
            {
                List<TacheEnCours> taches = _diffusions.Where(d => d.Value == EnumEtatProgression.EnCours || d.Value == EnumEtatProgression.EnPause)
                    .Select(d => new TacheEnCours(_jeton, _idProgrammation, d.Key, _lancement, EnumTypeTache.Diffusion, d.Value, _idExpedition, d.Key, string.Empty)).ToList();
                return new RetourAvecErreur<OperationsEnCours>(taches.Count == 0 ? OperationsEnCours.AucuneOperations : new OperationsEnCours(string.Empty, taches));
            }
        }

        public RetourAvecErreur Fermer()
        {
            _annulation.Cancel();
            return RetourAvecErreur.OperationReussie;
        }
    }
}
