/*
 * Gives the alert targets (EnumAlerteAppliqueA values) an alert may take for a given EnumFonction,
 * as a lazily built sequence whose body runs again on each enumeration.
 */
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.MessageEngine;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// ViewModel d'une Alerte
    /// </summary>
    public partial class AlerteVM : ProprieteSelectedBase, ISelectionAnnulable
    {
        #region Methodes protegees

        /// <summary>
        /// PluginAppliqueA possible pour les Alertes
        /// en fonction de la fonction indiquee
        /// </summary>
        protected IEnumerable<EnumAlerteAppliqueA> GetPluginAppliqueAPossible(MyBuilder.Engine.MyEnum.EnumFonction fonction)
        {
            // Each branch yields a fixed list in a fixed order, and the body reads no instance
            // state, so the same fonction always gives the same sequence.
            switch (fonction)
            {
                // Expert gets the widest list: the three values of the default branch plus
                // ExDashboard, four in all.
                case MyBuilder.Engine.MyEnum.EnumFonction.Expert:
                    yield return EnumAlerteAppliqueA.Indefini;
                    yield return EnumAlerteAppliqueA.ExMonoReport;
                    yield return EnumAlerteAppliqueA.ExMultiReport;
                    yield return EnumAlerteAppliqueA.ExDashboard;
                    break;
                // Builder gets the single value ExDashboard, so Indefini is not offered here.
                case MyBuilder.Engine.MyEnum.EnumFonction.Builder:
                    yield return EnumAlerteAppliqueA.ExDashboard;
                    break;
                // An Indefini fonction yields only BiProFormule, a value no other branch returns.
                case MyBuilder.Engine.MyEnum.EnumFonction.Indefini:
                    yield return EnumAlerteAppliqueA.BiProFormule;
                    break;
                // Any other fonction value lands here and gets Indefini, ExMonoReport and
                // ExMultiReport, which is the Expert list without ExDashboard.
                default:
                    yield return EnumAlerteAppliqueA.Indefini;
                    yield return EnumAlerteAppliqueA.ExMonoReport;
                    yield return EnumAlerteAppliqueA.ExMultiReport;
                    break;
            }


        }

        #endregion

    }
}
