/*
 * Works out, from a model's output fields and its WHERE and HAVING filter trees, which fields,
 * select indexes, tables and joins a SQL query needs, and records them all in one
 * PreparationMoteurSQL that every helper here mutates. The entry point chooses between querying
 * the source tables and querying the single DW table named by the model's ETL configuration; the
 * consolidation overloads do the same per DW table. Both paths pass every output formula through
 * AjouterFormuleSelonSource, which sorts it by element source and recurses through
 * AjouterChampUtiliseEtSelect. The source path then derives tables from filter fields, prunes
 * unneeded joins, applies join formulas and finally marks the WHERE filters.
 */
using System.Collections;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyTranslation.FW;

namespace MyKernel.BI.Moteur;

public static partial class PreparateurMoteurSQL
{
    /// <summary>
    /// Returns a new preparation, filled by the DW path or the source path depending on whether the
    /// model queries its DW for this execution type.
    /// </summary>
    public static PreparationMoteurSQL PreparerGenererListeEnregistrementSourceOuDW(IChampOwner generateur, Modele modele,
        IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution filtreWhere,
        IFiltreGroupeExecution filtreHaving,
        bool isInclureToutesLesJointures, EnumTypeExecution execution, bool isMasquerValeurBlob)
    {
        var resultat = new PreparationMoteurSQL(isMasquerValeurBlob);
        if (!modele.IsRequeteSurDW(execution))
        {
            PreparerGenererListeEnregistrementSource(resultat, generateur, modele, champsDestination, filtreWhere, filtreHaving,
                isInclureToutesLesJointures, execution);
        }
        else
        {
            // The DW path receives an empty alias, so the generated table keeps no forced alias.
            PreparerGenererListeEnregistrementDW(resultat, generateur, modele, champsDestination, filtreWhere, filtreHaving,
                string.Empty, execution);
        }

        return resultat;
    }
    public static void PreparerGenererListeEnregistrementSource(PreparationMoteurSQL preparation, IChampOwner generateur, Modele modele, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution filtreWhere,
        IFiltreGroupeExecution filtreHaving, 
        bool isInclureToutesLesJointures,
        EnumTypeExecution execution)
    {
        // Uses the model's project as the table correspondence owner and the model's own tables
        // and joins, then delegates to the full overload.
        PreparerGenererListeEnregistrementSource(preparation, modele.GetProjet(), generateur, modele, modele.Tables, modele.Jointures, champsDestination, filtreWhere, filtreHaving,
            isInclureToutesLesJointures, execution);
    }
    /// <summary>
    /// Fills the given preparation in a fixed order: output formulas first, then tables from the
    /// filter fields, then joins and pruning, then join formulas, and finally filter marking. The
    /// pruning reads resultat.Tables, so the fields must already be registered before it runs.
    /// </summary>
    public static void PreparerGenererListeEnregistrementSource(PreparationMoteurSQL resultat, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, IChampOwner generateur, Modele modele, IReadOnlyCollection<Table> tables, IReadOnlyCollection<Jointure> jointures, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution filtreWhere,
        IFiltreGroupeExecution filtreHaving, 
        bool isInclureToutesLesJointures,
        EnumTypeExecution execution)
    {
        // Each output formula goes into the SELECT, so its position is recorded in the
        // preparation's select index list.
        foreach (var formuleBi in champsDestination)
        {
            AjouterFormuleSelonSource(formuleBi, generateur, resultat, true, execution);
        }

        var champTous = new List<Champ>();

        // Internally computed filter fields are added to the preparation as a side effect of
        // CollecterChampsDesFiltres; only the fields of other calculation types come back here to
        // be turned into tables.
        if (filtreWhere != null)
        {
            champTous.AddRange(CollecterChampsDesFiltres(filtreWhere, generateur, resultat, execution));
        }

        if (filtreHaving != null)
        {
            champTous.AddRange(CollecterChampsDesFiltres(filtreHaving, generateur, resultat, execution));
        }

        // Starts from the filter fields and adds the source fields behind every formula registered
        // so far, so the tables needed by both the SELECT and the filters are found together.
        var champsHavingEtWhere = new List<Champ>(champTous);
        foreach (var formuleBi in resultat.ChampUtilises)
        {
            formuleBi.FormuleBI.RemplirChampSourceUtilise(champsHavingEtWhere);
        }


        if (champsHavingEtWhere.Any())
        {
            //Il ne faut pas d'altération de la liste des champs en dehors du moteur sinon risque de plantage
            resultat.AddJointures(ObtenirTablesDistinctesDesChamps(champsHavingEtWhere));
        }

        // The candidate tables are the tables already in use plus both ends of every model join,
        // with no duplicates. Join ends whose owner is not a Table are skipped.
        var tablesTraiterPourJointures = new List<Table>();
        tablesTraiterPourJointures.AddRange(resultat.Tables);

        foreach (var jointure in jointures)
        {
            var table1 = ToTable(jointure.Champ1.Owner);
            var table2 = ToTable(jointure.Champ2.Owner);
            if (table1 != null && !tablesTraiterPourJointures.Contains(table1))
            {
                tablesTraiterPourJointures.Add(table1);
            }

            if (table2 != null && !tablesTraiterPourJointures.Contains(table2))
            {
                tablesTraiterPourJointures.Add(table2);
            }
        }


        // Joins are added only when more than one table is in use; with a single table the query
        // needs no join at all.
        if (resultat.Tables.Count > 1)
        {
            resultat.AddJointures(jointures);
            //enleve les tables inutilisees et les jointures associEs
            if (!isInclureToutesLesJointures)
            {
                // Repeats the pass until nothing is removed, because dropping a leaf table can
                // turn its neighbour into a leaf. Example: tables A and C are used and the joins
                // are A-B, B-C and B-D. D has one neighbour and is removed; B still has neighbours
                // A and C and is kept as a bridge.
                bool isJointurePasEffectue;
                do
                {
                    isJointurePasEffectue = false;
                    // Walks backwards so that RemoveAt(i) does not shift the candidates this pass
                    // has not visited yet.
                    for (var i = tablesTraiterPourJointures.Count - 1; i >= 0; i--)
                    {
                        //Quand une table n'est pas utilisee par aucun champs, on retire les jointures associees pour ne pas bloquer l'execution
                        if (!resultat.Tables.Any(x => x == tablesTraiterPourJointures[i]))
                        {
                            // Collects the distinct tables joined to this unused table through the
                            // joins that remain.
                            var tableAutres = new List<Table>();
                            foreach (var jointure in resultat.Jointures)
                            {
                                var tableFrom = ToTable(jointure.Champ1.Owner);
                                var tableTo = ToTable(jointure.Champ2.Owner);
                                if (tableFrom != null && tableFrom == tablesTraiterPourJointures[i])
                                {
                                    if (tableAutres.All(x => x != tableTo))
                                    {
                                        tableAutres.Add(tableTo);
                                    }
                                }
                                else if (tableTo != null && tableFrom != null && tableTo == tablesTraiterPourJointures[i] && tableAutres.All(x => x != tableFrom))
                                {
                                    tableAutres.Add(tableFrom);
                                }
                            }

                            // An unused table linked to fewer than two other tables cannot be a
                            // bridge between used tables, so all of its joins are removed and it
                            // stops being a candidate.
                            if (tableAutres.Count < 2)
                            {
                                isJointurePasEffectue = true;
                                //on retire les jointures avec cette table
                                for (var j = resultat.Jointures.Count - 1; j >= 0; j--)
                                {
                                    var tableDe = ToTable(resultat.Jointures[j].Champ1.Owner);
                                    var tableVers = ToTable(resultat.Jointures[j].Champ2.Owner);
                                    if (tableDe == tablesTraiterPourJointures[i] || tableVers == tablesTraiterPourJointures[i])
                                    {
                                        resultat.RemoveJointure(resultat.Jointures[j]);
                                    }
                                }

                                tablesTraiterPourJointures.RemoveAt(i);
                            }
                        }
                    }
                } while (isJointurePasEffectue);
            }

        }

        {
            // When no field resolved to a table, the first table of the model is used so the query
            // still has a FROM source. If the model has no tables, the preparation stays without
            // any.
            if (resultat.Tables.Count == 0)
            {
                var table1 = tables.FirstOrDefault();
                if (table1 != null)
                {
                    resultat.AjouterTable(table1);
                }
            }
            
            // The tables reachable by the query are the used tables plus both ends of each
            // remaining join; this set decides how the WHERE filters are marked.
            var tablesSelect = new HashSet<Table>(resultat.Tables);
            foreach (var jointure in resultat.Jointures)
            {
                tablesSelect.Add((Table)jointure.Champ1.Owner);
                tablesSelect.Add((Table)jointure.Champ2.Owner);
                // The connection is read again for each join. Function translation is off when the
                // model has no connection for this execution type.
                var connexionBaseDeDonneeModele = modele.GetConnexionBaseDeDonneeModele(execution);
                var isTraductionFonctionSql = connexionBaseDeDonneeModele != null && connexionBaseDeDonneeModele.IsTraductionFonctionSQL;
                ExecutionHelper.ApplyJointureFormulas(jointure, new ContainerGenerateurIdentifiantChamp(modele), generateur, tableCorrespondanceOwner, true, isTraductionFonctionSql, execution);
            }

            // Marking runs last, after the joins are final.
            MarquerFiltresToujoursAppliques(filtreWhere, tablesSelect.Distinct().ToList());
        }
    }

    /// <summary>
    /// Builds an in-memory Table named after the ETL target table, with the given alias, and gives
    /// it every Champ found in the model's destination field tree as a base field.
    /// </summary>
    public static void PreparerGenererListeEnregistrementDW(PreparationMoteurSQL resultat, IChampOwner generateur, Modele modele,
        IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution filtreWhere,
        IFiltreGroupeExecution filtreHaving, string nomAliasSiIsForcer, EnumTypeExecution execution)
    {
        var table = new Table(modele.ConfigurationETL.GetNomTableSQL()) { Alias = nomAliasSiIsForcer };
        foreach (var champ in modele.ChampDestinations.EnumererArbreChamp().OfType<Champ>())
        {
            table.AjouterChampBase(champ);
        }

        AjouterChampsFiltresEtTable(resultat, generateur, table, champsDestination, filtreWhere,
            filtreHaving, execution);
    }
    /// <summary>
    /// Registers the output formulas and the filter fields, then adds the table only if something
    /// ended up in the SELECT, so an empty selection produces no FROM table.
    /// </summary>
    private static void AjouterChampsFiltresEtTable(PreparationMoteurSQL resultat, IChampOwner generateur, Table table, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution filtreWhere,
        IFiltreGroupeExecution filtreHaving, EnumTypeExecution execution)
    {
        foreach (var champ in champsDestination)
        {
            AjouterFormuleSelonSource(champ, generateur, resultat, true, execution);
        }

        if (filtreWhere != null)
        {
            // The returned source fields are ignored here. Only the internally computed filter
            // fields, which CollecterChampsDesFiltres adds to the preparation directly, have an
            // effect.
            CollecterChampsDesFiltres(filtreWhere, generateur, resultat, execution);
        }

        if (filtreHaving != null)
        {
            CollecterChampsDesFiltres(filtreHaving, generateur, resultat, execution);
        }

        if (resultat.ChampDansSelect.Count > 0)
        {
            resultat.AjouterTable(table);
        }
    }
    /// <summary>
    /// Yields ModelesUtilised.Count() + 2 results, because the loop starts at -2. Example: 3 models
    /// give i = -2..2, so 5 results. Only the first call receives champARajouter. Each call gets
    /// its own copy of the field list.
    /// </summary>
    public static IEnumerable<RetourAvecErreur<PreparationMoteurSQLConso>> PreparerGenererListeEnregistrementConso(ModeleConso modeleConso,
        IFiltreGroupeExecution filtreWhere = null, IFiltreGroupeExecution filtreHaving = null, IReadOnlyList<Champ> champs = null, IFormuleExecutionBI<Champ> champARajouter = null)
    {
        for (var i = -2; i < modeleConso.ModelesUtilised.Count(); i++)
        {
            yield return PreparerGenererListeEnregistrementConso(modeleConso, null, EnumTypeExecution.Source, filtreWhere, filtreHaving, champs?.ToList(), champARajouter);
            // Cleared so the extra field is added once, not once per result.
            champARajouter = null;
        }
    }
    /// <summary>
    /// Builds a consolidation preparation for one DW table. When the table's fields cannot be
    /// mapped, it returns the failure instead of a preparation.
    /// </summary>
    public static RetourAvecErreur<PreparationMoteurSQLConso> PreparerGenererListeEnregistrementConso(ModeleConso modeleConso, TableDW table
        , EnumTypeExecution execution
        , IFiltreGroupeExecution filtreWhere = null,
        IFiltreGroupeExecution filtreHaving = null, List<Champ> champsTablesUtiliseds = null, IFormuleExecutionBI<Champ> champARajouter = null)
    {
        // Without an explicit list, the fields used are the source fields behind every destination
        // field of the consolidation model.
        if (champsTablesUtiliseds == null)
        {
            var champs = modeleConso.EnumererChampDest<Champ>().ToList();
            champsTablesUtiliseds = new List<Champ>();
            foreach (var champ in champs)
            {
                champ.RemplirChampSourceUtilise(champsTablesUtiliseds);
            }
        }

        var retourChampUtilise = ObtenirChampsTableDW(table, champsTablesUtiliseds, champARajouter);
        if (!retourChampUtilise.IsOperationReussie)
        {
            return retourChampUtilise.ToRetour<PreparationMoteurSQLConso>();
        }

        PreparationMoteurSQLConso resultat;
        // Querying the DW table keeps the caller's filters. Otherwise the table's source model is
        // queried with its own WHERE and HAVING filters and with all of its joins kept.
        if (modeleConso.IsRequeterDW(table))
        {
            resultat = new PreparationMoteurSQLConso(false, table, filtreWhere, filtreHaving);
            AjouterChampsFiltresEtTable(resultat, modeleConso, table, retourChampUtilise.Retour, filtreWhere,
                filtreHaving, execution);
        }
        else
        {
            resultat = new PreparationMoteurSQLConso(false, table, table.ModeleSource.FiltreWhere,
                table.ModeleSource.FiltreHaving);
            // The consolidation model is both the generator and the table correspondence owner for
            // this source query.
            PreparerGenererListeEnregistrementSource(resultat, modeleConso, table.ModeleSource,
                retourChampUtilise.Retour, table.ModeleSource.FiltreWhere, table.ModeleSource.FiltreHaving, true
                , execution
            );
        }

        return resultat;
    }

    /// <summary>
    /// Keeps the table's fields that appear in the used list and wraps them as formulas. When the
    /// source model has fields from an ETL load, or there is no source model, these are returned as
    /// they are. Otherwise each field is mapped by SQL name to the source model's destination
    /// field.
    /// </summary>
    private static RetourAvecErreur<IReadOnlyList<IFormuleExecutionBI<Champ>>> ObtenirChampsTableDW(TableDW table, IEnumerable<Champ> tous, IFormuleExecutionBI<Champ> champARajouter)
    {
        var retourChampCalcul = ChampFormuleHelper.ToEnumerableChampFormule<Champ>(table.Champs.EnumererArbreChamp().OfType<Champ>().
            Where(x => tous.Contains(x))).ToList();
        if (table.ModeleSource == null || table.ModeleSource.ChargementETL == EnumChargementETL.AvecETL)
        {
            if (champARajouter != null)
            {
                retourChampCalcul.Add(champARajouter);
            }

            return retourChampCalcul;
        }

        var champCalculs = new List<IFormuleExecutionBI<Champ>>();
        foreach (var champ in retourChampCalcul)
        {
            var valeur = table.ModeleSource.ChampDestinations.EnumererArbreChamp().OfType<Champ>().
                GetByNomSQL(champ.FormuleBI.NomSQL);
            if (valeur != null)
            {
                champCalculs.Add(FabriqueFormuleExecution.CreerChampFormuleExecutionBI(valeur));
            }
            else
            {
                // The first field with no match by SQL name stops the mapping and returns a
                // failure naming the field and the source model.
                return new RetourAvecErreur<IReadOnlyList<IFormuleExecutionBI<Champ>>>(null, false, string.Format(Traduction.rs_LeChampXPasRetrouveDansModeleY, champ.Name, table.ModeleSource.NomComplet));
            }
        }

        // The extra field is appended after the mapping and is not itself mapped.
        if (champARajouter != null)
        {
            champCalculs.Add(champARajouter);
        }

        return champCalculs;
    }

    /// <summary>
    /// Returns null for owners that are not tables; callers either test for null or filter it out.
    /// </summary>
    private static Table ToTable(IChampOwner owner)
    {
        return owner as Table;
    }
    /// <summary>
    /// Walks the filter tree recursively. Only leaf filters that are active, not set to "all" and
    /// marked as always applied contribute fields.
    /// </summary>
    private static IEnumerable<Champ> CollecterChampsDesFiltres(IEnumerable<IFiltreExecutionBase> filtres, IChampOwner generateur, PreparationMoteurSQL resultat, EnumTypeExecution execution)
    {
        var richChamps = new List<Champ>();
        foreach (var filtreBase in filtres)
        {
            if (filtreBase is IFiltreGroupeExecution groupe)
            {
                richChamps.AddRange(CollecterChampsDesFiltres(groupe, generateur, resultat, execution));
            }
            else if (filtreBase is IFiltreExecution filtre)
            {
                if (filtre is { IsActifEtNotAll: true, IsToujoursAppliqued: true })
                {
                    foreach (var formuleTelbeZa in filtre.FormuleTelbeZa.EnumererFormulesChamp())
                    {
                        // Internal fields become formulas that carry the filter's aggregation and
                        // are registered for the SELECT. Fields of any other calculation type are
                        // resolved to source fields and returned to the caller.
                        switch (filtre.Calcul)
                        {
                            case EnumCalcul.Interne:
                                var formuleBi = FabriqueFormuleExecution.CreerChampFormuleExecutionBI(formuleTelbeZa.Champ);
                                formuleBi.SetAgregation(filtre.Agregation);
                                AjouterFormuleSelonSource(formuleBi, generateur, resultat, true, execution);
                                break;
                            default:
                                richChamps.AddRange(RetrouverChampsSource(formuleTelbeZa.Champ, execution));
                                break;
                        }
                    }
                }
            }
        }

        return richChamps;
    }
    /// <summary>
    /// Resolves a field to the fields that physically hold its data. A field that is its own source
    /// returns itself, a field with a source returns its source field, and a formula field is
    /// resolved through each field of its formula. Example: a formula using X (own source) and Y
    /// (source Z) gives [X, Z].
    /// </summary>
    private static IEnumerable<Champ> RetrouverChampsSource(Champ formuleBi, EnumTypeExecution execution)
    {
        var tableCorrespondances = new List<Champ>();
        var elementSource = GestionnaireElementSourceChampHelper.RetrouverElementSource(formuleBi, execution);
        Champ champDest = null;
        var autreChampDestsAAjouter = new List<Champ>();
        switch (elementSource)
        {
            case EnumElementSource.LuiMeme:
                champDest = formuleBi;
                break;
            case EnumElementSource.Formule:
                foreach (var formule in formuleBi.FormuleTelbeZa.EnumererFormulesChamp())
                {
                    autreChampDestsAAjouter.AddRange(RetrouverChampsSource(formule.Champ, execution));
                }

                break;
            case EnumElementSource.ChampSource:
                champDest = formuleBi.ChampSource;
                break;
            default:
                // Any other element source value is rejected with an exception.
                throw new ArgumentOutOfRangeException();
        }

        if (champDest != null && !tableCorrespondances.Contains(champDest))
        {
            tableCorrespondances.Add(champDest);
        }

        if (autreChampDestsAAjouter.Any())
        {
            // Fields already in the result are skipped, so a field reached through several paths
            // appears once.
            tableCorrespondances.AddRange(autreChampDestsAAjouter.Where(x => !tableCorrespondances.Contains(x)));
        }

        return tableCorrespondances;
    }
    /// <summary>
    /// Recurses through nested groups and sets the always-applied flag on each leaf filter.
    /// </summary>
    private static void MarquerFiltresToujoursAppliques(IFiltreGroupeExecution resultat, ICollection<Table> plageValeurs)
    {
        if (resultat != null)
        {
            foreach (var filtreBase in resultat)
            {
                switch (filtreBase)
                {
                    case IFiltreGroupeExecution groupe:
                        MarquerFiltresToujoursAppliques(groupe, plageValeurs);
                        break;
                    case IFiltreExecution filtre:
                        filtre.SetFiltreToujoursAppliqued(true);
                        if (filtre.IsActifEtNotAll && !filtre.IsToujoursAppliqued)
                        {
                            //Attention si le champ n'est pas utilise dans la formule ou l'expression regulier est vide, on est oblige de rajouter la table.
                            if (ObtenirTablesDistinctesDesChamps(filtre.FormuleTelbeZa.EnumererFormulesChamp().Select(x => x.Champ).ToList()).
                                Any(x => !plageValeurs.Contains(x)))
                            {
                                //On active pour que les champs soient pris en compte dans le where
                                filtre.SetFiltreToujoursAppliqued(false);
                            }
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Registers a formula once, keyed by its Identifiant. A repeat that is requested for the
    /// SELECT adds the existing position to the select index list again, so the same field can be
    /// selected twice without being registered twice. A repeat that is not for the SELECT changes
    /// nothing.
    /// </summary>
    private static void AjouterChampUtiliseEtSelect(IFormuleExecutionBI<Champ> champAjoute, IChampOwner generateur, PreparationMoteurSQL resultat,
        bool isAjouterAuSelect, bool isAjouterIndex, bool isDansSelect, EnumTypeExecution execution)
    {
        var richChampDejaAjouter = resultat.ChampUtilises.GetByIdentifiant(champAjoute.Identifiant);
        if (richChampDejaAjouter != null && isAjouterAuSelect)
        {
            resultat.AddIndexChampDestDansRequete(resultat.ChampUtilises.IndexOf(champAjoute,
                (x, y) => x.Identifiant == y.Identifiant));
            return;
        }

        if (richChampDejaAjouter == null)
        {
            resultat.AjouterChampUtilise(champAjoute);
            if (isAjouterAuSelect)
            {
                // A new formula is appended, so its select index is the last position of the used
                // list.
                resultat.AddIndexChampDestDansRequete(resultat.ChampUtilises.Count - 1);
            }

            // Internally computed formulas are not selected in SQL. Their index goes into the list
            // of computed fields, and their source field is registered as a non-selected formula
            // so its data gets fetched.
            if (isAjouterIndex)
            {
                resultat.ChampCalculeTelbeZa.Add(resultat.ChampUtilises.MyIndexOf(champAjoute));
                if (champAjoute.FormuleBI.ChampSource != null)
                {
                    AjouterFormuleSelonSource(FabriqueFormuleExecution.CreerChampFormuleExecutionBI(champAjoute.FormuleBI.ChampSource),
                        generateur, resultat, false, execution);
                }
            }
            else if (isDansSelect)
            {
                resultat.AjouterChampDansSelect(champAjoute.FormuleBI.ChampSource, champAjoute.FormuleBI, execution);
            }
            else
            {
                resultat.AjouterChampDansSelect(champAjoute.FormuleBI, champAjoute.FormuleBI, execution);
            }
        }
    }

    /// <summary>
    /// Chooses how a formula is registered from where its data comes from, recursing into the
    /// fields it depends on. Those dependencies are registered without a select index.
    /// </summary>
    private static void AjouterFormuleSelonSource(IFormuleExecutionBI<Champ> champBi, IChampOwner generateur, PreparationMoteurSQL resultat,
        bool isAjouterAuSelect, EnumTypeExecution execution)
    {
        var elementSource = GestionnaireElementSourceChampHelper.RetrouverElementSource(champBi.FormuleBI, execution);
        switch (elementSource)
        {
            case EnumElementSource.LuiMeme:
                AjouterChampUtiliseEtSelect(champBi, generateur, resultat, isAjouterAuSelect, false, false, execution);
                break;
            case EnumElementSource.ChampSource:
                // A consolidation field stands for several source fields; each one is registered
                // and selected through its own source.
                if (champBi.FormuleBI is ChampConso conso)
                {
                    foreach (var champDest in conso.ChampSources)
                    {
                        AjouterChampUtiliseEtSelect(FabriqueFormuleExecution.CreerChampFormuleExecutionBI(champDest), generateur, resultat,
                            isAjouterAuSelect, false, true, execution);
                    }
                }
                else
                {
                    var valeur = champBi.FormuleBI.ChampSource;
                    bool isAjouterIndex;
                    // The index path is used only when the source field exists, belongs to
                    // something other than a Table and is internally calculated. A table column or
                    // a SQL-calculated source is selected directly.
                    if (valeur == null || valeur.Owner is Table || valeur.Calcul != EnumCalcul.Interne)
                    {
                        isAjouterIndex = false;
                    }
                    else
                    {
                        isAjouterIndex = true;
                    }

                    AjouterChampUtiliseEtSelect(champBi, generateur, resultat, isAjouterAuSelect, isAjouterIndex, true, execution);
                }

                break;
            case EnumElementSource.Formule:
                // A formula that is not SQL-calculated takes the computed-field path. A
                // SQL-calculated formula is placed in the SELECT as it is.
                AjouterChampUtiliseEtSelect(champBi, generateur, resultat, isAjouterAuSelect, champBi.Calcul != EnumCalcul.SQL,
                    champBi.Calcul != EnumCalcul.SQL, execution);
                var champs = new List<Champ>();
                if (champBi.Calcul != EnumCalcul.SQL)
                {
                    champBi.FormuleBI.RemplirChampUtilise(champs, generateur, false);
                }

                // Only internally calculated formulas have their referenced fields registered, so
                // the values they compute from are fetched.
                if (champBi.Calcul == EnumCalcul.Interne)
                {
                    foreach (var champSource in champs)
                    {
                        AjouterFormuleSelonSource(FabriqueFormuleExecution.CreerChampFormuleExecutionBI(champSource), generateur,
                            resultat, false, execution);
                    }
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Removes the nulls produced for non-table owners and returns each table once.
    /// </summary>
    private static IEnumerable<Table> ObtenirTablesDistinctesDesChamps(IEnumerable<Champ> champs)
    {
        var enumerable = ObtenirTablesDesChamps(champs);
        return enumerable.Where(x => x != null).Distinct();
    }

    /// <summary>
    /// Lazily maps each field to its table, recursing into formula fields. It always resolves with
    /// the Source execution type, whatever the caller's execution.
    /// </summary>
    private static IEnumerable<Table> ObtenirTablesDesChamps(IEnumerable<Champ> champs)
    {
        foreach (var champ in champs)
        {
            switch (GestionnaireElementSourceChampHelper.RetrouverElementSource(champ, EnumTypeExecution.Source))
            {
                case EnumElementSource.LuiMeme:
                    yield return ToTable(champ.Owner);
                    break;
                case EnumElementSource.ChampSource:
                    yield return ToTable(champ.ChampSource.Owner);
                    break;
                case EnumElementSource.Formule:
                    foreach (var table in ObtenirTablesDesChamps(champ.FormuleTelbeZa.EnumererFormulesChamp().Select(x => x.Champ)))
                    {
                        yield return table;
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
