/*
 * Contract pairing a read-write loading flag with a read-write loading label string.
 */
namespace MyKernel.RUI.Commun;

public interface ISpinner
{
    bool IsChargementEnCours { get; set; }

    string LibelleChargementEnCours { get; set; }
}
