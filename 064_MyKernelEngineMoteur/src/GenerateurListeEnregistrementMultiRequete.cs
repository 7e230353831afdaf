using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur.Classe;

namespace MyKernel.Engine.Moteur
{
    public static partial class GenerateurListeEnregistrementMultiRequete
    {
        public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>
            GenererListeEnregistrementMultiRequete(Modele modele,
                                                   IReadOnlyBaseDeDonnee baseDeDonnee,
                                                   IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination,
                                                   IFiltreGroupeExecution filtreWhere,
                                                   IFiltreGroupeExecution filtreHaving,
                                                   bool isDistinct,
                                                   ConnexionBaseDeDonnee connexionARequeter,
                                                   bool isOrdonnerClePrimaire,
                                                   ConfigurationServeur configuration,
                                                   EnumTypeExecution execution,
                                                   Func<bool> isDemandeAnnuler)
        {
            // The query selection uses the WHERE filter as well as the destination fields, so a
            // table that is only filtered on still gets a query.
            var requetes = SelecteurRequete.SelectionnerRequetes(modele.Requetes,
                                                                 modele.LiensVirtuels,
                                                                 champsDestination,
                                                                 filtreWhere);

            if (isDemandeAnnuler())
            {
                return RetourAvecErreurHelper.CreateAnnuled<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }

#if TRI_ETENDU
            var champOrderBy = champsDestination.Where(champ => champ.FormuleBI.TriEtendue != EnumTriEtendue.Aucun)
                                                 .ToList();

            // The top fields are added before preparation and restored just after it. The prepared
            // queries must see the added fields, while the later steps must see the fields as they
            // were.
            champOrderBy.ForEach(champ => champ.FormuleBI.AjouterChampTopSiNecessaire());
#endif

            //Preparation des requetes
            var erreurPreparationRequete = PreparateurMultiRequete.PreparationDesRequetes(requetes,
                                                                                          modele,
                                                                                          champsDestination,
                                                                                          filtreWhere,
                                                                                          filtreHaving,
                                                                                          isDistinct,
                                                                                          connexionARequeter,
                                                                                          baseDeDonnee,
                                                                                          isOrdonnerClePrimaire,
                                                                                          execution);

            #region Generation

            // When preparation fails, execution does not start, and the top fields added above are
            // not restored.
            if (!erreurPreparationRequete.IsOperationReussie)
            {
                return new RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>(erreurPreparationRequete);
            }

            var preparationRequetes = erreurPreparationRequete.Retour.ToList();

            var champDosetination = preparationRequetes.SelectMany(requete => requete.TakeChamps())
                                                        .ToList();

#if TRI_ETENDU
            champOrderBy.ForEach(champ => champ.FormuleBI.RestaurerChampTopSiNecessaire());
#endif

            //Execution des requetes
            var erreurExecution = ExecuterRequete(modele,
                                                  connexionARequeter,
                                                  baseDeDonnee,
                                                  preparationRequetes,
                                                  configuration,
                                                  execution,
                                                  isDemandeAnnuler);

            if (!(erreurExecution.IsOperationReussie))
            {
                return erreurExecution.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }

            var retourRequetes = erreurExecution.Retour;

            #endregion

            #region Fusion

            var liendVirtuelARequeter = new List<Jointure>();

            // A virtual link is kept when either of its two end owners is read by one of the
            // selected queries. Links with neither end in use would add chains that no query can
            // supply.
            foreach (var jointure in modele.LiensVirtuels)
            {
                if (requetes.Any(requete => requete.Champs.Any(champ => champ.Owner.Equals(jointure.Champ1.Owner))) ||
                    requetes.Any(requete => requete.Champs.Any(champ => champ.Owner.Equals(jointure.Champ2.Owner))))
                {
                    liendVirtuelARequeter.Add(jointure);
                }
            }

            var chainagesAFusionner = ChainageHelper.GetChainages(requetes, liendVirtuelARequeter)
                                              .ToList();

            // A destination field that comes back from more than one prepared query gets its own
            // chain, so that the copies merge into a single column instead of being repeated.
            foreach (var champ in champsDestination)
            {
                if (champDosetination.Count(c => c.Equals(champ.FormuleBI)) > 1)
                {
                    chainagesAFusionner.Add(ChainageHelper.AddChamp(requetes, champ.FormuleBI));
                }
            }

            var requeteFusions = EnumGenererRequeteFusions(preparationRequetes,
                                                           requetes,
                                                           chainagesAFusionner);


            var champDestinationFusionned = champDosetination.ToList()
                                                             .ToEnumerableChampFormule()
                                                             .ToList();
            // The sort list starts as a copy of the destination list, so the indexes computed next
            // point at destination columns first. Sort-only columns are added after them.
            var champOrderByFusionned = champDestinationFusionned.ToList();
            var indexChampOrderByFusionned = EnumGetIndex(champsDestination,
                                                          champOrderByFusionned,
                                                          chainagesAFusionner,
                                                          requetes);

            // For each ordered field that has no merged column, the fields it uses are appended
            // before the field itself, without duplicates. The order of destination fields
            // therefore sets the order of the added columns.
            foreach (var champOrdered in champsDestination)
            {
                var triChamps = new List<Champ>();

                // The true argument and the owner are passed to RemplirChampUtilise unchanged. An
                // error from it stops the whole build before merging.
                var erreur = champOrdered.FormuleBI.RemplirChampUtilise(triChamps,
                                                                        champOrdered.FormuleBI.Owner,
                                                                        true);

                if (!(erreur.IsOperationReussie))
                {
                    return erreur.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                }

                if (EnumHaurCommandeChampAFusionner(champOrdered,
                                                    champDestinationFusionned,
                                                    chainagesAFusionner,
                                                    requetes))
                {
                    champOrderByFusionned.AddRange(triChamps.ToEnumerableChampFormule()
                                                            .Where(champ => !champOrderByFusionned.Contains(champ))
                                                            .ToList());
                    champOrderByFusionned.Add(champOrdered);
                }
            }

            // The index list was computed against champOrderByFusionned before the loop above
            // appended to it. Appending keeps the positions already taken valid.
            var retourFusion = EnumFusionner(retourRequetes,
                                             champDestinationFusionned,
                                             champOrderByFusionned,
                                             indexChampOrderByFusionned,
                                             requeteFusions);

            #endregion

            #region Regroupement et Aggregation

            var erreurRegroupageEtAggregation
                = EnumeEffectuerLeRegroupementEtLAggregation(champsDestination,
                                                             indexChampOrderByFusionned,
                                                             retourFusion,
                                                             isDemandeAnnuler);

            if (!(erreurRegroupageEtAggregation.IsOperationReussie))
            {
                return erreurRegroupageEtAggregation.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
            }

            #endregion

            // The merged rows are replaced by the grouped and aggregated rows before they are
            // wrapped.
            retourFusion = erreurRegroupageEtAggregation.Retour;

            return RetourAvecErreurHelper.Create(retourFusion.ToEnumerableRetourAvecListErreur());
        }

        #region Methods

        private static IReadOnlyList<int> EnumGetIndex(IEnumerable<IFormuleExecutionBI<Champ>> champsDestination,
                                                       IReadOnlyList<IFormuleExecutionBI<Champ>> champOrdered,
                                                       IReadOnlyList<Chainage> listeChainage,
                                                       IReadOnlyList<IRequete> requetes)
        {
            var index = new List<int>();

            // This produces exactly one entry per destination field, in the same order, so
            // position i lines up with champsDestination[i] in the grouping step. An entry of -1
            // means the field has no column in the merged row.
            foreach (var champ in champsDestination)
            {
                Champ descendant;

                var champOrderByColumn = champOrdered.IndexOf(borderBy => borderBy.Equals(champ));

                if (champOrderByColumn != -1)
                {
                    index.Add(champOrderByColumn);

                    continue;
                }

                var trouve = false;

                // The ChampSource links are followed down to the root field so that it can be
                // compared with the field of the chain links, which is the level the chains are
                // built at. A null source stays null, and chains are then searched for a null
                // field.
                descendant = champ.FormuleBI.ChampSource;

                if (descendant != null)
                {
                    while (descendant.ChampSource != null)
                    {
                        descendant = descendant.ChampSource;
                    }
                }

                var correspondanceChamp = listeChainage.FirstOrDefault(chainage => chainage.Chainons.Any(chainon => chainon.Champ == descendant));

                if (correspondanceChamp != null)
                {
                    // Only the links whose field's owner is read by one of the queries are kept. The
                    // first of those links whose owner has a field in the ordered list supplies the
                    // index.
                    var correspondance = correspondanceChamp.Chainons.Where(chainon => requetes.Any(req => req.Champs.Any(c => c.Owner == chainon.Champ.Owner)))
                                                            .ToList();

                    foreach (var chainon in correspondance)
                    {
                        var indexChampId = champOrdered.IndexOf(ch => ch.FormuleBI.Owner.Equals(chainon.Champ.Owner));

                        if (indexChampId != -1)
                        {
                            index.Add(indexChampId);
                            trouve = true;

                            break;
                        }
                    }
                }

                if (!trouve)
                {
                    index.Add(-1);
                }
            }

            return index;
        }

        private static bool EnumHaurCommandeChampAFusionner(IFormuleExecutionBI<Champ> ordered,
                                                            IReadOnlyList<IFormuleExecutionBI<Champ>> champOrdered,
                                                            IReadOnlyList<Chainage> listeChainage,
                                                            IReadOnlyList<IRequete> requetes)
        {
            // A field that is already in the ordered list needs no extra sort columns. The check
            // after this one skips a field when the ordered list already has a field from the same
            // owner as one of its chain links. That check mirrors the lookup in EnumGetIndex, so
            // both must stay in step.
            if (champOrdered.IndexOf(borderBy => borderBy.Equals(ordered)) != -1)
            {
                return false;
            }

            Champ descendant;

            descendant = ordered.FormuleBI.ChampSource;

            if (descendant != null)
            {
                while (descendant.ChampSource != null)
                {
                    descendant = descendant.ChampSource;
                }
            }

            var correspondanceChamp = listeChainage.FirstOrDefault(chainage => chainage.Chainons.Any(chainon => chainon.Champ == descendant));

            if (correspondanceChamp != null)
            {
                var correspondance =
                    correspondanceChamp.Chainons.Where(chainon => requetes.Any(req => req.Champs.Any(c => c.Owner == chainon.Champ.Owner)))
                                       .ToList();

                foreach (var chainon in correspondance)
                {
                    if (champOrdered.Any(borderBy => borderBy.FormuleBI.Owner.Equals(chainon.Champ.Owner)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private static List<RequeteFusion> EnumGenererRequeteFusions(IReadOnlyCollection<PreparationRequete> preparationRequetes,
                                                                     IReadOnlyList<IRequete> listeRequete,
                                                                     IReadOnlyList<Chainage> listeChainage)
        {
            var listeTagChamp = new List<TagChamp>();

            var dic = new Dictionary<PreparationRequete, RequeteFusion>();

            // Tags are built in two passes so that every field found on a join chain gets its tag
            // before any tag for a table that is shared by several queries. The first pass uses
            // the chain position as the id, and later ids then follow those.
            foreach (var preparationRequete in preparationRequetes)
            {
                var requeteFusion = new RequeteFusion(preparationRequete.TakePreparationMoteurSQL().ChampUtilises.Count,
                                                      preparationRequete.TakePreparationMoteurSQL().ChampDansSelect.Count(champ => !champ.IsDouble));

                dic.Add(preparationRequete, requeteFusion);
            }

            foreach (var req in preparationRequetes)
            {
                for (var i = 0; i < req.TakePreparationMoteurSQL().ChampDansSelect.Count; i++)
                {
                    var requeteFusion = dic[req];

                    var champSource = (Champ)req.TakePreparationMoteurSQL().ChampDansSelect[i].ChampSource;

                    if (champSource != null)
                    {
                        while (champSource.ChampSource != null)
                        {
                            champSource = champSource.ChampSource;
                        }
                    }

                    var index = listeChainage.IndexOf(cha => cha.Chainons.Any(cho => cho.Champ == champSource));

                    if (index != -1)
                    {
                        CreerTag(listeTagChamp, champSource, index, i, requeteFusion);
                    }
                }
            }

            // This second pass tags only fields that are on no chain and whose owner is a table
            // used by more than one query. Such a field is still a merge key even though no
            // virtual link covers it.
            foreach (var req in preparationRequetes)
            {
                for (var i = 0; i < req.TakePreparationMoteurSQL().ChampDansSelect.Count; i++)
                {
                    var requeteFusion = dic[req];

                    var champSource = (Champ)req.TakePreparationMoteurSQL().ChampDansSelect[i].ChampSource;

                    if (champSource != null)
                    {
                        while (champSource.ChampSource != null)
                        {
                            champSource = champSource.ChampSource;
                        }
                    }

                    if (listeChainage.Any(chainage => chainage.Chainons.Any(chainon => chainon.Champ == champSource)))
                    {
                        continue;
                    }

                    var table = champSource?.Owner as Table;

                    if (table == null || listeRequete.Count(tab => tab.ContainsTable(table)) <= 1)
                    {
                        continue;
                    }

                    CreerTag(listeTagChamp, champSource, -1, i, requeteFusion);
                }
            }

            return dic.Select(pair => pair.Value)
                      .ToList();
        }

        private static void CreerTag(List<TagChamp> listeTagChamp,
                                     IChampSQL champSource,
                                     int index,
                                     int id,
                                     RequeteFusion requeteFusion)
        {
            // An index of -1 means the field came from the shared-table pass. In that case an
            // equal field reuses the id of its existing tag; otherwise the new id is the current
            // maximum plus one. For example, if the tags so far have ids 0 and 2, a new unmatched
            // field gets id 3.
            var idTmp = index;

            if (idTmp == -1)
            {
                if (!listeTagChamp.Any())
                {
                    idTmp = 0;
                }
                else
                {
                    var tagChampAEtendreTastplus = listeTagChamp.FirstOrDefault(tag => tag.Champ.EstEgal(champSource));

                    if (tagChampAEtendreTastplus != null)
                    {
                        idTmp = tagChampAEtendreTastplus.Id;
                    }
                    else
                    {
                        idTmp = listeTagChamp.Select(tag => tag.Id)
                                             .Max() + 1;
                    }
                }
            }

            // A query holds at most one tag per equal field, so a field that appears twice in a
            // select only counts once as a merge key. The shared list grows in step with the
            // query's own tags.
            if (requeteFusion.ObtenirTags().OfType<TagChamp>().All(tag => !tag.Champ.EstEgal(champSource)))
            {
                var tagChamp = new TagChamp(idTmp, champSource.Type, id, champSource);

                requeteFusion.AddTag(tagChamp);
                listeTagChamp.Add(tagChamp);
            }
        }

        private static RetourAvecErreur<IEnumerable<Enregistrement>>
            EnumeEffectuerLeRegroupementEtLAggregation(IReadOnlyList<IFormuleExecutionBI<Champ>> listeChampFormule,
                                                       IReadOnlyList<int> listeIndexChampCommande,
                                                       IEnumerable<Enregistrement> enregistrements,
                                                       Func<bool> isDemandeAnnuler)
        {
            var listeChampFormuleSansAggr = new IndexKeyedCollection<IFormuleExecutionBI<Champ>>();
            var listeChampTriHierarchique = new IndexKeyedCollection<IReadOnlyChampTriHierarchique>();

            // An aggregated field goes into the collection passed to MoteurAgregation, and a
            // non-aggregated field goes into the grouping keys, despite the name
            // listeChampFormuleSansAggr. A field whose index is -1 is left out of both. Each entry
            // keeps its destination position i.
            for (var i = 0; i < listeChampFormule.Count; i++)
            {
                var formule = listeChampFormule[i];

                if (!formule.Agregation.IsAgreged())
                {
                    if (listeIndexChampCommande[i] != -1)
                    {
                        listeChampTriHierarchique.Add(formule.FormuleBI.ToMyIndex(i));
                    }
                }
                else if (listeIndexChampCommande[i] != -1)
                {
                    listeChampFormuleSansAggr.Add(formule.ToMyIndex(i));
                }
            }

            var retourRegroupement = MoteurRegroupementEnregistrement.RegrouperEtAjouterValeurSansOccurence(enregistrements,
                                                                                                            listeChampTriHierarchique,
                                                                                                            0,
                                                                                                            isViderReport: false,
                                                                                                            isDemandeAnnuler: isDemandeAnnuler,
                                                                                                            true,
                                                                                                            false);

            if (retourRegroupement.IsAnnuled)
            {
                return RetourAvecErreurHelper.CreateAnnuled<IEnumerable<Enregistrement>>();
            }

            if (!retourRegroupement.TryGetRetour(out var groupes))
            {
                return retourRegroupement.ToRetour<IEnumerable<Enregistrement>>();
            }

            // The row limit is turned off as soon as any field uses AgregationEnregistrement.
            var appliquerLimite = !listeChampFormule.Any(champ => champ.Agregation == EnumAgregation.AgregationEnregistrement);

            var listeAgregation = MoteurAgregation.Agreger(groupes,
                                                           listeChampFormuleSansAggr,
                                                           listeChampFormule.Count,
                                                           appliquerLimite,
                                                           false);

            return RetourAvecErreurHelper.Create(listeAgregation);
        }

        private static Enregistrement PrendreEnregistrement(Enregistrement enregistrement,
                                                            int nbValeurAPrendre,
                                                            int nbValeurPresente)
        {
            // Missing values are padded with null. nbValeurPresente must not exceed
            // nbValeurAPrendre or the row length.
            var valeur = new object[nbValeurAPrendre];

            for (var i = 0; i < nbValeurPresente; i++)
            {
                valeur[i] = enregistrement[i];
            }

            for (var i = nbValeurPresente; i < nbValeurAPrendre; i++)
            {
                valeur[i] = null;
            }

            return new Enregistrement(valeur);
        }

        private static Enregistrement GetOrderedEnregistrement(Enregistrement enregistrement,
                                                               IReadOnlyList<int> indexEnregistrement)
        {
            var valeur = new object[indexEnregistrement.Count];

            // A position of -1 leaves a null in that column of the output row.
            for (var i = 0; i < indexEnregistrement.Count; i++)
            {
                if (indexEnregistrement[i] != -1)
                {
                    valeur[i] = enregistrement[indexEnregistrement[i]];
                }
            }

            return new Enregistrement(valeur);
        }

        private static RetourAvecErreur<IReadOnlyList<IEnumerable<Enregistrement>>> ExecuterRequete(Modele modele,
                                                                                                    ConnexionBaseDeDonnee connexionBaseDeDonnee,
                                                                                                    IReadOnlyBaseDeDonnee baseDeDonnee,
                                                                                                    IEnumerable<PreparationRequete> requetes,
                                                                                                    ConfigurationServeur configuration,
                                                                                                    EnumTypeExecution execution,
                                                                                                    Func<bool> isDemandeAnnuler)
        {
            var enregistrements = new List<IEnumerable<Enregistrement>>();

            // One timeout taken from the model applies to each query on its own, not to the whole
            // run.
            var timeOut = modele.GetTimeOut();

            // The queries run one after another, in order. The first failure returns at once and
            // drops the rows that were already read, so the results keep the same positions as the
            // prepared queries.
            foreach (var requete in requetes)
            {
                var champRequeteGenerateur = requete.TakeChamps().ToList()
                                                    .ToEnumerableChampFormule()
                                                    .ToList();

                // A field with no SelectContexteInformations counts as used. It is dropped only
                // when IsUsed is explicitly false.
#if SELECT_CONTEXTE
                var champRequeteGenerateurUsed = champRequeteGenerateur.Where(champ => champ.FormuleBI.FormulaInformations.GetInfos<SelectContexteInformations>()
                                                                                            ?.IsUsed != false)
                                                                       .ToList();
#else
                var champRequeteGenerateurUsed = champRequeteGenerateur;
#endif

                var erreur = GenerateurListeEnregistrementKernel.GenererListeEnregistrementUneRequete(requete.TakePreparationMoteurSQL(),
                    requete.RequeteSQL,
                    connexionBaseDeDonnee,
                    baseDeDonnee,
                    champRequeteGenerateur,
                    champRequeteGenerateurUsed,
                    null,
                    null,
                    configuration,
                    false,
                    isCalculerEnregistrements: true,
                    isRemonterProblemeFiltre: true,
                    isDemandeAnnuler: isDemandeAnnuler,
                    timeOut: timeOut,
                    isArreterSiErreur: execution.IsArreterSelectSiErreur());

                if (!erreur.IsOperationReussie)
                {
                    return erreur.ToRetour<IReadOnlyList<IEnumerable<Enregistrement>>>();
                }

                enregistrements.Add(erreur.Retour.ToT());
            }

            return enregistrements;
        }

        #endregion
    }
}
