/*
 * Computed-field view-model contract bound to a Champ. It holds a type, a display mask and a
 * language, and keeps the formula in two forms, one with field names and one with identifiers,
 * each set together with a language.
 */
using GalroVik.FW.Interface;
using MyTranslation.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.MyEnum;

namespace MyKernel.RUI.VueModele.Interface;

public interface IProprieteChampCalculedVM<out T> : IVueModeleBase<T>, IIdentifiable, INomModifiable
    where T : Champ
{
    EnumTypeComposeChampVM Type { get; set; }
    MasqueAffichage Masque { get; set; }
    EnumLangue Langue { get; }

    string TexteFormuleAvecNomChamp { get; }

    string TexteFormuleAvecIdentifiant { get; }
    bool IsSelected { set; }

    void MettreAJourTexteFormuleAvecNomChamp();

    void SetFormuleAvecNomChamp(string formule, EnumLangue langue);

    void SetFormuleAvecIdentifiant(string formule, EnumLangue langue);
}
