/*
 * Extension methods on the messenger persistence interface. Each load, save, delete and lock call
 * is handed to its ServicePersistanceMySystem. Objects are turned into persistent groups with
 * Enregistrer before saving. Loaded groups are fed back through Charger into objects the caller
 * supplies. A diffusion save writes one entry per inheritance level and then resets the
 * diffusion's level to save to -1 in a finally block. Delete and lock calls pass persistance.Jeton
 * as the token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Classe;
using MyMessenger.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyMessenger.BI.Persistance.Interface;

public static class InterfacePersistanceMySystemClientLectureMessengerHelper
{
    /// <summary>
    /// Fills aCharger from the stored FTP server group; on failure the error is returned as is and
    /// the list is left untouched.
    /// </summary>
    public static RetourAvecErreur ChargerServeursFTP(this IPersistanceMySystemClientLectureMessenger persistance, List<ServeurFTP> aCharger)
    {
        RetourAvecErreur<GroupePersistantBinaire> retourGroup = persistance.ServicePersistanceMySystem.ChargerServeursFTP();

        // A null result is read as nothing stored: success, with no servers added.
        if (retourGroup is null)
        {
            return RetourAvecErreur.OperationReussie;
        }

        if (!retourGroup.IsOperationReussie)
        {
            return retourGroup.ToRetourAvecErreur();
        }

        ChargerServeursFTP(retourGroup.Retour.ToGroupePersistantList(), aCharger);

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Appends to aCharger without clearing it. Only dictionary children become servers; any other
    /// child kind is skipped without error.
    /// </summary>
    public static void ChargerServeursFTP(GroupePersistantList groupe, List<ServeurFTP> aCharger)
    {
        foreach (GroupePersistantDico group in groupe.OfType<GroupePersistantDico>())
        {
            // The server is created from its stored name, which is empty when the property is
            // missing, and Charger then fills in the rest.
            ServeurFTP serveur = new(group.GetPropriete(nameof(ServeurFTP.Nom), string.Empty));
            serveur.Charger(group, EnumEnregistrerArgs.Default, false);

            aCharger.Add(serveur);
        }
    }

    /// <summary>
    /// Builds one list group named ServeursFTP, sized to the server count, with one ServeurFTP
    /// dictionary per server in list order. An empty project still saves an empty group, which
    /// replaces what was stored.
    /// </summary>
    public static RetourAvecErreur EnregistrerServeursFTP(this IPersistanceMySystemClientLectureMessenger persistance, ProjetMessenger aEnregistrer)
    {
        GroupePersistantList group = new(nameof(aEnregistrer.ServeursFTP), aEnregistrer.ServeursFTP.Count);

        foreach (var serveur in aEnregistrer.ServeursFTP)
        {
            GroupePersistantDico groupServeur = group.AjouterGroupe(nameof(ServeurFTP));
            serveur.Enregistrer(groupServeur, EnumEnregistrerArgs.Default);
        }

        return persistance.ServicePersistanceMySystem.EnregistrerServeursFTP(group.ToGroupePersistantBinaire());
    }

    public static RetourAvecErreur EnregistrerIdentifiantConnexion(this IPersistanceMySystemClientLectureMessenger persistance, IdentifiantConnexion aEnregistrer)
    {
        return persistance.ServicePersistanceMySystem.EnregistrerIdentifiantConnexion(aEnregistrer.Enregistrer());
    }

    /// <summary>
    /// On failure CheminCenter keeps its current value and the failed result is returned.
    /// </summary>
    public static IRetourAvecErreur ChargerProprietesCenter(this IPersistanceMySystemClientLectureMessenger persistance, ProjetMessenger projet)
    {
        RetourAvecErreur<string> retour = persistance.ServicePersistanceMySystem.ChargerProprietesCenter();

        if (!retour.IsOperationReussie)
        {
            return retour;
        }

        projet.CheminCenter = retour.Retour;

        return RetourAvecErreur.OperationReussie;
    }

    public static RetourAvecErreur EnregistrerProprietesCenter(this IPersistanceMySystemClientLectureMessenger persistance, ProjetMessenger projet)
    {
        return persistance.ServicePersistanceMySystem.EnregistrerProprietesCenter(projet.CheminCenter);
    }

    /// <summary>
    /// Saves one inheritance level, with niveauHeritage counted up from the most derived level 0,
    /// and can go on up through the ancestors. Example with a total level of 2: call 0 stores at
    /// level 2, call 1 at level 1, call 2 at level 0. A negative niveauHeritage is treated like 0
    /// for the stored level, but still picks binary storage.
    /// </summary>
    public static RetourAvecErreur EnregistrerDiffusion(this IPersistanceMySystemClientLectureMessenger persistance, DiffusionLocal diffusion, Jeton jeton,
                                                        int niveauHeritage, bool isEnregistrerAncetre = false, EnumEnregistrerArgs args = EnumEnregistrerArgs.Default)
    {
        try
        {
            // Set before Enregistrer(args) runs in the call below, and reset in finally, so this
            // level is in force only for the length of this call.
            diffusion.SetNiveauAEnregistrer(niveauHeritage);
            RetourAvecErreur retour;
            // Binary storage is used for a locked diffusion or any ancestor level; XML storage
            // only for level 0 of an unlocked one.
            bool                  isInterdireHeritage = diffusion.InfoExtension.IsVerrouilled || niveauHeritage != 0;
            int                   niveauAEnregistrer  = niveauHeritage <= 0 ? diffusion.InfoExtension.Heritage.GetNiveauHeritage() : diffusion.InfoExtension.Heritage.GetNiveauHeritage() - niveauHeritage;
            string                cheminParent        = diffusion.GetPathParent();
            retour = persistance.ServicePersistanceMySystem.EnregistrerDiffusion(diffusion.Nom, cheminParent, diffusion.Identifiant,
                                                                          diffusion.Enregistrer(args), jeton,
                                                                          niveauAEnregistrer,
                                                                          isInterdireHeritage ? MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire : MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML);

            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            // With isEnregistrerAncetre, each call saves the next level up until niveauHeritage
            // reaches the total. The first failure stops the chain, and levels already written
            // stay written.
            if (isEnregistrerAncetre && niveauHeritage < diffusion.InfoExtension.Heritage.GetNiveauHeritage())
            {
                return EnregistrerDiffusion(persistance, diffusion, jeton, niveauHeritage + 1, true, args);
            }

            return RetourAvecErreur.OperationReussie;
        }
        finally
        {
            // Runs for every recursive call as well, so the level is -1 once the outermost call
            // returns, even on error or exception.
            diffusion.SetNiveauAEnregistrer(-1);
        }
    }

    /// <summary>
    /// Saves a diffusion folder in a single call: binary storage if locked, XML otherwise, with no
    /// inheritance level involved.
    /// </summary>
    public static RetourAvecErreur EnregistrerDiffusionDossier(this IPersistanceMySystemClientLectureMessenger persistance,
                                                               DiffusionGroupe diffusionDossier, EnumEnregistrerArgs args = EnumEnregistrerArgs.Default)
    {
        try
        {
            RetourAvecErreur retour = persistance.ServicePersistanceMySystem.EnregistrerDossierDiffusion(diffusionDossier.Nom, diffusionDossier.GetPathParent(), diffusionDossier.Enregistrer(args),
                                                                                                          diffusionDossier.InfoExtension.IsVerrouilled ? MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.Binaire : MyKernel.BI.Persistance.MyEnum.EnumTypeStockageFichier.XML);

            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            return RetourAvecErreur.OperationReussie;
        }
        finally
        {
            diffusionDossier.SetNiveauAEnregistrer(-1);
        }
    }

    /// <summary>
    /// Loads at most once: IsCharged is set only after a successful load, so a failed load is tried
    /// again on the next call. HeritageHelper receives a per-level loader and the callback that
    /// applies each loaded group.
    /// </summary>
    public static IRetourAvecErreur ChargerDiffusion(this IPersistanceMySystemClientLectureMessenger persistance, DiffusionLocal diffusionLocal, Projet projet, PersistanceProjetBase persistanceProjet)
    {
        if (!diffusionLocal.IsCharged)
        {
            string                cheminDossier = diffusionLocal.GetPathParent();
            RetourAvecErreur retour        = HeritageHelper.ChargerAvecHeritage(diffusionLocal, niveau => persistance.ServicePersistanceMySystem.ChargerDiffusion(diffusionLocal.Nom, cheminDossier, niveau), (d, g) => d.Charger(g, EnumEnregistrerArgs.Default, true), true);

            if (!retour.IsOperationReussie)
            {
                return retour.ToRetourAvecErreur();
            }

            diffusionLocal.IsCharged = true;
        }

        return RetourAvecErreur.OperationReussie;
    }

    public static IRetourAvecErreur SupprimerDiffusion(this IPersistanceMySystemClientLectureMessenger persistance,
                                                       DiffusionLocal aSupprimer, bool isSupprimerDonnees)
    {
        string                chemin = aSupprimer.GetPathParent();

        // Deletes every level from 0 up to the total, inclusive. A total of 2 makes three calls. A
        // failure stops the loop, and the levels already deleted stay deleted.
        for (int niveau = 0; niveau <= aSupprimer.InfoExtension.Heritage.GetNiveauHeritage(); niveau += 1)
        {
            RetourAvecErreur retour = persistance.ServicePersistanceMySystem.SupprimerDiffusion(aSupprimer.Identifiant, aSupprimer.Nom, chemin, false, aSupprimer.GetNomDossierDiffusionUnique(), isSupprimerDonnees, persistance.Jeton, niveau);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Groups are removed in one call at level 0, with the group flag set to true and an empty
    /// unique folder name.
    /// </summary>
    public static IRetourAvecErreur SupprimerDiffusionGroupe(this IPersistanceMySystemClientLectureMessenger persistance, DiffusionGroupe aSupprimer,
                                                             bool isSupprimerDonnees)
    {
        string                chemin = aSupprimer.GetPathParent();
        return persistance.ServicePersistanceMySystem.SupprimerDiffusion(aSupprimer.Identifiant, aSupprimer.Nom, chemin, true, string.Empty, isSupprimerDonnees, persistance.Jeton, 0);
    }

    /// <summary>
    /// The lock is taken under the persistence token, so unlocking must use the same persistence
    /// object.
    /// </summary>
    public static IRetourAvecErreur VerrouillerDiffusion(this IPersistanceMySystemClientLectureMessenger persistance, string idDiffsion)
    {
        return persistance.ServicePersistanceMySystem.VerrouillerDiffusion(idDiffsion, persistance.Jeton);
    }

    public static async Task<RetourAvecErreur> VerrouillerDiffusionAsync(this IPersistanceMySystemClientLectureMessenger persistance, string idDiffsion)
    {
        return await persistance.ServicePersistanceMySystem.VerrouillerDiffusionAsync(idDiffsion, persistance.Jeton);
    }

    public static IRetourAvecErreur DeverrouillerDiffusion(this IPersistanceMySystemClientLectureMessenger persistance, string idDiffsion)
    {
        return persistance.ServicePersistanceMySystem.DeverrouillerDiffusion(idDiffsion, persistance.Jeton);
    }

    public static async Task<RetourAvecErreur> DeverrouillerDiffusionAsync(this IPersistanceMySystemClientLectureMessenger persistance, string idDiffsion)
    {
        return await persistance.ServicePersistanceMySystem.DeverrouillerDiffusionAsync(idDiffsion, persistance.Jeton);
    }

    /// <summary>
    /// Returns only the Retour of the service result; its success flag is not examined.
    /// </summary>
    public static Dictionary<string, Jeton> GetDiffusionsVerrouilled(this IPersistanceMySystemClientLectureMessenger persistance)
    {
        return persistance.ServicePersistanceMySystem.GetDiffusionsVerrouilled().Retour;
    }
}
