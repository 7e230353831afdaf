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

    private IFournisseurModele cfh;

    internal string IdentifiantModeleGray { get; private set; }

    private void jjt()
    {
        IdentifiantModeleGray = string.Empty;
    }

    private RetourAvecListErreur cfk(GroupePersistantDico groupe)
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
    internal Modele cfk() => string.IsNullOrEmpty(IdentifiantModeleGray) ? null : cfh?.GetModele(IdentifiantModeleGray);

    internal Modele GetModele() => cfk();

    /// <summary>
    /// Les noms des champs interdits.
    /// </summary>
    internal IEnumerable<string> jjs() => names;

    internal IEnumerable<string> GetObjetWs() => names;
}
