namespace Extension.Domain;

/// <summary>Codes d'erreur des validateurs de propriétés (LuccaProprietesDTOValidator).</summary>
public enum RechercheErreur
{
    ErreurCleAbsenteOuChampsVide,
}
