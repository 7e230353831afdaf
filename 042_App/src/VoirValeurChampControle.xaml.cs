/*
 * View model for listing a field's values, built on VoirValeurChampVM. It adds a direction flag, a
 * start position and a selection length, and each raises a change notification when set. The
 * loaded values are exposed as a text collection, which InternalRemplirListe replaces whenever the
 * base class hands over a new batch of records. The OK and cancel commands are built on first use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

#region Classe

internal sealed class ChampValueSelectionVM : VoirValeurChampVM
{
   private bool _IsVersLaGauche;
   /// <summary>
   /// The member name is resolved once from the lambda and kept in a static field, so each setter
   /// raises PropertyChanged without repeating the lookup.
   /// </summary>
   private readonly static string NomMembre_IsVersLaGauche = ReflexionHelper<ChampValueSelectionVM>.GetNomMembreAvecAjout(c => c.IsVersLaGauche);

   private int _PositionDebut;
   private readonly static string NomMembre_PositionDebut = ReflexionHelper<ChampValueSelectionVM>.GetNomMembreAvecAjout(c => c.PositionDebut);

   private int _TailleSelection;
   private readonly static string NomMembre_TailleSelection = ReflexionHelper<ChampValueSelectionVM>.GetNomMembreAvecAjout(c => c.TailleSelection);

   private MyObservableValeurTexteCollection _ListeValeurs;

   private readonly static string NomMembre_ListeValeurs = ReflexionHelper<ChampValueSelectionVM>.GetNomMembreAvecAjout(c => c.ListeValeurs);
   //*******************************************************************
   internal ChampValueSelectionVM(SourceProjetClient sourceProjetClient, Modele modele, BaseDeDonnee baseDeDonnee, Champ champ,
                                  WorkerManager workerManager, GestionnaireFichierSource gestionnaireFichierSource)
      : base(sourceProjetClient, modele, baseDeDonnee, champ, workerManager, null, gestionnaireFichierSource, EnumTypeExecution.Light, 1000, false)
   {
      // The defaults are set through the properties rather than the fields, so each one raises a
      // change notification.
      ValeurRecherche = "-1";
      IsLoading = false;
      IsVersLaGauche = true;
      PositionDebut = 1;
      TailleSelection = 1;
   }

   //*******************************************************************
   public bool IsVersLaGauche
   {
      get { return _IsVersLaGauche; }
      set
      {
         // The setters raise a notification on every assignment, even when the value is unchanged.
         _IsVersLaGauche = value;
         OnPropertyChanged(NomMembre_IsVersLaGauche);
      }
   }

   //*******************************************************************
   public int PositionDebut
   {
      get { return _PositionDebut; }
      set
      {
         _PositionDebut = value;
         OnPropertyChanged(NomMembre_PositionDebut);
      }
   }

   //*******************************************************************
   public int TailleSelection
   {
      get { return _TailleSelection; }
      set
      {
         _TailleSelection = value;
         OnPropertyChanged(NomMembre_TailleSelection);
      }
   }

   //*******************************************************************
   public MyObservableValeurTexteCollection ListeValeurs
   {
      get { return _ListeValeurs; }
      // The setter is private, and only InternalRemplirListe sets the list. It replaces the whole
      // collection, so bindings see a new object.
      private set
      {
         _ListeValeurs = value;
         OnPropertyChanged(NomMembre_ListeValeurs);
      }
   }

   #region Command

   //*******************************************************************
   private ICommand _OkCommand;
   public ICommand OkCommand
   {
      get
      {
         // The command is created on the first read, and the same instance is returned afterwards.
         return _OkCommand ?? (_OkCommand = new DelegateCommand(
                                               () =>
                                               {
                                               }));
      }
   }

   //*******************************************************************
   private ICommand _AnnulerCommand;
   public ICommand AnnulerCommand
   {
      get
      {
         return _AnnulerCommand ?? (_AnnulerCommand = new DelegateCommand(
                                                         () =>
                                                         {
                                                         }));
      }
   }

   #endregion

   //*******************************************************************
   protected override void InternalRemplirListe(List<Enregistrement> valeurs)
   {
      // Only the first value of each record is shown. Each one is turned into text by
      // ToSecureString, which is given the translated rs_Vide text.
      ListeValeurs = new MyObservableValeurTexteCollection(valeurs.Select(v => v[0].ToSecureString(Traduction.rs_Vide)).ToList(), null, true);
   }
}

#endregion
