/*
 * Turns per-table query results into records whose columns follow a requested field list. The
 * per-preparation generator runs one query per prepared table, either through a database
 * connection or, when a source model has no connection, through its source file. It yields one
 * result per preparation in list order, and stops early on a file-manager error. The
 * multi-preparation method pairs each result in listeRetour with the preparation at the same
 * position, reorders every record into the requested field order, applies an optional
 * transformation and then drops fields that have no formula. A second class spreads, across each
 * group of same-Id tags, the first non-null tag value.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Interface;
using MyIdentity.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.Engine.Moteur.ServeurTransfert.Tache;
using MyKernel.Engine.Moteur.Tache.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MyKernel.Engine.Moteur
{
    public static partial class GenerateurListeEnregistrementKernel
    {
        /// <summary>
        /// Lazy: nothing is read from listeRetour until the returned sequence is enumerated.
        /// listeRetour must list results in the same order as listeTableDW, because each result's
        /// position picks its preparation.
        /// </summary>
        private static IEnumerable<RetourAvecListErreur<Enregistrement>> GenererListeEnregistrementMultiPreparation(
            IReadOnlyList<PreparationMoteurSQLConso> listeTableDW,
            IReadOnlyList<IFormuleExecutionBI<Champ>> champsDemandes,
            IFormuleExecutionBI<Champ> indexFichierSourceDW,
            IEnumerable<RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>> listeRetour,
            Func<IEnumerable<RetourAvecListErreur<Enregistrement>>, IEnumerable<RetourAvecListErreur<Enregistrement>>> transformation)
        {
            // The SelectMany overload that passes the element index supplies indexTable to the
            // local function. So the third result in listeRetour is mapped with listeTableDW[2].
            IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements =
                listeRetour.SelectMany<RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>,
                    RetourAvecListErreur<Enregistrement>>(GenererListeEnregistrementPreparation);
            // The transformation sees records already in requested-field order, before
            // formula-less fields are removed, so it can still use every requested column.
            if (transformation != null)
                enregistrements = transformation(enregistrements);
            // Keeps each requested field with its original position. For example, with three
            // requested fields where only the middle one has a null FormuleBI, positions 0 and 2
            // are kept and the final arrays hold two values.
            var champsConserves = MyIndexHelper.EnumererAvecIndex(champsDemandes, 0)
                .Where(x => x.Element.FormuleBI != null).ToList();
            foreach (var item in enregistrements)
            {
                // Failed items pass through untouched, so their Retour is never read.
                if (item.IsOperationReussie)
                {
                    var res = new object[champsConserves.Count];
                    for (var i = 0; i < champsConserves.Count; i++)
                        res[i] = item.Retour[champsConserves[i].Index];
                    item.Retour.SetTableau(res);
                }
                yield return item;
            }

            // Converts one preparation's records from the full ChampUtilises layout to one slot
            // per requested field.
            IEnumerable<RetourAvecListErreur<Enregistrement>> GenererListeEnregistrementPreparation(
                RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retour, int indexTable)
            {
                // A failed query becomes a single error item, and none of its records are
                // produced.
                if (!retour.IsOperationReussie)
                {
                    yield return new RetourAvecListErreur<Enregistrement>(retour.ToRetourAvecErreur());
                    yield break;
                }
                var preparation = listeTableDW[indexTable];
                var indexDansResultat = new List<int>();
                var champsUtilises = ((PreparationMoteurSQL)preparation).ChampUtilises.Select(x => x.FormuleBI).ToList();
                // Builds the column map once per preparation rather than once per record. A
                // ChampConso is looked up among the used fields. The index-of-source-file field is
                // matched by reference and is taken from the last used column. Anything else maps
                // to -1.
                foreach (var formule in champsDemandes)
                    if (formule.FormuleBI is ChampConso champConso)
                        indexDansResultat.Add(ChampTrouverIndexDansChampUtilise(preparation.TableDWpourConso, champsUtilises, champConso));
                    else if (indexFichierSourceDW != null &&
                             ReferenceEquals(formule.FormuleBI, indexFichierSourceDW.FormuleBI))
                        indexDansResultat.Add(((PreparationMoteurSQL)preparation).ChampUtilises.Count - 1);
                    else
                        indexDansResultat.Add(-1);
                foreach (var item in retour.Retour)
                {
                    // Slots mapped to -1 stay null, which keeps the array length equal to
                    // champsDemandes.Count for the later compaction.
                    var res = new object[champsDemandes.Count];
                    for (var i = 0; i < champsDemandes.Count; i++)
                        if (indexDansResultat[i] != -1)
                            res[i] = item.Retour[indexDansResultat[i]];
                    item.Retour.SetTableau(res); //array du retour  = la list de tous les champs donc il ne faut que ceux utilisé
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Lazy, and yields at most one result per preparation, in input order. A file-manager
        /// failure yields that error and ends the sequence, so later preparations get no result.
        /// </summary>
        private static IEnumerable<RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>>>
            GenererListeRetourParPreparation(IEnumerable<PreparationMoteurSQLConso> listeTableDW, Modele modele,
                IReadOnlyBaseDeDonnee baseDeDonneeParDefaut, ConfigurationServeur configurationServeur,
                IReadOnlyDictionary<string, object> parametres, int? nombreLignesMax, bool modeDebug,
                CancellationToken jetonAnnulation)
        {
            foreach (var preparation in listeTableDW)
            {
                var modeleSource = preparation.TableDWpourConso.ModeleSource;
                ConnexionBaseDeDonnee connexion;
                IReadOnlyBaseDeDonnee baseDeDonnee;
                IFiltreGroupeExecution filtreWhere, filtreHaving;
                // Only source models loaded without ETL or automatically use their own connection,
                // first database and filters. Every other case queries the model's own connection
                // with the default database and no filters.
                if (modeleSource != null &&
                    modeleSource.ChargementETL.IsIn(EnumChargementETL.SansETL, EnumChargementETL.Automatique))
                {
                    connexion = modeleSource.GetConnexionBaseDeDonneeParent();
                    baseDeDonnee = connexion?.GetPremiereBaseDeDonnees;
                    filtreWhere = modeleSource.FiltreWhere;
                    filtreHaving = modeleSource.FiltreHaving;
                    RecuperateurValeursNomBaseDeDonneeUtilisationHelper.RecupererValeursNomBaseDeDonnee(
                        baseDeDonnee?.Nom, modeleSource.FiltreWhere, modeleSource.FiltreHaving,
                        modeleSource.GetChampDestinationPourCreerDW());
                }
                else
                {
                    connexion = modele.GetConnexionBaseDeDonneeParent();
                    baseDeDonnee = baseDeDonneeParDefaut;
                    filtreWhere = null;
                    filtreHaving = null;
                }

                // A source model can reach this branch when its own connection is null, or when it
                // fell into the else branch and the model's connection is null. Either way it is
                // cast to ModeleFichier and read as a file.
                if (modeleSource != null && connexion == null)
                {
                    IdentifiantConnexion identifiantConnexion = null;
                    var modeleFichier = (ModeleFichier)modeleSource;
                    // A project connection identity is passed only for local access with an
                    // absolute file path.
                    if (modeleFichier.Configuration.AccesFichier is AccesLocal accesLocal &&
                        !accesLocal.IsCheminFichierRelatif())
                        identifiantConnexion = modele.GetProjet()?.IdentifiantConnexion;
                    var gestionnaire = GestionnaireFichierSource.Creer(modele.GetProjet(), modeleFichier);
                    if (!gestionnaire.IsOperationReussie)
                    {
                        yield return gestionnaire.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
                        yield break;
                    }
                    // This call gets a cancellation callback that always returns false, so
                    // jetonAnnulation is not consulted for file sources.
                    yield return GenerateurListeEnregistrementSourceLocale.GenererListeEnregistrementSourceLocale(
                        modeleFichier, identifiantConnexion, ((PreparationMoteurSQL)preparation).ChampUtilises,
                        modeleSource.FiltreWhere, modeleSource.FiltreHaving, false, gestionnaire.Retour,
                        configurationServeur, false, () => false);
                    continue;
                }

                // The database query receives jetonAnnulation through a callback checked during
                // execution, and uses the model's timeout.
                yield return GenererListeEnregistrementUneRequete(preparation, connexion, baseDeDonnee,
                    ((PreparationMoteurSQL)preparation).ChampUtilises, null, filtreWhere, filtreHaving, false,
                    null, false, configurationServeur, true, true, false, MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Report,
                    () => jetonAnnulation.IsCancellationRequested, modele.GetTimeOut());
            }
        }
    }

    public static partial class GenerateurListeEnregistrementMultiRequete
    {
        /// <summary>
        /// Mutates each record in place and yields it back. Tags from different queries that share
        /// an Id are treated as the same value.
        /// </summary>
        public static IEnumerable<Enregistrement> GenererMultiRequete(
            IReadOnlyList<IFormuleExecutionBI<Champ>> champs,
            IReadOnlyList<RequeteFusion> ensembleTag,
            IEnumerable<Enregistrement> listeEnregistrement)
        {
            // Tags from all queries are grouped by Id once, before any record is read.
            var listeTag = ensembleTag.SelectMany(r => r?.ObtenirTags()).GroupBy(x => x.Id).ToList();
            foreach (var enr in listeEnregistrement)
            {
                foreach (var groupe in listeTag)
                {
                    object valeur = null;
                    // Takes the first non-null value in group order. For example, if tags at
                    // merged positions 2 and 9 share an Id and hold null and "A", the value
                    // becomes "A".
                    foreach (var tag in groupe)
                    {
                        var index = EnumGetIndex(ensembleTag, tag);
                        if (index == -1) continue;
                        var valeurTag = enr[index];
                        if (valeurTag != null)
                        {
                            valeur = valeurTag;
                            break;
                        }
                    }

                    // When every tag in the group is null, the record is left unchanged for that
                    // group.
                    if (valeur == null) continue;
                    // Writes the chosen value to every tag position in the group. For field tags,
                    // it also writes to each requested field whose formula equals the tag's field,
                    // so duplicate requested fields all receive it.
                    foreach (var tag in groupe)
                    {
                        var index = EnumGetIndex(ensembleTag, tag);
                        if (index != -1)
                            enr[index] = valeur;
                        if (tag is TagChamp tagChamp)
                            foreach (var indexChamp in champs.EnumererAvecIndex()
                                         .Where(x => Equals(x.Element.FormuleBI, tagChamp.Champ))
                                         .Select(y => y.Index))
                                enr[indexChamp] = valeur;
                    }
                }

                yield return enr;
            }
        }

        /// <summary>
        /// Called for each tag visited on each record, so it walks the query list every time.
        /// </summary>
        private static int EnumGetIndex(IEnumerable<RequeteFusion> requetesFusions,
                                        ITag tag)
        {
            // Column positions add up across the queries in list order. If the first query's records
            // hold 4 columns and the tag belongs to the second query with Index 1, the result is 5.
            // The result is -1 when no query holds the tag.
            var delta = 0;

            foreach (var requete in requetesFusions)
            {
                if (requete.ObtenirTags().Contains(tag))
                {
                    return tag.Index + delta;
                }

                // A query's size is added only after its tags fail to match, so the offset counts
                // only the queries before the one that holds the tag.
                delta += requete.Get_TailleDeLenregistrement();
            }

            return -1;
        }
    }
}
