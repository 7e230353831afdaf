/*
 * Pairs a header label with a flag, readable only inside this assembly; lists of it travel with
 * row data in the row-list cache.
 */
namespace MyKernel.BI.Moteur.Classe;

public readonly struct InfoEntete
{
    readonly string _nomEntete;
    readonly bool _isChampEnteteEnteteUnique;

    internal InfoEntete(string nomEntete, bool isChampEnteteEnteteUnique)
    {
        _nomEntete = nomEntete;
        _isChampEnteteEnteteUnique = isChampEnteteEnteteUnique;
    }

    internal string GetLibelleEntete() => this._nomEntete;

    internal bool IsEntete() => this._isChampEnteteEnteteUnique;
}
