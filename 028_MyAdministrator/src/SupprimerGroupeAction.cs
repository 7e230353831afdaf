/*
 * Undoable deletion of a user group. Do removes the group's model from the project's groups,
 * passes its view model to ProprieteaSelected, and removes its entry from the authorization users.
 * UnDo adds the model back, passes the view model to ProprieteaAjoutee, and re-adds the same
 * entry. At construction, if the group is among the selected authorization tags, a sub-action is
 * registered that sets the tag selection to the current list minus that tag.
 */
using System.Linq;
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

/// <summary>
/// UndoRedo pour la suppression d'un groupe d'utilisateurs
/// </summary>
internal sealed class SupprimerGroupeAction : UndoRedoBase
{
	private readonly ProprietesGroupesVM _ProprietesGroupesVM;
	private readonly ProprietesGroupeVM _ProprietesGroupeVM;
	private readonly Projet _Projet;
	private readonly SelectedUtilisateurGroupeVM _SelectedGroupeVM;

	/// <inheritdoc />
	internal SupprimerGroupeAction(ProprietesGroupesVM qProprietesGroupesVM, Projet qProjet, ProprietesGroupeVM qProprietesGroupeVM)
	{
		_ProprietesGroupesVM = qProprietesGroupesVM;
		_Projet = qProjet;
		_ProprietesGroupeVM = qProprietesGroupeVM;
		// First throws InvalidOperationException when no matching entry exists, so the group must
		// already be listed among the authorization users. The entry is captured once so UnDo
		// re-adds the same instance.
		_SelectedGroupeVM = qProprietesGroupesVM.ProjetAdministratorDC.UtilisateursAutorisations.OfType<SelectedUtilisateurGroupeVM>().First(x => x.UtilisateurBaseVM == qProprietesGroupeVM.GroupeVM);

		var lTagUtilisateurAutorisationVM = qProprietesGroupesVM.ProjetAdministratorDC.SelectedUtilisateursAutorisationsTags.FirstOrDefault(x => x.UtilisateurVM == qProprietesGroupeVM.GroupeVM);

		if (lTagUtilisateurAutorisationVM != null)
		{
			// A copy is edited so the live tag collection is unchanged until the sub-action
			// applies the new selection.
			var lTemp = qProprietesGroupesVM.ProjetAdministratorDC.SelectedUtilisateursAutorisationsTags.ToList();
			lTemp.Remove(lTagUtilisateurAutorisationVM);

			AddSousAction(new SelectedTagsUndoRedo(qProprietesGroupesVM.ProjetAdministratorDC, lTemp));
		}
	}

	protected override void InternalDo()
	{
		_Projet.GestionUtilisateurs.Groupes.Remove(_ProprietesGroupeVM.ObjetBinded);
		_ProprietesGroupesVM.ProprieteaSelected(_ProprietesGroupeVM.GroupeVM);

		_ProprietesGroupesVM.ProjetAdministratorDC.UtilisateursAutorisations.Remove(_SelectedGroupeVM);
	}

	protected override void InternalUnDo()
	{
		_Projet.GestionUtilisateurs.Groupes.Add(_ProprietesGroupeVM.ObjetBinded);
		_ProprietesGroupesVM.ProprieteaAjoutee(_ProprietesGroupeVM.GroupeVM);

		_ProprietesGroupesVM.ProjetAdministratorDC.UtilisateursAutorisations.Add(_SelectedGroupeVM);
	}

	/// <summary>
	/// Always useful, so every deletion is recorded.
	/// </summary>
	protected override bool InternalIsUtile() => true;

	public override string GetLibelle() => MyTranslation.FW.Traduction.rs_SupprimerUnGroupe;
}
