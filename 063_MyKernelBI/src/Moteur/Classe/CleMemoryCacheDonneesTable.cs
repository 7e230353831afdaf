/*
 * Cache key for table data that pairs a source name with the size-limit flag, so limited and
 * unlimited loads of one source get different keys.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Moteur.Classe;

public readonly struct CleMemoryCacheDonneesTable : ICle
{
    readonly string _nomSource;
    readonly bool _isLimiteTaille;
    
    public CleMemoryCacheDonneesTable(string nomSource, bool isLimiteTaille)
    {
        _nomSource = nomSource;
        _isLimiteTaille = isLimiteTaille;
    }

    public string NomSource => _nomSource;

    public bool IsLimiteTaille => _isLimiteTaille;
}
