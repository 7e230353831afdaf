/*
 * View model of a dialog for picking fields. The top list shows the project's models and folders,
 * and choosing a model loads it and lists its destination fields, minus those not usable in
 * modelling. Each list has a search text; when it is non-empty, the view switches to a flat list
 * of items whose name contains that text. Selection changes on either selector update the matching
 * into-view target, and every path except a failed load re-runs RegleQualite, whose IsRespected
 * enables OK. OK records a QualitePlageAction through the construction model's undo/redo manager
 * and closes with true, Cancel closes with false, and both first refresh model icons and folder
 * states.
 */
using MyCore.FW.Attribut;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Regles;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
	/// <summary>
	/// Logique d'interaction pour MultiChampEditorVM.xaml
	/// </summary>
	internal sealed partial class MultiChampEditorVM: FormVM
	{
		private static readonly string NomProprieteModeleIntoView = ReflexionHelper<MultiChampEditorVM>.GetNomMembreAvecAjout(vm => vm.ModeleIntoView);
		private static readonly string NomProprieteIsItemsProjetFiltred = ReflexionHelper<MultiChampEditorVM>.GetNomMembreAvecAjout(vm => vm.IsItemsProjetFiltred);
		private static readonly string NomProprieteTexteRechercheItemProjet = ReflexionHelper<MultiChampEditorVM>.GetNomMembreAvecAjout(vm => vm.TexteRechercheItemProjet);
		private static readonly string NomProprieteChampIntoView = ReflexionHelper<MultiChampEditorVM>.GetNomMembreAvecAjout(vm => vm.ChampIntoView);
		private static readonly string NomProprieteIsChampsFiltred = ReflexionHelper<MultiChampEditorVM>.GetNomMembreAvecAjout(vm => vm.IsChampsFiltred);
		private static readonly string NomProprieteTexteRechercheChamps = ReflexionHelper<MultiChampEditorVM>.GetNomMembreAvecAjout(vm => vm.TexteRechercheChamps);

		private readonly ChampDestinationVM _champDestinationVM;
		private readonly ConstructionModeleVM _constructionModeleVM;
		private readonly ProjetDataDC _projetDataDC;
		/// <summary>
		/// These selectors are shared with the view models built here: ItemProjetSelector is passed
		/// into ItemsProjet, and ChampSelector goes into each field made by
		/// ChampDestinationFactory.
		/// </summary>
		public readonly SelecteurUnique<IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase>> ItemProjetSelector;
		public readonly SelecteurUnique<ChampBaseDestinationBaseVM> ChampSelector;

		private IElementBringIntoView _modeleIntoView;
		private bool _isItemsProjetFiltred;
		private string _texteRechercheItemProjet;
		private IElementBringIntoView _champIntoView;
		private bool _isChampsFiltred;
		private string _texteRechercheChamps;
		private ICommand _okCommand;
		private ICommand _annulerCommand;

		public MultiChampEditorVM(ChampDestinationVM champDestinationVM, ConstructionModeleVM constructionModeleVM, ProjetDataDC projetDataDC)
		{
			_champDestinationVM = champDestinationVM;
			_constructionModeleVM = constructionModeleVM;
			_projetDataDC = projetDataDC;
			ItemProjetSelector = new SelecteurUnique<IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase>>();
			ItemProjetSelector.SelectionChanged += ItemProjetSelecteur_SelectedItemChanged;
			ChampSelector = new SelecteurUnique<ChampBaseDestinationBaseVM>();
			ChampSelector.SelectionChanged += ChampSelecteur_SelectedItemChanged;
			RegleQualite = new RegleQualite(this, projetDataDC, (MyKernel.BI.BI.Classe.Projet)projetDataDC.ObjetBinded, constructionModeleVM.ObjetBinded, constructionModeleVM.PersistanceMySystemClientLecture);
			ItemsProjetFiltred = new ObservableCollection<IItemProjetVM>();
			// Only root entries of type Modele or Dossier are wrapped, so other item types never
			// appear in the top list.
			ItemsProjet = new MyObservableItemProjetCollection(projetDataDC.ObjetBinded.Liste.Where(i => i.ItemProjetType is EnumItemProjetType.Modele or EnumItemProjetType.Dossier).ToList(), projetDataDC.GetUndoRedoManager(), projetDataDC, projetDataDC.GetSourceProjetClient(), null, projetDataDC.ObjetBinded, ItemProjetSelector);
			ChampsFiltred = new ObservableCollection<ChampBaseDestinationBaseVM>();
			Champs = new ObservableCollection<ChampBaseDestinationBaseVM>();

			// Runs after every selector and collection exists, so bindings set up from the XAML
			// find them already assigned.
			InitializeComponent();
		}

		public override string NomUniquePourSizeForm
		{
			get { return "Sélection des champs"; }
		}

		public RegleQualite RegleQualite { get; }

		public ObservableCollection<IItemProjetVM> ItemsProjetFiltred { get; }

		public MyObservableItemProjetCollection ItemsProjet { get; }

		private void ItemProjetSelecteur_SelectedItemChanged(object sender, SelectionEventArgs e)
		{
			// Any change, including to no selection, first drops the field selection and empties
			// both field lists, so a previous model's fields never remain.
			ModeleIntoView = ItemProjetSelector.SelectedItem;
			ChampSelector.Deselectionner(true);
			Champs.Clear();
			ChampsFiltred.Clear();

			IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase> itemSelectionne = ItemProjetSelector.SelectedItem;
			ItemModeleDataVM modele;
			// A folder or an empty selection is not an ItemModeleDataVM, so the field lists stay
			// empty and only the rule check runs.
			if ((modele = itemSelectionne as ItemModeleDataVM)!=default(ItemModeleDataVM))
			{
				IRetourAvecErreur retour = _projetDataDC.ChargerItem(modele, false);
				if (!retour.IsOperationReussie)
				{
					// On load failure the error is shown and the method returns before
					// RegleQualite.Verifier, with both field lists left empty.
					Prompt.ShowRetourAvecErreur(retour, string.Empty);
					return;
				}
				modele.MettreAJourIconesTables(false);
				List<ChampBaseDestinationBaseVM> lstChampVM = (from t in modele.ObjetBinded.ChampDestinations select ChampDestinationFactory.Fabrique(t, null, null, ChampSelector, modele.ObjetBinded, (MyKernel.BI.BI.Classe.Projet)_projetDataDC.ObjetBinded)).ToList();
				//Supprimer les champs interdits
				foreach (ChampDestinationVM champDestinationVM in ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(lstChampVM).OfType<ChampDestinationVM>().Where((ChampDestinationVM champVM) => !champVM.IsUtilisableEnModelisation).ToList())
				{
					// The forbidden fields were copied with ToList first, so removing them does
					// not alter the tree while it is being enumerated. A root field leaves
					// lstChampVM; a nested one leaves its parent's Liste.
					if (champDestinationVM.Parent == default(ChampBaseDestinationBaseVM))
					{
						lstChampVM.Remove(champDestinationVM);
					}
					else
					{
						champDestinationVM.Parent.Liste.Remove(champDestinationVM);
					}
				}
				// Champs receives the loaded tree only when there is no field search. With an
				// active search, only the flattened matches from IsMatchRecherche go into
				// ChampsFiltred.
				if(String.IsNullOrEmpty(TexteRechercheChamps))
				{
					Champs.AddRange(lstChampVM);
				}
				else
				{
					ChampsFiltred.AddRange(ChampVMHelper.EnumererArbreChamp(lstChampVM).Where((ChampBaseDestinationBaseVM champVM) => champVM.IsMatchRecherche(TexteRechercheChamps)));
				}
			}
			RegleQualite.Verifier();
		}


		public IElementBringIntoView ModeleIntoView
		{
			get { return _modeleIntoView; }
			private set { _modeleIntoView = value; OnPropertyChanged(NomProprieteModeleIntoView); }
		}

		public bool IsItemsProjetFiltred
		{
			get { return _isItemsProjetFiltred; }
			private set { _isItemsProjetFiltred = value; OnPropertyChanged(NomProprieteIsItemsProjetFiltred); }
		}

		public string TexteRechercheItemProjet
		{
			get
			{
				return _texteRechercheItemProjet;
			}
			set
			{
				_texteRechercheItemProjet = value;
				OnPropertyChanged(NomProprieteTexteRechercheItemProjet);
				// Null or empty text turns filtering off. Any change also clears the item
				// selection and resets TexteRechercheChamps to null, which empties ChampsFiltred.
				IsItemsProjetFiltred = !String.IsNullOrEmpty(value);
				ItemProjetSelector.Deselectionner(true);
				TexteRechercheChamps = default(string);
				ItemsProjetFiltred.Clear();
				if (IsItemsProjetFiltred)
				{
					IEnumerable<IItemProjetVM> enumerable = ItemsProjet.EnumerateItems();
                    // The match is a case-sensitive ordinal substring test, and unnamed items are
                    // skipped. For example, "Cli" matches "Clients" but not "clients".
                    ItemsProjetFiltred.AddRange(enumerable.Where((IItemProjetVM i) => !String.IsNullOrEmpty(i.Nom) && i.Nom.Contains(value)));
				}
			}
		}

		public ObservableCollection<ChampBaseDestinationBaseVM> ChampsFiltred { get; }

		public ObservableCollection<ChampBaseDestinationBaseVM> Champs { get; }

		private void ChampSelecteur_SelectedItemChanged(object sender, SelectionEventArgs e)
		{
			ChampIntoView = ChampSelector.SelectedItem;
			RegleQualite.Verifier();
		}

		public IElementBringIntoView ChampIntoView
		{
			get { return _champIntoView; }
			private set { _champIntoView = value; OnPropertyChanged(NomProprieteChampIntoView); }
		}

		public bool IsChampsFiltred
		{
			get { return _isChampsFiltred; }
			private set { _isChampsFiltred = value; OnPropertyChanged(NomProprieteIsChampsFiltred); }
		}

		public string TexteRechercheChamps
		{
			get
			{
				return _texteRechercheChamps;
			}
			set
			{
				_texteRechercheChamps = value;
				OnPropertyChanged(NomProprieteTexteRechercheChamps);
				// Follows the same pattern as the item search, but flattens the tree already held
				// in Champs and leaves the field selection untouched.
				IsChampsFiltred = !String.IsNullOrEmpty(value);
				ChampsFiltred.Clear();
				if (IsChampsFiltred)
				{
					IEnumerable<ChampBaseDestinationBaseVM> enumerable = ChampVMHelper.EnumererArbreChamp<ChampBaseDestinationBaseVM>(Champs);
					ChampsFiltred.AddRange(enumerable.Where((ChampBaseDestinationBaseVM champ) => !String.IsNullOrEmpty(champ.Nom) && champ.Nom.Contains(value)));
				}
			}
		}

		/// <summary>
		/// Both commands are created on first read and reused afterwards. OK can execute only while
		/// RegleQualite.IsRespected holds.
		/// </summary>
		public ICommand OkCommand { get => _okCommand ??= new DelegateCommand(OkAction, OkCondition); }
		private bool OkCondition()
		{
			return RegleQualite.IsRespected;
		}
		private void OkAction()
		{
			// The change is wrapped in a QualitePlageAction built from this dialog, the target
			// field and ProprieteMultiChamps, then handed to the construction model's undo/redo
			// manager through AjouterEtDo.
			QualitePlageAction undo = new QualitePlageAction(this, _champDestinationVM, _constructionModeleVM.ProprieteMultiChamps);
			_constructionModeleVM.GetGestionnaireUndoRedo().AjouterEtDo(undo);
			DesactiverFiltreModele();
			WindowManager.CloseWindow(this, true, true);
		}

		public ICommand AnnulerCommand { get => _annulerCommand ??= new DelegateCommand(AnnulerAction);}
		private void AnnulerAction()
		{
			DesactiverFiltreModele();
			WindowManager.CloseWindow(this, false, true);
		}

		private void DesactiverFiltreModele()
		{
			// Each project item is visited. The casts require Modele items to be ItemModeleDataVM
			// and Dossier items to be ConnexionItemVM, and other types are ignored.
			foreach (IItemProjetVM fileDataSystemVM in _projetDataDC.Liste.EnumerateItems())
			{
				switch (fileDataSystemVM.ItemProjetType)
				{
					case EnumItemProjetType.Modele:
    					((ItemModeleDataVM)fileDataSystemVM).MettreAJourIconeModele();
						break;
					case EnumItemProjetType.Dossier:
						((ConnexionItemVM)fileDataSystemVM).RefreshState();
						break;
				}
			}
		}
		
	}
}
