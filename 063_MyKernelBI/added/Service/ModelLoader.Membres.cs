using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;

/// <summary>
/// Autorisation d'un modèle dans l'ancien format (Gray) : l'identifiant du modèle et les champs interdits.
/// </summary>
internal sealed partial class ModelLoader
{
    private const string CleModele = "Model";
    private const string CleChamps = "Fields";

    private IFournisseurModele _fournisseurModele;

    internal string IdentifiantModeleGray { get; private set; }

    private void ReinitialiserIdentifiantModele()
    {
        IdentifiantModeleGray = string.Empty;
    }

    private RetourAvecListErreur ChargerAutorisationGray(GroupePersistantDico groupe)
    {
        IdentifiantModeleGray = groupe.GetProprieteAndRemove(CleModele, null, string.Empty);
        names.Clear();
        List<string> champs = groupe.GetListAndRemove(CleChamps);
        if (champs != null)
            names.AddRange(champs);
        return new RetourAvecListErreur();
    }

    /// <summary>
    /// Le modèle du projet désigné ; null s'il n'existe plus.
    /// </summary>
    internal Modele TrouverModele() => string.IsNullOrEmpty(IdentifiantModeleGray) ? null : _fournisseurModele?.GetModele(IdentifiantModeleGray);

    internal Modele GetModele() => TrouverModele();

    /// <summary>
    /// Les noms des champs interdits.
    /// </summary>
    internal IEnumerable<string> GetNomsChampsInterdits() => names;

    internal IEnumerable<string> GetObjetWs() => names;
}
