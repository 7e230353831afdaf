using System;
using MyException.FW.Classe;
using MyKernel.WV.Classe;
using MyTranslation.FW;

internal sealed partial class PodiumRule
{
    /// <summary>
    /// The value of the bottom (or top) band is a named zone (the parameter sign followed by its name) or a
    /// positive whole number of items.
    /// </summary>
    private RetourAvecErreur ControleSuiteTests(bool isParLeBas)
    {
        string valeur = isParLeBas ? _propriete!.ValeurBas : _propriete!.ValeurHaut;
        if (valeur != null && valeur.StartsWith(ConstanteGenerique.StringSigneParam, StringComparison.OrdinalIgnoreCase) && valeur.Length > 1)
            return RetourAvecErreur.OperationReussie;
        return int.TryParse(valeur, out int nombre) && nombre > 0
            ? RetourAvecErreur.OperationReussie
            : new RetourAvecErreur(false, Traduction.rs_ErreurPodium);
    }
}
