/*
 * Seven general view states, from VueAccueilSelectionProvider to Verrouille, implicitly numbered.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumEtatVisualisationGeneral
{
    VueAccueilSelectionProvider,
    VuePrincipale,
    VueServeurs,
    VueLicencesComptes,
    Projet,
    Diffusions,
    Verrouille,
}
