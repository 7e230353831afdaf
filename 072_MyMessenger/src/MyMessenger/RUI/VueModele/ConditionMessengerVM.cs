using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.RUI.VueModele.Regles;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele
{
    /// <summary>
    /// Vue modèle permettant de gérer une condition de type messenger
    /// </summary>
    public sealed class ConditionMessengerVM : VueModeleBase<ConditionMessenger>, IVueModeleBaseDC
    {
        /// <summary>
        /// Vue modèle de construction diffusion
        /// </summary>
        private readonly ConstructionDiffusionVM _constructionDiffusion;

        /// <summary>
        /// Règle qui gère la cohérence d'une condition de diffusion
        /// </summary>
        public RegleConditionDiffusion RegleCondition => _regleCondition;

        /// <summary>
        /// Règle qui gère la cohérence d'une condition de diffusion
        /// </summary>
        private readonly RegleConditionDiffusion _regleCondition;

        /// <summary>
        /// Permet de savoir si la récupération est en cours
        /// </summary>
        public bool IsRecuperationEnCours
        {
            get => _isRecuperationEnCours;
            set
            {
                _isRecuperationEnCours = value;
                OnPropertyChanged(ProprieteIsRecuperationEnCours);
            }
        }

        /// <summary>
        /// Permet de savoir si la récupération est en cours
        /// </summary>
        private bool _isRecuperationEnCours;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteIsRecuperationEnCours = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.IsRecuperationEnCours);

        /// <summary>
        /// Permet de savoir si le test est en cours
        /// </summary>
        public bool IsTestEnCours
        {
            get => _isTestEnCours;
            set
            {
                _isTestEnCours = value;
                OnPropertyChanged(ProprieteIsTestEnCours);
            }
        }

        /// <summary>
        /// Permet de savoir si le test est en cours
        /// </summary>
        private bool _isTestEnCours;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteIsTestEnCours = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.IsTestEnCours);

        /// <summary>
        /// Nom du lien messenger
        /// </summary>
        public string Nom
        {
            get => _nom;
            set
            {
                _nom = value;
                OnPropertyChanged(ProprieteNom);
            }
        }

        /// <summary>
        /// Nom du lien messenger
        /// </summary>
        private string _nom;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteNom = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.Nom);

        /// <summary>
        /// Collection de classeur
        /// </summary>
        public ObservableCollection<ClasseurVM> Classeurs => _classeurs;

        /// <summary>
        /// Collection de classeur
        /// </summary>
        private readonly ObservableCollection<ClasseurVM> _classeurs;

        /// <summary>
        /// Classeur
        /// </summary>
        public ClasseurVM Classeur
        {
            get => _classeur;
            set
            {
                _classeur = value;
                // Clearing the sheet also clears the cell through the Feuille setter, so changing
                // the workbook never leaves a sheet or cell from the previous workbook selected.
                // This runs before the label notification so the label is rebuilt from the cleared
                // state.
                Feuille = null;
                OnPropertyChanged(ProprieteClasseur);
                OnPropertyChanged(ProprieteLibelleClasseurFeuilleCellule);
                RegleCondition?.Verifier();
            }
        }

        /// <summary>
        /// Classeur
        /// </summary>
        private ClasseurVM _classeur;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteClasseur = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.Classeur);

        /// <summary>
        /// Permet de savoir si le drop down du classeur doit être ouvert
        /// </summary>
        public bool IsClasseurDropDownOpen
        {
            get => _isClasseurDropDownOpen;
            set
            {
                _isClasseurDropDownOpen = value;
                OnPropertyChanged(ProprieteIsClasseurDropDownOpen);
                // When the workbook list closes with a workbook that has sheets but no sheet
                // chosen yet, the sheet list opens next. Together with the same rule in
                // IsFeuilleDropDownOpen, this leads the user through workbook, sheet and cell in
                // order.
                if (!value && Classeur != null && Classeur.Feuilles.Any() && Feuille == null)
                {
                    IsFeuilleDropDownOpen = true;
                }
            }
        }

        /// <summary>
        /// Permet de savoir si le drop down du classeur doit être ouvert
        /// </summary>
        private bool _isClasseurDropDownOpen;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteIsClasseurDropDownOpen = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.IsClasseurDropDownOpen);

        /// <summary>
        /// Feuille
        /// </summary>
        public FeuilleVM Feuille
        {
            get => _feuille;
            set
            {
                _feuille = value;
                // Same cascade one level down: a new sheet always starts with no cell, and the
                // label update below sees that.
                Cellule = null;
                OnPropertyChanged(ProprieteFeuille);
                OnPropertyChanged(ProprieteLibelleClasseurFeuilleCellule);
            }
        }

        /// <summary>
        /// Feuille
        /// </summary>
        private FeuilleVM _feuille;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteFeuille = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.Feuille);

        /// <summary>
        /// Permet de savoir si le drop down de la feuille doit être ouvert
        /// </summary>
        public bool IsFeuilleDropDownOpen
        {
            get => _isFeuilleDropDownOpen;
            set
            {
                _isFeuilleDropDownOpen = value;
                OnPropertyChanged(ProprieteIsFeuilleDropDownOpen);
                // Opens the cell list once the sheet list closes, if the sheet has cells and none
                // is chosen yet.
                if (!value && Feuille != null && Feuille.Cellules.Any() && Cellule == null)
                {
                    IsCelluleDropDownOpen = true;
                }
            }
        }

        /// <summary>
        /// Permet de savoir si le drop down de la feuille doit être ouvert
        /// </summary>
        private bool _isFeuilleDropDownOpen;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteIsFeuilleDropDownOpen = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.IsFeuilleDropDownOpen);

        /// <summary>
        /// Cellule
        /// </summary>
        public CelluleVM Cellule
        {
            get => _cellule;
            set
            {
                _cellule = value;
                OnPropertyChanged(ProprieteCellule);
                OnPropertyChanged(ProprieteLibelleClasseurFeuilleCellule);
                RegleCondition?.Verifier();
            }
        }

        /// <summary>
        /// Cellule
        /// </summary>
        private CelluleVM _cellule;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteCellule = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.Cellule);

        /// <summary>
        /// Permet de savoir si le drop down de la cellule doit être ouvert
        /// </summary>
        public bool IsCelluleDropDownOpen
        {
            get => _isCelluleDropDownOpen;
            set
            {
                _isCelluleDropDownOpen = value;
                OnPropertyChanged(ProprieteIsCelluleDropDownOpen);
            }
        }

        /// <summary>
        /// Permet de savoir si le drop down de la cellule doit être ouvert
        /// </summary>
        private bool _isCelluleDropDownOpen;

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteIsCelluleDropDownOpen = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.IsCelluleDropDownOpen);

        /// <summary>
        /// Classeur + feuille + cellule
        /// </summary>
        public string LibelleClasseurFeuilleCellule
        {
            get
            {
                // The label exists only once all three levels are chosen; a partial choice gives
                // null.
                if (Classeur is null || Feuille is null || Cellule is null)
                {
                    return null;
                }

                // For workbook "Ventes", sheet "T1" and a cell named "B2", this gives "[Classeur :
                // Ventes - Feuille : T1 - Cellule : B2]".
                return "[Classeur : " + Classeur.Nom + " - Feuille : " + Feuille.Nom + " - Cellule : " + Cellule.GetNom() + "]";
            }
        }

        /// <summary>
        /// Mets le nom du membre à jour
        /// </summary>
        private static readonly string ProprieteLibelleClasseurFeuilleCellule = ReflexionHelper<ConditionMessengerVM>.GetNomMembreAvecAjout(i => i.LibelleClasseurFeuilleCellule);

        /// <summary>
        /// Change le choix du classeur/feuille/cellule
        /// </summary>
        /// <remarks>Le classeur/feuille/cellule a pu changer donc on a mis à jour la collection de classeurs en amont donc c'est plus simple de récupérer l'instance mise à jour de classeur/feuille/cellule avant d'appeler le setter</remarks>
        /// <summary>
        /// Checks the condition's rules again, after its file changed.
        /// </summary>
        internal void ReverifierRegles() => RegleHelper.Verifier(Regles);

        internal void RestoreSelection(string nom, string nomClasseur, string nomFeuille, string nomCellule)
        {
            Nom = nom;
            // Names match without regard to case. If no workbook matches, the setter receives
            // null, which also clears the sheet and cell. The lookups below then stop, so a
            // partial match leaves only the levels that were found.
            Classeur = Classeurs.FirstOrDefault(i => string.Equals(i.Nom, nomClasseur, StringComparison.OrdinalIgnoreCase));
            if (Classeur != null)
            {
                // Looks up the sheet inside the workbook instance that was just found, so the
                // selection uses objects from the current Classeurs collection and not stale ones.
                Feuille = Classeur.Feuilles.FirstOrDefault(i => string.Equals(i.Nom, nomFeuille, StringComparison.OrdinalIgnoreCase));
                if (Feuille != null)
                {
                    Cellule = Feuille.Cellules.FirstOrDefault(i => string.Equals(i.GetNom(), nomCellule, StringComparison.OrdinalIgnoreCase));
                }
            }
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="constructionDiffusion">vue modèle de construction diffusion</param>
        /// <param name="condition">objet métier</param>
        /// <param name="isRecuperationListes">Permet de savoir si les listes doivent être récupérées</param>
        internal ConditionMessengerVM(ConstructionDiffusionVM constructionDiffusion, ConditionMessenger condition, bool isRecuperationListes) : base(condition)
        {
            _constructionDiffusion = constructionDiffusion;

            _nom = condition.Nom;
            _classeurs = new ObservableCollection<ClasseurVM>();

            //On est en mode récupération d'une instance sauvegardée dans un projet donc on récupère les listes
            if (isRecuperationListes)
            {
                // The task is not awaited, so the constructor returns before the lists are loaded.
                // Classeurs starts empty and fills later, and the workbook list opens only after
                // the fetch completes.
                _ = RecupererListesEtOuvrirClasseur();
            }
            //On est en mode création et on diffuse donc il manque les DTO de classeurs/feuilles/cellules (qui sont les parents vers les child à récupérer (Classeurs car on diffuse, feuilles et cellules car elles sont en IdReference))
            else
            {
                // Builds a one-branch tree from the condition's stored names: one workbook holding
                // one sheet holding one cell. RestoreSelection can then find and select those
                // instances without a server call.
                CelluleDTO VarLCelluleDTO = new CelluleDTO(condition.Cellule, condition.LibelleCellule);
                FeuilleDTO VarLFeuilleDTO = new FeuilleDTO(condition.Feuille);
                VarLFeuilleDTO.Cellules.Add(VarLCelluleDTO);
                ClasseurDTO VarLClasseurDTO = new ClasseurDTO(condition.Classeur);
                VarLClasseurDTO.Feuilles.Add(VarLFeuilleDTO);

                Classeurs.Add(new ClasseurVM(VarLClasseurDTO));
                RestoreSelection(condition.Nom, condition.Classeur, condition.Feuille, condition.Cellule);
            }

            //Règles
            _regleCondition = new RegleConditionDiffusion(_constructionDiffusion, this);
            //On vérifie les règles sinon le 1er appel ne sert à rien
            RegleCondition.Verifier();
            // Verifier runs once before the rule is registered, so the rule state is already
            // current when the dialog first shows. The property setters call it with ?. because
            // they may run before _regleCondition is assigned.
            Regles.Add(RegleCondition);
        }

        /// <summary>
        /// Récupère les listes puis ouvre le choix du classeur
        /// </summary>
        private async Task RecupererListesEtOuvrirClasseur()
        {
            await RecupererListes();
            IsClasseurDropDownOpen = true;
        }

        /// <summary>
        /// Récupère les listes à partir d'une instance existante
        /// </summary>
        private async Task RecupererListes()
        {
            try
            {
                //Controle
                if (IsRecuperationEnCours)
                {
                    // Guard against a second fetch while one is running. For example, a binding
                    // can trigger it again before the first call finishes.
                    return;
                }

                //On est en récupération, ça évite d'appeler la méthode une nouvelle fois avant que la 1ère soit terminée (binding)
                IsRecuperationEnCours = true;

                //On récupère les listes
                PersistanceProjetClient VarLPersistanceProjet = _constructionDiffusion.Projet.Source.PersistanceProjet;
                // The project's persistence is cast to the messenger reader. If it is a different
                // type, the cast throws and the catch below reports the error.
                PersistanceMySystemClientLectureMessenger VarLPersistanceMessengerSystem = (PersistanceMySystemClientLectureMessenger)VarLPersistanceProjet.GetPersistance();
                RetourAvecErreur<List<ClasseurDTO>> VarLRetour = await VarLPersistanceMessengerSystem.RetrouverAlertes(
                    _constructionDiffusion.ObjetBinded,
                    VarLPersistanceProjet.Projet.IdentifiantConnexion);

                // Each returned workbook is appended. Callers that want a fresh list must clear
                // Classeurs first.
                foreach (ClasseurDTO VarLClasseurDTO in VarLRetour.Retour)
                {
                    Classeurs.Add(new ClasseurVM(VarLClasseurDTO));
                }
            }
            catch (Exception VarLException)
            {
                Journal.EcrireException(VarLException);
                Prompt.ShowException(VarLException);
                IsRecuperationEnCours = false;
            }
            finally
            {
                // Runs on both success and failure, so Rafraichir is enabled again afterwards.
                IsRecuperationEnCours = false;
            }
        }

        /// <summary>
        /// Commande qui permet de rafraichir la condition sélectionnée
        /// </summary>
        public ICommand RafraichirCommand => _rafraichirCommand ?? (_rafraichirCommand = new DelegateCommandAsync(Rafraichir, CanRafraichir, null, false, true));

        /// <summary>
        /// Commande qui permet de rafraichir la condition sélectionnée
        /// </summary>
        private ICommand _rafraichirCommand;

        /// <summary>
        /// Commande qui permet de rafraichir la condition sélectionnée
        /// </summary>
        private async Task Rafraichir(CancellationToken cancellationToken)
        {
            //On mémorise
            string VarLClasseur = Classeur?.Nom;
            // The names are saved before the selection is cleared. The setters null out the lower
            // levels, so they cannot be read afterwards.
            string VarLFeuille = Feuille?.Nom;
            string VarLCellule = Cellule?.GetNom();

            //On désactive les choix avant de tout recharger
            Classeur = null;
            Feuille = null;
            Cellule = null;

            //On vide les listes
            Classeurs.Clear();
            // The list is cleared before fetching because RecupererListes only appends; without
            // this, each refresh would duplicate every workbook.
            await RecupererListes();

            //On met à jour le choix
            RestoreSelection(Nom, VarLClasseur, VarLFeuille, VarLCellule);

            //On met le focus sur le choix non fait
            if (Classeur is null)
            {
                IsClasseurDropDownOpen = true;
            }
            else if (Feuille is null)
            {
                IsFeuilleDropDownOpen = true;
            }
            else if (Cellule is null)
            {
                IsCelluleDropDownOpen = true;
            }

            //Je mets à jour les commandes
            CommandHelper.MettreAJourCanExecute();
        }

        /// <summary>
        /// Contrôle l'état de la commande Rafraichir
        /// </summary>
        private bool CanRafraichir()
        {
            // Refreshing is blocked while a fetch is in progress, which matches the guard inside
            // RecupererListes.
            return !IsRecuperationEnCours;
        }

        /// <summary>
        /// Commande qui permet de savoir si la condition sélectionnée est fonctionnelle
        /// </summary>
        public ICommand TesterCommand => _testerCommand ?? (_testerCommand = new DelegateCommandAsync(Tester, CanTester, null, false, true));

        /// <summary>
        /// Commande qui permet de savoir si la condition sélectionnée est fonctionnelle
        /// </summary>
        private ICommand _testerCommand;

        /// <summary>
        /// Contrôle l'état de la commande Tester
        /// </summary>
        private bool CanTester()
        {
            // This check also gates OkCommand, so the dialog can be confirmed only with a complete
            // selection that satisfies the rule and no test running.
            return !IsTestEnCours
                && Classeur != null
                && Feuille != null
                && Cellule != null
                && RegleCondition.IsRespected;
        }

        /// <summary>
        /// Commande qui permet de savoir si la condition sélectionnée est fonctionnelle
        /// </summary>
        private async Task Tester(CancellationToken cancellationToken)
        {
            IsTestEnCours = true;

            try
            {
                PersistanceProjetClient VarLPersistanceProjet = _constructionDiffusion.Projet.Source.PersistanceProjet;
                // The file lookup below uses First, so it throws if no file in ListeFichierDiffused
                // has a name matching the selected workbook (case ignored). The selected workbook must
                // therefore be one of the files being distributed.
                PersistanceMySystemClientLectureMessenger VarLPersistanceMessengerSystem = (PersistanceMySystemClientLectureMessenger)VarLPersistanceProjet.GetPersistance();

                //Récupération du fichier en train d'être construit
                FichierDiffused VarLFichier = _constructionDiffusion.ObjetBinded.ListeFichierDiffused.First(IsFichierDuClasseur);

                // The server receives the file path of the matched file together with the sheet name
                // and cell name. It does not receive the workbook view model.
                RetourAvecErreur VarLRetourAvecErreur = await VarLPersistanceMessengerSystem.TesterAlerte(
                    _constructionDiffusion.ObjetBinded,
                    VarLFichier.Source,
                    Feuille.Nom,
                    Cellule.GetNom(),
                    VarLPersistanceProjet.Projet.IdentifiantConnexion);

                // The busy flag is reset before any prompt opens, so the Tester command is available
                // again as soon as the result is shown.
                IsTestEnCours = false;
                if (!VarLRetourAvecErreur.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(VarLRetourAvecErreur, string.Empty);
                    return;
                }

                Prompt.ShowInformation(Traduction.rs_ConditionBienParametred);
            }
            finally
            {
                IsTestEnCours = false;
            }
        }

        /// <summary>
        /// Commande qui permet de valider le lien
        /// </summary>
        public ICommand OkCommand => _okCommand ?? (_okCommand = new DelegateCommand(Ok, CanTester));

        /// <summary>
        /// Commande qui permet de valider le lien
        /// </summary>
        private ICommand _okCommand;

        /// <summary>
        /// Commande qui permet de valider le lien
        /// </summary>
        private void Ok()
        {
            // Closes the dialog. The only difference from Annuler is the second argument, true
            // here and false there, which tells confirm apart from cancel.
            WindowManager.CloseWindow(this, true, true);
        }

        /// <summary>
        /// Commande qui permet de sortir du dialogue
        /// </summary>
        public ICommand AnnulerCommand => _annulerCommand ?? (_annulerCommand = new DelegateCommand(Annuler));

        /// <summary>
        /// Commande qui permet de sortir du dialogue
        /// </summary>
        private ICommand _annulerCommand;

        /// <summary>
        /// Commande qui permet de sortir du dialogue
        /// </summary>
        private void Annuler()
        {
            WindowManager.CloseWindow(this, false, true);
        }

        /// <summary>
        /// Traite les fermetures
        /// </summary>
        public void OnFermer()
        {
        }

        /// <summary>
        /// Permet de savoir si le fichier diffusé correspond au classeur choisi
        /// </summary>
        private bool IsFichierDuClasseur(FichierDiffused fichier)
        {
            // Compares the distributed file's name, as returned by PathHelper.GetNomFichier with
            // its flag set to true, against the workbook name, ignoring case.
            return string.Equals(PathHelper.GetNomFichier(fichier.Source, true), Classeur.Nom, StringComparison.OrdinalIgnoreCase);
        }
    }
}
