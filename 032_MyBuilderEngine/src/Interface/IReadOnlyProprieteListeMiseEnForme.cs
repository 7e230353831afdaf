/*
 * Read-only list settings: titles and texts for the input and error messages, a TexteFormule
 * default value, and the selected values held in one string.
 */
using MyKernel.BI.BI.Classe;

namespace MyBuilder.Engine.Interface;

public interface IReadOnlyProprieteListeMiseEnForme
{
    string TitreMessageSaisie { get; }
    string MessageSaisie { get; }
    string TitreMessageErreur { get; }
    string MessageErreur { get; }
    TexteFormule ValeurParDefaut { get; }
    string SelectedValues { get; }
}
