/*
 * Undoable edit of a connection credential. Construction captures the current domain, login and
 * encrypted password. Do copies the three values from the editing view model onto the credential,
 * and UnDo writes the captured values back. Each path marks the project as modified.
 */
using MyAdministrator.BI.Classe;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

/// <summary>
/// UndoRedo pour la modification d'une connexion
/// </summary>
internal sealed class IdentifiantConnexionAction : UndoRedoBase
{
	private readonly LocalNetworkVM _IdentifiantConnexionDC;
	private readonly IdentifiantConnexion _IdentifiantConnexion;
	private readonly ProjetAdministratorDC _ProjetAdministratorDC;
	/// <summary>
	/// The snapshot is taken at construction, before Do, so undo always restores the state from
	/// before the edit.
	/// </summary>
	private readonly string _DomaineOld;
	private readonly string _LoginOld;
	private readonly string _PasswordCryptedOld;

	/// <inheritdoc />
	public IdentifiantConnexionAction(LocalNetworkVM qIdentifiantConnexionDC, IdentifiantConnexion qIdentifiantConnexion, ProjetAdministratorDC qProjetAdministratorDC)
	{
		_IdentifiantConnexionDC = qIdentifiantConnexionDC;
		_IdentifiantConnexion = qIdentifiantConnexion;
		_ProjetAdministratorDC = qProjetAdministratorDC;

		_DomaineOld = _IdentifiantConnexion.Domaine;
		_LoginOld = _IdentifiantConnexion.Login;
		_PasswordCryptedOld = _IdentifiantConnexion.PasswordCrypted;
	}

	protected override void InternalDo()
	{
		_IdentifiantConnexion.Domaine = _IdentifiantConnexionDC.Domaine;
		_IdentifiantConnexion.Login = _IdentifiantConnexionDC.Login;
		_IdentifiantConnexion.PasswordCrypted = _IdentifiantConnexionDC.PasswordCrypted;
		_ProjetAdministratorDC.SetIsModified(true);
	}

	protected override void InternalUnDo()
	{
		_IdentifiantConnexion.Domaine = _DomaineOld;
		_IdentifiantConnexion.Login = _LoginOld;
		_IdentifiantConnexion.PasswordCrypted = _PasswordCryptedOld;
		_ProjetAdministratorDC.SetIsModified(true);
	}

	/// <summary>
	/// The action is useful when at least one of the three fields differs between the live
	/// credential and the editing view model. For example, changing only the domain is enough. If
	/// all three already match, it is not useful.
	/// </summary>
	protected override bool InternalIsUtile() => _IdentifiantConnexion.Login != _IdentifiantConnexionDC.Login || _IdentifiantConnexion.PasswordCrypted != _IdentifiantConnexionDC.PasswordCrypted ||
	                                             _IdentifiantConnexion.Domaine != _IdentifiantConnexionDC.Domaine;

	public override string GetLibelle() => string.Empty;
}
