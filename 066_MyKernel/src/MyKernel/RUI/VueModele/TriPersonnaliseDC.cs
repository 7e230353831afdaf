/*
 * Data context for editing a custom sort list. At construction it copies the TriFixer's
 * IsAfficherSansValeur flag and its values into Proprietes.Valeurs. Lazily created commands let
 * the user add a value, replace the list with the distinct lines of a text file, or export the
 * list one name per line. Drag and drop reorders Proprietes.Valeurs in place, and dragging is
 * allowed only while Proprietes.IsTriPersonnalised is true. All values share
 * Proprietes.SelecteurValeur.
 */
using MyKernel.BI.Execution.Classe;

 using GalroVik.RUI.VueModele;
 using GalroVik.RUI.VueModele.Interface;
 
 using MyKernel.RUI.Vue.DragAndDropManager;
 
 using MyCore.FW.Helper;
 
 using GalroVik.FW.Classe;
 using GalroVik.FW.Helper;
 using GalroVik.FW.MyEnum;
 
 using MyTranslation.FW;
 
 using System.IO;
 using System.Text;
 using System.Windows;
 using System.Windows.Input;
 
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using MyKernel.BI.BI.Classe;
 
 namespace MyKernel.RUI.VueModele
 {
     public sealed partial class TriPersonnaliseDC
         : TriFixerBaseDC
         , IConteneurDraggable<ValeurTexteModifiableVM>
     {
         #region Fields
 
         /// <summary>
         /// Each command is created on the first read of its property and reused afterwards.
         /// </summary>
         private ICommand? ajoutValeurCommand;
         private ICommand? importerCommand;
         private ICommand? exporterCommand;
 
         #endregion Fields
 
         #region Constructeurs
 
         public TriPersonnaliseDC(IProprieteTriDC proprietes, TriFixer tri)
             : base(proprietes)
         {
             IsAfficherSansValeur = tri.IsAfficherSansValeur;
             // Values are appended, not substituted, so anything already in Proprietes.Valeurs
             // stays ahead of the copied strings.
             Proprietes.Valeurs.AddRange(tri.ValeursTriPersonnalise.Select(s => new ValeurTexteModifiableVM(s, Proprietes.SelecteurValeur)));
         }
 
         #endregion Constructeurs
 
         #region Propriétées
 
         public ICommand AjoutValeurCommand
         {
             get
             {
                 return ajoutValeurCommand ?? (ajoutValeurCommand = new DelegateCommand(AjouterValeur));
             }
         }
 
         public ICommand ImporterCommand
         {
             get
             {
                 return importerCommand ?? (importerCommand = new DelegateCommand(Importer));
             }
         }
 
         public ICommand ExporterCommand
         {
             get
             {
                 // Export can run only while at least one value exists.
                 return exporterCommand ?? (exporterCommand = new DelegateCommand(Exporter, () => Proprietes.Valeurs.Any()));
             }
         }
 
         #endregion Propriétées
 
         #region Méthodes
 
         private void AjouterValeur()
         {
             // The new item gets the translated placeholder text, goes to the top of the list, and
             // is selected and put into edit mode so the user can rename it at once.
             ValeurTexteModifiableVM newItem = new ValeurTexteModifiableVM(Traduction.rs_Valeur, Proprietes.SelecteurValeur);
 
             Proprietes.Valeurs.Insert(0, newItem);
             newItem.IsSelected = true;
             newItem.IsInEdition = true;
         }
 
         private void Importer()
         {
             try
             {
                 EnumDialogResult response = Prompt.ShowOpenFileDialog(Traduction.rs_ChoixFichier, "txt", TriFixerVM.GetFileDialogFilter(), true, out string fileName);
 
                 if (response != EnumDialogResult.Ok)
                 {
                     return;
                 }
 
                 // The list is cleared only after the user confirms a file. If reading then fails,
                 // the list keeps only the lines read before the error.
                 Proprietes.Valeurs.Clear();
                 using StreamReader sr = new StreamReader(fileName, Encoding.Default, true);
                 // Encoding.Default is used unless the file starts with a byte-order mark, and
                 // lines are read until Peek reports the end of the stream.
                 while (sr.Peek() >= 0)
                 {
                     string value = sr.ReadLine()!;
                     // An exact, case-sensitive duplicate of a line already loaded is skipped, so
                     // the first occurrence keeps its position. Each check scans the whole list.
                     if (!Proprietes.Valeurs.Select(vm => vm.Nom).Contains(value))
                         Proprietes.Valeurs.Add(new ValeurTexteModifiableVM(value, Proprietes.SelecteurValeur));
                 }
                 Prompt.ShowInformation(Traduction.rs_ImportTermined);
             }
             catch (Exception ex)
             {
                 // Errors are logged and shown to the user and not rethrown, so the command never
                 // fails outward.
                 Journal.EcrireException(ex);
                 Prompt.ShowException(ex);
             }
         }
 
         private void Exporter()
         {
             try
             {
                 EnumDialogResult response = Prompt.ShowSaveFileDialog(Traduction.rs_ChoixFichier, string.Empty, "txt", TriFixerVM.GetFileDialogFilter(), false, out string fileName);
 
                 if (response != EnumDialogResult.Ok)
                 {
                     return;
                 }
 
                 // append is false, so an existing file is overwritten. Values are written in
                 // their current display order.
                 using (var stream = new StreamWriter(fileName, false, EncodingHelper.GetUTF8(true)))
                 {
                     foreach (ValeurTexteModifiableVM valeur in Proprietes.Valeurs)
                     {
                         stream.WriteLine(valeur.Nom);
                     }
                 }
 
                 Prompt.ShowInformation(Traduction.rs_ExportTermined);
             }
             catch (Exception ex)
             {
                 Journal.EcrireException(ex);
                 Prompt.ShowException(ex);
             }
         }
 
         public ISelecteur<ValeurTexteModifiableVM> Selecteur { get => Proprietes.SelecteurValeur; }
 
         public void FinaliserDrag()
         {
             // Rien
         }
 
         public bool IsAllowDrag(object objet)
         {
             // Dragging is offered only while the sort is custom and the item is a single value
             // view model.
             return Proprietes.IsTriPersonnalised && objet is ValeurTexteModifiableVM;
         }
 
         public DragDropEffects IsAllowDrop(object objet)
         {
             // The explicit cast throws InvalidCastException for anything that is not a
             // ValeurTexteModifiableVM, such as a list.
             return IsAllowDrop((ValeurTexteModifiableVM)objet);
         }
 
         public DragDropEffects IsAllowDrop(ValeurTexteModifiableVM objetADropper)
         {
             return DragDropEffects.Move;
         }
 
         public void Dropper(object objet, int index, IConteneurDraggable draggable)
         {
             Dropper((ValeurTexteModifiableVM)objet, index, draggable);
         }
 
         public bool IsReceveurGroupe(object objet)
         {
             return false;
         }
 
         public void Dropper(ValeurTexteModifiableVM objet, int index, IConteneurDraggable draggable)
         {
             // When the item sits above the drop position, one is subtracted for the slot it
             // leaves. The result is then clamped to the range 0 to Count-1 before Move. Example:
             // with 3 items, dropping the first at 3 gives 2, which moves it to the end.
             int indexReel = Proprietes.Valeurs.IndexOf(objet);
             if (indexReel < index)
             {
                 index--;
             }
 
             index = index < 0 ? 0 : index;
             index = index >= Proprietes.Valeurs.Count ? Proprietes.Valeurs.Count - 1 : index;
 
             Proprietes.Valeurs.Move(indexReel, index);
         }
         #endregion
     }
 }
