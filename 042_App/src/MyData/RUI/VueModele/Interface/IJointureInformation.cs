/*
 * Exposes a join's two fields, the formula field type on each side, and flags for virtual links
 * and filtering.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyData.RUI.VueModele.Interface;

public interface IJointureInformation
{
    bool IsLienVirtuel { get; }
    bool IsFiltreJointureGered { get; }
    Champ? GetChamp1();
    Champ? GetChamp2();
    EnumChamp GetTypeChampFormule1();
    EnumChamp GetTypeChampFormule2();
    bool HasFiltre();
}
