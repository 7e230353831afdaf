namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumTypeComposeChampVM
{
    /// <summary>
    /// Texte is 0, so an unset type reads as Texte.
    /// </summary>
    Texte,
    Entier,
    Decimal,
    Date,
    Heure,
    DateHeure,
    Localisation,
    Booleen,
    Segment,
    // a dimension's composed kinds, whose choice row shows on the dimension (042 ComposeTypeVisibilityConverter)
    Standard,
    Dimension
}
