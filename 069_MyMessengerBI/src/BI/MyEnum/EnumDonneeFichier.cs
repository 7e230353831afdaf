/*
 * Plain enumeration of file data kinds, with no serialization contract.
 */
namespace MyMessenger.BI.BI.MyEnum;

public enum EnumDonneeFichier
{
    Aucune,
    Expediteur,
    Destinataire,
    SansMiseAJour,
    FichierAvecContenuGras,
    TCDCalc,
    AutocomCalc,
    Tableaux,
    TableauxHistorique
}
