/*
 * Named view-model contract exposing a Droit, a write-only AccesPublic level and a method to
 * refresh it.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface IAccesVM : BI.BI.Interface.INom
{
    BI.BI.Classe.Droit Droit { get; }

    BI.BI.MyEnum.EnumDroit AccesPublic { set; }

    void MettreAJourAccesPublic();
}
