/*
 * Wraps a ReportCenter as a selectable entry in a report tree. The entry owns a child collection
 * of linked sub-reports, which starts empty and is always exposed as the same instance. Its
 * display name is built from the report type's label plus the report's name, or, when the name is
 * empty, its title. The type is recomputed from the ReportCenter on each read.
 */
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyBuilder.RUI.Converters;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Menu;
using System.Linq.Expressions;
using VelmeRex.BI.Classe;
using System.Windows;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Fenetres.Actions;
using GalroVik.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Menu.Repertoire;
using MyKernel.RUI.VueModele.Menu.Repertoire.Base;
using MyBuilder.RUI.VueModele.Engine;
using MyKernel.RUI.VueModele.Page;
using Newtonsoft.Json;
using MyKernel.BI.Bi;
using MyBuilder.Engine.Engine;
using GalroVik.FW.Extension.Classe;

namespace MyPage.RUI.Vue.Fenetres;

public class LinkedReportVM : SelectedEnabledBaseVM
{
   private readonly ReportCenter _reportCenter;
   private readonly MyObservableCollectionSimple<LinkedReportVM> _linkedReportsVM;

   /// <summary>
   /// The base receives null; the report itself is held only in _reportCenter.
   /// </summary>
   internal LinkedReportVM(ReportCenter reportCenter) : base(null)
   {
      _reportCenter = reportCenter;
      _linkedReportsVM = new MyObservableCollectionSimple<LinkedReportVM>();
   }

   internal ReportCenter GetReportCenter()
   {
      return _reportCenter;
   }

   internal IDossierPublied NomReportModele => _reportCenter.DossierPublied;

   /// <summary>
   /// Always returns the collection created in the constructor, so bindings stay attached to one
   /// instance.
   /// </summary>
   public MyKernel.RUI.VueModele.MyObservableCollectionSimple<LinkedReportVM> LinkedSousReports => _linkedReportsVM;

   public string NomReport
   {
      get
      {
         // With type label "Dashboard" and name "Ventes" the result is "Dashboard - Ventes - ".
         // With neither a name nor a title, it is just "Dashboard". The trailing separator is
         // kept.
         string nomAntsiDashboardSansTraiet = TypeReportVMHelper.GetLibelle(SuperTypeReportValues.GetTypeReportVM(GetReportCenter()));

         if (!string.IsNullOrEmpty(GetReportCenter().Nom))
         {
           nomAntsiDashboardSansTraiet += " - " + GetReportCenter().Nom + " - ";
         }
         else if (GetReportCenter().HasTitre())
         {
            nomAntsiDashboardSansTraiet += " - " + GetReportCenter().ProprieteGenerale.TitreReport.TexteOrigine + " - ";
         }

         return nomAntsiDashboardSansTraiet;
      }
   }

   /// <summary>
   /// Uses the same helper as NomReport, so the label and the pictogram type agree.
   /// </summary>
   public EnumTypeReportVM TypeReport => SuperTypeReportValues.GetTypeReportVM(GetReportCenter());
}
