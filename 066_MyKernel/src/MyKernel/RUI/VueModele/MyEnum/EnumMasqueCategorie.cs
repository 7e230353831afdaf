/*
 * Seventeen display-mask categories, from Standard through numeric, currency, date, time and
 * duration forms to Personnalised, numbered by declaration order.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumMasqueCategorie
{
    Standard,
    Texte,
    Numerique,
    NumeriqueAuto,
    Pourcentage,
    Monetaire,
    MonetaireKilo,
    MonetaireAuto,
    Comptable,
    DateCourte,
    DateLongue,
    DateHeure,
    HeureCourte,
    HeureLongue,
    DureeCourte,
    DureeLongue,
    Personnalised,
}
