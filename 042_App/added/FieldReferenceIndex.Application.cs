using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;

/// <summary>
/// The index of where a model's fields go in the project's other models: for each field, the fields that read it,
/// their models, and the first of them as the default destination.
/// </summary>
internal sealed partial class FieldReferenceIndex
{
    /// <summary>The index takes the tables that the project computes for the model.</summary>
    internal void AppliquerAModele(Modele modele, Func<Modele, FieldReferenceIndex> calculer)
    {
        FieldReferenceIndex index = calculer(modele);
        Remplacer(_Champ2DefaultChampDest, index._Champ2DefaultChampDest);
        Remplacer(_Champ2PotentialDestModelChampForSynchro, index._Champ2PotentialDestModelChampForSynchro);
        Remplacer(_ChampSource2CableSynchro, index._ChampSource2CableSynchro);
        Remplacer(_Champ2GeoPontPlatMultiEntite, index._Champ2GeoPontPlatMultiEntite);
    }

    /// <summary>A filter of the model changed: the model's index is computed again.</summary>
    internal void AppliquerAModele(ItemModeleDataVM item, FiltreBase filtre, EnumActionDeMiseAJour action) =>
        AppliquerAModele(item.ObjetBinded, item.ProjetDataDC.GetFieldReferenceIndex);

    /// <summary>The model's fields as read by the other models of the project.</summary>
    internal static FieldReferenceIndex Calculer(Modele modele, IEnumerable<Modele> modelesProjet)
    {
        var index = new FieldReferenceIndex();
        var champsModele = new HashSet<Champ>(ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>());
        foreach (Modele destination in modelesProjet.Where(m => m != modele))
        {
            foreach (Champ champ in ChampHelper.EnumererArbreChamp(destination.ChampDestinations).OfType<Champ>().Where(c => c.ChampSource != null && champsModele.Contains(c.ChampSource)))
            {
                index._Champ2DefaultChampDest.TryAdd(champ.ChampSource, (destination, champ));
                if (!index._Champ2PotentialDestModelChampForSynchro.TryGetValue(champ.ChampSource, out var destinations))
                    index._Champ2PotentialDestModelChampForSynchro[champ.ChampSource] = destinations = new List<(Modele, Champ)>();
                destinations.Add((destination, champ));
                if (!index._ChampSource2CableSynchro.TryGetValue(champ.ChampSource, out var cables))
                    index._ChampSource2CableSynchro[champ.ChampSource] = cables = new List<Champ>();
                cables.Add(champ);
            }
        }

        return index;
    }

    private static void Remplacer<TCle, TValeur>(Dictionary<TCle, TValeur> cible, Dictionary<TCle, TValeur> source)
    {
        cible.Clear();
        foreach (var paire in source)
            cible[paire.Key] = paire.Value;
    }
}
