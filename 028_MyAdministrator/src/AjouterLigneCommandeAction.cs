/*
 * Undoable action that adds a command line to a programmation. Doing it copies the edited command,
 * arguments and description from the editing view model onto the command-line object, then appends
 * that object to the bound model's program list and its tree view model to the displayed list.
 * Undoing restores the values captured at construction and removes both entries. Both paths mark
 * the programmation as modified.
 */
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

/// <summary>
/// UndoRedo pour la création d'une ligne de commande
/// </summary>
internal sealed class AjouterLigneCommandeAction : UndoRedoBase
{
	private readonly EditerNommableVM _LigneCommandeDC;
	private readonly NommableValeurArbreProgrammeVM _NommableValeurArbreProgrammeVM;
	private readonly ProgrammationVM _ProgrammationVM;
	private readonly LigneCommande _LigneCommande;
	private readonly string _CommandeOld;
	private readonly string _ArgumentsOld;
	private readonly string _DescriptionOld;

	/// <inheritdoc />
	internal AjouterLigneCommandeAction(EditerNommableVM qLigneCommandeDC, NommableValeurArbreProgrammeVM qNommableValeurArbreProgrammeVM, ProgrammationVM qProgrammationVM)
	{
		_LigneCommandeDC = qLigneCommandeDC;
		_NommableValeurArbreProgrammeVM = qNommableValeurArbreProgrammeVM;
		_ProgrammationVM = qProgrammationVM;
		// The cast requires the tree node's value to be a LigneCommande; any other type throws
		// InvalidCastException here.
		_LigneCommande = (LigneCommande)qNommableValeurArbreProgrammeVM.Valeur;
		// This snapshot is taken before any Do, so undo returns the object to its values from
		// before the edit.
		_CommandeOld = _LigneCommande.Commande;
		_ArgumentsOld = _LigneCommande.Arguments;
		_DescriptionOld = _LigneCommande.Description;
	}

	protected override void InternalDo()
	{
		_LigneCommande.Commande = _LigneCommandeDC.LigneCommande;
		_LigneCommande.Arguments = _LigneCommandeDC.Arguments;
		_LigneCommande.Description = _LigneCommandeDC.Description;

		// The model list and the view-model list are changed together so they stay in step; undo
		// removes from both in the same order.
		_ProgrammationVM.ObjetBinded.Programmes.Add(_LigneCommande);
		_ProgrammationVM.Programmes.Add(_NommableValeurArbreProgrammeVM);

		_ProgrammationVM.SetIsModified(true);
	}

	protected override void InternalUnDo()
	{
		_LigneCommande.Commande = _CommandeOld;
		_LigneCommande.Arguments = _ArgumentsOld;
		_LigneCommande.Description = _DescriptionOld;

		_ProgrammationVM.ObjetBinded.Programmes.Remove(_LigneCommande);
		_ProgrammationVM.Programmes.Remove(_NommableValeurArbreProgrammeVM);

		_ProgrammationVM.SetIsModified(true);
	}

	/// <summary>
	/// Always useful, so the addition is recorded even when no field was edited.
	/// </summary>
	protected override bool InternalIsUtile() => true;

	public override string GetLibelle() => MyTranslation.FW.Traduction.rs_AjouterUneLigneDeCommande;
}
