/*
 * Contract for an item with a name, a description and an IsOk check.
 */
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele.Interface;

public interface IDescriptionNommed
{
    bool IsOk();

    string Nom { get; }

    string Description { get; }
}
