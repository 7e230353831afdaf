/*
 * Nine composed-field value types, Texte to Segment, implicitly numbered 0 to 8.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumTypeComposeChampVM
{
    Texte,
    Entier,
    Decimal,
    Date,
    Heure,
    DateHeure,
    Localisation,
    Booleen,
    Segment
}
