/*
 * Applies an edition's connection limit and checks that sets of project items do not mix product
 * keys. HasNombreDeConnexionCorrect counts the connections that are billable and compares that
 * count with the edition's allowance. The other public checks resolve one key per item through
 * FirstProduitExcludeOwnRoot, which uses the item's own key if it has one and otherwise derives a
 * key from the last element of its parent chain. Before comparing, they remove every key listed in
 * fks, except CanCroiserModeleForMultiReportStarter, which keeps them. A DW model takes its key
 * from the models behind its TableDW tables, so GetCurrentCleProduit and CurrentCleProduit call
 * each other.
 */
using MyException.FW.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.FW.Classe;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using System;

namespace MyKernel.BI.BI.Helper;

public static class StarterHelper
{
    public static RetourAvecErreur HasNombreDeConnexionCorrect(EnumEditionProduit edition, IEnumerable<ConnexionBase> connexions, bool isCreation = false)
    {
        var nbConnexionAutorise = edition.GetNombreConnexionSourcesBrided();
        // A limit of zero or less means no limit, so every set of connections passes.
        if (nbConnexionAutorise <= 0) 
        {
            return RetourAvecErreur.OperationReussie;
        }
        // When a connection is being created, the count starts at 1 so the new one is included.
        // For example, with a limit of 1, one counted existing connection and isCreation true, the
        // count is 2, which is over 1, so the error is returned.
        var nbConnexion = isCreation ? 1 : 0;
        foreach (var connexion in connexions)
        {
            if (connexion.IsDatawarehouse)
            {
                continue;
            }
            if (connexion.Identifiant.IsInIgnoreCase(fks))
            { 
                continue;
            }
            // A connection is free if the connection itself, or any item in its tree, is flagged;
            // each of these checks enumerates the whole tree again.
            if (ItemProjetHelper.EnumererArbreItemProjet(connexion.Liste).Any(x => x.InfoExtension.IsInside) || connexion.InfoExtension.IsInside)
            {
                continue;
            }
            if (ItemProjetHelper.EnumererArbreItemProjet(connexion.Liste).Any(x => x.InfoExtension.IsLicenceCommerciale) || connexion.InfoExtension.IsLicenceCommerciale)
            { 
                continue;
            }
            nbConnexion++;
        }
        if (nbConnexion <= nbConnexionAutorise)
        {
            return RetourAvecErreur.OperationReussie;
        }
        return new RetourAvecErreur(false, Traduction.rs_LimitationsConnexionsStarter);
    }

    public static bool CanAjouterModeleToModeleIntermediaireStarter(IEnumerable<ItemProjetBase> modeleTablesSimples, IEnumerable<ItemProjetBase> selectedModeles)
    {
        // Distinct is case-sensitive, while the removal below ignores case.
        var parents = modeleTablesSimples.Select(FirstProduitExcludeOwnRoot).Distinct().ToList();

        var selectedParents = selectedModeles.Select(FirstProduitExcludeOwnRoot).Distinct().ToList();
        parents.RemoveAll(i => i.IsInIgnoreCase(fks));
        selectedParents.RemoveAll(i => i.IsInIgnoreCase(fks));

        // More than one remaining key on either side is refused outright.
        if (parents.Count > 1 || selectedParents.Count > 1)
        {
            return false;
        }

        // If either side has no key left after removal, there is nothing to conflict with, so the
        // add is allowed.
        if (!parents.Any() || !selectedParents.Any()) 
        {
            return true;
        }
        // This is an ordinal, case-sensitive comparison of the single remaining key on each side.
        return parents.First() == selectedParents.First();
    }

    public static bool CanAjouterModeleToModeleIntermediaireStarter(IEnumerable<ItemProjetBase> modeleTablesSimples, ItemProjetBase selectedModeles)
    {
        var parents = modeleTablesSimples.Select(FirstProduitExcludeOwnRoot).Distinct().ToList();

        // The selected item's key is not filtered against fks, and only the first remaining key of
        // parents is compared with it.
        var selectedParent = FirstProduitExcludeOwnRoot(selectedModeles);
        parents.RemoveAll(i => i.IsInIgnoreCase(fks));

        if (!parents.Any() || selectedParent.IsStringNullOrEmpty()) 
        {
            return true;
        }
        return parents.First() == selectedParent;
    }

    internal static string ResolveCleProduit(ItemProjetBase a)
    {
        var lastDossier = a.GetParentsOrdoned().ToList().LastOrDefault();
        // With no parent, a database connection that is not a datawarehouse gets "I" and every
        // other item gets an empty key.
        if (lastDossier is null)
        {
            if(a is ConnexionBaseDeDonnee { IsDatawarehouse: false})
            {
                return "I";
            }
            return string.Empty;
        }

        if(lastDossier is ConnexionBase {IsDatawarehouse:true})
        {
            // A DW model with an empty key takes its key from its tables' models; if those models
            // conflict, Retour is empty.
            if(a is Modele { IsModeleDW: true} modele && modele.InfoExtension != null && modele.InfoExtension.CleProduit == string.Empty)
            {
                return GetCurrentCleProduit(modele.Tables.OfType<TableDW>().Select(m => m.Modele)).Retour;
            }
        }
        // If the parent has no key, "I" is returned when the parent is a connection, or when it is
        // a folder and the item is a Texte or Excel model with an empty key.
        if((lastDossier.InfoExtension.CleProduit.IsStringNullOrEmpty())
            && (lastDossier.ItemProjetType == EnumItemProjetType.Connexion 
                || (lastDossier.ItemProjetType == EnumItemProjetType.Dossier && a is Modele m && m.InfoExtension != null 
                    && m.InfoExtension.CleProduit == string.Empty && EnumTypeModeleHelper.TypeModele(m).IsIn(EnumTypeModele.Texte,EnumTypeModele.Excel))))
        {
            return "I";
        }
        return lastDossier.InfoExtension.CleProduit;
    }

    public static RetourAvecErreur<string> GetCurrentCleProduit(IEnumerable<ItemProjetBase> modeleTablesSimples)
    {
        try
        {
            var parents = modeleTablesSimples.Select(FirstProduitExcludeOwnRoot).Distinct().ToList();
            parents.RemoveAll(i => i.IsInIgnoreCase(fks));

            // Two or more distinct keys give a failed result whose Retour is empty.
            if (parents.Count > 1)
            {
                return new RetourAvecErreur<string>(string.Empty,false, Traduction.rs_LimitationsConnexionsStarter);
            }

            return RetourAvecErreurHelper.Create(parents.Any() ? parents.FirstOrDefault() : string.Empty);
        }
        catch (Exception ex)
        {
            // Any exception is returned as a failed result instead of propagating.
            return new RetourAvecErreur<string>(ex);
        }
    }

    static string FirstProduitExcludeOwnRoot(ItemProjetBase a)
    {
        if (a is null)
        {
            return string.Empty;
        }
        // The item's own key wins; parent resolution is used only when it is null or empty.
        var currentCle = CurrentCleProduit(a);
        if (currentCle.IsStringNullOrEmpty())
        {
            return ResolveCleProduit(a);
        }
        return currentCle;
    }

    static string CurrentCleProduit(ItemProjetBase a)
    {
        if (a is null)
        {
            return string.Empty;
        }
        if (a is Modele modele and { IsModeleDW: true })
        {
            var retourErreur = GetCurrentCleProduit(modele.Tables.OfType<TableDW>().Select(m => m.Modele));
            // Falls back to the item's InfoExtension when its tables yield an error or an empty
            // key.
            if (retourErreur.IsOperationReussie && !retourErreur.Retour.IsStringNullOrEmpty())
            {
                return retourErreur.Retour;
            }
        }
        return a.InfoExtension.CurrentCleProduit();
    }

    /// <summary>
    /// Keys are taken in priority order: CleProduit, then CleProduitCommericalCrypted unless it
    /// equals EversionType, then CleEditeurInside, then empty.
    /// </summary>
    static string CurrentCleProduit(this InfoExtension a)
    {
        if(!a.CleProduit.IsStringNullOrEmpty())
        {
            return a.CleProduit;
        }
        if (!a.CleProduitCommericalCrypted.IsStringNullOrEmpty()
            && a.CleProduitCommericalCrypted != MyIdentity.BI.MyKernelVersionHelper.EversionType)
        {
            return a.CleProduitCommericalCrypted;
        }
        if (!a.CleEditeurInside.IsStringNullOrEmpty())
        {
            return a.CleEditeurInside;
        }
        return string.Empty;
    }

    public static bool CanCroiserModeleForMultiReportStarter(IEnumerable<ItemProjetBase> selectedModeles)
    {
        var parents = selectedModeles.Select(FirstProduitExcludeOwnRoot).Distinct().ToList();
        // An empty selection or a single distinct key passes.
        return parents.Count <= 1;
    }

    /// <summary>
    /// These keys are ignored in every comparison except CanCroiserModeleForMultiReportStarter.
    /// </summary>
    static readonly string[] fks = [EversionHelper.Starter, EversionHelper.DecisionRestrainte, EversionHelper.BrariroStd, EversionHelper.BrariroAdvanced];
}
