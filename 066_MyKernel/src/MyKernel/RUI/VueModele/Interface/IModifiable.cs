/*
 * Contract exposing one read-write IsModified flag to track edits.
 */
namespace MyKernel.RUI.VueModele.Interface;

public interface IModifiable
{
    bool IsModified { get; set; }
}
