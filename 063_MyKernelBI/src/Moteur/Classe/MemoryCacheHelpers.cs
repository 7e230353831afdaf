using System;
using System.Collections.Generic;
using GalroVik.FW.Classe;
using MyException.FW.Classe;

namespace MyKernel.BI.Moteur.Classe;

public sealed partial class MemoryCacheDonneesTableHelper
{
    /// <summary>
    /// La table de la clé si le cache la tient ; sinon la table lue (toutes ses lignes : la clé ne garde pas de
    /// nombre de lignes), gardée dans le cache, s'il est actif, sous sa forme liste.
    /// </summary>
    private RetourAvecErreur<IDonneesTable> GetDonnees(bool @try, Func<bool, int, RetourAvecErreur<DonneesTableEnumerable>> getDonnees, CleMemoryCacheDonneesTable cle)
    {
        if (TryGetValue(cle, out DonneesTableList enCache))
            return RetourAvecErreurHelper.Create<IDonneesTable>(enCache);

        RetourAvecErreur<DonneesTableEnumerable> lu = getDonnees(@try, -1);
        if (!lu.IsOperationReussie)
            return lu.ToRetour<IDonneesTable>();
        if (!_IsActif)
            return RetourAvecErreurHelper.Create<IDonneesTable>(lu.Retour);

        DonneesTableList liste = lu.Retour.ToDonneesTableList();
        Ajouter(cle, liste);
        return RetourAvecErreurHelper.Create<IDonneesTable>(liste);
    }
}

public sealed partial class MemoryCacheListListObjectHelper
{
    /// <summary>
    /// Les lignes de la clé si le cache les tient ; sinon celles lues, gardées dans le cache (s'il est actif).
    /// </summary>
    private RetourAvecErreur<(List<List<object>>, List<InfoEntete>)> GetDonnees(bool @try, Func<bool, bool, bool, RetourAvecErreur<(List<List<object>>, List<InfoEntete>)>> getDonnees, CleMemoryCacheListListObject cle)
    {
        if (TryGetValue(cle, out var enCache))
            return RetourAvecErreurHelper.Create(enCache);

        RetourAvecErreur<(List<List<object>>, List<InfoEntete>)> lu = getDonnees(@try, cle.IsLimiteTaille, false);
        if (lu.IsOperationReussie)
            Ajouter(cle, lu.Retour);
        return lu;
    }
}
