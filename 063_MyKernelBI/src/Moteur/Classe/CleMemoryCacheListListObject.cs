/*
 * Cache key for row lists with headers; its helper builds it on each call from the source name and
 * that call's size-limit flag.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Moteur.Classe;

public readonly struct CleMemoryCacheListListObject : ICle
{
    readonly string _nomSource;
    readonly bool _isLimiteTaille;
    
    public CleMemoryCacheListListObject(string nomSource, bool isLimiteTaille)
    {
        _nomSource = nomSource;
        _isLimiteTaille = isLimiteTaille;
    }

    public string NomSource => _nomSource;

    public bool IsLimiteTaille => _isLimiteTaille;
}
