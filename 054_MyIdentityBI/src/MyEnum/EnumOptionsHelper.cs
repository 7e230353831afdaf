/*
 * Returns the translated label for AjouterModele and AjouterModeleFichier; any other value throws
 * InterneException with a fixed message.
 */
using MyCore.FW.Classe;
using static MyTranslation.FW.Traduction;

namespace MyIdentity.BI.MyEnum;

public static class EnumOptionsHelper
{
    #region Valeurs
    public static string GetLibelle(this EnumOptionExtension valeur) => valeur switch
    {
        EnumOptionExtension.AjouterModele => rs_AjouterModele,
        EnumOptionExtension.AjouterModeleFichier => rs_AjouterModeleFichier,
        _ => throw new InterneException(@"EnumOptions.GetLabel : valeur non traitée")
    };
    #endregion
}
