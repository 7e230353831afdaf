/*
 * Wraps one EnumTypeDiffusion value for a selectable list, passing the value, its text mapper and
 * the selector unchanged to the generic base view model.
 */
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using System;

namespace App.Search;

internal sealed class DiffusionTypeValueVM : NommableValeurTraduisibleVM<EnumTypeDiffusion>
{
    #region Constructeurs

    internal DiffusionTypeValueVM(EnumTypeDiffusion valeur, Func<EnumTypeDiffusion, string> mapper, ISelecteur selecteur) : base(valeur, mapper, selecteur)
    {
    }

    #endregion Constructeurs
}
