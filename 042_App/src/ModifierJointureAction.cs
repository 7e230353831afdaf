/*
 * Undoably applies the join editing form to a join view model and its bound join. The constructor
 * clones the bound join as the undo snapshot. Do copies type, colour, filters, tables,
 * custom-formula flags, fields, operator and formula texts from the form, then restarts
 * validation, marks the model modified and raises the after-change notification. Undo restores the
 * same properties from the snapshot in the same order. The form is held by reference and read when
 * Do runs, so a redo applies the form's values at that moment.
 */
using MyData.BI.MyEnum;
using MyData.RUI.VueModele;
using IxbeRix.RUI.Vue.DataVisu.DataGridGestion.ParamLigne.Helper;
using GalroVik.RUI.VueModele.GestionFiltre;
using GalroVik.RUI.VueModele.ValeurFiltre;
using GalroVik.RUI.VueModele.ValeurFormule;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System.Drawing;

internal sealed class ModifierJointureAction : UndoRedoBase
{
   private readonly JointureVM _Jointure;
   private readonly Jointure _Jointure_Old;
   private readonly ProprieteJointureDC _Edition;
   private readonly ConstructionModeleVM _ModeleVM;

   public ModifierJointureAction(JointureVM p_Jointure, ProprieteJointureDC p_Edition, ConstructionModeleVM p_ModeleVM)
   {
      _Jointure = p_Jointure;
      _Edition = p_Edition;
      _ModeleVM = p_ModeleVM;
      // Taken once here and never reassigned, so undo restores from the state captured at
      // creation, not from the state before the latest Do.
      _Jointure_Old = Cloneur.Cloner(_Jointure.ObjetBinded);
   }

   protected override void InternalDo()
   {
      _ModeleVM.ItemModeleDataVM.ProjetDataDC.BeforePropertyChanged(_ModeleVM.ItemModeleDataVM,
                                         _Jointure_Old);

      _Jointure.Type = _Edition.SelecteurTypeJointure.SelectedItem.Valeur;
      var _DrawColor = _Edition.CouleurColorPicker;
      // Alpha is forced to 255, so the join colour is opaque: a picker value with R=10, G=20, B=30
      // becomes ARGB 255,10,20,30 whatever its own alpha.
      var l_Couleur = Color.FromArgb(255, _DrawColor.R, _DrawColor.G, _DrawColor.B);
      _Jointure.Couleur = l_Couleur;
      _Jointure.ApercuCouleur = l_Couleur;

      _Jointure.CopierFiltres(_Edition.FiltreGestionDC.FiltreGroupe.ObjetBinded);

      foreach (var v_Table in _ModeleVM.Tables)
      {
         // Tables are matched by alias. Because of the else-if, a table that matches the first
         // alias is never taken as the second, and if no alias matches, Table1 or Table2 keeps its
         // current value.
         if (v_Table.Alias == _Edition.GetAlias1())
         {
            _Jointure.Table1 = v_Table;
         }
         else if (v_Table.Alias == _Edition.GetAlias2())
         {
            _Jointure.Table2 = v_Table;
         }
      }

      _Jointure.ObjetBinded.IsFormule1Perso = _Edition.GetChamps1Enabled();
      _Jointure.ObjetBinded.IsFormule2Perso = _Edition.GetChamps2Enabled();

      _Jointure.OnChamp1Changed(_Edition.GetChamp12());
      _Jointure.OnChamp2Changed(_Edition.GetChamp22());

      _ModeleVM.ActualiserJointures();

      _Jointure.ObjetBinded.Operateur = _Edition.GetOperateurSelecteur().SelectedItem.Valeur;
      var l_ChampContainer = new ContainerGenerateurIdentifiantChamp(_ModeleVM.ObjetBinded);
      var l_Modele = _ModeleVM.ObjetBinded.GetProjet();
      
      // The edited formula text is translated from field identifiers to field names, using an
      // identifier container built on the model. The result is stored with the language chosen in
      // the form.
      var texte = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(_Edition.FormulePersonnalised1.TexteFormule.ObjetBinded,
                                                  l_ChampContainer,
                                                  EnumSensTraductionChamp.IdentifiantVersNom,
                                                  l_Modele);
      _Jointure.ObjetBinded.FormulePersonnalised1.SetTexte(texte, _Edition.FormulePersonnalised1.Langue, _ModeleVM.ObjetBinded);

      texte = MoteurTraductionChampFormule.TraduireIdentifiantEtNom(_Edition.FormulePersonnalised2.TexteFormule.ObjetBinded,
                                                   l_ChampContainer,
                                                   EnumSensTraductionChamp.IdentifiantVersNom,
                                                   l_Modele);
      _Jointure.ObjetBinded.FormulePersonnalised2.SetTexte(texte, _Edition.FormulePersonnalised2.Langue, _ModeleVM.ObjetBinded);

      _Jointure.OnTexteChanged();
      // An edit always unmasks warnings, whereas undo puts back the masking stored in the
      // snapshot.
      _Jointure.ObjetBinded.IsMasquerAvertissement = false;
      _Jointure.RegleIndexJointure.VerifierAsync();
      // InformationChampTypeDifferent may be null, in which case its check is skipped.
      _Jointure.InformationChampTypeDifferent?.VerifierAsync();

      RegleHelper.VerifierAsync(_Jointure.Regles);

      _ModeleVM.ItemModeleDataVM.IsModified = true;
      _ModeleVM.ItemModeleDataVM.ProjetDataDC.AfterPropertyChanged(_ModeleVM.ItemModeleDataVM,
                                                                    _Jointure.ObjetBinded);
   }

   protected override void InternalUnDo()
   {
      _ModeleVM.ItemModeleDataVM.ProjetDataDC.BeforePropertyChanged(_ModeleVM.ItemModeleDataVM,
                                       _Jointure.ObjetBinded);

      _Jointure.Type = _Jointure_Old.Type;
      _Jointure.Couleur = _Jointure_Old.Couleur;
      _Jointure.ApercuCouleur = _Jointure_Old.Couleur;

      _Jointure.CopierFiltres(_Jointure_Old.FiltresSupp);

      foreach (var v_Table in _ModeleVM.Tables)
      {
         // Undo matches the snapshot's table identifiers against table aliases, with the same
         // else-if rule as Do.
         if (v_Table.Alias == _Jointure_Old.Table1Id)
         {
            _Jointure.Table1 = v_Table;
         }
         else if (v_Table.Alias == _Jointure_Old.Table2Id)
         {
            _Jointure.Table2 = v_Table;
         }
      }

      _Jointure.ObjetBinded.IsFormule1Perso = _Jointure_Old.IsFormule1Perso;
      _Jointure.ObjetBinded.IsFormule2Perso = _Jointure_Old.IsFormule2Perso;

      _Jointure.OnChamp1Changed(_Jointure_Old.Champ1);
      _Jointure.OnChamp2Changed(_Jointure_Old.Champ2);
      _ModeleVM.ActualiserJointures();
      _Jointure.ObjetBinded.Operateur = _Jointure_Old.Operateur;

      // The snapshot's original text is restored directly, without the identifier-to-name
      // translation that Do performs.
      _Jointure.ObjetBinded.FormulePersonnalised1.SetTexte(_Jointure_Old.FormulePersonnalised1.TexteOrigine,
                                                           _Jointure_Old.FormulePersonnalised1.Langue,
                                                           _ModeleVM.ObjetBinded);

      _Jointure.ObjetBinded.FormulePersonnalised2.SetTexte(_Jointure_Old.FormulePersonnalised2.TexteOrigine,
                                                           _Jointure_Old.FormulePersonnalised2.Langue,
                                                           _ModeleVM.ObjetBinded);

      _Jointure.OnTexteChanged();
      _Jointure.ObjetBinded.IsMasquerAvertissement = _Jointure_Old.IsMasquerAvertissement;
      _Jointure.RegleIndexJointure.VerifierAsync();
      _Jointure.InformationChampTypeDifferent?.VerifierAsync();

      RegleHelper.VerifierAsync(_Jointure.Regles);
      
      _ModeleVM.ItemModeleDataVM.IsModified = true;

      // The after-change notification gets the snapshot here, whereas Do passes the live bound
      // join.
      _ModeleVM.ItemModeleDataVM.ProjetDataDC.AfterPropertyChanged(_ModeleVM.ItemModeleDataVM,
                                            _Jointure_Old);
   }

   protected override bool InternalIsUtile()
   {
      return true;
   }

   public override string GetLibelle()
   {
      return Traduction.rs_ModifierJointure;
   }
}
