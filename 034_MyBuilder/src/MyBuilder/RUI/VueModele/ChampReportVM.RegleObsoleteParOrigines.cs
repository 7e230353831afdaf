/*
 * Builds the obsolete-field rule of a report field on first read and caches it. The rule is a
 * RegleChampUtiliseParAutreOrigine wrapping the obsolete rules of every origin field.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Collections;
using MyBuilder.BI.BI.Helper;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Composant;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.ReglesMAJReport;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.States.MyStates;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.States.MyStates;

namespace MyBuilder.RUI.VueModele;

/// <inheritdoc cref="ChampReport" />
[System.Diagnostics.DebuggerDisplay("Nom = {Nom}")]
public sealed partial class ChampReportVM : SelectedBaseVM<ChampReport>, IProprieteChampCalculedVM<ChampReport>, IChampReportSource
{
    #region Methodes
    #region Règles

    /// <summary>
    /// règle d'obsolescence d'un champ
    /// </summary>
    private RegleBase _RegleChampObsolete;

    /// <inheritdoc />
    public RegleBase RegleChampObsolete
    {
        get
        {
            if (_RegleChampObsolete is null)
            {
                // Local iterator, so GetChampOrigines runs only when the rule enumerates this
                // sequence. Origins are re-read on each enumeration rather than fixed when the
                // rule is created.
                IEnumerable<RegleBase> RegleChampObsoleteAvecUneOrginerSpecifique()
                {
                    foreach (var co in GetChampOrigines())
                        yield return co.RegleChampObsolete;
                }

                // Built once; later reads return the same instance until the setter replaces it.
                _RegleChampObsolete = new RegleChampUtiliseParAutreOrigine(this, RegleChampObsoleteAvecUneOrginerSpecifique());

            }
            return _RegleChampObsolete;
        }
        // Assigning null makes the next read build a fresh rule; any other value replaces the
        // cached one as is.
        set
        {
            _RegleChampObsolete = value;
        }
    }
    #endregion
    #endregion
}
