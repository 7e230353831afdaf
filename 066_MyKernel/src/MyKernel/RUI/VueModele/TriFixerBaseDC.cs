 /*
  * Adds to TriBaseDC a bindable IsAfficherSansValeur flag. Its property name is resolved once in
  * the static constructor, and every set raises change notification.
  */
 using MyKernel.BI.Execution.Classe;
 
 using GalroVik.RUI.VueModele;
 using GalroVik.RUI.VueModele.Interface;
 
 using MyCore.FW.Helper;
 
 using System.Windows;
 
 namespace MyKernel.RUI.VueModele
 {
     public abstract class TriFixerBaseDC
         : TriBaseDC
     {
         #region Fields
 
         private bool isAfficherSansValeur;
         private static readonly string s_nomPropertyIsAfficherSansValeur;
 
         #endregion Fields
 
         #region Propriétées
 
         public bool IsAfficherSansValeur
         {
             get
             {
                 return isAfficherSansValeur;
             }
 
             // Notification is raised on every assignment, even when the new value equals the old
             // one.
             set
             {
                 isAfficherSansValeur = value;
                 OnPropertyChanged(s_nomPropertyIsAfficherSansValeur);
             }
         }
 
         #endregion Propriétées
 
         #region Constructeur
 
         protected TriFixerBaseDC(IProprieteTriDC proprietes)
             : base(proprietes)
         { }
 
         static TriFixerBaseDC()
         {
             // The static constructor runs before any instance exists, so the name is ready for
             // the first set, including the one made in TriPersonnaliseDC's constructor.
             s_nomPropertyIsAfficherSansValeur = ReflexionHelper<TriFixerBaseDC>.GetNomMembreAvecAjout(vm => vm.IsAfficherSansValeur);
         }
 
         #endregion Constructeur
     }
 }
