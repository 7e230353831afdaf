/*
 * Adds what a consolidation query needs on top of the SQL preparation: the DW table to consolidate
 * and the WHERE and HAVING filter groups. These are set once by the internal constructor and are
 * only read afterwards.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.Moteur.Classe;

public sealed class PreparationMoteurSQLConso : PreparationMoteurSQL
{
    readonly TableDW _TableDWpourConso;
    readonly IFiltreGroupeExecution _FiltreWhere;
    readonly IFiltreGroupeExecution _FiltreHaving;

    internal PreparationMoteurSQLConso(bool isMasquerValeurBlob, TableDW tableDWpourConso, IFiltreGroupeExecution filtreWhere, IFiltreGroupeExecution filtreHaving) :
        base(isMasquerValeurBlob)
    {
        _TableDWpourConso = tableDWpourConso;
        _FiltreWhere = filtreWhere;
        _FiltreHaving = filtreHaving;
    }

    public TableDW TableDWpourConso => _TableDWpourConso;
    public IFiltreGroupeExecution FiltreWhere => _FiltreWhere;
    public IFiltreGroupeExecution FiltreHaving => _FiltreHaving;
}
