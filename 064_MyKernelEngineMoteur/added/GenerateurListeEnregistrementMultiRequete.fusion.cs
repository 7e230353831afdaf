using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Interface;

namespace MyKernel.Engine.Moteur;

public static partial class GenerateurListeEnregistrementMultiRequete
{
    /// <summary>
    /// La fusion triée des lignes des requêtes (appelée par GenererListeEnregistrementMultiRequete) : les lignes de chaque
    /// requête sont triées sur leurs champs partagés (les tags) puis jointes une à une à la suite des précédentes ; les
    /// clefs partagées reçoivent la valeur que l'une des requêtes porte, puis la ligne prend la place des champs
    /// ordonnés (les colonnes de tri seules restent vides) et l'ordre des champs de destination.
    /// </summary>
    private static IEnumerable<Enregistrement> EnumFusionner(IReadOnlyList<IEnumerable<Enregistrement>> enregistrementsRequetes,
                                                             IReadOnlyList<IFormuleExecutionBI<Champ>> champsFusionnes,
                                                             IReadOnlyList<IFormuleExecutionBI<Champ>> champsOrdonnes,
                                                             IReadOnlyList<int> indexChamps,
                                                             IReadOnlyList<RequeteFusion> requeteFusions)
    {
        var fusionneur = new FusionneurEnregistrementGenerique(requeteFusions, false);
        IEnumerable<Enregistrement> fusion = enregistrementsRequetes.Count > 0 ? enregistrementsRequetes[0] : [];
        for (var i = 1; i < enregistrementsRequetes.Count; i++)
        {
            var jonction = i - 1;
            var gauche = fusion.ToList();
            gauche.Sort((a, b) => fusionneur.Compare(a, b, jonction, EnumFusionZalralin.GaucheUnique));
            var droite = enregistrementsRequetes[i].ToList();
            droite.Sort((a, b) => fusionneur.Compare(a, b, jonction, EnumFusionZalralin.DroiteUnique));
            fusion = MoteurFusion.Fusionner(gauche, droite, fusionneur, jonction);
        }

        return GenererMultiRequete(champsFusionnes, requeteFusions, fusion)
               .Select(enregistrement => GetOrderedEnregistrement(PrendreEnregistrement(enregistrement, champsOrdonnes.Count, champsFusionnes.Count), indexChamps))
               .ToList();
    }
}

internal static class MultiRequeteHelper
{
    /// <summary>Les valeurs des lignes lues sans erreur.</summary>
    internal static IEnumerable<T> ToT<T>(this IEnumerable<RetourAvecListErreur<T>> retours) => retours.ToTAvecErreur(new List<RetourAvecListErreur<T>>());

    /// <summary>Vrai quand les deux champs désignent la même colonne : même champ, ou même identifiant chez le même propriétaire.</summary>
    internal static bool EstEgal(this IChampSQL champ, IChampSQL autre)
        => ReferenceEquals(champ, autre)
           || champ != null && autre != null && champ.Identifiant == autre.Identifiant && champ.Owner?.Identifiant == autre.Owner?.Identifiant;
}
