/*
 * Backs the properties panel of a join or virtual link in the model construction editor. It
 * exposes the join's colour, operator and join type, a field tree for each side, an SQL formula
 * for each side, the join's filters and a set of validation rules. Picking a field in a side's
 * tree writes "[alias].[field]" into that side's formula. Editing a formula reparses it, and when
 * the text reduces to one field, that field is selected in the tree. Two flags stop these handlers
 * from re-entering each other, and each change re-checks the formula, join validity, indexing and
 * field-type rules. Undo/redo actions are built from the current selections, either to create a
 * new join or to modify the bound one.
 */
using MyData.RUI.VueModele.Helper;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Regles;
using MyData.RUI.VueModele.Vue;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyKernel.RUI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;

namespace MyData.RUI.VueModele
{
   /// <summary>
   /// Data Context de la propriété de la jointure
   /// </summary>
   public sealed class ProprieteJointureDC : ProprieteVueModeleDCBase, IFiltreGestionOwnerLight, IJointureInformation
   {
      /// <summary>
      /// Le view model de la jointure
      /// </summary>
      private readonly JointureVM mJointureVM;
      /// <summary>
      /// The editor that owns the join: its tables fill both field trees, and its bound model
      /// supplies the formula context, project and regional formats.
      /// </summary>
      private readonly ConstructionModeleVM mConstructionModeleVM;
      private readonly bool mLienVirtuel;
      /// <summary>
      /// One selector shared by all operator items, so only one operator is selected at a time;
      /// GetOperateurSelecteur exposes it.
      /// </summary>
      private readonly SelecteurUnique<NommableValeurVM<EnumOperateur>> mSelecteurOperateurJointure;
      private readonly RegleFormuleJointureValide mRegleFormuleJointureValide;
      /// <summary>
      /// Selector for the first side's field tree; its SelectionChanged drives the first formula's
      /// text.
      /// </summary>
      private readonly SelecteurUnique<ISelectable> mSelecteurChampTable1;
      private readonly SelecteurUnique<ISelectable> mSelecteurChampTable2;
      /// <summary>
      /// True while a field-selection handler writes formula text, so the formula handlers return
      /// early instead of reparsing text they just got.
      /// </summary>
      private bool mProgrammaticalyChampSelection;
      /// <summary>
      /// True while a formula handler moves the tree selection to match the text, so the
      /// field-selection handlers return early instead of rewriting the formula.
      /// </summary>
      private bool mManualChampFormuleTextModification;
      private readonly FiltreGestionJointureDC mFiltreGestionJointureVM;
      private readonly RegleInformationJointureTypeChamp mRegleInformationJointureTypeChamp;
      private bool mIsNotVerrouilledHerited;
      /// <summary>
      /// The static g-prefixed strings hold property names resolved once in the static constructor
      /// and passed to OnPropertyChanged.
      /// </summary>
      private static readonly string gIsNotVerrouilledHerited;

      private bool mIsIndexJointureEditable;
      private static readonly string gIsIndexJointureEditable;

      private readonly SelecteurUnique<NommableValeurVM<EnumJointure>> mSelecteurTypeJointure;
      private readonly System.Collections.ObjectModel.ObservableCollection<NommableValeurVM<EnumJointure>> mTypesJointures;
      /// <summary>
      /// Colour palette view, grouped by category in the constructor; picking an entry updates
      /// CouleurColorPicker.
      /// </summary>
      private readonly ListCollectionView mCouleurFondControl;
      private Color mCouleurColorPicker;
      private static readonly string gCouleurColorPicker;
      private readonly MyObservableNommableValeurCollection<EnumOperateur> mOperateursJointures;
      private static readonly string gIsChamps1Actif;
      private static readonly string gIsChamps2Actif;
      private static readonly string gLibelleNombreFiltre;
      private bool mIsAfficherFiltres;
      private static readonly string gIsAfficherFiltres;
      private static readonly string gLibelleFiltres;
      private readonly RegleIndexationJointure mRegleIndexJointure;

      #region Constructeur

      /// <summary>
      /// The order of steps matters. Both selectors are subscribed before the trees are filled and
      /// the stored fields are selected. The formulas, rules and type-information rule are created
      /// later, which is why the selection handlers null-check them.
      /// </summary>
      internal ProprieteJointureDC(JointureVM jointure, ConstructionModeleVM parent, MyKernel.RUI.UndoRedo.UndoRedoManager undoManager, bool lienVirtuel, bool isVerrouille) : base(lienVirtuel, undoManager, true)
      {
         var lJointure = jointure.ObjetBinded;

         mJointureVM = jointure ;
         mConstructionModeleVM = parent ;
         // Editing is allowed only when neither the editor nor this join is locked.
         mIsNotVerrouilledHerited = !mConstructionModeleVM.IsVerrouilled && !isVerrouille;
         mLienVirtuel = jointure.IsLienVirtuel;

         // The index is editable only when both fields exist and belong to TableDW tables; a
         // missing field gives false.
         mIsIndexJointureEditable = mJointureVM.ObjetBinded.Champ1?.Owner is TableDW && mJointureVM.ObjetBinded.Champ2?.Owner is TableDW;

         var lSelecteurCouleur = new SelecteurUnique<NommableCouleurVM> ( string.Empty ) ;
         lSelecteurCouleur.SelectionChanged += CouleurFondControl_SelectionChanged ;
         // The palette items share one selector, so picking a colour raises a single
         // SelectionChanged for the whole palette.
         mCouleurFondControl = new ListCollectionView ( CouleurHelper.FillCollectionBrush ( lSelecteurCouleur ) ) ;

         CouleurFondControl.GroupDescriptions.Add ( new PropertyGroupDescription ( NommableCategorieValeurBaseVM<Color>.CategorieName ) ) ;
         // Only the RGB channels of the stored colour are kept; alpha is forced to 255.
         CouleurColorPicker = Color.FromArgb ( 255 , lJointure.Couleur.R , lJointure.Couleur.G , lJointure.Couleur.B ) ;

         mSelecteurOperateurJointure = new SelecteurUnique<NommableValeurVM<EnumOperateur>> ( string.Empty ) ;
         mOperateursJointures = new MyObservableNommableValeurCollection<EnumOperateur> (new[] { EnumOperateur.EgalA, EnumOperateur.DifferentDe, EnumOperateur.SuperieurStrictA, EnumOperateur.SuperieurEgalA, EnumOperateur.InferieurStrictA, EnumOperateur.InferieurEgalA }, x => x.GetLibelle(false, true), mSelecteurOperateurJointure ) ;
         // First throws if the join's operator is not one of these comparisons.
         OperateursJointures.First ( fn => fn.Valeur == lJointure.Operateur ).IsSelected = true ;

         mSelecteurTypeJointure = new SelecteurUnique<NommableValeurVM<EnumJointure>> ( string.Empty ) ;
         mTypesJointures = new System.Collections.ObjectModel.ObservableCollection<NommableValeurVM<EnumJointure>> ( ) ;

         IEnumerable<EnumJointure> lTypesJointures = EnumHelper.GetValeurs<EnumJointure> ( ) ;
         var lConnexion = mConstructionModeleVM.ObjetBinded.GetConnexionBaseDeDonneeParent ( ) ;
         // Totale is removed from the offered join types when the connection reports both IsMySQL
         // and IsMariaDB; with no connection, every value is offered.
         if ( lConnexion != null && lConnexion.IsMySQL && lConnexion.IsMariaDB )
         {
            lTypesJointures = lTypesJointures.Where ( x => x != EnumJointure.Totale ) ;
         }

         foreach ( var lTypeJointure in lTypesJointures )
         {
            TypesJointures.Add ( new NommableValeurVM<EnumJointure> ( lTypeJointure , x => x.GetLibelle ( ) , SelecteurTypeJointure ) ) ;
         }
         // First throws if the join's stored type is not in the list built above.
         TypesJointures.First ( fn => fn.Valeur == lJointure.Type ).IsSelected = true ;

         // Each side gets its own selector, so a selection in one tree does not clear the other.
         mSelecteurChampTable1 = new SelecteurUnique<ISelectable>(string.Empty);
         mSelecteurChampTable1.SelectionChanged += ChampTable1_SelectionChanged;
         mSelecteurChampTable2 = new SelecteurUnique<ISelectable>(string.Empty);
         mSelecteurChampTable2.SelectionChanged += ChampTable2_SelectionChanged;

         // Both trees must be filled before the stored fields can be located and selected in them.
         ChampsTable1 = new System.Collections.ObjectModel.ObservableCollection<SelectedChampBaseVM>();
         RemplirCollectionChampSelect(ChampsTable1, true);

         ChampsTable2 = new System.Collections.ObjectModel.ObservableCollection<SelectedChampBaseVM>();
         RemplirCollectionChampSelect(ChampsTable2, false);

         // The stored field's owner is cast to Table, and its alias seeds the side's alias. If the
         // field has no entry in the tree, the selection and alias stay unset.
         if ( lJointure.Champ1 != null )
         {
            var lSelectedChamp = lJointure.Champ1 ;
            var lTable = ( Table ) lSelectedChamp.Owner ;

            // The tree is walked in full because fields sit under one group per table.
            var lSelectedChampVm = MyObservableChampBaseCollectionHelper.EnumererArbre ( ChampsTable1 ).OfType<SelectedChampVM>().FirstOrDefault ( fn => fn.ObjetBinded == lSelectedChamp ) ;
            if ( lSelectedChampVm != null )
            {
               lSelectedChampVm.IsSelected = true ;
               CompositeVMHelper.OuvrirTousLesParents ( lSelectedChampVm ) ;
               // The alias is assigned directly here, bypassing SetAlias1, so it is not trimmed.
               _TextChampFormule1 = lTable.Alias ;
            }
         }

         if ( lJointure.Champ2 != null )
         {
            var lSelectedChamp = lJointure.Champ2 ;
            var lTable = ( Table ) lSelectedChamp.Owner ;

            var lSelectedChampVm = MyObservableChampBaseCollectionHelper.EnumererArbre ( ChampsTable2 ).OfType<SelectedChampVM>().FirstOrDefault ( fn => fn.ObjetBinded == lSelectedChamp ) ;
            if ( lSelectedChampVm != null )
            {
               lSelectedChampVm.IsSelected = true ;
               CompositeVMHelper.OuvrirTousLesParents ( lSelectedChampVm ) ;
               _TextChampFormule2 = lTable.Alias ;
            }
         }

         // The stored formulas hold field identifiers. They are translated to field names for
         // display, and FormuleLightDC is given c => c.Nom so that names stay the form users edit.
         ContainerGenerateurIdentifiantChamp container = new ContainerGenerateurIdentifiantChamp((IChampOwner) parent.ObjetBinded);
         var projet = parent.ObjetBinded.GetProjet();
         string traduction = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(lJointure.FormulePersonnalised1, container, EnumSensTraductionChamp.IdentifiantVersNom, projet);
         // Both formulas name fields through c.Nom.
         FormulePersonnalised1 = new FormuleLightDC(new TexteFormule(traduction, lJointure.FormulePersonnalised1.Langue), EnumFormulesAllowed.SQL, new ContainerGenerateurIdentifiantChamp((IChampOwner) this.mConstructionModeleVM.ObjetBinded), (IReadOnlyTableCorrespondanceOwner) this.mConstructionModeleVM.ObjetBinded.GetProjet(), new Func<List<MyKernel.BI.BI.Classe.Champ>>(GetListeChampFormule1), (Action<string, string>) null, false, c => c.Nom);

         // Same translation for the second side, reusing the container and project built for the
         // first.
         traduction = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(lJointure.FormulePersonnalised2, container, EnumSensTraductionChamp.IdentifiantVersNom, projet);
         FormulePersonnalised2 = new FormuleLightDC(new TexteFormule(traduction, lJointure.FormulePersonnalised2.Langue), EnumFormulesAllowed.SQL, new ContainerGenerateurIdentifiantChamp((IChampOwner) this.mConstructionModeleVM.ObjetBinded), (IReadOnlyTableCorrespondanceOwner) this.mConstructionModeleVM.ObjetBinded.GetProjet(), new Func<List<Champ>>(GetListeChampFormule2), (Action<string, string>) null, false, c => c.Nom);

         // Subscribing only after both formulas exist means building them raises no handler calls;
         // the initial sync is done by the explicit calls further down.
         FormulePersonnalised1.FormuleChanged += ChampFormule1_SelectionChanged;
         FormulePersonnalised2.FormuleChanged += ChampFormule2_SelectionChanged;

         // The filter panel gets this object as owner; the panel starts visible only when the join
         // already has at least one filter.
         mFiltreGestionJointureVM = new FiltreGestionJointureDC ( lJointure , this , mConstructionModeleVM ) ;
         IsFiltreJointureGered = lJointure.IsFiltreJointureGeree;
         // For example, with two FiltreVM nodes in the group, GetNbFiltre returns 2 and the panel
         // opens.
         mIsAfficherFiltres = GetNbFiltre () > 0;

         // The formula rules take lambdas, so each Verifier reads the current formula-mode flag
         // and formula text rather than values captured here.
         this.mRegleFormuleJointureValide = new RegleFormuleJointureValide(this);
         this.RegleFormule1 = new FormuleValideRegle((Func<bool>) (() => this.GetChamps1Enabled()), (Func<string>) (() => this.FormulePersonnalised1.Formule), this.FormulePersonnalised1.Langue, this.mConstructionModeleVM.ObjetBinded);
         this.RegleFormule2 = new FormuleValideRegle((Func<bool>) (() => this.GetChamps2Enabled()), (Func<string>) (() => this.FormulePersonnalised2.Formule), this.FormulePersonnalised2.Langue, this.mConstructionModeleVM.ObjetBinded);
         Regles.Add ( mRegleFormuleJointureValide ) ;
         Regles.Add ( RegleFormule1 ) ;
         Regles.Add ( RegleFormule2 ) ;

         // The index rule is checked once synchronously so its state is ready before the panel is
         // shown.
         mRegleIndexJointure = new RegleIndexationJointure ( this , parent ) ;
         RegleIndexJointure.Verifier () ;

         // Runs both formula handlers once on the initial text. This sets the formula-mode flags,
         // syncs the trees and verifies each formula rule. At this point
         // InformationJointureTypeChamp is still null, so its ?. calls are skipped.
         ChampFormule1_SelectionChanged ( null , EventArgs.Empty ) ;
         ChampFormule2_SelectionChanged ( null , EventArgs.Empty ) ;
         // Every rule in Regles is then verified asynchronously.
         RegleHelper.VerifierAsync(Regles);

         // Created last; until this line the handlers skip the type-information check through the
         // null-conditional calls.
         this.mRegleInformationJointureTypeChamp = new RegleInformationJointureTypeChamp(this, null);
      }

      /// <summary>
      /// Resolves each notified property's name once from a lambda, so the setters do not repeat
      /// this work on every change.
      /// </summary>
      static ProprieteJointureDC()
      {
         gIsNotVerrouilledHerited = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<bool> ( x => x.IsNotVerrouilledHerited ) ;
         gIsIndexJointureEditable = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<bool> ( x => x.IsIndexJointureEditable ) ;
         gCouleurColorPicker = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<Color> ( x => x.CouleurColorPicker ) ;
         gIsChamps1Actif = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<bool> ( x => x.IsChamps1Actif ) ;
         gIsChamps2Actif = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<bool> ( x => x.IsChamps2Actif ) ;
         gLibelleNombreFiltre = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<string> ( x => x.LibelleNombreFiltre ) ;
         gIsAfficherFiltres = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<bool> ( x => x.IsAfficherFiltres ) ;
         gLibelleFiltres = ReflexionHelper<ProprieteJointureDC>.GetNomMembreAvecAjout<string> ( x => x.LibelleFiltres ) ;
      }
      #endregion

      #region Methodes

      /// <summary>
      /// Gets the reference to the filters.
      /// </summary>
      public FiltreGestionJointureDC FiltreGestionDC
      {
         get
         {
            return this.mFiltreGestionJointureVM;
         }
      }

      /// <summary>
      /// Gets the rule giving information on the field types of the join.
      /// </summary>
      public RegleInformationJointureTypeChamp InformationJointureTypeChamp
      {
               get { return mRegleInformationJointureTypeChamp ; }
            }
      /// <summary>
      /// Gets the title of the page
      /// </summary>
      public string Titre
      {
         get
         {
            if ( IsLienVirtuel )
            {
               return Traduction.rs_ProprieteLienVirtuel ;
            }

            return Traduction.rs_ProprieteJointure ;
         }
      }

      public bool IsLienVirtuel
      {
         get
         {
            return this.mLienVirtuel;
         }
      }

      public bool IsNotLienVirtuel
      {
         get
         {
            return !this.mLienVirtuel;
         }
      }

      /// <summary>
      /// False when either the editor or the join was locked at construction; the setter raises the
      /// change so bound controls re-read it.
      /// </summary>
      public bool IsNotVerrouilledHerited
      {
         get
         {
            return this.mIsNotVerrouilledHerited;
         }
         set
         {
            mIsNotVerrouilledHerited = value;
            OnPropertyChanged ( gIsNotVerrouilledHerited ) ;
         }
      }

      /// <summary>
      /// Recomputed by both field-selection handlers from the current pair of fields.
      /// </summary>
      public bool IsIndexJointureEditable
      {
               get { return this.mIsIndexJointureEditable ; }
               set
               {
                  this.mIsIndexJointureEditable = value ;
                  OnPropertyChanged(gIsIndexJointureEditable);
               }
            }
      /// <summary>
      /// Get-only: set once in the constructor from the join's IsFiltreJointureGeree and not
      /// changed afterwards.
      /// </summary>
      public bool IsFiltreJointureGered
      {
         get;
      }

      public SelecteurUnique<NommableValeurVM<EnumJointure>> SelecteurTypeJointure
      {
         get
         {
            return this.mSelecteurTypeJointure;
         }
      }

      public System.Collections.ObjectModel.ObservableCollection<NommableValeurVM<EnumJointure>> TypesJointures
      {
         get
         {
            return this.mTypesJointures;
         }
      }

      public ListCollectionView CouleurFondControl
      {
         get
         {
            return this.mCouleurFondControl;
         }
      }

      public Color CouleurColorPicker
      {
         get
         {
            return this.mCouleurColorPicker;
         }
         set
         {
            mCouleurColorPicker = value;
            OnPropertyChanged ( gCouleurColorPicker ) ;
         }
      }

      /// <summary>
      /// Exposes the operator selector so other classes can read the chosen operator.
      /// </summary>
      internal SelecteurUnique<NommableValeurVM<EnumOperateur>> GetOperateurSelecteur()
      {
         return this.mSelecteurOperateurJointure;
      }

      public MyObservableNommableValeurCollection<EnumOperateur> OperateursJointures
      {
         get
         {
            return this.mOperateursJointures;
         }
      }

      /// <summary>
      /// Table alias of the first side's field. It is null until a field is located, is set by the
      /// field and formula handlers, and is read by GetAlias1 and ReInitialiserFormule.
      /// </summary>
      private string _TextChampFormule1 ;

      internal string GetAlias1()
      {
         return this._TextChampFormule1;
      }

      /// <summary>
      /// Trims the alias; a null value stays null.
      /// </summary>
      private void SetAlias1(string value)
      {
         _TextChampFormule1 = value?.Trim() ;
      }

      private string _TextChampFormule2 ;

      internal string GetAlias2()
      {
         return this._TextChampFormule2;
      }

      private void SetAlias2(string value)
      {
         _TextChampFormule2 = value?.Trim() ;
      }

      public System.Collections.ObjectModel.ObservableCollection<SelectedChampBaseVM> ChampsTable1 { get; }

      /// <summary>
      /// Null when nothing is selected or when the selected node is not a SelectedChampVM.
      /// </summary>
      internal Champ GetChamp12()
      {
         return (mSelecteurChampTable1.SelectedItem as SelectedChampVM)?.ObjetBinded ;
      }

      public System.Collections.ObjectModel.ObservableCollection<SelectedChampBaseVM> ChampsTable2 { get; }

      internal Champ GetChamp22()
      {
         return (mSelecteurChampTable2.SelectedItem as SelectedChampVM)?.ObjetBinded ;
      }

      /// <summary>
      /// True when the first side is in formula mode or has no field selected. It is false only
      /// when a field is selected and the formula is that bare field.
      /// </summary>
      public bool IsChamps1Actif
      {
         get
         {
            return !GetChamps1Enabled() || GetChamp12() == null ;
         }
      }

      /// <summary>
      /// Formula-mode flag for the first side: set to false when the formula parses to a single
      /// field, and true otherwise.
      /// </summary>
      private bool _IsChampFormule1 ;

      internal bool GetChamps1Enabled()
      {
         return this._IsChampFormule1;
      }

      private void SetChamps1Enabled(bool value)
      {
         _IsChampFormule1 = value ;
      }

      public FormuleLightDC FormulePersonnalised1 { get; private set ; }
      public RegleBase RegleFormule1 { get; private set ; }

      public bool IsChamps2Actif
      {
         get
         {
            return !GetChamps2Enabled() || GetChamp22() == null ;
         }
      }

      private bool _IsChampFormule2 ;
      internal bool GetChamps2Enabled()
      {
         return this._IsChampFormule2;
      }
      private void SetChamps2Enabled(bool value)
      {
         _IsChampFormule2 = value ;
      }
      public FormuleLightDC FormulePersonnalised2 { get; private set ; }
      public RegleBase RegleFormule2 { get; private set ; }

      /// <summary>
      /// With three FiltreVM nodes, the result is rs_Filtres followed by " (3)"; with none, it is
      /// the bare label.
      /// </summary>
      public string LibelleNombreFiltre
      {
         get
         {
            var lNbFiltre = GetNbFiltre ();
            if ( lNbFiltre > 0 )
            {
               return string.Format ( Traduction.rs_Filtres + " ({0})" , lNbFiltre ) ;
            }
            return Traduction.rs_Filtres ;
         }
      }

      /// <summary>
      /// Counts only FiltreVM nodes in the enumerated filter group, so other node kinds are not
      /// counted.
      /// </summary>
      private int GetNbFiltre()
      {
         return FiltreGestionDC.FiltreGroupe.Enumerer ().OfType<FiltreVM>().Count () ;
      }

      /// <summary>
      /// Force le rafraichissement du libellé.
      /// </summary>
      internal void NotifyLibelleNombreFiltre()
      {
         OnPropertyChanged ( gLibelleNombreFiltre ) ;
      }

      /// <summary>
      /// Gets a value indicating if the filters panel is visible.
      /// </summary>
      public bool IsAfficherFiltres
      {
         get
         {
            return this.mIsAfficherFiltres;
         }
         set
         {
            mIsAfficherFiltres = value;
            OnPropertyChanged ( gIsAfficherFiltres ) ;
         }
      }

      /// <summary>
      /// Gets the title of the filter visibility.
      /// </summary>
      public string LibelleFiltres
      {
         get
         {
            if ( IsAfficherFiltres )
            {
               return Traduction.rs_MasquerLeFiltre ;
            }

            return Traduction.rs_AjouterModifierUnFiltre ;
         }
      }

      public RegleIndexationJointure RegleIndexJointure
      {
         get
         {
            return mRegleIndexJointure;
         }
      }

      #region Commands

      /// <summary>
      /// Command to re-init the text of the column
      /// </summary>
      private ICommand _ReinitialiserFormuleCommand ;

      /// <summary>
      /// Created on first access and reused afterwards; the bound parameter is the FormuleLightDC
      /// to reset.
      /// </summary>
      public ICommand ReinitialiserFormuleCommand
      {
         get
         {
            return this._ReinitialiserFormuleCommand ?? ( this._ReinitialiserFormuleCommand = new DelegateCommand<FormuleLightDC>(ReInitialiserFormule));
         }
      }

      /// <summary>
      /// Any formula other than FormulePersonnalised1 is treated as the second side. With no field
      /// selected on that side, nothing changes.
      /// </summary>
      private void ReInitialiserFormule ( FormuleLightDC e )
      {
         var lChamp = ( e == FormulePersonnalised1 ) ? GetChamp12() : GetChamp22() ;

         if ( lChamp == null )
         {
            return ;
         }

         var lAlias = ( e == FormulePersonnalised1 ) ? GetAlias1() : GetAlias2() ;

         // For example, alias T1 and field Code give "[T1].[Code]", the same form the
         // field-selection handlers write.
         e.Formule = $"[{lAlias}].[{lChamp.Nom}]";
      }

      private ICommand _SwitchFiltresVisibilityCommand;

      /// <summary>
      /// Gets the command to switch visibility of the filters panel.
      /// </summary>
      public ICommand SwitchFiltresVisibilityCommand
      {
         get
         {
            return this._SwitchFiltresVisibilityCommand ?? ( this._SwitchFiltresVisibilityCommand = new DelegateCommand(SwitchFiltresVisibility));
         }
      }

      /// <summary>
      /// Only raises the change for LibelleFiltres, so the label is re-read from the current
      /// IsAfficherFiltres value.
      /// </summary>
      private void SwitchFiltresVisibility()
      {
         OnPropertyChanged(gLibelleFiltres);
      }
      #endregion

      /// <summary>
      /// Public accessors used through IJointureInformation-style callers; they return the current
      /// tree selections.
      /// </summary>
      public Champ GetChamp1()
      {
         return GetChamp12();
      }

      public Champ GetChamp2()
      {
         return GetChamp22();
      }

      /// <summary>
      /// Handles the selection change of the field of the first table.
      /// </summary>
      private void ChampTable1_SelectionChanged(object sender , SelectionEventArgs e)
      {
         // Returns when the formula handler itself is moving the selection, so the text the user
         // typed is not replaced.
         if (mManualChampFormuleTextModification)
         {
            return;
         }

         var lSelectedChamp = GetChamp12() ;

         if ( lSelectedChamp != null )
         {
            SetAlias1 ( ( ( Table ) lSelectedChamp.Owner ).Alias ) ;
            // Raised around the text write, so ChampFormule1_SelectionChanged does not reparse the
            // generated reference.
            mProgrammaticalyChampSelection = true ;

            var lNewFormuleToExecute = "[" + GetAlias1() + "].[" + lSelectedChamp.Nom + "]" ;

            // A field picked from the tree means the formula is a plain field reference, so
            // formula mode is turned off.
            SetChamps1Enabled(false);
            // The trimmed comparison skips the write when the text already names this field, which
            // avoids a needless change.
            if (FormulePersonnalised1 != null
                && FormulePersonnalised1.Formule.Trim() != lNewFormuleToExecute)
            {
               FormulePersonnalised1.Formule = lNewFormuleToExecute;
            }
            mProgrammaticalyChampSelection = false ;

         }
         else
         {
            // Clearing the tree selection also clears the formula text.
            if (FormulePersonnalised1 != null)
            {
               FormulePersonnalised1.Formule = string.Empty;
            }
         }

         // Whatever the branch, the side's formula rule, join validity, indexing and field-type
         // information are re-checked. IsIndexJointureEditable is then recomputed from both sides.
         RegleFormule1?.Verifier () ;
         this.mRegleFormuleJointureValide?.Verifier();
         this.RegleIndexJointure?.Verifier () ;
         InformationJointureTypeChamp?.VerifierAsync () ;
         // Editable only when both sides' fields belong to TableDW tables.
         IsIndexJointureEditable = lSelectedChamp?.Owner is TableDW && GetChamp22()?.Owner is TableDW;
      }

      /// <summary>
      /// Handles the selection change of the field of the second table.
      /// </summary>
      private void ChampTable2_SelectionChanged(object sender , SelectionEventArgs e)
      {
         // Mirrors ChampTable1_SelectionChanged for the second side, using ChampsTable2, the
         // second alias and FormulePersonnalised2.
         if (mManualChampFormuleTextModification)
         {
            return;
         }

         var lSelectedChamp = GetChamp22() ;

         if ( lSelectedChamp != null )
         {
            // The owner cast assumes the selected field belongs to a Table, as the trees are built
            // only from the editor's tables.
            SetAlias2 ( ( ( Table ) lSelectedChamp.Owner ).Alias ) ;
            mProgrammaticalyChampSelection = true;
            SetChamps2Enabled(false);
            var lNewFormuleToExecute = "[" + GetAlias2() + "].[" + lSelectedChamp.Nom + "]" ;
            if (FormulePersonnalised2 != null
                && FormulePersonnalised2.Formule.Trim() != lNewFormuleToExecute)
            {
               FormulePersonnalised2.Formule = lNewFormuleToExecute;
            }
            mProgrammaticalyChampSelection = false;
         }
         else
         {
            if (FormulePersonnalised2 != null)
            {
               FormulePersonnalised2.Formule = string.Empty;
            }
         }

         RegleFormule2?.Verifier () ;
         this.mRegleFormuleJointureValide?.Verifier();
         this.RegleIndexJointure?.Verifier();
         InformationJointureTypeChamp?.VerifierAsync () ;
         IsIndexJointureEditable = GetChamp12()?.Owner is TableDW && lSelectedChamp?.Owner is TableDW ;
      }


      /// <summary>
      /// Only NommableCouleurVM elements are copied into the picker; any other element is ignored.
      /// </summary>
      private void CouleurFondControl_SelectionChanged(object sender , SelectionEventArgs e )
      {
         if ( e.Element is NommableCouleurVM lCouleur )
         {
            CouleurColorPicker = lCouleur.Valeur ;
         }
      }

      #region Undo/Redo

      /// <inheritdoc />
      public override UndoRedoBase CreerUndoRedoPourCreation()
      {
         // Builds a creation action from the current selections. A new JointureVM is made on the
         // same two fields, and this panel's settings are applied to it as a sub-action.
         var lChamp1 = this.GetChamp12();
         var lChamp2 = this.GetChamp22();

         // First requires some table in the editor to contain the selected field. CreateChampVM
         // then builds fresh field view models for that table, and the one bound to the selected
         // field is picked.
         var lChampTable1 = ChampTableFilters.CreateChampVM ( this.mConstructionModeleVM.Tables.First ( fn => fn.Champs.OfType<ChampTableVM>().Any ( chfn => chfn.ObjetBinded == lChamp1 ) ).Champs , false ).OfType<ChampTableVM>().FirstOrDefault ( fn => fn.ObjetBinded == lChamp1 ) ;
         var lChampTable2 = ChampTableFilters.CreateChampVM ( this.mConstructionModeleVM.Tables.First ( fn => fn.Champs.OfType<ChampTableVM>().Any ( chfn => chfn.ObjetBinded == lChamp2 ) ).Champs , false ).OfType<ChampTableVM>().FirstOrDefault ( fn => fn.ObjetBinded == lChamp2 ) ;

         // The new join shares the editor's join selector.
         var lNewJointure = new JointureVM ( new Jointure ( lChampTable1 ?.ObjetBinded , lChampTable2?.ObjetBinded ) , lChampTable1?.Table as TableVM , lChampTable2?.Table as TableVM , this.mConstructionModeleVM , this.mConstructionModeleVM.GetSelecteurJointures ( ) , mLienVirtuel ) ;

         // The add action registers the new join with the editor.
         AddJointureUndoRedo lCreerJointureUndoRedo = new AddJointureUndoRedo ( lNewJointure , this.mConstructionModeleVM ) ;
         // The sub-action copies this panel's state onto the new join, so undoing the creation
         // also covers those settings.
         lCreerJointureUndoRedo.AddSousAction ( new ModifierJointureAction ( lNewJointure , this , this.mConstructionModeleVM ) ) ;

         return lCreerJointureUndoRedo ;
      }

      /// <inheritdoc />
      public override UndoRedoBase CreerUndoRedoPourModification()
      {
         // Modification applies this panel's state to the bound join through a single undoable
         // action.
         return new ModifierJointureAction ( this.mJointureVM , this , this.mConstructionModeleVM ) ;
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Builds one group node per editor table, ordered by alias. Each group is tied to the
      /// selector of the side being filled.
      /// </summary>
      private void RemplirCollectionChampSelect(System.Collections.ObjectModel.ObservableCollection<SelectedChampBaseVM> pCollection, bool pTable1)
      {
         // Ordering by alias makes both trees list tables in the same order.
         var listTablesB = from tab in this.mConstructionModeleVM.Tables
                           orderby tab.Alias
                           select tab;

         foreach (var table in listTablesB)
         {
            // The c => !c.IsBlob predicate is passed to the group and to each field conversion; a
            // blob field is not offered.
            var lGroupTable = new SelectedChampGroupeVM(new ChampGroupe(string.Empty , table.Alias , null , null) , pTable1? mSelecteurChampTable1 : mSelecteurChampTable2 , null , null , c => !c.IsBlob)
                              {
                                 IsTable = true
                              };
            foreach (ChampBaseTableBaseVM champ in table.Champs)
            {
               var lChamp = SelectedChampBaseVMHelper.ConvertirChampBaseVM(champ.ObjetBinded, pTable1 ? mSelecteurChampTable1 : mSelecteurChampTable2, lGroupTable, lGroupTable, c => !c.IsBlob);
               // A null conversion result is left out of the group.
               if (lChamp != null )
               {
                  lGroupTable.Liste.Add(lChamp);
               }
            }
            pCollection.Add(lGroupTable);
         }
      }

      /// <summary>
      /// Returns Vide when no field is selected. In formula mode, the parsed formula's return
      /// type replaces the field's own type, and a formula that fails to parse falls back to the
      /// field's type.
      /// </summary>
      public EnumChamp GetTypeChampFormule1()
      {
         if (this.GetChamp12() == null)
         {
            return EnumChamp.Vide;
         }

         var lType = this.GetChamp12().Type;
         if (this.GetChamps1Enabled())
         {
            // The text is translated from identifiers to names before it is interpreted.
            var traduction = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(this.FormulePersonnalised1.Formule, this.FormulePersonnalised1.Langue), new ContainerGenerateurIdentifiantChamp((IChampOwner) this.mConstructionModeleVM.ObjetBinded), EnumSensTraductionChamp.IdentifiantVersNom, this.mConstructionModeleVM.ObjetBinded.GetProjet() );
            ModeleFichier modeleFichier = this.mConstructionModeleVM.ObjetBinded as ModeleFichier;
            // Number and date formats come from the model's regional options when the model is a
            // ModeleFichier; otherwise null is passed.
            IRetourAvecErreur<FormuleBase> formuleAvecErreur = Interpreteur.Interpreter(traduction, this.FormulePersonnalised1.Langue, true, new ContainerGenerateurIdentifiantChamp((IChampOwner) this.mConstructionModeleVM.ObjetBinded), (IChampOwner) this.mConstructionModeleVM.ObjetBinded, (IReadOnlyTableCorrespondanceOwner) null, modeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo(modeleFichier) : null, modeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(modeleFichier) : null, new EnumAgregation?());
            if (formuleAvecErreur.IsOperationReussie)
            {
               lType = formuleAvecErreur.Retour.TypeRetour;
            }
         }
         return lType;
      }

      /// <summary>
      /// Same logic as GetTypeChampFormule1, applied to the second side's selection and
      /// FormulePersonnalised2.
      /// </summary>
      public EnumChamp GetTypeChampFormule2()
      {
         if (this.GetChamp22() == null)
         {
            return EnumChamp.Vide;
         }

         var lType = this.GetChamp22().Type;
         if (this.GetChamps2Enabled())
         {
                  var traduction = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(new TexteFormule(this.FormulePersonnalised2.Formule, this.FormulePersonnalised2.Langue), new ContainerGenerateurIdentifiantChamp((IChampOwner) this.mConstructionModeleVM.ObjetBinded), EnumSensTraductionChamp.IdentifiantVersNom, this.mConstructionModeleVM.ObjetBinded.GetProjet() );
                  ModeleFichier modeleFichier = this.mConstructionModeleVM.ObjetBinded as ModeleFichier;
                  IRetourAvecErreur<FormuleBase> formuleAvecErreur = Interpreteur.Interpreter(traduction, this.FormulePersonnalised2.Langue, true, new ContainerGenerateurIdentifiantChamp((IChampOwner) this.mConstructionModeleVM.ObjetBinded), (IChampOwner) this.mConstructionModeleVM.ObjetBinded, (IReadOnlyTableCorrespondanceOwner) null, modeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo(modeleFichier) : null, modeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo(modeleFichier) : null, new EnumAgregation?());
                  if (formuleAvecErreur.IsOperationReussie)
            {
               lType = formuleAvecErreur.Retour.TypeRetour;
            }
         }
         return lType;
      }

      /// <inheritdoc />
      public bool HasFiltre()
      {
         // Checks the filter group's bound object for an active filter, which is a separate test
         // from the FiltreVM count used for the label.
         return this.FiltreGestionDC.FiltreGroupe.ObjetBinded.HasFiltreActif();
      }

      /// <summary>
      /// Reparses the first formula after each change. Formula mode is on unless the text parses to
      /// a single field; in that case the tree is moved to that field.
      /// </summary>
      private void ChampFormule1_SelectionChanged(object sender , EventArgs e)
      {
         if (mProgrammaticalyChampSelection)
         {
            return;
         }

         var lModeleFichier = mConstructionModeleVM.ObjetBinded as ModeleFichier ;

         // The text is interpreted as is, without translation; the constructor already converted
         // stored identifiers to names.
         IRetourAvecErreur<FormuleBase> lInterpreterOut = MyKernel.BI.Execution.Interpreteur.Interpreter(this.FormulePersonnalised1.Formule, this.FormulePersonnalised1.Langue, true, new ContainerGenerateurIdentifiantChamp((IChampOwner)mConstructionModeleVM.ObjetBinded), (IChampOwner) mConstructionModeleVM.ObjetBinded, (IReadOnlyTableCorrespondanceOwner) null, lModeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo ( lModeleFichier ) : null , lModeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo ( lModeleFichier ) : null );
         // Formula mode is on when parsing fails or when the result is anything other than a
         // FormuleChamp.
         SetChamps1Enabled(!lInterpreterOut.IsOperationReussie || !(lInterpreterOut.Retour is FormuleChamp));
         this.InformationJointureTypeChamp?.VerifierAsync();

         OnPropertyChanged(gIsChamps1Actif);

         // When formula mode is off, the parse succeeded with a FormuleChamp, so the cast and the
         // owner cast to Table apply.
         if (!this.GetChamps1Enabled())
         {
            Champ lChamp = ((FormuleChamp) lInterpreterOut.Retour).Champ;
            Table table = (Table) lChamp.Owner;
            SelectedChampVM  lSelectedChampVM = MyObservableChampBaseCollectionHelper.EnumererArbre ( ChampsTable1 ).OfType<SelectedChampVM>().FirstOrDefault ( selectedChampVm => selectedChampVm.ObjetBinded == lChamp ) ;
            // The tree is only touched when the matching node differs from the current selection,
            // so retyping the selected field's reference changes nothing.
            if (!object.Equals((object) lSelectedChampVM, this.mSelecteurChampTable1.SelectedItem))
            {
                  // Raised so the field-selection handler returns early while the selection moves,
                  // leaving the user's text untouched.
                  mManualChampFormuleTextModification = true;

                  // Every node is cleared and collapsed first; only the matched field is then
                  // selected and its parent group opened. A field with no node still updates the
                  // alias.
                  if ( lSelectedChampVM != null )
                  {
                     foreach ( var lSelectedItem in MyObservableChampBaseCollectionHelper.EnumererArbre ( ChampsTable1 ) )
                     {
                        lSelectedItem.IsSelected = false ;
                        lSelectedItem.IsOuvert = false ;
                     }
                     lSelectedChampVM.IsSelected = true ;
                     ( lSelectedChampVM.Parent as SelectedBaseVM<ChampBase> ).IsOuvert = true ;
                  }
                  // The alias follows the table of the field named in the text, so
                  // ReInitialiserFormule rebuilds with that table.
                  SetAlias1(table.Alias);
                  mManualChampFormuleTextModification = false;
            }
         }

         // Runs on every pass that is not skipped; after the constructor, RegleFormule1 is always
         // set.
         RegleFormule1.Verifier();
      }

      /// <summary>
      /// Mirrors ChampFormule1_SelectionChanged for the second side, using ChampsTable2,
      /// mSelecteurChampTable2 and SetAlias2.
      /// </summary>
      private void ChampFormule2_SelectionChanged(object sender , EventArgs e)
      {
         if (mProgrammaticalyChampSelection)
         {
            return;
         }

         var lModeleFichier = mConstructionModeleVM.ObjetBinded as ModeleFichier ;

         // Interpreted with the same model, formats and field container as the first side.
         IRetourAvecErreur<FormuleBase> lInterpreterOut = MyKernel.BI.Execution.Interpreteur.Interpreter(this.FormulePersonnalised2.Formule, this.FormulePersonnalised2.Langue, true, new ContainerGenerateurIdentifiantChamp((IChampOwner) mConstructionModeleVM.ObjetBinded), (IChampOwner) mConstructionModeleVM.ObjetBinded, (IReadOnlyTableCorrespondanceOwner) null, lModeleFichier != null ? OptionRegionaleHelper.GetNumberFormatInfo ( lModeleFichier ) : null , lModeleFichier != null ? OptionRegionaleHelper.GetDateTimeFormatInfo ( lModeleFichier ) : null );
         SetChamps2Enabled(!lInterpreterOut.IsOperationReussie || !(lInterpreterOut.Retour is FormuleChamp));
         this.InformationJointureTypeChamp?.VerifierAsync();

         OnPropertyChanged(gIsChamps2Actif);

         if (!this.GetChamps2Enabled())
         {
            Champ lChamp = ((FormuleChamp) lInterpreterOut.Retour).Champ;
            Table table = (Table) lChamp.Owner;
            SelectedChampVM lSelectedChampVM = MyObservableChampBaseCollectionHelper.EnumererArbre ( ChampsTable2 ).OfType<SelectedChampVM>().FirstOrDefault ( selectedChampVm => selectedChampVm.ObjetBinded == lChamp ) ;
            // Same rule as the first side: the tree is changed only when the parsed field differs
            // from the current selection.
            if (!object.Equals((object) lSelectedChampVM, this.mSelecteurChampTable2.SelectedItem))
            {
               mManualChampFormuleTextModification = true;

               if ( lSelectedChampVM != null )
               {
                  foreach ( var lSelectedItem in MyObservableChampBaseCollectionHelper.EnumererArbre ( ChampsTable2 ) )
                  {
                     lSelectedItem.IsSelected = false ;
                     lSelectedItem.IsOuvert = false ;
                  }
                  lSelectedChampVM.IsSelected = true ;
                  ( lSelectedChampVM.Parent as SelectedBaseVM<ChampBase> ).IsOuvert = true ;
               }
               SetAlias2(table.Alias);
               mManualChampFormuleTextModification = false;
            }

         }

         RegleFormule2.Verifier();
      }


      public void UpdateListesFiltres ( )
      {
      }

      /// <summary>
      /// Supplies FormuleLightDC with the fields offered on this side. The tree is flattened and
      /// group nodes whose bound object is not a Champ are dropped.
      /// </summary>
      private List<Champ> GetListeChampFormule1()
      {
         return MyObservableChampBaseCollectionHelper.EnumererArbre(ChampsTable1).Select(x => x.ObjetBinded).OfType<Champ>().ToList();
      }

      private List< Champ > GetListeChampFormule2()
      {
         return MyObservableChampBaseCollectionHelper.EnumererArbre ( ChampsTable2 ).Select(x => x.ObjetBinded).OfType<Champ>().ToList();
      }

      #endregion
   }
      #endregion
}
