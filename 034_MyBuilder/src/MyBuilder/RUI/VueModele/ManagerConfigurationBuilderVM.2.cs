using MyBuilder.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RPC.Client;
using System.Windows;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Sealed and empty, so every member and behaviour of this page comes from
    /// ManagerConfigurationBuilderPageVM. Being sealed, no further subclass can change that page
    /// behaviour; any change has to be made in the base class or by adding members here.
    /// </summary>
    public sealed class ManagerConfigurationBuilderVM : ManagerConfigurationBuilderPageVM
    {

    }
}
