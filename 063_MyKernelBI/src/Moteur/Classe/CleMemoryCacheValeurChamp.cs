/*
 * Cache key made of a single field identifier; keys with the same identifier compare equal as
 * structs.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Helper;

namespace MyKernel.BI.Moteur.Classe;

public readonly struct CleMemoryCacheValeurChamp : ICle
{
    readonly string _champId;

    public CleMemoryCacheValeurChamp(string champId)
    {
        _champId = champId;
    }

    public string ChampId => _champId;
}
