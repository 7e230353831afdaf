/*
 * Contract for a calculated model field that can be renamed together with its translations, and
 * given a display mask and an aggregation.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;

internal interface IChampCalculeModele
{
    bool IsChampCalculedModele { get; }
    void MetreAJourNomEtTraductions(string nomNew, System.Collections.Generic.Dictionary<string, string> traductions);

    void SetMasque(MasqueAffichage mask);
    void SetAgregation(EnumAgregation agregation);
}
