/*
 * Command categories Libre, Ajout, Modification and Suppression, implicitly numbered 0 to 3.
 */
namespace MyKernel.RUI.VueModele.Interface;

public enum EnumTypeCommand
{
    Libre,
    Ajout,
    Modification,
    Suppression,
}
