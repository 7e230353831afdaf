using System.Linq;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe;

public sealed partial class FiltreGroupe
{
    /// <summary>
    /// Charge dans le groupe les filtres d'une liste enregistrée (un groupe de filtres pour chaque entrée de la clé des
    /// groupes, sinon un filtre) et rend le groupe ; chaque filtre lit ses champs lui-même (Charger).
    /// </summary>
    public FiltreGroupe Charger(IGroupePersistance liste, IFournisseurModele fournisseur, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        foreach (GroupePersistantDico groupe in liste.OfType<GroupePersistantDico>())
        {
            FiltreBase filtre = groupe.Cle == Cle
                ? new FiltreGroupe(string.Empty, this)
                : new Filtre(string.Empty, this);
            filtre.Charger(groupe, args, isChargerDepuisGray);
            Liste.Add(filtre);
        }

        return this;
    }
}
