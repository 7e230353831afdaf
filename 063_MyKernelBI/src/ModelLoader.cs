using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

[ClasseAutomatized(HasPostCharger = true, IsCopyable = false)]
internal sealed partial class ModelLoader : IEnregistrable
{
    private readonly List<string> names;

    /// <summary>
    /// The field setup in ReinitialiserIdentifiantModele runs before names is created and the provider is stored.
    /// </summary>
    internal ModelLoader(MyKernel.BI.BI.Interface.IFournisseurModele fournisseurModele)
    {
        ReinitialiserIdentifiantModele();
        names = new List<string>();
        _fournisseurModele = fournisseurModele;
    }

    /// <summary>
    /// The arguments and flag are not used here; the result holds errors only when loading through
    /// ChargerAutorisationGray fails.
    /// </summary>
    public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool flag)
    {
        ReinitialiserIdentifiantModele();
        RetourAvecListErreur retour = new RetourAvecListErreur();
        RetourAvecListErreur retourChargement = ChargerAutorisationGray(groupe);
        // On success the returned list stays empty, so callers see an empty result.
        if (!retourChargement.IsOperationReussie)
        {
            retour.AddRange((IEnumerable<RetourAvecErreur>)retourChargement);
        }

        return retour;
    }

    /// <summary>
    /// Left empty, so saving this loader writes nothing to the group.
    /// </summary>
    public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
    }
}
