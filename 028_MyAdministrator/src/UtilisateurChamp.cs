/// <summary>
/// Four user field identifiers: Nom, Prenom, Email and IsActif.
/// </summary>
internal enum UtilisateurChamp
{
    Nom,
    Prenom,
    Email,
    IsActif
}
