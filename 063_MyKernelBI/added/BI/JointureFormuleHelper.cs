using MyException.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// The type that each side of a join compares: its field's type, or what its own formula returns.
/// </summary>
public static class JointureFormuleHelper
{
    public static EnumChamp GetTypeChampFormule1(this Jointure jointure, Modele modele) => GetTypeChampFormule(jointure.Champ1, jointure.IsFormule1Perso, jointure.FormulePersonnalised1, modele);

    public static EnumChamp GetTypeChampFormule2(this Jointure jointure, Modele modele) => GetTypeChampFormule(jointure.Champ2, jointure.IsFormule2Perso, jointure.FormulePersonnalised2, modele);

    /// <summary>
    /// A formula that fails to parse keeps the field's type; a file model reads numbers and dates in its regional options.
    /// </summary>
    private static EnumChamp GetTypeChampFormule(IChampSQL champ, bool isFormulePerso, TexteFormule formule, Modele modele)
    {
        EnumChamp type = champ?.Type ?? EnumChamp.Texte;
        if (!isFormulePerso || formule == null)
            return type;
        ContainerGenerateurIdentifiantChamp container = new ContainerGenerateurIdentifiantChamp(modele);
        string texte = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(formule, container, EnumSensTraductionChamp.IdentifiantVersNom, modele.GetProjet());
        ModeleFichier modeleFichier = modele as ModeleFichier;
        IRetourAvecErreur<FormuleBase> retour = Interpreteur.Interpreter(texte, formule.Langue, true, container, modele, null,
            modeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo(modeleFichier) : null, modeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(modeleFichier) : null);
        return retour.IsOperationReussie ? retour.Retour.TypeRetour : type;
    }
}
