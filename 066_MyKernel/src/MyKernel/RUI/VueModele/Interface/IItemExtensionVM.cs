/*
 * Contract exposing one ItemExtensionVM through a property of the same name.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface IItemExtensionVM
{
    ItemExtensionVM ItemExtensionVM { get; }
}
