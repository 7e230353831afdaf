/*
 * Holds the fields and records for one map entry, plus a grouping held as a ResultEngineData that
 * has its own fields and records. All three arguments are stored by reference without null checks.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using System.Collections.Generic;

namespace VelmeRex.Engine.Result;
public sealed class ResultMapData
{
    readonly List<ChampReport> _champs;
    readonly List<Enregistrement> _enregistrements;
    readonly ResultEngineData _regroupement;

    public ResultMapData(List<ChampReport> champs, List<Enregistrement> enregistrements, ResultEngineData regroupement)
    {
        _champs = champs;
        _enregistrements = enregistrements;
        _regroupement = regroupement;
    }

    public List<ChampReport> Champs => _champs;
    public List<Enregistrement> Enregistrements => _enregistrements;
    public ResultEngineData Regroupement => _regroupement;
}
