/*
 * Rule that fails when the current name is found in a list of strings. Both the name and the list
 * are read through getters at each check, and the failure message comes from an optional getter.
 */
using System;
using System.Collections.Generic;
using MyKernel.BI.BI.Helper;
using MyTranslation.FW;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Commun.Regle;

/// <summary>
///     Verifie que le nom d'une variable est unique dans une liste de variable.
/// </summary>
public sealed class NomUniqueDansListeVariable : RegleBase
{
    #region Fields

    private readonly Func<IEnumerable<string>> _getListe;
    private readonly Func<string> _getMessage;

    private readonly Func<string> _getNom;

    #endregion

    #region Constructors

    public NomUniqueDansListeVariable(Func<string> nom, Func<IEnumerable<string>> liste,
        Func<string> message = null)
    {
        _getNom = nom;
        _getListe = liste;
        // Without a message getter, the rule falls back to the standard uniqueness message.
        _getMessage = message ?? (() => Traduction.rs_NomDoiventEtreUniques);
    }

    #endregion

    #region Methods

    protected override void InternalVerifier()
    {
        // The identity selector means the list items are the names themselves. Nothing is excluded
        // here, so if the list holds the checked name itself, the rule fails.
        if (_getListe().HasByNom(_getNom(), toTest => toTest))
        {
            Description = _getMessage();
            IsRespected = false;
            return;
        }

        Description = string.Empty;
        IsRespected = true;
    }

    #endregion
}
