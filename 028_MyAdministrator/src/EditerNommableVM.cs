using System.ComponentModel;
using MyAdministrator.RUI.VueModele;
using MyCore.FW;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// Vue modèle pour les lignes de commandes
/// </summary>
internal sealed class EditerNommableVM : ProprieteVueModeleDCBase
{
	/// <summary>
	/// Nom de la propriété <see cref="LigneCommande"/>
	/// </summary>
	private static readonly string _NomProprieteLigneCommande = ReflexionHelper<EditerNommableVM>.GetNomMembreAvecAjout(vm => vm.LigneCommande);
	/// <summary>
	/// Nom de la propriété <see cref="Arguments"/>
	/// </summary>
	private static readonly string _NomProprieteArguments = ReflexionHelper<EditerNommableVM>.GetNomMembreAvecAjout(vm => vm.Arguments);
	/// <summary>
	/// Nom de la propriété <see cref="Description"/>
	/// </summary>
	private static readonly string _NomProprieteDescription = ReflexionHelper<EditerNommableVM>.GetNomMembreAvecAjout(vm => vm.Description);

	private readonly NommableValeurArbreProgrammeVM _NommableValeurArbreProgrammeVM;
	private readonly ProgrammationVM _ProgrammationVM;

	private string _LigneCommande;
	private string _Arguments;
	private string _Description;

	internal EditerNommableVM(NommableValeurArbreProgrammeVM qNommableValeurArbreProgrammeVM, ProgrammationVM qProgrammationVM, bool qIsModif, UndoRedoManager qUndoRedoManager) : base(qIsModif, qUndoRedoManager, true)
	{
		// The tree node and the schedule are kept so the undo steps built below can add or update
		// this command line.
		_NommableValeurArbreProgrammeVM = qNommableValeurArbreProgrammeVM;
		_ProgrammationVM = qProgrammationVM;

		// The node's value must be a LigneCommande; any other programmable type throws an invalid
		// cast here.
		LigneCommande = ((LigneCommande)((IProgrammable)qNommableValeurArbreProgrammeVM.Valeur)).Commande;
		Arguments = ((LigneCommande)((IProgrammable)qNommableValeurArbreProgrammeVM.Valeur)).Arguments;
		// The description is read from the tree node, not from the command line object.
		Description = qNommableValeurArbreProgrammeVM.Description;
	}

	/// <summary>
	/// Ligne de commande
	/// </summary>
	public string LigneCommande
	{
		get => _LigneCommande;
		// Every assignment raises PropertyChanged, even when the value is unchanged; values stay
		// here until an undo step copies them to the command line.
		set { _LigneCommande = value; OnPropertyChanged(_NomProprieteLigneCommande); }
	}

	/// <summary>
	/// Arguments
	/// </summary>
	public string Arguments
	{
		get => _Arguments;
		set { _Arguments = value; OnPropertyChanged(_NomProprieteArguments); }
	}

	/// <summary>
	/// Description de la ligne de commande
	/// </summary>
	public string Description
	{
		get => _Description;
		set { _Description = value; OnPropertyChanged(_NomProprieteDescription); }
	}

	/// <inheritdoc />
	public override UndoRedoBase CreerUndoRedoPourCreation()
		=> new AjouterLigneCommandeAction(this, _NommableValeurArbreProgrammeVM, _ProgrammationVM);

	/// <inheritdoc />
	public override UndoRedoBase CreerUndoRedoPourModification()
		=> new LigneCommandeUndoRedo(this, _NommableValeurArbreProgrammeVM, _ProgrammationVM);
}
