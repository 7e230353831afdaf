/*
 * Pairs a list of field descriptions with a list of records. Both lists are kept by reference, so
 * later changes through either list show here.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using System.Collections.Generic;

namespace VelmeRex.Engine.Result;

public sealed class ResultEngineData
{
    readonly List<ChampReport> _champs;
    readonly List<Enregistrement> _enregistrements;

    public ResultEngineData(List<ChampReport> champs, List<Enregistrement> enregistrements)
    {
        _champs = champs;
        _enregistrements = enregistrements;
    }

    public List<ChampReport> Champs => _champs;
    public List<Enregistrement> Enregistrements => _enregistrements;
}
