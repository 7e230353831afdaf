namespace MyActiveDirectory.FW.Classe
{
	/// <summary>
	/// Type de la référence recherchée dans le cache (écrit d'après IdentityProviderActiveDirectory)
	/// </summary>
	public enum EnumTypeReference
	{
		Sid,
		NomUtilisateur
	}
}
