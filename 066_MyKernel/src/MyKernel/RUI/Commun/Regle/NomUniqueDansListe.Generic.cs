/*
 * Rule that fails when another item in a list carries the watched item's name. The list is fetched
 * anew through the getter at each check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Commun.Regle;

public sealed class NomUniqueDansListe<T> : RegleBase where T : class, INom
{
    #region Fields

    private readonly Func<IEnumerable<T>> listGetter;
    private readonly T nommableVM;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public NomUniqueDansListe(T nommableVM, Func<IEnumerable<T>> getListe)
    {
        this.nommableVM = nommableVM;
        listGetter = getListe;
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void InternalVerifier()
    {
        // The item is excluded by reference, so it may sit in the list without counting against
        // itself. A single other match already fails the rule.
        var countSameName = listGetter().Where(e => e != nommableVM).CountByNom(nommableVM.Nom);
        if (countSameName >= 1)
        {
            Description = Traduction.rs_NomDoiventEtreUniques;
            IsRespected = false;
            return;
        }

        Description = string.Empty;
        IsRespected = true;
    }

    #endregion
}
