/*
 * Undoable change of one string property of a user group. The base ChangerPropriete applies or
 * reverts the value. After each Do and UnDo, this class calls
 * CompleterAffichageARafraichirUserControl on the group properties view model and
 * MettreAJourProprietesUtiles on the group view model.
 */
using System;
using MyAdministrator.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

/// <summary>
/// UndoRedo pour la modification d'une propriété de groupe d'utilisateurs
/// </summary>
internal sealed class ChangerProprieteGroupeAction : ChangerPropriete<UtilisateurGroupeVM, string>
{
	private readonly ProprietesGroupeVM _ProprietesGroupeVM;
	private readonly UtilisateurGroupeVM _GroupeVM;

	/// <inheritdoc />
	internal ChangerProprieteGroupeAction(ProprietesGroupeVM qProprietesGroupeVM, UtilisateurGroupeVM qVM, Action<UtilisateurGroupeVM, string> qAction, string qValeursOld, string qValeursNew, string qMember, bool qIsValeursListe = false):base(qVM, qAction, qValeursOld, qValeursNew, qMember, qIsValeursListe)
	{
		_ProprietesGroupeVM = qProprietesGroupeVM;
		_GroupeVM = qVM;
	}

	protected override void InternalDo()
	{
		// The base change runs first so both follow-up calls see the value that was just applied
		// or reverted.
		base.InternalDo();
		_ProprietesGroupeVM.CompleterAffichageARafraichirUserControl();
		_GroupeVM.MettreAJourProprietesUtiles();
	}

	protected override void InternalUnDo()
	{
		base.InternalUnDo();
		_ProprietesGroupeVM.CompleterAffichageARafraichirUserControl();
		_GroupeVM.MettreAJourProprietesUtiles();
	}
}
