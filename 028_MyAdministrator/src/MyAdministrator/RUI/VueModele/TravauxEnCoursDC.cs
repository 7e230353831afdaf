using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows.Threading;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;
using MyKernel.BI.Moteur.MyEnum;
using EnumEtatProgression = MyKernel.BI.Moteur.MyEnum.EnumEtatProgression;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// Travaux en cours VM.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public sealed class TravauxEnCoursDC : VueModeleBase, IServiceProgrammationCallBack
    {
        #region Fields

        //===========================================================================================
        /// <summary>
        /// Proprietes.
        /// </summary>
        //===========================================================================================

        /// <summary>
        /// Abonnement avec le service.
        /// </summary>
        private ServiceEcouteurProgrammationClient _instanceService;

        /// <summary>
        /// TachesEnCours.
        /// </summary>
        private readonly List<TacheEnCoursBaseVM> _travauxEnCours;

        /// <summary>
        /// Travaux en cours a afficher.
        /// </summary>
        private readonly ObservableCollection<TacheEnCoursBaseVM> _travauxEnCoursAAffichier;

        /// <summary>
        /// Synchro.
        /// </summary>
        private readonly object _synchro = new object();

        #endregion

        #region Contructeurs

        //===========================================================================================
        /// <summary>
        /// Tache en cours.
        /// </summary>
        //===========================================================================================

        /// <summary>                                            
        /// Constructeur.
        /// </summary>
        /// <param name="configurationServeur">Configuration serveur.</param>
        internal TravauxEnCoursDC(ConfigurationServeur configurationServeur)
        {
            // Initialisation.
            _travauxEnCours           = new List<TacheEnCoursBaseVM>();
            _travauxEnCoursAAffichier = new ObservableCollection<TacheEnCoursBaseVM>();

            // On initialise.
            InitialisationAbonnement(configurationServeur);
        }
        #endregion

        #region Proprietes

        /// <summary>
        /// Travaux en cours a afficher.
        /// </summary>
        public ObservableCollection<TacheEnCoursBaseVM> TravauxEnCoursAAffichier
        {
            get { return _travauxEnCoursAAffichier; }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Initialisation des taches en cours.
        /// </summary>
        private void InitialisationAbonnement(ConfigurationServeur configurationServeur)
        {
            // On efface les taches.
            _travauxEnCours.Clear();

            // TacheEnCoursBaseVM programme
            TacheEnCoursBaseVM tacheEnCoursParent;

            // On copie la configuration serveeurs.
            ConfigurationServeur configurationAdministration = new ConfigurationServeur
                                                                   {
                                                                       Serveur = configurationServeur.Serveur,
                                                                       Port    = configurationServeur.Port,
                                                                       IsSSL   = configurationServeur.IsSSL
                                                                   };

            // On assigne l'abonnement. 
            _instanceService = new ServiceEcouteurProgrammationClient(this,
                                                                      configurationAdministration);

            // On recupere les taches en cours.
            RetourAvecErreur<OperationsEnCours> operationEnCours = _instanceService.GetOperationsEnCours();
            if (operationEnCours.IsOperationReussie)
            {
                // On recupere la liste des projets qui ont des taches en cours.
                foreach (TacheEnCours tacheEnCours in operationEnCours.Retour.TachesEnCours)
                {
                    // Initialisation.
                    tacheEnCoursParent = null;

                    // On ajoute en fonction du type.
                    switch (tacheEnCours.TypeTache)
                    {
                            #region enum TYPE

                        case EnumTypeTache.Programmation: tacheEnCoursParent = AjouterTacheProgrammation(tacheEnCours.IdProgrammation,
                                                                                                         tacheEnCours.Jeton,
                                                                                                         tacheEnCours.DateLancement,
                                                                                                         tacheEnCours.NomTache,
                                                                                                         tacheEnCours.EtatProgression);
                            break;

                        case EnumTypeTache.ETL:                                                           // On recupere le noeud ETL.
                            EtlTask etlTask = GetEtl(tacheEnCours.ProgramId,
                                                     tacheEnCours.IdProgrammation,
                                                     tacheEnCours.IdTache);

                            // S'il est null on l'ajoute.
                            if (etlTask == null)
                            {
                                tacheEnCoursParent = AjouterTacheEtl(tacheEnCours.IdProgrammation,
                                                                     tacheEnCours.Jeton,
                                                                     tacheEnCours.DateLancement,
                                                                     tacheEnCours.NomTache,
                                                                     tacheEnCours.IdTache,
                                                                     tacheEnCours.ProgramId,
                                                                     tacheEnCours.EtatProgression);
                            }
                            else
                            {
                                etlTask.SetIdTache(tacheEnCours.IdTache); // On assigne l'Id de la tache.

                                etlTask.SetEtatProgression(tacheEnCours.EtatProgression); // On assigne l'etat.
                            }
                            break;

                        case EnumTypeTache.Commande:                                                      // On verifie si la commande associee existe.
                            // S'il est null on l'ajoute.
                            if (GetCommande(tacheEnCours.ProgramId, tacheEnCours.IdProgrammation) == null)
                            {
                                tacheEnCoursParent = AjouterTacheCommande(tacheEnCours.IdProgrammation,
                                                                          tacheEnCours.Jeton,
                                                                          tacheEnCours.DateLancement,
                                                                          tacheEnCours.NomTache,
                                                                          tacheEnCours.ProgramId,
                                                                          tacheEnCours.EtatProgression);
                            }
                            break;

                        case EnumTypeTache.TacheETL: tacheEnCoursParent = AjouterTacheModele(tacheEnCours.ProgramId,
                                                                                             tacheEnCours.Jeton,
                                                                                             tacheEnCours.DateLancement,
                                                                                             tacheEnCours.NomTache,
                                                                                             tacheEnCours.IdItem,
                                                                                             tacheEnCours.IdProgrammation,
                                                                                             tacheEnCours.EtatProgression,
                                                                                             tacheEnCours.IdTache);
                            break;

                        case EnumTypeTache.Diffusion: // On verifie si la diffusion associee existe.

                            // On recupere le noeud diffusion.
                            DiffusionTask diffusionTask = GetDiffusion(tacheEnCours.IdItem,
                                                                       tacheEnCours.IdProgrammation);

                            // S'il est null on l'ajoute.
                            if (diffusionTask == null)
                            {
                                tacheEnCoursParent = AjouterTacheDiffusion(tacheEnCours.IdProgrammation,
                                                                           tacheEnCours.IdTache,
                                                                           tacheEnCours.Jeton,
                                                                           tacheEnCours.DateLancement,
                                                                           tacheEnCours.NomTache,
                                                                           tacheEnCours.IdItem,
                                                                           tacheEnCours.EtatProgression);
                            }
                            else
                            {
                                diffusionTask.SetIdTache(tacheEnCours.IdTache);

                                // S'il est different de null on sette.
                                diffusionTask.SetEtatProgression(tacheEnCours.EtatProgression);
                            }
                            break;

                        case EnumTypeTache.TacheExpedition:
                        case EnumTypeTache.TacheDiffusion:
                        case EnumTypeTache.Mail:
                        case EnumTypeTache.MAJIndex: tacheEnCoursParent = AjouterTacheStandardMajIndex(tacheEnCours.Jeton,
                                                                                                       tacheEnCours.DateLancement);
                            break;
                            #endregion

                        case EnumTypeTache.Tableau:

                            break;
                        case EnumTypeTache.Expedition:

                            break;

                        default: throw new System.ArgumentOutOfRangeException();
                    }

                    tacheEnCoursParent?.SetEtatProgression(tacheEnCours.EtatProgression);
                    if (tacheEnCoursParent?.Parent != null) tacheEnCoursParent.Parent.SetEtatProgression(tacheEnCours.EtatProgression);
                }

                _travauxEnCours.Sort((gauche, droite) => gauche.DateDebutAsString
                                                              .CompareTo(droite.DateDebutAsString));

                // On rafraichit les taches en cours.
                RafraichirTachesEnCoursAAffiche();
            }
        }

        /// <summary>
        /// Ajoute une tache de programmation
        /// </summary>
        /// <param name="idSequenceElementaire">Id de la programmation.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="nomProgrammation">Nom de la programmation.</param>
        /// <param name="etat">Etat avancement.</param>
        /// <returns>ProgrammationTask.</returns>
        private ProgrammationTask AjouterTacheProgrammation(string idSequenceElementaire, Jeton jeton, System.DateTime lancement,
                                                            string nomProgrammation, EnumEtatProgression etat)
        {
            // On ajoute le projet.
            ProgrammationTask nouveauVM = new ProgrammationTask(jeton, lancement,
                                                                nomProgrammation,
                                                                idSequenceElementaire,
                                                                etat, _instanceService);

            _travauxEnCours.Add(nouveauVM);

            RafraichirTachesEnCoursAAffiche();

            return nouveauVM;
        }

        /// <summary>                                            
        /// Ajoute une tache ETL.
        /// </summary>
        /// <param name="idProgrammation">Processus.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="nomEtl">Nom de l'ETL.</param>
        /// <param name="idEtl">Id du ETL.</param>
        /// <param name="programId">Id Programme.</param>
        /// <param name="etat">Etat avancement.</param>
        /// <returns>EtlTask.</returns>
        private EtlTask AjouterTacheEtl(string idProgrammation, Jeton jeton, System.DateTime lancement,
                                        string nomEtl, int idEtl, string programId, EnumEtatProgression etat)
        {
            // On initialise la sequence elementaire parent.
            ProgrammationTask sequenceElementaireParent = null;

            // On copie sur la sequence elementaire parent.
            if (!string.IsNullOrEmpty(idProgrammation))
            {
                sequenceElementaireParent = GetSequenceElementaire(idProgrammation);
            }

            // On ajoute le projet.
            EtlTask nouveauVM = new EtlTask(jeton, lancement,
                                            nomEtl,
                                            idEtl, programId,
                                            sequenceElementaireParent,
                                            etat,
                                            _instanceService);

            // S'il est null on alimente les l'object.
            if (string.IsNullOrEmpty(idProgrammation))
            {
                _travauxEnCours.Add(nouveauVM);
            }

            RafraichirTachesEnCoursAAffiche();

            return nouveauVM;
        }

        /// <summary>                                            
        /// Ajoute une tache de commande.
        /// </summary>
        /// <param name="processus">Processus.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="nomCommande">Nom de la commande.</param>
        /// <param name="programId">Id Programme.</param>
        /// <param name="etat">Etat avancement.</param>
        /// <returns>CommandTaskVM.</returns>
        private CommandTaskVM AjouterTacheCommande(string processus, Jeton jeton, System.DateTime lancement,
                                                   string nomCommande, string programId, EnumEtatProgression etat)
        {
            // On initialise la sequence elementaire parent.
            ProgrammationTask sequenceElementaireParent = null;

            // On copie sur la sequence elementaire parent.
            if (!string.IsNullOrEmpty(processus))
            {
                sequenceElementaireParent = GetSequenceElementaire(processus);
            }

            // On ajoute le projet.
            CommandTaskVM nouveauVM = new CommandTaskVM(jeton, lancement,
                                                        nomCommande,
                                                        programId,
                                                        sequenceElementaireParent,
                                                        etat, _instanceService);

            // Sans programmation on l'ajoute a la racine.
            if (string.IsNullOrEmpty(processus))
            {
                _travauxEnCours.Add(nouveauVM);
            }

            RafraichirTachesEnCoursAAffiche();

            return nouveauVM;
        }

        /// <summary>
        /// Ajoute une tache de modele rattachee a son ETL.
        /// </summary>
        /// <param name="programId">Id Programme.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="nomModele">Nom du modele.</param>
        /// <param name="idModele">Id du modele.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="etat">Etat avancement.</param>
        /// <param name="idEtl">Id du ETL.</param>
        /// <returns>ModeleTask ou NULL sinon.</returns>
        private ModeleTask AjouterTacheModele(string programId, Jeton jeton, System.DateTime lancement,
                                              string nomModele, string idModele, string idProgrammation,
                                              EnumEtatProgression etat, int? idEtl)
        {
            // Si le modele existe deja on ne fait rien.
            if (GetModele(idModele, programId, idProgrammation, null) != null)
            {
                return null;
            }

            // On recupere l'ETL parent.
            EtlTask etlParent = GetEtl(programId, idProgrammation, null);
            if (etlParent != null)
            {
                return new ModeleTask(jeton, lancement, nomModele, idModele, etlParent, etat, _instanceService);
            }

            return null;
        }

        /// <summary>
        /// Ajoute une tache de diffusion.
        /// </summary>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="idExpedition">Id de l'expedition.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="nomDiffusion">Nom de la diffusion.</param>
        /// <param name="idDiffusion">Id de la diffusion.</param>
        /// <param name="etat">Etat avancement.</param>
        /// <returns>DiffusionTask ou NULL sinon.</returns>
        private DiffusionTask AjouterTacheDiffusion(string idProgrammation, int idExpedition, Jeton jeton, System.DateTime lancement,
                                                    string nomDiffusion, string idDiffusion, EnumEtatProgression etat)
        {
            // Si la diffusion existe deja on ne fait rien.
            if (GetDiffusion(idDiffusion, idProgrammation) != null)
            {
                return null;
            }

            // On initialise la sequence elementaire parent.
            ProgrammationTask sequenceElementaireParent = null;

            // On copie sur la sequence elementaire parent.
            if (!string.IsNullOrEmpty(idProgrammation))
            {
                sequenceElementaireParent = GetSequenceElementaire(idProgrammation);
            }

            DiffusionTask nouveauVM = new DiffusionTask(jeton, lancement,
                                                        nomDiffusion,
                                                        idExpedition,
                                                        idDiffusion,
                                                        sequenceElementaireParent,
                                                        etat, _instanceService);

            // Sans programmation on l'ajoute a la racine.
            if (string.IsNullOrEmpty(idProgrammation))
            {
                _travauxEnCours.Add(nouveauVM);
            }

            return nouveauVM;
        }

        /// <summary>                                            
        /// Ajoute une tache standard pour mise a jour des index ou diffusion.
        /// </summary>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement.</param>
        private ReportStopTask AjouterTacheStandardMajIndex(Jeton jeton,
                                                            System.DateTime lancement)
        {
            // On ajoute le projet.
            ReportStopTask balayageVM = new ReportStopTask(jeton, lancement,
                                                           jeton.Machine + StringTable.Get(774024758) + jeton.Session,
                                                           EnumEtatProgression.EnCours, _instanceService);

            _travauxEnCours.Add(balayageVM);

            return balayageVM;
        }

        /// <summary>                                            
        /// Retourne la sequence elementaire.
        /// </summary>
        /// <param name="processus">Processus.</param>
        /// <returns>Sequence elementaire ou NULL sinon.</returns>
        private ProgrammationTask GetSequenceElementaire(string processus)
        {
            // On parcourt les SequenceElementaireVM.
            return _travauxEnCours.OfType<ProgrammationTask>().FirstOrDefault(pivm => pivm.IdProgrammation == processus);
        }

        /// <summary>                                            
        /// Retourne la tache ETL.
        /// </summary>
        /// <param name="programId">Id du projet.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="idEtl">Numero du Etl.</param>
        /// <returns>EtlTask ou NULL sinon.</returns>
        private EtlTask GetEtl(string programId, string idProgrammation, int? idEtl)
        {
            // Parcourt les taches.
            return CollectionHelper.Aplatir(_travauxEnCours).OfType<EtlTask>().FirstOrDefault(etl => etl.GetIdProjet() == programId
                                                                                                  && etl.IdProgrammation == idProgrammation
                                                                                                  && (!idEtl.HasValue || etl.IdTache == idEtl.Value));
        }

        /// <summary>                                            
        /// Retourne la tache modele.
        /// </summary>
        /// <param name="idModele">Id du modele.</param>
        /// <param name="programId">Projet Id.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="idEtl">Numero du ETL.</param>
        /// <returns>ModeleTask ou NULL sinon.</returns>
        private ModeleTask GetModele(string idModele, string programId, string idProgrammation, int? idEtl)
        {
            // On parcourt les taches.
            return CollectionHelper.Aplatir(_travauxEnCours).OfType<ModeleTask>().FirstOrDefault(pivm => pivm.GetIdModele() == idModele
                                                                                                      && pivm.Parent == GetEtl(programId, idProgrammation, idEtl));
        }

        /// <summary>
        /// Recherche une diffusion par son id et le traitement associé.
        /// </summary>
        /// <param name="idDiffusion">Id de la diffusion.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <returns>DiffusionTask ou NULL sinon.</returns>
        private DiffusionTask GetDiffusion(string idDiffusion, string idProgrammation)
        {
            // On parcourt les taches.
            return CollectionHelper.Aplatir(_travauxEnCours).OfType<DiffusionTask>().FirstOrDefault(tivm => tivm.IdDiffusion == idDiffusion
                                                                                                         && tivm.IdProgrammation == idProgrammation);
        }

        /// <summary>                                            
        /// Recherche s'il existe déjà la commande.
        /// </summary>
        /// <param name="programId">Id du Projet.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <returns>CommandTaskVM ou NULL sinon.</returns>
        private CommandTaskVM GetCommande(string programId, string idProgrammation)
        {
            // On parcourt les taches.
            return CollectionHelper.Aplatir(_travauxEnCours).OfType<CommandTaskVM>().FirstOrDefault(tivm => tivm.IdProjet == programId
                                                                                                         && tivm.IdProgrammation == idProgrammation);
        }

        /// <summary>                                            
        /// Recherche s'il existe déjà le groupe associé au MAJ des index.
        /// </summary>
        /// <param name="jetonNomProjet">Nom du projet.</param>
        /// <param name="jetonNomUtilisateur">Nom utilisateur.</param>
        /// <returns>ReportStopTask ou NULL sinon.</returns>
        private ReportStopTask GetGroupeExpeditionMAJIndex(string jetonNomProjet, string jetonNomUtilisateur)
        {
            // On parcourt les SequenceElementaireVM.
            return _travauxEnCours.OfType<ReportStopTask>().FirstOrDefault(tivm => tivm.Jeton.NomProjet == jetonNomProjet
                                                                                  && tivm.Jeton.NomUtilisateur == jetonNomUtilisateur);
        }

        /// <summary>
        /// Charge le detail d'une programmation.
        /// </summary>
        /// <param name="idProgrammation">Id de la programmation.</param>
        private void ChargerDetailProgrammation(string idProgrammation)
        {
            // On recupere le detail.
            RetourAvecErreur<OperationsEnCours> detail = _instanceService.DetailProgrammation(idProgrammation);
            if (detail.IsOperationReussie)
            {
                // On ajoute les sous taches manquantes.
                foreach (TacheEnCours tacheEnCours in detail.Retour.TachesEnCours)
                {
                    switch (tacheEnCours.TypeTache)
                    {
                        case EnumTypeTache.ETL:
                            if (GetEtl(tacheEnCours.ProgramId, tacheEnCours.IdProgrammation, tacheEnCours.IdTache) == null)
                            {
                                AjouterTacheEtl(idProgrammation,
                                                tacheEnCours.Jeton,
                                                tacheEnCours.DateLancement,
                                                tacheEnCours.NomTache,
                                                tacheEnCours.IdTache,
                                                tacheEnCours.ProgramId,
                                                tacheEnCours.EtatProgression);
                            }
                            break;

                        case EnumTypeTache.Diffusion:
                            if (GetDiffusion(tacheEnCours.IdItem, tacheEnCours.IdProgrammation) == null)
                            {
                                AjouterTacheDiffusion(idProgrammation,
                                                      tacheEnCours.IdTache,
                                                      tacheEnCours.Jeton,
                                                      tacheEnCours.DateLancement,
                                                      tacheEnCours.NomTache,
                                                      tacheEnCours.IdItem,
                                                      tacheEnCours.EtatProgression);
                            }
                            break;

                        case EnumTypeTache.Commande:
                            if (GetCommande(tacheEnCours.ProgramId, tacheEnCours.IdProgrammation) == null)
                            {
                                AjouterTacheCommande(idProgrammation,
                                                     tacheEnCours.Jeton,
                                                     tacheEnCours.DateLancement,
                                                     tacheEnCours.NomTache,
                                                     tacheEnCours.ProgramId,
                                                     tacheEnCours.EtatProgression);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Charge le detail d'un ETL.
        /// </summary>
        /// <param name="idEtl">Id du ETL.</param>
        private void ChargerDetailEtl(int idEtl)
        {
            // On recupere le detail.
            RetourAvecErreur<OperationsEnCours> detail = _instanceService.DetailETL(idEtl);
            if (detail.IsOperationReussie)
            {
                foreach (TacheEnCours tacheEnCours in detail.Retour.TachesEnCours)
                {
                    // S'il s'agit d'un modele on l'ajoute.
                    if (tacheEnCours.TypeTache == EnumTypeTache.TacheETL)
                    {
                        AjouterTacheModele(tacheEnCours.ProgramId,
                                           tacheEnCours.Jeton,
                                           tacheEnCours.DateLancement,
                                           tacheEnCours.NomTache,
                                           tacheEnCours.IdItem,
                                           tacheEnCours.IdProgrammation,
                                           EnumEtatProgression.EnCours,
                                           tacheEnCours.IdTache)?.SetEtatProgression(tacheEnCours.EtatProgression);
                    }
                    else
                    {
                        // Sinon on met a jour l'ETL.
                        EtlTask etlTask = GetEtl(tacheEnCours.ProgramId, tacheEnCours.IdProgrammation, idEtl);
                        if (etlTask != null)
                        {
                            etlTask.NomTache   = tacheEnCours.NomTache;
                            etlTask.DebutTache = tacheEnCours.DateLancement;
                            etlTask.SetEtatProgression(tacheEnCours.EtatProgression);
                            etlTask.Parent?.SetEtatProgression(tacheEnCours.EtatProgression);
                        }
                    }
                }
            }

            RafraichirTachesEnCoursAAffiche();
        }

        /// <summary>
        /// Charge le detail d'une expedition.
        /// </summary>
        /// <param name="idExpedition">Id de l'expedition.</param>
        private void ChargerDetailExpedition(int idExpedition)
        {
            // On recupere le detail.
            RetourAvecErreur<OperationsEnCours> detail = _instanceService.DetailExpedition(idExpedition);
            if (detail.IsOperationReussie)
            {
                foreach (TacheEnCours tacheEnCours in detail.Retour.TachesEnCours.Where(tache => tache.TypeTache == EnumTypeTache.Diffusion))
                {
                    DiffusionTask diffusionTask = GetDiffusion(tacheEnCours.IdItem, tacheEnCours.IdProgrammation);
                    if (diffusionTask == null)
                    {
                        // On ajoute la diffusion.
                        DiffusionTask nouvelleDiffusion = AjouterTacheDiffusion(tacheEnCours.IdProgrammation,
                                                                                tacheEnCours.IdTache,
                                                                                tacheEnCours.Jeton,
                                                                                tacheEnCours.DateLancement,
                                                                                tacheEnCours.NomTache,
                                                                                tacheEnCours.IdItem,
                                                                                tacheEnCours.EtatProgression);
                        nouvelleDiffusion?.SetEtatProgression(tacheEnCours.EtatProgression);
                        nouvelleDiffusion?.Parent?.SetEtatProgression(tacheEnCours.EtatProgression);
                    }
                    else
                    {
                        // On met a jour la diffusion.
                        diffusionTask.NomTache   = tacheEnCours.NomTache;
                        diffusionTask.DebutTache = tacheEnCours.DateLancement;
                        diffusionTask.SetIdTache(tacheEnCours.IdItem);
                        diffusionTask.SetEtatProgression(tacheEnCours.EtatProgression);
                        diffusionTask.Parent?.SetEtatProgression(tacheEnCours.EtatProgression);
                    }
                }
            }

            RafraichirTachesEnCoursAAffiche();
        }

        /// <summary>                                            
        /// Permet de raffraichir les taches en cours à afficher.
        /// </summary>
        private void RafraichirTachesEnCoursAAffiche()
        {
            // On efface les requetes à afficher.
            TravauxEnCoursAAffichier.Clear();

            // On rafraichit la liste à afficher. 
            EnumerableHelper.AddRange(TravauxEnCoursAAffichier, CollectionHelper.Aplatir(_travauxEnCours));
        }

        /// <summary>
        /// Raffraichir la liste à l'affichage.
        /// </summary>
        private void RafraichirTachesEnCoursAAfficheMAP()
        {
            // On rafraichit le DC dans le thread de l'IHM.
            MyAppDispatcherHelper.Invoquer(RafraichirTachesEnCoursAAffiche, DispatcherPriority.Send);
        }

        /// <summary>
        /// Permet de fermer le service
        /// </summary>
        internal void Close()
        {
            // On verrouille.
            lock (_synchro)
            {
                // On se désabonne du service.
                _instanceService.FermerService();

                // On libère le service.
                _instanceService.Dispose();
            }
        }

        #endregion

        #region Evenements service

        //===========================================================================================
        /// <summary>
        /// Service interface.
        /// </summary>
        //===========================================================================================

        /// <summary>
        /// Call back de la programmation.
        /// </summary>
        /// <param name="idProgrammation">Id de la programmation.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="nomProgrammation">Nom de la programmation.</param>
        public void CallBack_LancerProgrammation(string idProgrammation, Jeton jeton, System.DateTime lancement, string nomProgrammation)
        {
            // On verrouille.
            lock (_synchro)
            {
                ProgrammationTask findSequence = GetSequenceElementaire(idProgrammation);
                if (findSequence != null)
                {
                    // On raffraichit les valeurs.
                    findSequence.DebutTache           = lancement;
                    findSequence.SetEtatProgression(EnumEtatProgression.EnCours);
                    RafraichirTachesEnCoursAAfficheMAP();
                    return;
                }

                // On ajoute la programmation dans le thread de l'IHM.
                MyAppDispatcherHelper.Invoquer(() =>
                                               {
                                                   AjouterTacheProgrammation(idProgrammation, jeton, lancement, nomProgrammation, EnumEtatProgression.EnCours);
                                                   ChargerDetailProgrammation(idProgrammation);
                                               },
                                               DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Call back de la programmation.
        /// </summary>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_ProgrammationTermined(string idProgrammation, Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la sequence elementaire associé.
                ProgrammationTask sequenceElementaireVM = GetSequenceElementaire(idProgrammation);

                // Si ce n'est pas null on retire le processus.
                if (sequenceElementaireVM != null)
                {
                    // On raffraichit les valeurs.
                    MyAppDispatcherHelper.Invoquer(() =>
                                                   {
                                                       _travauxEnCours.Remove(sequenceElementaireVM);
                                                       RafraichirTachesEnCoursAAffiche();
                                                   },
                                                   DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Call back de l'ETL.
        /// </summary>
        /// <param name="idETL">Id de l'ETL.</param>
        /// <param name="programId">Id du projet.</param>
        /// <param name="idModele">Id du modèle.</param>
        /// <param name="etat">Etat d'avancement de chargement.</param>
        /// <param name="nbModeleTotal">Nombre de modèle au total.</param>
        /// <param name="nbModeleFini">Nombre de modèle fini.</param>
        /// <param name="nbModeleEnCours">Nombre de modèle en cours.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="logDetailErreur">Détail de l'erreur.</param>
        public void CallBack_EtatETL(int idETL,
                                     string programId,
                                     string idModele,
                                     EnumEtatProgression etat,
                                     int nbModeleTotal, int nbModeleFini, int nbModeleEnCours,
                                     Jeton jeton,
                                     string idProgrammation, LogDetailErreur? logDetailErreur)
        {
            // On verrouille.
            lock (_synchro)
            {
                // S'il s'agit du message de fin du ETL, on rafraichit l'information.
                if (string.IsNullOrEmpty(idModele) && etat == EnumEtatProgression.Termine)
                {
                    // On recharge le detail de l'ETL dans le thread de l'IHM.
                    MyAppDispatcherHelper.Invoquer(() => ChargerDetailEtl(idETL),
                                                   DispatcherPriority.Send);
                    return;
                }

                // On parcourt la liste.
                foreach (TacheEnCoursBaseVM travailEnCoursZoneTravail in CollectionHelper.Aplatir(_travauxEnCours))
                {
                    // S'il est de type tache modèle et faisant parti de l'ETL on met a jour le modele concerné.
                    if (travailEnCoursZoneTravail is ModeleTask modeleTask && modeleTask.GetIdModele() == idModele
                        && travailEnCoursZoneTravail.Parent is EtlTask etlParent && etlParent.GetIdProjet() == programId)
                    {
                        // On raffraichit les valeurs.
                        modeleTask.SetEtatProgression(etat);
                        continue;
                    }

                    // Et sinon s'il est de type ETL et faisant parti du projet on met a jour l'Etl concerné.
                    if (!(travailEnCoursZoneTravail is EtlTask etlTask) || etlTask.GetIdProjet() != programId
                                                                         || !StringHelper.IsStringNullOrEmpty(idModele))
                        continue;
                    // On raffraichit les valeurs.
                    etlTask.SetEtatProgression(etat);
                    etlTask.Parent?.SetEtatProgression(etat);
                }
            }
        }

        /// <summary>
        /// Mettre à jour la tache.
        /// </summary>
        /// <param name="idETL">Id de l'ETL.</param>
        /// <param name="programId">Id du projet.</param>
        /// <param name="idModele">Id du modèle.</param>
        /// <param name="message">Message.</param>
        /// <param name="nbAjouted">Ajoute.</param>
        /// <param name="nbModified">Modifiéd.</param>
        /// <param name="nbSupprimed">Supprimé.</param>
        /// <param name="nbtErreur">Erreur.</param>
        /// <param name="nbWarning">Avertissement.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_MettreAJourNombreLigne(int idETL,
                                                    string programId,
                                                    string idModele,
                                                    MessageRessource message,
                                                    int nbAjouted,
                                                    int nbModified,
                                                    int nbSupprimed,
                                                    int nbtErreur,
                                                    int nbWarning,
                                                    string idProgrammation,
                                                    Jeton jeton)
        {
        }

        /// <summary>
        /// Call back de l'ETL.
        /// </summary>
        /// <param name="idETL">Id du ETL.</param>
        /// <param name="programId">Id du projet.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="nomETL">Nom de l'ETL.</param>
        public void CallBack_LancerETL(int idETL, string programId,
                                       Jeton jeton,
                                       string idProgrammation,
                                       System.DateTime lancement,
                                       string nomETL)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere le Etl concerné.
                EtlTask etlTask = GetEtl(programId, idProgrammation, idETL);

                // S'il existe on met a jour les valeurs.
                if (etlTask != null)
                {
                    // On raffraichit les valeurs.
                    etlTask.DebutTache = lancement;
                    etlTask.SetEtatProgression(EnumEtatProgression.EnCours);
                    etlTask.Parent?.SetEtatProgression(EnumEtatProgression.EnCours);
                    RafraichirTachesEnCoursAAfficheMAP();
                    return;
                }

                // On ajoute l'ETL dans le thread de l'IHM.
                MyAppDispatcherHelper.Invoquer(() =>
                                               {
                                                   AjouterTacheEtl(idProgrammation, jeton, lancement, nomETL, idETL, programId, EnumEtatProgression.EnCours);
                                                   ChargerDetailEtl(idETL);
                                               },
                                               DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Call back de l'ETL.
        /// </summary>
        /// <param name="idETL">Id du ETL.</param>
        /// <param name="programId">Id du projet.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="etatProgressionEtl">Etat progression ETL.</param>
        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere le Etl concerné.
                EtlTask etlTask = GetEtl(programId, idProgrammation, idETL);

                // Si c'est null on ne fait rien.
                if (etlTask == null)
                    return;

                // Si c'est un traitement complet.
                if (string.IsNullOrEmpty(idProgrammation))
                {
                    // On retire l'ETL dans le thread de l'IHM.
                    MyAppDispatcherHelper.Invoquer(() =>
                                                   {
                                                       _travauxEnCours.Remove(etlTask);
                                                       RafraichirTachesEnCoursAAffiche();
                                                   },
                                                   DispatcherPriority.Send);
                    return;
                }

                // Sinon on change seulement l'etat.
                else
                {
                    etlTask.SetEtatProgression(etatProgressionEtl);
                }
            }
        }

        /// <summary>
        /// Call back de l'ETL.
        /// </summary>
        /// <param name="idETL">Id du ETL.</param>
        /// <param name="programId">Projet Id.</param>
        /// <param name="idModele">Id du modèle.</param>
        /// <param name="lancement">Date du lancement.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="nomModele">Nom du modèle.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_LancerModele(int idETL,
                                          string programId, string idModele,
                                          System.DateTime lancement,
                                          string idProgrammation,
                                          string nomModele,
                                          Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere le modele concerné.
                ModeleTask modeleTask = GetModele(idModele, programId, idProgrammation, idETL);

                // Si c'est null on ne fait rien.
                if (modeleTask != null)
                {
                    // On raffraichit les valeurs.
                    modeleTask.DebutTache = lancement;
                    modeleTask.SetEtatProgression(EnumEtatProgression.EnCours);
                    modeleTask.Parent?.SetEtatProgression(EnumEtatProgression.EnCours);
                    RafraichirTachesEnCoursAAfficheMAP();
                }
            }
        }

        /// <summary>
        /// Call back de l'ETL.
        /// </summary>
        /// <param name="idETL">Id du ETL.</param>
        /// <param name="programId">Projet Id.</param>
        /// <param name="idModele">Id du modèle.</param>
        /// <param name="etat">Etat progression modèle.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_ModeleTermined(int idETL,
                                            string programId, string idModele,
                                            EnumEtatProgression etat,
                                            string idProgrammation,
                                            Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere le modele concerné.
                ModeleTask modeleTask = GetModele(idModele, programId, idProgrammation, idETL);

                // Si c'est null on ne fait rien.
                if (modeleTask == null)
                    return;

                // On raffraichit les valeurs.
                modeleTask.SetEtatProgression(etat);
            }
        }

        /// <summary>
        /// Call back de lancement MAJ Index.
        /// </summary>
        /// <param name="idETL">Id du ETL.</param>
        /// <param name="programId">Id du projet.</param>
        /// <param name="idModele">Id du modèle.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation)
        {
        }

        /// <summary>
        /// Call Back fin de mise a jour.
        /// </summary>
        /// <param name="idETL">Id du ETL.</param>
        /// <param name="programId">Id du projet.</param>
        /// <param name="idModele">Id du modèle.</param>
        /// <param name="etat">Etat progression ETL.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="message">Message.</param>
        /// <param name="detail">Détail.</param>
        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail)
        {
        }

        /// <summary>
        /// Call back de l'Expedition.
        /// </summary>
        /// <param name="idExpedition">Id de l'expedition.</param>
        /// <param name="idDiffusion">Id de la diffusion.</param>
        /// <param name="etat">Etat de l'expedition.</param>
        /// <param name="nbDiffusionTotal">Nombre total.</param>
        /// <param name="nbDiffusionFini">Nombre fini.</param>
        /// <param name="nbDiffusionEnCours">Nombre en cours.</param>
        /// <param name="destinataires">Destinataires</param>
        /// <param name="erreur">Erreurs.</param>
        /// <param name="progression">Progression</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_EtatExpedition(int idExpedition,
                                            string idDiffusion,
                                            EnumEtatProgression etat,
                                            int nbDiffusionTotal, int nbDiffusionFini, int nbDiffusionEnCours,
                                            string destinataires, string erreur, int? progression,
                                            string idProgrammation,
                                            Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // S'il s'agit du message de fin de l'expedition on rafraichit l'information.
                if (string.IsNullOrEmpty(idDiffusion)
                    && string.IsNullOrEmpty(idProgrammation)
                    && etat == EnumEtatProgression.Termine)
                {
                    // On recharge le detail de l'expedition dans le thread de l'IHM.
                    MyAppDispatcherHelper.Invoquer(() => ChargerDetailExpedition(idExpedition),
                                                   DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Call back de l'expedition.
        /// </summary>
        /// <param name="idExpedition">Id de l'expedition.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement</param>
        /// <param name="nomExpedition">Nom du processus.</param>
        public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, System.DateTime lancement, string nomExpedition)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On charge le detail de l'expedition dans le thread de l'IHM.
                MyAppDispatcherHelper.Invoquer(() => ChargerDetailExpedition(idExpedition),
                                               DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Call back de Expedition est terminé.
        /// </summary>
        /// <param name="idExpedition">Id de l'expedition.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton)
        {
        }

        /// <summary>
        /// Call Back de lancement de la diffusion.
        /// </summary>
        /// <param name="idExpedition">Id.</param>
        /// <param name="idDiffusion">Id de la diffusion.</param>
        /// <param name="lancement">Date de lancement.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="nomDiffusion">Nom de la diffusion.</param>
        public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, System.DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la diffusion concernée.
                DiffusionTask diffusionTask = GetDiffusion(idDiffusion, idProgrammation);

                // S'il existe on met a jour les valeurs.
                if (diffusionTask != null)
                {
                    // On raffraichit les valeurs.
                    diffusionTask.SetIdTache(idDiffusion);
                    diffusionTask.DebutTache = lancement;
                    diffusionTask.SetEtatProgression(EnumEtatProgression.EnCours);
                    diffusionTask.Parent?.SetEtatProgression(EnumEtatProgression.EnCours);
                    RafraichirTachesEnCoursAAfficheMAP();
                    return;
                }

                // On ajoute la diffusion dans le thread de l'IHM.
                MyAppDispatcherHelper.Invoquer(() =>
                                               {
                                                   AjouterTacheDiffusion(idProgrammation, idExpedition, jeton, lancement, nomDiffusion, idDiffusion, EnumEtatProgression.EnCours);
                                                   RafraichirTachesEnCoursAAffiche();
                                               },
                                               DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Call back d'une diffusion.
        /// </summary>
        /// <param name="idExpedition">Id de l'expedition.</param>
        /// <param name="idDiffusion">Id de la diffusion.</param>
        /// <param name="etat">Etat de la diffusion.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion,
                                               EnumEtatProgression etat,
                                               string idProgrammation,
                                               Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la diffusion concernée.
                DiffusionTask diffusionTask = GetDiffusion(idDiffusion, idProgrammation);

                // Si c'est null on ne fait rien.
                if (diffusionTask == null)
                    return;

                // On raffraichit les valeurs.
                diffusionTask.SetEtatProgression(etat);

                // On retire la diffusion dans le thread de l'IHM.
                MyAppDispatcherHelper.Invoquer(() =>
                                               {
                                                   _travauxEnCours.Remove(diffusionTask);
                                                   RafraichirTachesEnCoursAAffiche();
                                               },
                                               DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Call back d'une commande.
        /// </summary>
        /// <param name="programId">Id du projet.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date de lancement.</param>
        /// <param name="nomCommande">Nom de la commande.</param>
        public void CallBack_LancerCommande(string programId, string idProgrammation, Jeton jeton, DateTime lancement, string nomCommande)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la commande concerné.
                CommandTaskVM commandeVM = GetCommande(programId, idProgrammation);

                // S'il existe on met a jour les valeurs.
                if (commandeVM != null)
                {
                    // On raffraichit les valeurs.
                    commandeVM.DebutTache = lancement;
                    commandeVM.SetEtatProgression(EnumEtatProgression.EnCours);
                    commandeVM.Parent?.SetEtatProgression(EnumEtatProgression.EnCours);
                    RafraichirTachesEnCoursAAfficheMAP();
                    return;
                }

                // On ajoute la commande dans le thread de l'IHM.
                MyAppDispatcherHelper.Invoquer(() => AjouterTacheCommande(idProgrammation, jeton, lancement, nomCommande, programId, EnumEtatProgression.EnCours),
                                               DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Call back d'une commande.
        /// </summary>
        /// <param name="programId">Id du projet.</param>
        /// <param name="etat">Etat progression modèle.</param>
        /// <param name="idProgrammation">Id du traitement.</param>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_CommandeTermined(string programId, EnumEtatProgression etat,
                                              string idProgrammation,
                                              Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la commande concerné.
                CommandTaskVM commandeVM = GetCommande(programId, idProgrammation);

                // Si c'est null on ne fait rien.
                if (commandeVM == null)
                    return;

                // On raffraichit les valeurs.
                commandeVM.SetEtatProgression(etat);
            }
        }

        /// <summary>
        /// Creation du tableau.
        /// </summary>
        /// <param name="jeton">Jeton.</param>
        /// <param name="lancement">Date du lancement</param>
        public void CallBack_CreerTableau(Jeton jeton, DateTime lancement)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la tache concernée.
                ReportStopTask balayageVM = GetGroupeExpeditionMAJIndex(jeton.NomProjet, jeton.NomUtilisateur);

                // S'il existe on met a jour les valeurs.
                if (balayageVM != null)
                {
                    // On raffraichit les valeurs.
                    balayageVM.DebutTache = lancement;
                    balayageVM.SetEtatProgression(EnumEtatProgression.EnCours);
                    RafraichirTachesEnCoursAAfficheMAP();
                    return;
                }

                // On ajoute la tache dans le thread de l'IHM.
                MyAppDispatcherHelper.Invoquer(() =>
                                               {
                                                   AjouterTacheStandardMajIndex(jeton, lancement);
                                                   RafraichirTachesEnCoursAAffiche();
                                               },
                                               DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Annulation de la creation du tableau.
        /// </summary>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_AnnulationCreation(Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la tache concernée.
                ReportStopTask balayageVM = GetGroupeExpeditionMAJIndex(jeton.NomProjet, jeton.NomUtilisateur);

                // S'il existe on le retire.
                if (balayageVM != null)
                {
                    // On raffraichit les valeurs.
                    MyAppDispatcherHelper.Invoquer(() =>
                                                   {
                                                       _travauxEnCours.Remove(balayageVM);
                                                       RafraichirTachesEnCoursAAffiche();
                                                   },
                                                   DispatcherPriority.Send);
                }
            }
        }

        /// <summary>
        /// Tableau est terminé.
        /// </summary>
        /// <param name="jeton">Jeton.</param>
        public void CallBack_TableauTermined(Jeton jeton)
        {
            // On verrouille.
            lock (_synchro)
            {
                // On recupere la tache concernée.
                ReportStopTask balayageVM = GetGroupeExpeditionMAJIndex(jeton.NomProjet,
                                                                        jeton.NomUtilisateur);

                // S'il existe on le retire.
                if (balayageVM != null)
                {
                    // On raffraichit les valeurs.
                    MyAppDispatcherHelper.Invoquer(() =>
                                                   {
                                                       _travauxEnCours.Remove(balayageVM);
                                                       RafraichirTachesEnCoursAAffiche();
                                                   },
                                                   DispatcherPriority.Send);
                }
            }
        }

        #endregion
    }
}
