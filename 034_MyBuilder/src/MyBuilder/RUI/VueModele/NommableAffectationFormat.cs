/*
 * Names an EnumAffectationFormat value through a translation function and a selector; all
 * behaviour comes from NommableValeurTraduisibleVM.
 */
using MyBuilder.BI.BI.MyEnum;
using System;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    public sealed class NommableAffectationFormat:NommableValeurTraduisibleVM<EnumAffectationFormat>
    {
        internal NommableAffectationFormat( EnumAffectationFormat enumAbstrait,
            Func<EnumAffectationFormat, string> traduire,  ISelecteur selecteur ) 
            : base(enumAbstrait, traduire, selecteur)
        {
        }
    }
}
