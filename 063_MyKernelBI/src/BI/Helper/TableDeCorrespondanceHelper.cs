/*
 * Finds the distinct correspondence tables used by an owner's fields and filters when it runs as
 * ETL. It generates field, WHERE and HAVING formulas, then walks every formula they contain and
 * keeps the tables held by FormuleCorrespondance nodes.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur.MyEnum;
using MyCore.FW.Helper;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Execution.Helper;

namespace MyKernel.BI.BI.Helper;

public static class TableDeCorrespondanceHelper
{
    /// <summary>
    /// Collects every correspondence table used by the fields and the WHERE and HAVING filters.
    /// Formulas are generated first so that FormuleTelbeZa is filled in before it is read.
    /// </summary>
    public static IEnumerable<TableCorrespondance> GetTableDeCorrespondanceUtilised<T>(T champOwner, List<ChampBase> champs, bool isTraductionSQLPossible, IReadOnlyTableCorrespondanceOwner projet) where T:IGestionnaireChamp, IFiltreOwner
    {
        // The set makes a table that is used in several places appear only once.
        var retours =  new HashSet<TableCorrespondance>();
        // The same identifier generator is passed to both the WHERE and HAVING generation calls.
        var containerGenerateurIdentifiantChamp = new ContainerGenerateurIdentifiantChamp(champOwner);

        // Only Champ instances get formulas generated here; other IFormuleBI fields are read below
        // only if their FormuleTelbeZa is already set.
        foreach (var champ in champs.OfType<Champ>())
        {
            ExecutionHelper.GenererFormulesChampsCalculed(champ, false, true, false, projet, isTraductionSQLPossible, EnumTypeExecution.ETL);
        }

        var filtreGroupeWhere = champOwner.FiltreWhere;
        ExecutionHelper.GenererFormuleFiltreGroupe(filtreGroupeWhere, containerGenerateurIdentifiantChamp, champOwner, projet, isAutoriseCalculSQL: true, isTraductionSQLPossible, EnumTypeExecution.ETL);

        ExecutionHelper.GenererFormuleFiltreGroupe(champOwner.FiltreHaving, containerGenerateurIdentifiantChamp, champOwner, projet, isAutoriseCalculSQL: true, isTraductionSQLPossible, EnumTypeExecution.ETL);

        // These queries are lazy and run when AddRangeIfNotContains enumerates them; fields or
        // filters whose FormuleTelbeZa is null are skipped.
        var formuleInChamps = champs.OfType<IFormuleBI>().Where(a=>a.FormuleTelbeZa != null).SelectMany(static a => a.FormuleTelbeZa.EnumererToutesFormules());
        var formuleInFilter =  filtreGroupeWhere.Enumerer().OfType<IFiltreExecution>().Where(a=>a.FormuleTelbeZa != null).SelectMany(static a => a.FormuleTelbeZa.EnumererToutesFormules());
        var formuleInFilterHaving =  champOwner.FiltreHaving.Enumerer().OfType<IFiltreExecution>().Where(a=>a.FormuleTelbeZa != null).SelectMany(static a => a.FormuleTelbeZa.EnumererToutesFormules());
        // Only FormuleCorrespondance nodes contribute a table.
        retours.AddRangeIfNotContains(formuleInChamps.OfType<FormuleCorrespondance>().Select(a=>a.TableCorrespondance));
        retours.AddRangeIfNotContains(formuleInFilter.OfType<FormuleCorrespondance>().Select(a=>a.TableCorrespondance));
        retours.AddRangeIfNotContains(formuleInFilterHaving.OfType<FormuleCorrespondance>().Select(a=>a.TableCorrespondance));
        return retours;

    }
}
