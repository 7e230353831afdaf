using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Interface;

namespace MyKernel.Engine.Moteur;

public static partial class GenerateurListeEnregistrementMultiRequete
{
    /// <summary>
    /// La jointure des lignes de plusieurs lectures sur leurs champs partagés (les tags de leurs requêtes de fusion),
    /// chaque lecture triée puis jointe à la suite des précédentes ; la valeur des clefs partagées est ensuite recopiée
    /// dans chaque colonne qui les porte. Une ligne a les colonnes de toutes les lectures, à la suite.
    /// </summary>
    public static IEnumerable<Enregistrement> Joindre(IReadOnlyList<IEnumerable<Enregistrement>> enregistrementsRequetes,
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

        return GenererMultiRequete([], requeteFusions, fusion);
    }
}
