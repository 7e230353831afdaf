namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumChampHelper
{
    /// <summary>Valeur d'une zone laissée vide, telle que le calcul la reçoit (elle vaut « tout »).</summary>
    public const string ChampVideTexteCalcul = Constante.ALL;

    /// <summary>Valeur d'une zone vide, telle qu'elle s'affiche.</summary>
    public const string ChampVideTexteAffichage = Constante.EMPTY;
}
