/*
 * View model for the project's FTP servers. At construction it wraps each ServeurFTP of the bound
 * project's messenger through CreerServeurVM and exposes the wrappers in an observable collection
 * whose default view is custom-sorted. It offers lazily created commands to add, rename, delete
 * and test servers, and a single-selection selector for the chosen server. Creation and
 * modification both produce an FtpServersChangeUndo built from the project context and this view
 * model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using App.Views;
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyTranslation.FW;

/// <summary>
/// Vue modèle pour les Serveurs FTP
/// </summary>
internal sealed partial class FtpServersVM : ProprieteVueModeleDCBase
{
	private readonly ProjetAdministratorDC _ProjetAdministratorDC;
	private readonly SourceProjetClient _Source;
	private readonly ListCollectionView _ServeursView;
	private readonly SelecteurUnique<FtpServerViewModel> _Selecteur;
	private ICommand _AjouterCommand;
	private ICommand _RenommerSelectedServeurCommand;
	private ICommand _SupprimerSelectedServeurCommand;
	private ICommand _TesterConnexionCommand;

	private readonly ObservableCollection<FtpServerViewModel> _Serveurs;
	private readonly List<ServeurFTP> _ServeursFTP;

	/// <inheritdoc />
	internal FtpServersVM(ProjetAdministratorDC qProjetAdministratorDC, UndoRedoManager qUndoRedoManager, SourceProjetClient qSource) : base(false, qUndoRedoManager, true)
	{
		_ProjetAdministratorDC = qProjetAdministratorDC;
		_Source = qSource;

		_Selecteur = new SelecteurUnique<FtpServerViewModel>("");

		_Serveurs = new ObservableCollection<FtpServerViewModel>(_ProjetAdministratorDC.ObjetBinded.ProjetMessenger.ServeursFTP.Select(CreerServeurVM));
		// This is the view that WPF bindings to Serveurs use, so the sort set next applies to what
		// the UI shows. GetDefaultView returns a ListCollectionView for an IList source such as
		// ObservableCollection, which makes the cast hold.
		_ServeursView = (ListCollectionView)CollectionViewSource.GetDefaultView(Serveurs);
		// CustomSort hands all ordering to NomComparer and takes precedence over any
		// SortDescriptions on the view.
		_ServeursView.CustomSort = new NomComparer();

		// Starts empty; nothing in the constructor fills it.
		_ServeursFTP = new List<ServeurFTP>();
	}

	/// <summary>
	/// Selecteur
	/// </summary>
	public SelecteurUnique<FtpServerViewModel> Selecteur => _Selecteur;

	/// <summary>
	/// Commande pour ajouter un serveur
	/// </summary>
	public ICommand AjouterCommand => _AjouterCommand ??= new DelegateCommand(Ajouter);
	/// <summary>
	/// Commande pour renommer un serveur
	/// </summary>
	public ICommand RenommerSelectedServeurCommand => _RenommerSelectedServeurCommand ??= new DelegateCommand(RenommerSelectedServeur, CanRenommerSelectedServeur);
	/// <summary>
	/// Commande pour supprimer un serveur
	/// </summary>
	public ICommand SupprimerSelectedServeurCommand => _SupprimerSelectedServeurCommand ??= new DelegateCommand(SupprimerSelectedServeur, CanSupprimerSelectedServeur);
	/// <summary>
	/// Commande pour tester la connexion au serveur
	/// </summary>
	public ICommand TesterConnexionCommand => _TesterConnexionCommand ??= new DelegateCommand(TesterConnexion, CanTesterConnexion);

	/// <summary>
	/// Liste des serveurs
	/// </summary>
	public ObservableCollection<FtpServerViewModel> Serveurs => _Serveurs;

	/// <inheritdoc />
	public override UndoRedoBase CreerUndoRedoPourCreation()
		=> CreerUndoRedoPourModification();

	/// <inheritdoc />
	public override UndoRedoBase CreerUndoRedoPourModification()
		=> new FtpServersChangeUndo(_ProjetAdministratorDC, this);
}
