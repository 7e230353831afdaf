/*
 * Titled container for map results; its list starts empty and is filled through ResultMapData.
 */
using System.Collections.Generic;

namespace VelmeRex.Engine.Result;

public sealed class ResultMap
{
    readonly List<ResultMapData> _resultMapData;
    readonly string _titre;

    public ResultMap(string titre)
    {
        _resultMapData = new List<ResultMapData>();
        _titre = titre;
    }

    public List<ResultMapData> ResultMapData => _resultMapData;
    public string Titre => _titre;
}
