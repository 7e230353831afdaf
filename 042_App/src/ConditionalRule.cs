/*
 * A rule that, each time it is checked, reads the returned extension and the name through
 * delegates and hands them to VerifierNomFichierValide.
 */
using GalroVik.RUI.Properties;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using System;

internal sealed partial class ConditionalRule : RegleBase
{
    #region Variable
    private readonly Func<string> _extensionRetourne;
    private readonly Func<string> _nom;
    private readonly Func<int> _longeurMaxFichier;
    private readonly Func<bool> _isChemin;
    #endregion

    #region Constructor
    internal ConditionalRule(Func<string> extensionRetourne, Func<string> nom, Func<int> longeurMaxFichier, Func<bool> isChemin)
    {
        _extensionRetourne = extensionRetourne;
        _isChemin = isChemin;
        _nom = nom;
        _longeurMaxFichier = longeurMaxFichier;
    }
    #endregion

    #region Method
    protected override void InternalVerifier()
    {
        // Each run starts as respected with no description, so a result left by an earlier check
        // does not remain.
        IsRespected = true;
        Description = string.Empty;

        VerifierNomFichierValide(_extensionRetourne.Invoke(), _nom.Invoke());
    }
    #endregion
}
