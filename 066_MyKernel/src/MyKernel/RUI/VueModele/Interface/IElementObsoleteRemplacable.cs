/*
 * Contract that substitutes one Champ for another and lists the rules tied to obsolescence.
 */
using MyKernel.BI.BI.Classe;

namespace MyKernel.RUI.VueModele.Interface;

public interface IElementObsoleteRemplacable
{
    void SetChampSubstitution(Champ champOrigine, Champ champDeSubstitution);

    IEnumerable<RegleBase> ReglesPourObsolescences();
}
