/*
 * Extends IUndoRedoEditable with a read-write recipient email string and a read-only
 * RegleEmailsMultiplesValides rule for it.
 */
using MyKernel.RUI.VueModele.Regle;

internal interface IEditableEmail : IUndoRedoEditable
{
    string EmailDestinataireUndoRedo { get; set; }

    RegleEmailsMultiplesValides RegleEmailDestinataire { get; }
}
