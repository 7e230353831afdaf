namespace MyIdentity.BI.MyEditeur.MyEnum;

/// <summary>
/// Solution de l'éditeur (écrite d'après Editeur.Solution)
/// </summary>
public enum EnumSolution
{
    TelbeZa
}
