/*
 * Enumeration of four values, implicitly 0 to 3: Ajout, Modification, Suppression and RienFaire.
 */
namespace MyKernel.RUI.VueModele;

public enum EnumActionAutorisation
{
    Ajout,
    Modification,
    Suppression,
    RienFaire,
}
