 /*
  * A concrete sort data context that adds nothing to TriBaseDC: it passes the sort properties
  * through and inherits Actualiser's conversion of records to values.
  */
 using MyKernel.BI.Execution.Classe;
 
 using GalroVik.RUI.VueModele.Interface;
 
 using MyCore.FW.Helper;
 
 using System.Windows;
 
 namespace MyKernel.RUI.VueModele
 {
     public sealed class TriAphaNumeriqueDC
         : TriBaseDC
     {
         #region Constructeur
 
         public TriAphaNumeriqueDC(IProprieteTriDC proprietes)
             : base(proprietes)
         { }
 
         #endregion Constructeur
     }
 }
