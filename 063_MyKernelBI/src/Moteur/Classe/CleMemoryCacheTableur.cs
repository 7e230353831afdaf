/*
 * Cache key holding a source name and a size-limit flag; under default struct equality, keys
 * differ when either value differs.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Moteur.Classe;

public readonly struct CleMemoryCacheTableur : ICle
{
    readonly string _nomSource;
    readonly bool _isLimiteTaille;
    
    public CleMemoryCacheTableur(string nomSource, bool isLimiteTaille)
    {
        _nomSource = nomSource;
        _isLimiteTaille = isLimiteTaille;
    }

    public string NomSource => _nomSource;

    public bool IsLimiteTaille => _isLimiteTaille;
}
