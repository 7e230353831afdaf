/*
 * Preference answers, implicitly 0 to 5: ask, always yes, always no, none, no, yes.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumChoixPreference
{
    PoserLaQuestion,
    TjrsRepondreOui,
    TjrsRepondreNon,
    Aucune,
    Non,
    Oui
}
