/*
 * Declares the concrete, sealed view-model for the configuration-builder manager page. It declares
 * no members of its own, so all of its construction, state and behavior come from
 * ManagerConfigurationBuilderPageVM, and it can be passed anywhere that base type is expected.
 */
using BI.Navigation.Page;
using BI.Reseau;
using MyBuilder.BI.Application.ConfigurationBase;
using MyBuilder.BI.Application.Configurations;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.Maturite;
using MyBuilder.RUI.VueModele.Element;
using MyBuilder.RUI.VueModele.Page;
using MyKernel.BI.BI.Interface.Applying.Core;
using MyKernel.BI.BI.Sources;
using MyKernel.RUI.VueModele.Element;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Page;
using MyTranslation;
using AutorisationLicence.RPC.Client;
using GalroVik.FW.Element;
using GalroVik.FW.Navigation;
using GalroVik.FW.Navigation.Page.SauvegardeSousPage;
using GalroVik.FW.Platforms;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Page;
using MyKernel.RPC.Client;
using MyKernel.BI.BI.Interface.Applying.Report;
using System.Windows;
using MyKernel.BI.BI.Interface.Applying.Widget;
using GalroVik.RUI.VueModele.Element;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Sealed, so no further subclass can alter the inherited behavior; any change in behavior has
    /// to be made in the base class.
    /// </summary>
    public sealed class ManagerConfigurationBuilderVM : ManagerConfigurationBuilderPageVM
    {

    }
}
