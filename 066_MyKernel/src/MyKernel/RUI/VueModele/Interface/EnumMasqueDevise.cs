/*
 * Two currency mask choices, Euro and UsDollar, implicitly valued 0 and 1.
 */
namespace MyKernel.RUI.VueModele.Interface;

public enum EnumMasqueDevise
{
    Euro,
    UsDollar,
}
