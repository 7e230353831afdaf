/*
 * Selects, among the model's Sources, the complement fields that are not integrity-model fields.
 */
using System.Collections;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Collections;
using MyBuilder.BI.BI.Exceptions;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.States.MyStates;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.Composant;
using MyBuilder.RUI.VueModele.ReglesMAJComplement;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client;
using MyKernel.RUI.Helper;
using MyKernel.RUI.States.MyStates;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Chargeurs;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

/// <inheritdoc />
public sealed partial class ComplementModeleVM : VueModeleBase<ComplementModele>
{
    #region Methodes
    /// <summary>
    /// Yields null, not an empty sequence, when Sources is null, so callers must check. Otherwise
    /// the Where filter is deferred and re-evaluates Sources on each enumeration.
    /// </summary>
    private IEnumerable<IChampBaseComplementVM> JustComplement
     => Sources?.Where(c => c is ChampComplementVM && c.IsNotIntegrityModel);
    #endregion
}
