/*
 * Records adding a publication folder view model to a folder collection as one undoable step.
 * Doing adds it and undoing removes it. Both directions set the project's publication modification
 * and lock flag to true, since the collection changes either way.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

#region Class

internal sealed class AddPublicationFolderUndoRedo : UndoRedoBase
{
   #region Fields

   /// <summary>
   /// The same instance is added on Do and removed on UnDo, so the collection must find it by this
   /// reference.
   /// </summary>
   private readonly DossierPubliedHierarchieVM DossierPublicationVM;

   private readonly ProjetDataDC ProjetDataDC;

   private readonly MyObservableDossierHierarchieCollectionBase MyObservableDossierHierarchieCollectionBase;

   #endregion Fields

   #region Constructors

   public AddPublicationFolderUndoRedo(MyObservableDossierHierarchieCollectionBase myObservableDossierHierarchieCollectionBase, 
                                       DossierPubliedHierarchieVM dossierPubliedHierarchieVM, ProjetDataDC projetDataDC)
   {
      MyObservableDossierHierarchieCollectionBase = myObservableDossierHierarchieCollectionBase;
      DossierPublicationVM = dossierPubliedHierarchieVM;
      ProjetDataDC = projetDataDC;
   }

   #endregion Constructors

   #region Methods

   protected override void InternalDo()
   {

      MyObservableDossierHierarchieCollectionBase.Add(DossierPublicationVM);

      ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);

   }

   //*******************************************************************
   protected override void InternalUnDo()
   {
      MyObservableDossierHierarchieCollectionBase.Remove(DossierPublicationVM);

      ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);

   }

   //*******************************************************************
   protected override bool InternalIsUtile()
   {
      // Always reports the step as useful, whatever the collection holds.
      return true;
   }

   //*******************************************************************
   public override string GetLibelle()
   {
      return string.Format(Traduction.rs_AjouterDossierPublication);
   }
   #endregion Methods
}
#endregion Class
