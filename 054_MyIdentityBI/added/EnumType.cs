namespace MyIdentity.BI.MyEnum;

/// <summary>
/// Type d'un compte, lu par le serveur d'identité (093) pour savoir si ses comptes ont une licence habilitée
/// </summary>
public enum EnumType
{
    Aucun,
    LICENCE_NON_HABILITEE
}
