/*
 * Formula-editor contract: editable formula text, initial selection position and language, events
 * for insertions and update requests, completion sources and allowed formulas, and a focus-lost
 * hook.
 */
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele.Interface;

public interface IFormuleModifierDC
{
    string Formule { get; set; }

    int PositionSelectionInitiale { get; }

    EnumLangue Langue { get; }

    event EventHandler<InsertionDansFormuleEventArgs> InsertionDansFormule;

    event EventHandler<GalroVik.FW.Events.EventArgs<string>> MajFormuleRequested;

    IEnumerable<IDescriptionNommed> GetElementsCompletion();

    IEnumerable<MyKernel.BI.BI.MyEnum.EnumFormule> FormulesAllowed { get; }

    List<CompletionContextuelBase> CompletionContextuels { get; }

    void FocusPerdu();

    /// <summary>
    /// Reports whether the cursor position lies in a field of texte, returning that field's start
    /// through positionDebut.
    /// </summary>
    bool IsCurseurDansChamp(int positionCurseurCourante, string texte, out int positionDebut);
}
