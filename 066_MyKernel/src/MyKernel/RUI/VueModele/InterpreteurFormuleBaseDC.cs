/*
 * Abstract view model behind a formula editor: it keeps the formula being edited in a lazily
 * created ProprieteFormuleDC, a list of formula categories, and a sorted list of insertable
 * entries filtered by the selected category and the search text. A category selection change or a
 * change in the spreadsheet elements rebuilds that list through MiseAJourListeFormules and
 * SetLibelleFormules, and double-clicking an entry inserts its text into the formula with a
 * computed caret position. Switching language translates the current formula text and reloads
 * entry names. Validation translates identifiers to names, asks the interpreter, then falls back
 * to the base rules, and it relies on InitialiserZone having created the zone rule first.
 * Subclasses supply the execution type, the themes and the SQL flag, and owners call
 * DesabonnerElementsTableur to detach from the spreadsheet elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Page.Interpreteur;
using MyKernel.RUI.Page.Message;
using MyKernel.RUI.Page.Selecteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele
{
    public abstract class InterpreteurFormuleBaseDC : ProprieteVueModeleDCBase
    {
        /// <summary>
        /// May be null; when it is, AjouterTableCorrespondance adds no Correspondances category and
        /// no correspondence entries exist.
        /// </summary>
        protected readonly IReadOnlyTableCorrespondanceOwner _TableCorrespondanceOwner;
        /// <summary>
        /// Passed unchanged to the interpreter by GetFormule.
        /// </summary>
        protected readonly bool _IsAutoriserPreviousRecord;

        /// <summary>
        /// Default view over LibelleFormule, sorted by name ascending; MiseAJourNomFormules
        /// refreshes it so entries re-sort after names change language.
        /// </summary>
        private readonly ICollectionView _CollectionFormules;
        private readonly ElementsTableur _ElementsTableur;
        private RegleZoneChampExiste _RegleZoneChampExiste;
        /// <summary>
        /// Stays null until AjouterTableCorrespondance runs with an owner; SetLibelleFormules skips
        /// correspondence entries while it is null.
        /// </summary>
        private List<FormuleVM> _TableCorrespondanceBase;
        private readonly string _TexteFormuleDefaut;
        private readonly EnumLangue _LangueFormule;
        /// <summary>
        /// Read when FormuleColorised is first created, so it must be set before the first access
        /// to FormuleColorised (including through Langue) to reach the formula property.
        /// </summary>
        public ContainerGenerateurIdentifiantChamp GenerateurIdentifiantChamp;
        private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumThemeFormule>> categorieFormule;
        private readonly SelecteurUnique<NommableValeurTraduisibleVM<EnumThemeFormule>> _CategorieFormuleSelecteur;
        private readonly ObservableCollection<FormuleVM> libelleFormule;
        private readonly SelecteurUnique<FormuleVM> selecteurFormule;
        private ProprieteFormuleDC formuleColorised;
        private int selectedFormuleIndex;
        /// <summary>
        /// Reading this creates FormuleColorised if it does not exist yet.
        /// </summary>
        public EnumLangue Langue => FormuleColorised.Langue;
        private string texteRechercheFonction = string.Empty;
        protected abstract EnumTypeExecution GetTypeExecution();
        /// <summary>
        /// The ElementsChanged subscription keeps this instance referenced by the spreadsheet
        /// elements until DesabonnerElementsTableur is called.
        /// </summary>
        protected InterpreteurFormuleBaseDC(string texteFormule, EnumLangue langueFormule, UndoRedoManager undoRedoManager, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, ElementsTableur elementsTableur, bool isAutoriserPreviousRecord) : base(false, undoRedoManager, true)
        {
            _TexteFormuleDefaut = texteFormule;
            _LangueFormule = langueFormule;
            _TableCorrespondanceOwner = tableCorrespondanceOwner;
            _IsAutoriserPreviousRecord = isAutoriserPreviousRecord;
            _ElementsTableur = elementsTableur;
            _ElementsTableur.ElementsChanged += OnElementZonesChanged;
            SelectedFormuleIndex = 1; //on sélectionne la formule
            libelleFormule = new ObservableCollection<FormuleVM>();
            _CollectionFormules = CollectionViewSource.GetDefaultView(LibelleFormule);
            _CollectionFormules.SortDescriptions.Add(new SortDescription(FormuleVM.NomPropertyName, ListSortDirection.Ascending));
            selecteurFormule = new SelecteurUnique<FormuleVM>(string.Empty);
            _CategorieFormuleSelecteur = new SelecteurUnique<NommableValeurTraduisibleVM<EnumThemeFormule>>(string.Empty);
            // Subscribed before the categories exist, so any later selection of a category
            // immediately rebuilds the entry list.
            _CategorieFormuleSelecteur.SelectionChanged += OnCategorieFormuleSelectionChanged;
            categorieFormule = new ObservableCollection<NommableValeurTraduisibleVM<EnumThemeFormule>>();
            // ListeFormules is virtual, so an override runs here before the derived constructor's
            // body has set its own fields.
            InitialiserCategorieFormule();
        }


        public ObservableCollection<NommableValeurTraduisibleVM<EnumThemeFormule>> CategorieFormule => categorieFormule;

        private SelecteurUnique<NommableValeurTraduisibleVM<EnumThemeFormule>> CategorieFormuleSelecteur => _CategorieFormuleSelecteur;

        public ObservableCollection<FormuleVM> LibelleFormule => libelleFormule;

        public SelecteurUnique<FormuleVM> SelecteurFormule => selecteurFormule;

        /// <summary>
        /// Created once through the virtual GetProprieteFormuleDC and reused for the lifetime of
        /// the view model.
        /// </summary>
        public ProprieteFormuleDC FormuleColorised => formuleColorised ?? (formuleColorised = GetProprieteFormuleDC());

        protected virtual ProprieteFormuleDC GetProprieteFormuleDC()
        {
            // Starts from the default text and language given to the constructor, with an empty
            // description list.
            return new ProprieteFormuleDC(_TexteFormuleDefaut, _LangueFormule, new List<IDescriptionNommed>(), GenerateurIdentifiantChamp);
        }
        
        public int SelectedFormuleIndex
        {
            get { return selectedFormuleIndex; }
            set
            {
                selectedFormuleIndex = value;
                OnPropertyChanged(nameof(SelectedFormuleIndex));
            }
        }

        public string TexteRechercheFonction
        {
            get => texteRechercheFonction;
            set
            {
                // Stored first so that both paths below filter with the new text.
                texteRechercheFonction = value;
                //si on fait une recherche sur le nom, on sort de la catégorie
                if(CategorieFormuleSelecteur.SelectedItem == null)
                {
                    NommableValeurTraduisibleVM<EnumThemeFormule> categorieToutes = CategorieFormule.FirstOrDefault(e => e.Valeur == EnumThemeFormule.Toutes);
                    // Selecting Toutes raises SelectionChanged, which rebuilds the list; if Toutes
                    // is absent and nothing is selected, the list is not rebuilt.
                    if (categorieToutes != null) //il faut que CategorieFormuleSelecteur soit null cf binding dans XAML
                    {
                        categorieToutes.IsSelected = true;
                    }
                }
                else
                {
                    MiseAJourListeFormules(); //correction d'un bug     //on passe par ici quand on saisit le nom dans la zone Rechercher
                }
                OnPropertyChanged(nameof(TexteRechercheFonction));
            }
        }

        /// <summary>
        /// Acts as one half of a language pair: setting false only raises notifications, setting
        /// true translates and reloads.
        /// </summary>
        public bool IsAnglais
        {
            get => Langue == EnumLangue.English;

            set
            {
                if (value)
                {
                    // The current text is wrapped with its current language, translated to
                    // English, and written back with the new language.
                    TexteFormule formuleTexte = new(FormuleColorised.Formule, FormuleColorised.Langue);
                    formuleTexte.SetLangueEtTraduire(EnumLangue.English);
                    FormuleColorised.SetTexteFormule(formuleTexte.TexteOrigine, EnumLangue.English);
                    MiseAJourNomFormules(); //pour changer la langue dans les descriptions
                    MiseAJourListeFormules();
                }
                // Both properties are raised because one language change flips both getters.
                OnPropertyChanged(nameof(IsFrancais));
                OnPropertyChanged(nameof(IsAnglais));
            }
        }

        /// <summary>
        /// Mirror of IsAnglais for French.
        /// </summary>
        public bool IsFrancais
        {
            get => Langue == EnumLangue.Francais;

            set
            {
                if (value)
                {
                    TexteFormule formuleTexte = new(FormuleColorised.Formule, FormuleColorised.Langue);
                    formuleTexte.SetLangueEtTraduire(EnumLangue.Francais);
                    FormuleColorised.SetTexteFormule(formuleTexte.TexteOrigine, EnumLangue.Francais);
                    MiseAJourNomFormules();
                    MiseAJourListeFormules();
                }
                OnPropertyChanged(nameof(IsFrancais));
                OnPropertyChanged(nameof(IsAnglais));
            }
        }

        #region Commandes


        public ICommand VerifierSyntaxeCommand => _VerifierSyntaxeCommand ?? (_VerifierSyntaxeCommand = new DelegateCommand(ExecuteVerifierSyntaxe));
        private ICommand _VerifierSyntaxeCommand;
        /// <summary>
        /// Shows a confirmation when the formula is valid, otherwise the error details from
        /// IsValide.
        /// </summary>
        private void ExecuteVerifierSyntaxe()
        {
            RetourAvecErreur retourAvecErreur = IsValide();
            if (retourAvecErreur.IsOperationReussie)
            {
                Prompt.ShowInformation(Traduction.rs_FormuleValide);
                return;
            }

            Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
        }

        public ICommand AjouterOperateurCommand => _AjouterOperateurCommand ?? (_AjouterOperateurCommand = new DelegateCommand<string>(ExecuteAjouterOperateur));
        private ICommand _AjouterOperateurCommand;
        private void ExecuteAjouterOperateur(string formule)
        {
            // The operator is wrapped in ampersands before insertion, with -1 passed as the caret
            // position as in the other insertions that compute none.
            FormuleColorised.RaiseInsertionDansFormule("&" + formule + "&", -1, false);
        }

        public ICommand AjouterVariableCommand => _AjouterVariableCommand ?? (_AjouterVariableCommand = new DelegateCommand<EnumFormule>(ExecuteAjouterVariable));
        private ICommand _AjouterVariableCommand;


        private void ExecuteAjouterVariable(EnumFormule formule)
        {
            // Only the string and float variable kinds are handled; any other value is ignored.
            if (!formule.IsIn(EnumFormule.VariableString, EnumFormule.VariableFloat)) return;
            FormuleVM formuleVM = new(formule, Langue, SelecteurFormule, true);
            // Reuses the list double-click path so the caret is placed the same way as when the
            // entry is picked from the list.
            OnFormuleMouseDoubleClick(formuleVM, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Drives both the category list and what Toutes expands to; overrides change both.
        /// </summary>
        protected virtual IEnumerable<EnumThemeFormule> ListeFormules() => EnumThemeFormuleHelper.GetThemesStandard();

        protected void InsererFormule(string formule)
        {
            FormuleColorised.RaiseInsertionDansFormule(formule, -1, false);
        }

        /// <summary>
        /// Fills the zone completion list, then registers a rule that re-interprets the formula
        /// through GetFormuleRetour; each call adds another rule to Avertissements.
        /// </summary>
        protected void InitialiserZone()
        {
            MiseAJourZones();

            _RegleZoneChampExiste = new RegleZoneChampExiste(GetFormuleRetour, _ElementsTableur, true);
            Avertissements.Add(_RegleZoneChampExiste);
        }
        
        public virtual IRetourAvecErreur<FormuleBase> GetFormule()
        {
            // Field identifiers in the text are turned back into names before interpretation in
            // the current language.
            return Interpreteur.Interpreter(MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(FormuleColorised.Formule, FormuleColorised.Langue), GenerateurIdentifiantChamp, EnumSensTraductionChamp.IdentifiantVersNom, _TableCorrespondanceOwner), Langue, _IsAutoriserPreviousRecord, GenerateurIdentifiantChamp, null, null);
        }

        public void DesabonnerElementsTableur()
        {
            _ElementsTableur.ElementsChanged -= OnElementZonesChanged;
        }

        /// <summary>
        /// The list and selection are cleared first so no stale entry stays selected; with no
        /// category selected the list ends empty.
        /// </summary>
        private void MiseAJourListeFormules()
        {
            LibelleFormule.Clear();
            SelecteurFormule.Deselectionner(true);
            if (CategorieFormuleSelecteur.SelectedItem != null)
            {
                SetLibelleFormules(CategorieFormuleSelecteur.SelectedItem.Valeur);
            }
            
        }

        /// <summary>
        /// Appends up to three sources in order: spreadsheet zones (only for ZonesDuClasseur),
        /// correspondence tables (for Correspondances or Toutes, once loaded) and built-in
        /// formulas, each filtered by the search text and wired to its own double-click handler.
        /// For example, Toutes gives correspondence entries plus every formula of every theme, but
        /// no zones.
        /// </summary>
        protected virtual void SetLibelleFormules(EnumThemeFormule categorie)
        {
            if (categorie == EnumThemeFormule.ZonesDuClasseur)
            {
                // Refreshes the completion zone names so they match the zones listed below.
                MiseAJourZones();
                foreach (FormuleVM formule in _ElementsTableur.Zones.Select(itemZone => new FormuleVM(EnumFormule.ZoneString, itemZone.Nom, SelecteurFormule)).ToList())
                {
                    if (formule.IsMatchRecherche(TexteRechercheFonction, false))
                    {
                        formule.SubscribeInvalidated(OnZoneFormuleMouseDoubleClick);
                        LibelleFormule.Add(formule);
                    }
                }
            }

            if (categorie.IsIn(EnumThemeFormule.Correspondances, EnumThemeFormule.Toutes) && _TableCorrespondanceBase != null)
            {
                foreach (FormuleVM formule in _TableCorrespondanceBase)
                {
                    if (formule.IsMatchRecherche(TexteRechercheFonction, false))
                    {
                        formule.SubscribeInvalidated(OnTablecorrespondancebaseFormuleMouseDoubleClick);
                        LibelleFormule.Add(formule);
                    }
                }
            }

            // Toutes expands all themes from ListeFormules; any other category maps to its own
            // formulas.
            IEnumerable<EnumFormule> listeFormules = categorie switch
            {
                EnumThemeFormule.Toutes => ListeFormules().ToArray().ToListEnumFormule(),
                _ => categorie.ToListEnumFormule()
            };
            foreach (EnumFormule enumFormule in listeFormules)
            {
                FormuleVM formule = new(enumFormule, Langue, SelecteurFormule, true);
                if (formule.IsMatchRecherche(TexteRechercheFonction, false))
                {
                    formule.SubscribeInvalidated(OnFormuleMouseDoubleClick);
                    LibelleFormule.Add(formule);
                }
            }


        }

        private void MiseAJourZones()
        {
            CompletionContextuelZone completionContextuelZone = FormuleColorised.GetCompletionZone();
            // Nothing is replaced when there is no zone list to fill or no spreadsheet elements.
            if (completionContextuelZone.ListeZonesClasseur == null || _ElementsTableur == null) return;
            completionContextuelZone.ListeZonesClasseur.Clear();
            completionContextuelZone.ListeZonesClasseur.AddRange(_ElementsTableur.Zones.Select(item => item.Nom));
        }

        private void OnTablecorrespondancebaseFormuleMouseDoubleClick(object sender, EventArgs e)
        {
            FormuleVM formule = (FormuleVM) sender;
            string fonction = FormuleBIHelper.GetNomFormule(EnumFormule.Correspondance, Langue);
            string formuleTexte = fonction + "(" + formule.Nom + ")";
            // For a function name of 5 characters the caret position passed is 8.
            int positionPoint = fonction.Length + 3;
            FormuleColorised.RaiseInsertionDansFormule(formuleTexte, positionPoint, false);
        }

        /// <summary>
        /// Replaces the whole formula text, not just the part at the caret.
        /// </summary>
        public void AjouterFormule(EnumFormule value)
        {
            FormuleVM formule = new(value, FormuleColorised.Langue, null, true);
            FormuleColorised.Formule = formule.GetCompletionText();
            // Moves back three characters per parameter; a completion of 20 characters with 2
            // parameters gives 20 - 6 + 1 = 15.
            FormuleColorised.PositionSelectionInitiale = FormuleColorised.Formule.Length - formule.Parametres.Count * 3 + 1;
            // Once the whole formula is replaced, the Mathematiques category is selected
            // if it is present. If it is absent, the current category stays.
            NommableValeurTraduisibleVM<EnumThemeFormule> categorieFormule = CategorieFormule.FirstOrDefault(e => e.Valeur == EnumThemeFormule.Mathematiques);
            if (categorieFormule != null)
            {
                categorieFormule.IsSelected = true;
            }
        }

        private void InitialiserCategorieFormule()
        {
            foreach (EnumThemeFormule formule in ListeFormules())
            {
                // Each category view model shares CategorieFormuleSelecteur, so selecting one
                // raises OnCategorieFormuleSelectionChanged.
                CategorieFormule.Add(new NommableValeurTraduisibleVM<EnumThemeFormule>(formule, categorie => categorie.ToNomTraduisible().GetTextTranslated(), CategorieFormuleSelecteur));
            }
        }

        protected void AjouterTableCorrespondance()
        {
            if (_TableCorrespondanceOwner != null)
            {
                CategorieFormule.Add(new NommableValeurTraduisibleVM<EnumThemeFormule>(EnumThemeFormule.Correspondances, categorie => categorie.ToNomTraduisible().GetTextTranslated(), CategorieFormuleSelecteur));
                // One entry per correspondence table, built once and reused on every list rebuild.
                _TableCorrespondanceBase = new List<FormuleVM>(_TableCorrespondanceOwner.ReadOnlyTablesCorrespondance.Select(OnTableCorrespondanceBase)); //on crée les libellés
                // Registers completion over the same entries, so completion and list show the same
                // tables.
                FormuleColorised.CompletionContextuels.Add(new FormulaCompletionProvider(FormuleColorised, _TableCorrespondanceBase));
            }
        }

        /// <summary>
        /// Reloads every entry text in the current language, notifies the selected entry, re-sorts
        /// the view and asks the formula property to refresh its display.
        /// </summary>
        private void MiseAJourNomFormules()
        {
            LibelleFormule.ForEach(MiseAJourNomFormule);
            SelecteurFormule.SelectedItem?.NotifyTextAndHelpChanged();
            _CollectionFormules.Refresh();
            FormuleColorised.RaiseMajFormuleRequested();
        }

        private void OnFormuleMouseDoubleClick(object sender, EventArgs e)
        {
            if (sender is FormuleVM formuleVm)
            {
                int positionCurseur = -1;
                string texteFormule = formuleVm.GetCompletionText();
                // Counts only empty parameters, so parameters already filled in do not move the
                // caret.
                int nbPremierCaractereVide = formuleVm.Parametres.Count(string.IsNullOrEmpty);

                if (formuleVm.HasParametre)
                {
                    // Steps back three characters per empty parameter; text of length 12 with 2
                    // empty parameters gives 12 - 6 + 1 = 7. Without parameters -1 stays.
                    positionCurseur = texteFormule.Length - nbPremierCaractereVide * 3 + 1;
                }

                FormuleColorised.RaiseInsertionDansFormule(texteFormule, positionCurseur, false);
            }
        }

        private void OnCategorieFormuleSelectionChanged(object sender, SelectionEventArgs e)
        {
            MiseAJourListeFormules();
        }

        private void OnElementZonesChanged(object sender, ElementsTableurEventArgs e)
        {
            // Zone changes rebuild the list so the zone category shows current names.
            MiseAJourListeFormules();
        }

        private void OnZoneFormuleMouseDoubleClick(object sender, EventArgs e)
        {
            FormuleVM formuleVm = (FormuleVM) sender;
            string formule = formuleVm.GetCompletionText();
            // Zone entries are inserted as their completion text with no caret placement.
            FormuleColorised.RaiseInsertionDansFormule(formule, -1, false);
        }

        public override RetourAvecErreur IsValide()
        {
            // The zone check is started without being awaited; the result returned here comes from
            // the interpreter and the base rules.
            _RegleZoneChampExiste.VerifierAsync();
            TexteFormule texteFormule = new TexteFormule(FormuleColorised.Formule, FormuleColorised.Langue);
            string formuleTraduitendeObjet = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(texteFormule, GenerateurIdentifiantChamp, EnumSensTraductionChamp.IdentifiantVersNom, _TableCorrespondanceOwner);
            EnumTypeExecution typeExecution = GetTypeExecution();
            // The execution type and SQL flag come from the subclass and decide what the
            // interpreter accepts.
            IRetourAvecErreur formuleValid = Interpreteur.IsFormuleValide(formuleTraduitendeObjet, Langue, _TableCorrespondanceOwner, GenerateurIdentifiantChamp, IsTraductionSqlPossible(), typeExecution);

            // Interpreter errors take precedence; base rules are checked only when the formula
            // itself is valid.
            return formuleValid.IsOperationReussie ? base.IsValide() : formuleValid.ToRetourAvecErreur();
        }

        /// <summary>
        /// Subclasses override this to let the interpreter check the formula as translatable to
        /// SQL.
        /// </summary>
        protected virtual bool IsTraductionSqlPossible()
        {
            return false;
        }

        private FormuleBase GetFormuleRetour()
        {
            // Re-interprets the current text on each call, so the zone rule always sees the latest
            // formula.
            return GetFormule().Retour;
        }

        private FormuleVM OnTableCorrespondanceBase(TableCorrespondance e)
        {
            // Each table becomes a Correspondance entry named after the table.
            return new FormuleVM(EnumFormule.Correspondance, e.Nom, SelecteurFormule, string.Empty);
        }

        private void MiseAJourNomFormule(FormuleVM e)
        {
            // Reloads the entry's text in the current language.
            e.LoadText(Langue);
        }
    }
}
