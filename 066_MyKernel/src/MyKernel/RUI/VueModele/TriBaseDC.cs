 /*
  * Base data context for the sort editors. It keeps the sort properties given at construction and
  * turns records into editable value view models that all share the properties' selector.
  */
 using MyKernel.BI.Execution.Classe;
 
 using GalroVik.RUI.VueModele;
 using GalroVik.RUI.VueModele.Interface;
 
 using MyCore.FW.Helper;
 
 using System.Collections.Generic;
 using System.Linq;
 using System.Windows;
 
 namespace MyKernel.RUI.VueModele
 {
     public abstract class TriBaseDC
         : VueModeleBase
     {
         #region Fields
 
         private readonly IProprieteTriDC proprietes;
 
         #endregion Fields
 
         #region Propriétées
 
         public IProprieteTriDC Proprietes
         {
             get
             {
                 return proprietes;
             }
         }
 
         #endregion Propriétées
 
         #region Constructeur
 
         protected TriBaseDC(IProprieteTriDC proprietes)
             : base()
         {
             this.proprietes = proprietes;
         }
 
         #endregion Constructeur
 
         #region Méthodes
 
         /// <summary>
         /// Builds one view model per record from its first column, e[0], converted with
         /// ToSecureString with string.Empty passed in. The query is lazy, so each enumeration
         /// creates new view model instances.
         /// </summary>
         public IEnumerable<ValeurTexteModifiableVM> Actualiser(IEnumerable<Enregistrement> enregistrements)
         {
             return
                 enregistrements
                 .Select(e => new ValeurTexteModifiableVM(e[0].ToSecureString(string.Empty), Proprietes.SelecteurValeur));
         }
 
         #endregion Méthodes
     }
 }
