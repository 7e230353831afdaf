/*
 * View model for editing a project's options. The constructor copies the SVN and CSV BOM flags
 * from the bound project, sorts its attributes and wraps them, and builds the translations editor
 * on the project's undo-redo manager. Changes are recorded through ProjetOptionsUndoRedo, and
 * creation always throws. CtorAsync loads the ETL launch history for the logged user and raises
 * the busy flag while it runs. HasNoHistoriqueLancement is derived from that flag and from the
 * history count.
 */
using App.Views;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyData.RUI;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows.Input;

internal sealed partial class ProjetEditeurVM : ProprieteVueModeleDCBase, IJournalOwnerDC
{
	private readonly ProjetDataDC _ProjetDataDC;

	private readonly ObservableCollection<AttributVM> _Attributs;

	private readonly SelecteurUnique<LogHistoriqueLancementVM> _SelecteurHistorique;

	private readonly SelecteurUnique<NommableValeurArbreVM<ItemProjetBase>> _SelecteurDependance;

	private ICommand _AjouterAttributCommand;

	private ICommand _SupprimerAttributCommand;

	private readonly TraductionsEditorVM _DictionnaireLanguesDC;

	private ICommand _AjouterLangueCommand;

	private ICommand _SupprimerLangueCommand;

	private ICommand _OuvrirDictionnaireTraductionsCommand;

	private readonly ObservableCollection<LogHistoriqueLancementVM> _HistoriqueLancements;

	private bool _IsHistoriqueLancementChargementEnCours;

	private ICommand _ViderJournalBordCommand;

	private ICommand _ViderJournalErreurCommand;

	private LogCategory _SelectedOnglet;

	/// <summary>
	/// Obtained with an as-cast in the constructor, so it is null when the underlying persistence
	/// is not of this read-write type.
	/// </summary>
	private readonly PersistanceMySystemClientLectureEcriture _PersistanceClient;

	internal readonly Dictionary<NommableValeurArbreVM<ItemProjetBase>, ConnexionEditorVM> nodeMap;

	private bool _IsSupportSVN;

	/// <summary>
	/// These property names are computed once per type from the lambdas and reused by every change
	/// notification.
	/// </summary>
	private static readonly string IsSupportSVNPropertyName = ReflexionHelper<ProjetEditeurVM>.GetNomMembreAvecAjout((ProjetEditeurVM p) => p.IsSupportSVN);

	private bool _IsCSVBOM;

	private static readonly string IsCSVBOMPropertyName = ReflexionHelper<ProjetEditeurVM>.GetNomMembreAvecAjout((ProjetEditeurVM p) => p.IsCSVBOM);

	private static readonly string IsHistoriqueLancementChargementEnCoursPropertyName = ReflexionHelper<ProjetEditeurVM>.GetNomMembreAvecAjout((ProjetEditeurVM p) => p.IsHistoriqueLancementChargementEnCours);

	private static readonly string HasNoHistoriqueLancementPropertyName = ReflexionHelper<ProjetEditeurVM>.GetNomMembreAvecAjout((ProjetEditeurVM p) => p.HasNoHistoriqueLancement);

	private static readonly string SelectedOngletPropertyName = ReflexionHelper<ProjetEditeurVM>.GetNomMembreAvecAjout((ProjetEditeurVM p) => p.SelectedOnglet);

	private bool _EstInitialise;

	public bool IsSupportSVN
	{
		get => _IsSupportSVN;
		set
		{
			_IsSupportSVN = value;
			OnPropertyChanged(IsSupportSVNPropertyName);
		}
	}

	public bool IsCSVBOM
	{
		get => _IsCSVBOM;
		set
		{
			_IsCSVBOM = value;
			OnPropertyChanged(IsCSVBOMPropertyName);
		}
	}

	public ObservableCollection<AttributVM> Attributs => _Attributs;

	/// <summary>
	/// Each command is created on first read and the same instance is returned afterwards.
	/// </summary>
	public ICommand AjouterAttributCommand => _AjouterAttributCommand ?? (_AjouterAttributCommand = new DelegateCommand(AjouterAttribut));

	public ICommand SupprimerAttributCommand => _SupprimerAttributCommand ?? (_SupprimerAttributCommand = new DelegateCommand<AttributVM>(SupprimerAttribut, PeutSupprimerAttribut, false));

	public TraductionsEditorVM DictionnaireLanguesDC => _DictionnaireLanguesDC;

	public ICommand AjouterLangueCommand => _AjouterLangueCommand ?? (_AjouterLangueCommand = new DelegateCommand(AjouterLangue));

	public ICommand SupprimerLangueCommand => _SupprimerLangueCommand ?? (_SupprimerLangueCommand = new DelegateCommand<TraductionLangueVM>(SupprimerLangue, PeutSupprimerLangue, false));

	public ICommand OuvrirDictionnaireTraductionsCommand => _OuvrirDictionnaireTraductionsCommand ?? (_OuvrirDictionnaireTraductionsCommand = new DelegateCommand(OuvrirDictionnaireTraductions, PeutOuvrirDictionnaireTraductions));

	/// <summary>
	/// Always true for this editor.
	/// </summary>
	public bool IsLogEtl => true;

	public SelecteurUnique<LogHistoriqueLancementVM> SelecteurHistorique => _SelecteurHistorique;

	public ObservableCollection<LogHistoriqueLancementVM> HistoriqueLancements => _HistoriqueLancements;

	public bool IsHistoriqueLancementChargementEnCours
	{
		get => _IsHistoriqueLancementChargementEnCours;
		set
		{
			_IsHistoriqueLancementChargementEnCours = value;
			OnPropertyChanged(IsHistoriqueLancementChargementEnCoursPropertyName);
			// HasNoHistoriqueLancement depends on this flag, so it is re-notified too.
			OnPropertyChanged(HasNoHistoriqueLancementPropertyName);
		}
	}

	/// <summary>
	/// While loading, this is false even when the list is empty. Once loading ends with 0 entries,
	/// it becomes true.
	/// </summary>
	public bool HasNoHistoriqueLancement => !IsHistoriqueLancementChargementEnCours && HistoriqueLancements.Count == 0;

	public ICommand ViderJournalBordCommand => _ViderJournalBordCommand ?? (_ViderJournalBordCommand = new DelegateCommand(ViderJournalBord));

	public ICommand ViderJournalErreurCommand => _ViderJournalErreurCommand ?? (_ViderJournalErreurCommand = new DelegateCommand(ViderJournalErreur));

	public LogCategory SelectedOnglet
	{
		get => _SelectedOnglet;
		set
		{
			_SelectedOnglet = value;
			// Runs before the change notification. The constructor also assigns SelectedOnglet
			// through this setter, so this call happens before the SVN, CSV, attribute and
			// translation fields are set.
			OnSelectedOngletChanged(value);
			OnPropertyChanged(SelectedOngletPropertyName);
		}
	}

	public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourCreation()
	{
		// Always throws; a project cannot be created from the editor.
		throw new InterneException("Un projet ne peut pas être créé via l'interface graphique. La création seréalise dans la phase d'installation.");
	}

	public override MyKernel.RUI.UndoRedo.UndoRedoBase CreerUndoRedoPourModification()
	{
		return new ProjetOptionsUndoRedo(this, _ProjetDataDC);
	}

	internal ProjetEditeurVM(ProjetDataDC projet, PersistanceProjetClient persistanceProjetModeleClient, LogCategory selectedOnglet)
		: base(false, projet.GetUndoRedoManager(), true)
	{
		_ProjetDataDC = projet;
		// The history client is taken from the project persistence passed in rather than created
		// here.
		_PersistanceClient = ((PersistanceProjetBase)persistanceProjetModeleClient).GetPersistance() as PersistanceMySystemClientLectureEcriture;
		_HistoriqueLancements = new ObservableCollection<LogHistoriqueLancementVM>();
		_SelecteurHistorique = new SelecteurUnique<LogHistoriqueLancementVM>(string.Empty);
		SelectedOnglet = selectedOnglet;
		// Written to the fields rather than through the setters, so no notification is raised
		// during construction.
		_IsSupportSVN = ((Projet)_ProjetDataDC.ObjetBinded).IsSupportSVN;
		_IsCSVBOM = ((Projet)_ProjetDataDC.ObjetBinded).IsCSVBOM;
		_SelecteurDependance = new SelecteurUnique<NommableValeurArbreVM<ItemProjetBase>>(string.Empty);
		_SelecteurDependance.SelectionChanged += OnSelectedDependanceChanged;
		nodeMap = new Dictionary<NommableValeurArbreVM<ItemProjetBase>, ConnexionEditorVM>();
		((Projet)projet.ObjetBinded).Attributs.Sort((Attribut a, Attribut a1) => StringComparer.Ordinal.Compare(a.NomSysteme, a1.NomSysteme));
		// The sort on the line above uses an ordinal comparison of NomSysteme, so "Zeta" comes
		// before "alpha". That order decides the order of these view models.
		_Attributs = new ObservableCollection<AttributVM>(from a in ((Projet)projet.ObjetBinded).Attributs
			select new AttributVM(a));
		// First throws if no attribute is a system attribute. Only the first one found is made
		// read-only.
		Attributs.First((AttributVM a) => a.AttributValeur.IsSystemAttribut).IsEditable = false;
		// Runs before the translations editor is created, so it cannot rely on
		// DictionnaireLanguesDC.
		ChargerProprietesClasseur();
		// Shares the project's undo-redo manager, so translation edits go on the same undo stack.
		_DictionnaireLanguesDC = new TraductionsEditorVM(projet, _UndoRedoManager);
	}

	private async void CtorAsync()
	{
		GalroVik.RUI.Helper.WindowHelper.SetCursorWait();
		IsHistoriqueLancementChargementEnCours = true;
		try
		{
			// Cleared first so entries from an earlier load are not mixed with the new ones.
			HistoriqueLancements.Clear();
			// The same user id filters the query and is handed to every entry view model.
			string idUtilisateur = _ProjetDataDC.GetProjet().UtilisateurLogged.Identifiant;
			RetourAvecErreur<List<LogHistoriqueLancement>> retourAvecErreur = await _PersistanceClient.GetHistoriqueLancementsFromLogAsync(EnumTypeLog.ETL, idUtilisateur);
			if (!retourAvecErreur.IsOperationReussie)
			{
				// On a reported failure, the error is shown and the list stays empty.
				Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
			}
			else
			{
				HistoriqueLancements.AddRange(from h in retourAvecErreur.Retour
					select new LogHistoriqueLancementVM(h, _SelecteurHistorique, EnumTypeLog.ETL, idUtilisateur, _PersistanceClient, false, IsCSVBOM));
			}
		}
		catch (CommunicationException e)
		{
			Journal.EcrireException(e, null);
			Prompt.ShowException(e, true, null);
			// After a communication failure, the client is invalidated once the error has been
			// logged and shown.
			_PersistanceClient.Invalidate();
		}
		finally
		{
			GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
			// Runs on success and on failure. Clearing the flag also re-notifies
			// HasNoHistoriqueLancement, which then reflects the loaded count.
			IsHistoriqueLancementChargementEnCours = false;
		}
	}
}
