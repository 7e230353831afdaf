namespace MyIdentity.BI.MyEnum;

/// <summary>
/// Énumération des différents états de session dans la base de données (identité)
/// </summary>
public enum EnumEtatSession
{
    /// <summary>
    /// le pool de session est occupé et une session est déjà occupé par cetet utilisateur (la session n'est pas libérée apreès une fermeture de properde brusque)
    /// </summary>
    UneSessionExiste,
    /// <summary>
    /// Le pool de session est libre et la table des sessions est libre
    /// </summary>
    SessionDisponible,
    /// <summary>
    /// le nombre de session sont tous occupés
    /// </summary>
    TouteSessionOccupe,
    // The states that the licence store's session check (057 SQLiteLicenceHelper) answers.
    Active,
    Inactif,
    ClotureNbSessionExceder,
    SessionNonTrouve
}
