/*
 * Field view-model contract that adds a RegleNomChampUnique rule for its name.
 */
using MyKernel.RUI.Commun.Regle;

namespace MyKernel.RUI.VueModele.Interface;

public interface IChampAvecRegleNomVM : IChampVM
{
    RegleNomChampUnique RegleNom { get; }
}
