/*
 * Builds trees of ETL models from a flat set and marks (IsCoched) the nodes to load.
 * GetArborescenceItemProjets turns each model into an ArbreModele whose children are the used
 * models loaded Automatique or AvecETL, with one shared node per model so repeats and cycles reuse
 * the same instance. The CocherArbreModele overloads, in HashSet and List forms, walk those trees
 * and skip excluded or already visited nodes. They tick AvecETL nodes, and Automatique nodes that
 * a non-Automatic model uses. They descend only when the source is forced or the model includes
 * its ETL source. EnumererDistinctModeleUtilised separately collects, breadth-first, every model
 * reachable through ModelesUtilised, minus ignored identifiers.
 */
using MyETL.Engine.Moteur;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace MyETL.Engine.Processus;

public static class SelectionModeleETL
{
    public static HashSet<ArbreModele> GetArborescenceItemProjets(HashSet<IModeleETL> modelesAPlat,
        HashSet<IModeleETL> modelesADecocher, IProjet<IModeleETL> projet)
    {
        var arbreItemProjet = new HashSet<ArbreModele>();
        var listeItemProjetADecocher = modelesADecocher;
        // One dictionary serves every root, so a model under two roots maps to one node: with A
        // using B and both in modelesAPlat, the root added for B is the same instance as A's
        // child.
        var recursiviteProjets = new Dictionary<IModeleETL, ArbreModele>();
        foreach (var itemProjet in modelesAPlat)
        {
            arbreItemProjet.Add(GetArborescenceItemProjets(itemProjet, recursiviteProjets));
        }

        // on enumère tous les éléments présents dans listeItemProjetADecocher
        var arbreItemProjetACocher =
            ArbreModeleHelper.EnumererDistinctArbreModele(arbreItemProjet)
                .Where(p => listeItemProjetADecocher.Contains(p.ModeleETL))
                .ToHashSet();

        // on coche les éléments de l'arbre des items projets
        CocherArbreModele(arbreItemProjet, arbreItemProjetACocher, projet, false);
        return arbreItemProjet;
    }

    public static void CocherArbreModele(HashSet<ArbreModele> arbresModeles, HashSet<ArbreModele> arbresModelesANePasCocher,
        IProjet<IModeleETL> projet, bool isForcerModeleSource)
    {
        CocherArbreModele(arbresModeles, arbresModelesANePasCocher, projet, isForcerModeleSource,
            new HashSet<ArbreModele>());
    }

    private static void CocherArbreModele(HashSet<ArbreModele> arbresModeles, HashSet<ArbreModele> arbresModelesANePasCocher,
        IProjet<IModeleETL> projet, bool isForcerModeleSource, HashSet<ArbreModele> arbresVisites)
    {
        // The exclusion is applied at every level, since the same set is passed down the
        // recursion; Except also yields each node only once.
        foreach (var arbreItemProjet in arbresModeles.Except(arbresModelesANePasCocher))
        {
            // The visited set is shared across the whole walk, so a cyclic tree (B→C→B) ends, and
            // a node reached from two parents is judged once.
            if (!arbresVisites.Add(arbreItemProjet))
            {
                continue;
            }
            // si aucune coche n'est spécifiée, on ne fait rien
            if (arbreItemProjet.ModeleETL.ChargementETL == EnumChargementETL.AvecETL)
            {
                arbreItemProjet.IsCoched = true;
            }
            else if (arbreItemProjet.ModeleETL.ChargementETL == EnumChargementETL.Automatique)
            {
                // on regarde si des OI l'utilise
                // à parti du moment qu'un développeur d'OI l'utilise, on le coche
                if (projet.GetModelesUtlisant(arbreItemProjet.ModeleETL)
                    .Any(p => p.ChargementETL != EnumChargementETL.Automatique))
                {
                    arbreItemProjet.IsCoched = true;
                }
            }

            CocherArbreModele(arbreItemProjet, arbresModelesANePasCocher, projet, isForcerModeleSource, arbresVisites);
        }
    }

    private static void CocherArbreModele(ArbreModele arbreItemProjet, HashSet<ArbreModele> arbresModelesANePasCocher,
        IProjet<IModeleETL> projet, bool isForcerModeleSource, HashSet<ArbreModele> arbresVisites)
    {
        // Trees from GetArborescenceItemProjets already hold only Automatique or AvecETL children;
        // the SansETL filter covers trees passed directly to the public overloads.
        if (isForcerModeleSource || arbreItemProjet.ModeleETL.IsInclureSourceETL)
        {
            CocherArbreModele(
                arbreItemProjet.ModelesEnfant
                    .Where(p => p.ModeleETL.ChargementETL != EnumChargementETL.SansETL).ToHashSet(),
                arbresModelesANePasCocher,
                projet, isForcerModeleSource, arbresVisites);
        }
    }

    /// <summary>
    /// Ignored identifiers block both the model and traversal through it. With parents {A}, A using
    /// B and C, B using C, and "C" ignored, the result is {A, B}. Models may be queued twice, but
    /// Add lets each expand only once, so cycles end; empty parents give an empty set.
    /// </summary>
    public static HashSet<Modele> EnumererDistinctModeleUtilised(HashSet<Modele> parents, HashSet<string> modelesAIgnorer)
    {
        Queue<Modele> queue = new Queue<Modele>();
        HashSet<Modele> distinctModeles = new HashSet<Modele>();

        foreach (var parent in parents)
        {
            if (!modelesAIgnorer.Contains(parent.Identifiant))
            {
                queue.Enqueue(parent);
            }
        }

        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            if (distinctModeles.Add(current))
            {
                foreach (var model in current.ModelesUtilised)
                {
                    if (!modelesAIgnorer.Contains(model.Identifiant))
                    {
                        queue.Enqueue(model);
                    }
                }
            }
        }

        return distinctModeles;
    }
    
        /// <summary>
        /// Same marking as the HashSet overload for callers holding lists; Except and the visited
        /// set still handle each node once, even if a list repeats it.
        /// </summary>
        public static void CocherArbreModele(List<ArbreModele> arbresModeles, List<ArbreModele> arbresModelesANePasCocher,
        IProjet<IModeleETL> projet, bool isForcerModeleSource)
    {
        CocherArbreModele(arbresModeles, arbresModelesANePasCocher, projet, isForcerModeleSource,
            new HashSet<ArbreModele>());
    }

    private static void CocherArbreModele(List<ArbreModele> arbresModeles, List<ArbreModele> arbresModelesANePasCocher,
        IProjet<IModeleETL> projet, bool isForcerModeleSource, HashSet<ArbreModele> arbresVisites)
    {
        foreach (var arbreItemProjet in arbresModeles.Except(arbresModelesANePasCocher))
        {
            if (!arbresVisites.Add(arbreItemProjet))
            {
                continue;
            }
            // si aucune coche n'est spécifiée, on ne fait rien
            if (arbreItemProjet.ModeleETL.ChargementETL == EnumChargementETL.AvecETL)
            {
                arbreItemProjet.IsCoched = true;
            }
            else if (arbreItemProjet.ModeleETL.ChargementETL == EnumChargementETL.Automatique)
            {
                // on regarde si des OI l'utilise
                // à parti du moment qu'un développeur d'OI l'utilise, on le coche
                if (projet.GetModelesUtlisant(arbreItemProjet.ModeleETL)
                    .Any(p => p.ChargementETL != EnumChargementETL.Automatique))
                {
                    arbreItemProjet.IsCoched = true;
                }
            }

            CocherArbreModele(arbreItemProjet, arbresModelesANePasCocher, projet, isForcerModeleSource, arbresVisites);
        }
    }
    
        /// <summary>
        /// The node is registered before its children are built, so when recursion meets the same
        /// model again (B→C→B) it returns the node under construction. C's child is then B's own
        /// node, a cycle that walkers must stop with a visited set.
        /// </summary>
        private static ArbreModele GetArborescenceItemProjets(IModeleETL modele,
        IDictionary<IModeleETL, ArbreModele> recursivite)
    {
        // Cette méthode est une convenance pour permettre de retrouver tous les itemprojets d'un modele
        // en fonction des ItemsProjets.
        // Par exemple, on a l'arborescence :
        // Modele A :
        //   ModeleB :
        //       ModeleC :
        //           ModeleB :
        //               ModeleC ..... qui n'a pas de modele utilisé
        // On aurait voulu l'arborescence suivante :
        // Modele A : 
        //   ModeleB : 
        //      ModeleC
        if (recursivite.TryGetValue(modele, out ArbreModele arbre))
        {
            return arbre;
        }

        ArbreModele rootNode =
            new ArbreModele(modele, new List<ArbreModele>(), isCoched: false);
        recursivite.Add(modele, rootNode);

        // Used models loaded any other way are left out of the tree entirely, together with
        // whatever they use.
        foreach (var modeleChild in modele.ModelesUtilised.Where(p =>
                     p.ChargementETL == EnumChargementETL.Automatique ||
                     p.ChargementETL == EnumChargementETL.AvecETL))
        {
            rootNode.ModelesEnfant.Add(GetArborescenceItemProjets(modeleChild, recursivite));
        }

        return rootNode;
    }

    private static void CocherArbreModele(ArbreModele arbreItemProjet, List<ArbreModele> arbresModelesANePasCocher,
        IProjet<IModeleETL> projet, bool isForcerModeleSource, HashSet<ArbreModele> arbresVisites)
    {
        if (isForcerModeleSource || arbreItemProjet.ModeleETL.IsInclureSourceETL)
        {
            CocherArbreModele(
                arbreItemProjet.ModelesEnfant.Where(p => p.ModeleETL.ChargementETL != EnumChargementETL.SansETL)
                    .ToList(),
                arbresModelesANePasCocher, projet, isForcerModeleSource, arbresVisites);
        }
    }
}
