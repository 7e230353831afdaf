/*
 * Wraps a project connection item in an importable-group view model and exposes whether that
 * connection is a datawarehouse.
 */
using System.Windows.Controls;
using MyAdministrator.RUI.KERNEL.VueModele.Serveur;
using MyAdministrator.RUI.Vue;
using MyAdministrator.RUI.Vue.Serveur;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Styles;
using MyKernel.BI.Authentification;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.MyEnum;
using MyKernel.RUI.Helper;
using MyKernel.RUI.KERNEL.VueModele.Serveur;
using MyKernel.RUI.Menu;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo.Serveur;
using MyKernel.RUI.VueModele.Serveur;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using MyAdministrator.RUI.VueModele;
using GalroVik.RUI.VueModele;
using MyAdministrator.RUI.VueModele.Serveur;
using MyKernel.BI.PlatformInvoke;
using MyTranslation.FW.Message;
using MyKernel.BI.Helper;
using MyIdentity.BI.DTO;
using MyTranslation.FW;
using MyData.BI.Classe;

#region VM

internal sealed class DatawarehouseConnexionVM : ImportableGroupeProjetVM
{
    internal DatawarehouseConnexionVM(ProjetData projetData, ItemProjetBase objetBinded)
        : base(projetData, objetBinded)
    {
    }

    public bool IsDatawarehouse
    {
        // The cast assumes ObjetBinded is a ConnexionBase. Any other item type makes this getter
        // throw InvalidCastException, and a null item throws NullReferenceException.
        get { return ((ConnexionBase)ObjetBinded).IsDatawarehouse; }
    }
}

#endregion
