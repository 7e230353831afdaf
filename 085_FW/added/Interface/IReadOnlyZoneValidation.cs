namespace MyTableur.FW.FW.Interface
{
	/// <summary>
	/// Zone de validation (liste de choix) d'une cellule : messages de saisie et d'erreur.
	/// </summary>
	public partial interface IReadOnlyZoneValidation
	{
		string TitreMessageSaisie { get; }

		string MessageSaisie { get; }

		string TitreMessageErreur { get; }

		string MessageErreur { get; }
	}
}
