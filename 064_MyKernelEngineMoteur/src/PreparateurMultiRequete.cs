/*
 * Splits one multi-request selection into one SQL query per request. Each destination field is
 * assigned to the requests whose tables it reads, or is rerouted through chainages (chains of
 * fields built from virtual links) when it reads no table of those requests. Each request that
 * ends up with at least one field then gets its own copies of the WHERE and HAVING filters, pruned
 * and rewritten for it. The request's tables, joins and fields then build an engine preparation,
 * from which its SQL is generated. The per-request SelectionRequete map is the state shared by
 * both phases: field separation fills it and query creation reads it.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur.Classe;

namespace MyKernel.Engine.Moteur
{
    public static class PreparateurMultiRequete
    {
        /// <summary>
        /// Returns one PreparationRequete per request that selected at least one field, or the
        /// error of the first request whose SQL generation fails; execution is passed on to both
        /// the engine preparation and the SQL generation.
        /// </summary>
        public static RetourAvecErreur<IReadOnlyCollection<PreparationRequete>> PreparationDesRequetes(
            IReadOnlyList<IRequete> requetes, Modele modele, IEnumerable<IFormuleExecutionBI<Champ>> champsDestination,
            IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving, bool isDistinct, ConnexionBaseDeDonnee connexion,
            IReadOnlyBaseDeDonnee baseDeDonnee, bool isOrdonnerClePrimaire, EnumTypeExecution execution)
        {
            // One selection per request, keyed by the request itself; ToDictionary throws if two
            // entries of the list are equal keys.
            var dico = requetes.ToDictionary(x => x, x => new SelectionRequete());

            #region Determiner les liaisons virtuels utilisées sur les requetes
            var liaisonVirtuels = new List<Jointure>();
            foreach (var liaisonvirtuel in modele.LiensVirtuels)
            {
                // A virtual link counts as used when any request holds either of its two fields,
                // compared by reference, so an equal but distinct Champ instance does not match.
                if (requetes.Any(x => x.Champs.Any(champ => ReferenceEquals(champ, liaisonvirtuel.Champ1) || ReferenceEquals(champ, liaisonvirtuel.Champ2))))
                {
                    liaisonVirtuels.Add(liaisonvirtuel);
                }
            }
            #endregion

            #region Calcul des chainages
            // chainages only knows this preparation's requests and the links they use, and is the
            // one used later to rewrite filters; chainagesModele spans every request and virtual
            // link of the model and drives field rerouting below.
            var chainages = ChainageHelper.GetChainages(requetes, liaisonVirtuels);
            var chainagesModele = ChainageHelper.GetChainages(modele.Requetes, modele.LiensVirtuels);
            #endregion

            #region Séparation des champs

            // On ne prend que les champs qui sont liés à une requete
            foreach (var champDestination in champsDestination.Select(x => x.FormuleBI))
            {
                var result = new List<Champ>();
                // Collects the source fields the formula reads; an empty list means it reads no
                // field at all.
                champDestination.RemplirChampSourceUtilise(result, false);

                // Si c'est juste une constante, pas de relation avec d'autre champs donc ne change rien a la requete
                // Par contre, pour les champs count(*) on doit créer une requete pour chaque table spécifiés
                if (result.Count == 0)
                {
                    // *Pour les champs count (qui omettent le distinct)
                    if (champDestination.Calcul == EnumCalcul.Count)
                        dico.ForEach(x => x.Value.AjouterChamp(champDestination));
                    continue;
                }

                // Owners that are not tables are dropped, so a field reading only computed fields
                // leaves this list empty and is skipped.
                var tables = result.Select(x => x.Owner as Table).Where(x => x != null).ToList();
                if (tables.Count == 0) continue; // Champs calculé

                // On récupère les tables dans les chainages
                bool needFilterDistinct = false;
                if (result.Count == 1)
                {
                    // A single source field that a model chaining holds (a link key) is replaced by
                    // the chained field of each link. Only the links whose request belongs to this
                    // preparation are used.
                    List<Chainage> chainagesMatched = chainagesModele.Where(x => x.Chainons.Any(y => y.Champ == result[0])).ToList();
                    if (chainagesMatched.Any())
                    {
                        // Setting the flag skips the own-table assignment below, so the
                        // destination field itself is never added; only the chained link fields
                        // are, and AjouterChamp deduplicates them when several chainages share a
                        // link.
                        needFilterDistinct = true;
                        foreach (Chainage chainageMatched in chainagesMatched)
                            // requete simple au elements, nous devons utiliser les id uniques (distincts) pour ne pas refaire des requetes identiques plusieurs fois.
                            foreach (Chainon chainon in chainageMatched.Chainons)
                                if (dico.ContainsKey(chainon.Requete))
                                    dico[chainon.Requete].AjouterChamp(chainon.Champ);
                    }
                }

                if (!needFilterDistinct)
                {
                    // Si on trouve l'une d'elle dans les requetes, cela veut dire qu'on ne cherche pas dans les chainages mais sa propre requete
                    IList<IRequete> requetesTables =
                        requetes.Where(x => tables.Any(x.ContainsTable)).ToList();
                    if (requetesTables.Count > 0)
                    {
                        foreach (var requeteTable in requetesTables)
                            dico[requeteTable].AjouterChamp(champDestination);
                    }
                    else
                    {
                        TransformationFormuleTelbeZa(champDestination, result,
                            requetes, chainagesModele, dico);

                        // Si le champ est lié à plusieurs chainages, on réalise plusieurs requetes
                        if (champDestination.Calcul != EnumCalcul.Count)
                        {
                            foreach (var champSource in result)
                            {
                                var requetesEnCours = requetes.Where(x => champSource.Owner is Table table && x.ContainsTable(table)).ToList();
                                if (requetesEnCours.Count > 0)
                                {
                                    foreach (var requete in requetesEnCours)
                                        dico[requete].AjouterChamp(champSource);
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Creation des requetes
            var result_requetes = new List<PreparationRequete>();
            // Requests left without any field produce no query, so the result can hold fewer
            // entries than there are requests.
            foreach (var item in dico.Where(x => x.Value.ObtenirChamps().Any()))
            {
                var requete = item.Key;
                var value = item.Value;
                // Each request gets its own clone because TraitementFiltre removes and rewrites
                // filter nodes in place; working on the shared instance would carry one request's
                // pruning into the next.
                var IFiltreGroupeExecution_where =
                    filtreWhere != null ? (IFiltreGroupeExecution)((ICopyable)filtreWhere).Cloner() : null;

                if (IFiltreGroupeExecution_where != null)
                    TraitementFiltre(IFiltreGroupeExecution_where, requete, chainages);

                var IFiltreGroupeExecution_having = filtreHaving != null ? (IFiltreGroupeExecution)((ICopyable)filtreHaving).Cloner() : null;

                if (IFiltreGroupeExecution_having != null)
                    TraitementFiltre(IFiltreGroupeExecution_having, requete, chainages);

                var val = PreparateurFiltreRequete(modele, value.ObtenirChamps(), requete, IFiltreGroupeExecution_where,
                    IFiltreGroupeExecution_having, execution);

                var requeteResult = GenerateurListeEnregistrementKernel.GenererRequeteSQL(
                    connexion, baseDeDonnee, val, IFiltreGroupeExecution_where,
                    IFiltreGroupeExecution_having, isDistinct, isOrdonnerClePrimaire, true, execution);
                // The first failed generation ends the whole preparation and returns its error;
                // queries already prepared in this loop are discarded.
                if (!requeteResult.IsOperationReussie)
                    return new RetourAvecErreur<IReadOnlyCollection<PreparationRequete>>(requeteResult);
                result_requetes.Add(new PreparationRequete(value.ObtenirChamps(), requeteResult.Retour, requete.Nom, val));
            }
            #endregion

            return RetourAvecErreurHelper.Create(result_requetes as IReadOnlyCollection<PreparationRequete>);
        }

        /// <summary>
        /// Remplace les champs source par des champs provenant de requetes dans les chainages
        /// </summary>
        static void TransformationFormuleTelbeZa(Champ champDestination, List<Champ> listeChampSourceUtilise,
            IReadOnlyList<IRequete> requetes, IReadOnlyList<Chainage> chainages, Dictionary<IRequete, 
            SelectionRequete> dico)
        {
            // The anchor is the first source whose owner appears in no chainage, falling back to
            // the first source when every owner is chained; an empty list leaves it null and
            // nothing is done.
            Champ premierChamp = listeChampSourceUtilise.FirstOrDefault();
            foreach (var champ in listeChampSourceUtilise)
            {
                if (!chainages.Any(x => x.Chainons.Any(y => y.Champ.Owner == champ.Owner)))
                {
                    premierChamp = champ;
                    break;
                }
            }
            if (premierChamp == null) return;

            Table tableParent = (Table)premierChamp.Owner;
            // The anchor's table must belong to a request of this preparation, which becomes the
            // target of the rewritten formula.
            IRequete requeteTableParent = requetes.FirstOrDefault(x => x.ContainsTable(tableParent));
            if (requeteTableParent == null) return;

            var cheminTrouve = true;

            foreach (var champSource in listeChampSourceUtilise)
            {
                if (champSource == premierChamp) continue;

                // Each other source must reach the anchor's request through the first chainage
                // holding its table; a missing link marks the path as broken, but the remaining
                // sources are still rewritten, so a partial rewrite stays in the formula.
                Chainage chainage = chainages.FirstOrDefault(x => x.Chainons.Any(y => y.Champ.Owner == champSource.Owner));
                Chainon chainon = chainage?.Chainons.FirstOrDefault(x => x.Requete == requeteTableParent);
                if (chainon == null)
                {
                    cheminTrouve = false;
                    continue;
                }

                // Remplacement
                foreach (var formuleChamp in champDestination.FormuleTelbeZa.EnumererFormulesChamp())
                    if (formuleChamp.Champ.ChampSource == champSource)
                    {
                        // For SQL formulas the identifier is also replaced inside the raw text, so
                        // the text and the field objects keep naming the same field.
                        if (champDestination.FormuleTelbeZa is FormuleSQL formuleSql)
                            formuleSql.RemplacerChampDansTexte(formuleChamp.Champ.Identifiant, chainon.Champ.Identifiant);
                        formuleChamp.Champ = chainon.Champ;
                    }
            }

            // Only a complete path adds the formula to the anchor request and marks it Count,
            // which the caller then reads to skip adding the raw sources.
            if (cheminTrouve)
            {
                dico[requeteTableParent].AjouterChamp(champDestination);
                champDestination.Calcul = EnumCalcul.Count;
            }
        }

        /// <summary>
        /// Prunes and rewrites one request's cloned filter tree; returning false tells the parent
        /// group to remove this node.
        /// </summary>
        static bool TraitementFiltre(IFiltreExecutionBase filtreBase, IRequete requete, IReadOnlyList<Chainage> chainages)
        {
            if (filtreBase is FiltreGroupe filtreGroupe)
            {
                var filtreToDelete = new List<FiltreBase>();

                foreach (var filtre in filtreGroupe.Liste)
                {
                    // Each child's Parent is set to this group instance, the one being processed,
                    // before it is visited.
                    filtre.Parent = filtreGroupe;
                    if (!TraitementFiltre(filtre, requete, chainages))
                        filtreToDelete.Add(filtre);
                }

                // Removal is deferred until enumeration ends; a group itself always returns true,
                // so it is kept even when all its children were removed.
                foreach (var filtre in filtreToDelete)
                    filtreGroupe.Liste.Remove(filtre);

                return true;
            }
            else
            {
                var filtre = filtreBase as Filtre;
                // Only leaf filters of type Filtre with a Count calculation are kept; any other
                // leaf is removed from its group.
                if (filtre == null || filtre.Calcul != EnumCalcul.Count)
                    return false;

                var result = new List<Champ>();
                filtre.Champ.RemplirChampSourceUtilise(result, false);
                foreach (var champ in result)
                {
                    // A source owned by a computed field rather than a table needs no chaining.
                    Table tableChamp = champ.Owner as Table;
                    if (tableChamp == null || requete.ContainsTable(tableChamp)) continue;
                    // A source on a table outside this request is rerouted through the first
                    // chainage holding that table; if there is none, or it has no link for this
                    // request, the whole leaf is dropped.
                    Chainage chainage = chainages.FirstOrDefault(x => x.Chainons.Any(y => y.Champ.Owner == champ.Owner));

                    if (chainage == null) return false;

                    Chainon chainon = chainage.Chainons.FirstOrDefault(x => x.Requete == requete);
                    if (chainon == null) return false;

                    // Both the field itself and any formula field whose ChampSource is that field
                    // are replaced by this request's link field.
                    foreach (var formuleChamp in filtre.FormuleTelbeZa.EnumererFormulesChamp())
                        if (formuleChamp.Champ == champ || formuleChamp.Champ.ChampSource == champ)
                            formuleChamp.Champ = chainon.Champ;
                }

                return true;
            }
        }

        /// <summary>
        /// Builds the engine preparation for one request from its deduplicated fields, its own
        /// tables, the model joins restricted to those tables, and its pruned filters.
        /// </summary>
        private static PreparationMoteurSQL PreparateurFiltreRequete(Modele modele, IEnumerable<Champ> champSelect,
            IRequete source, IFiltreGroupeExecution IFiltreGroupeExecution_where, IFiltreGroupeExecution IFiltreGroupeExecution_having,
            EnumTypeExecution execution)
        {
            var selectedFormuleChamps =
                champSelect.ToEnumerableChampFormule().ToList();
            
            var myresult = new PreparationMoteurSQL(false);

            PreparateurMoteurSQL.PreparerGenererListeEnregistrementSource(myresult, modele.GetProjet(),
                modele, modele, source.ReadOnlyTables, GetLinks(modele.Jointures, source.ReadOnlyTables),
                selectedFormuleChamps, IFiltreGroupeExecution_where, IFiltreGroupeExecution_having, false, execution);
            return myresult;
        }

        /// <summary>
        /// Keeps a join only when both its parent and child tables are in the set, so a join
        /// reaching a table of another request is left out.
        /// </summary>
        private static IReadOnlyCollection<Jointure> GetLinks(IEnumerable<Jointure> links, IReadOnlyCollection<Table> tables)
        {
            var result = new List<Jointure>();
            foreach (var item in links)
            {
                var parent = (Table)item.Champ1.Owner;
                var fille = (Table)item.Champ2.Owner;
                if (tables.Contains(parent) && tables.Contains(fille))
                    result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Ordered, duplicate-free list of the fields one request will select; duplicates are
        /// detected with Contains, so by Equals.
        /// </summary>
        private sealed class SelectionRequete
        {
            private readonly List<Champ> _champSelect;

            internal SelectionRequete()
            {
                _champSelect = new List<Champ>();
            }

            internal void AjouterChamp(Champ champ)
            {
                if (!_champSelect.Contains(champ))
                    _champSelect.Add(champ);
            }

            /// <summary>
            /// Returns the live list rather than a copy, so callers see any later addition.
            /// </summary>
            internal List<Champ> ObtenirChamps()
            {
                return _champSelect;
            }
        }
    }
}
