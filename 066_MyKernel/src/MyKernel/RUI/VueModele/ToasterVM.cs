 /*
  * Holds the title, text and open state of one toast, and raises change notification for each
  * property. A toast is used in one of two ways. With a manager, the three-argument
  * AfficherMessagePopup fills the text and links the manager but leaves the toast closed until the
  * manager opens it. Without a manager, the two-argument overload fills the text and opens the
  * toast at once. Setting IsPopupOuverte to false on a managed toast makes the manager dequeue it
  * and schedule the next one.
  */
 using GalroVik.RUI.VueModele;
 
 using MyCore.FW.Helper;
 
 
 namespace MyKernel.RUI.VueModele
 {
     public sealed class ToasterVM : VueModeleBase
     {
         #region Constructeur
 
         public ToasterVM() : base() { }
 
         #endregion Constructeur
 
         #region Fields
 
         private bool    isPopupOuverte;
         /// <summary>
         /// These property-name strings are filled once in the static constructor and passed to
         /// OnPropertyChanged.
         /// </summary>
         private static readonly string s_nomPropertyIsPopupOuverte;
 
         private string titrePopup;
         private static readonly string s_nomPropertyTitrePopup;
 
         private string contenuPopup;
         private static readonly string s_nomPropertyContenuPopup;
 
         #endregion Fields
 
         #region Propriétées
 
         /// <summary>
         /// Stays null for toasts opened through the two-argument AfficherMessagePopup, so closing
         /// them never touches a queue.
         /// </summary>
         private ToasterManagerVM? manager;
 
         public bool IsPopupOuverte
         {
             get
             {
                 return isPopupOuverte;
             }
             set
             {
                 isPopupOuverte = value;
                 // Every assignment of false calls DequeueToaster, not only a change from true to
                 // false, and each call removes the current queue head.
                 if (!isPopupOuverte && Manager is not null)
                 {
                     Manager!.DequeueToaster();
                 }
                 // Raised after the dequeue, so the manager has already scheduled the next toast
                 // when the view reacts.
                 OnPropertyChanged(s_nomPropertyIsPopupOuverte);
             }
         }
 
         public string TitrePopup
         {
             get
             {
                 return titrePopup;
             }
             private set
             {
                 titrePopup = value;
                 OnPropertyChanged(s_nomPropertyTitrePopup);
             }
         }
 
         public string ContenuPopup
         {
             get
             {
                 return contenuPopup;
             }
             private set
             {
                 contenuPopup = value;
                 OnPropertyChanged(s_nomPropertyContenuPopup);
             }
         }
 
         static ToasterVM()
         {
             s_nomPropertyIsPopupOuverte = ReflexionHelper<ToasterVM>.GetNomMembreAvecAjout(toast => toast.IsPopupOuverte);
             s_nomPropertyTitrePopup     = ReflexionHelper<ToasterVM>.GetNomMembreAvecAjout(toast => toast.TitrePopup);
             s_nomPropertyContenuPopup   = ReflexionHelper<ToasterVM>.GetNomMembreAvecAjout(toast => toast.ContenuPopup);
         }
 
         #endregion
 
         #region Methods
 
         public void AfficherMessagePopup(string titre, string contenu, ToasterManagerVM manager)
         {
             TitrePopup      = titre;
             ContenuPopup    = contenu;
 
             // The toast is not opened here. ToasterManagerVM opens it when it reaches the head of
             // the queue.
             Manager = manager;
         }
 
         public void AfficherMessagePopup(string titre, string contenu)
         {
             TitrePopup      = titre;
             ContenuPopup    = contenu;
             // The toast opens immediately. On a fresh toast Manager is null, so closing it later
             // only changes the flag.
             IsPopupOuverte  = true;
         }
 
         private ToasterManagerVM? Manager
         {
             get
             {
                 return manager;
             }
 
             set
             {
                 manager = value;
             }
         }
 
         #endregion Methods
     }
 }
