/*
 * Titled container whose result list starts empty and is filled by callers through ResultChart;
 * readonly only stops the list itself being replaced.
 */
using System.Collections.Generic;

namespace VelmeRex.Engine.Result;

public sealed class ResultEngine
{
    readonly List<ResultEngineData> _resultChart;
    readonly string _titre;

    public ResultEngine(string titre)
    {
        _resultChart = new List<ResultEngineData>();
        _titre = titre;
    }

    public List<ResultEngineData> ResultChart => _resultChart;
    public string Titre => _titre;
}
