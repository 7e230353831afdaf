namespace Extension.Domain.Commun;

/// <summary>Codes d'erreur des validateurs de propriétés (XRPFlexProprietesDTOValidator).</summary>
public enum ErreurPersistance
{
    ProprieteRestDTOUrlRequis,
    ProprieteRestDTOUrlInvalide,
    ProprieteRestDTOLoginRequis,
}
