/*
 * Configuration view model for a file broadcast over the local network. It passes all its
 * arguments to the base with the ReseauLocal broadcast type.
 */
using MyKernel.BI.BI.Classe;
using MyMessenger.RUI.VueModele;

internal sealed class LocalNetworkFichierDiffusedVM : ConfigurationFichierDiffusedBaseVM
{
    #region Constructeurs

    public LocalNetworkFichierDiffusedVM(FichierDiffusedVM fichierDiffused, Projet projet, 
        bool afficherSelectionFichier, DiffusionReseauLocalVM diffusionLocal, MyKernel.RUI.UndoRedo.UndoRedoManager undoRedoManager,
        SourceProjetClient sourceProjetClient):
        base(fichierDiffused, projet, MyKernel.BI.BI.MyEnum.EnumTypeDiffusion.ReseauLocal, afficherSelectionFichier, diffusionLocal, undoRedoManager, sourceProjetClient)
    {
    }

    #endregion

    #region Méthodes protégées

    /// <summary>
    /// The body is empty, so selecting a file does nothing here whatever isQualifBase is.
    /// </summary>
    protected override void SelectionneFichierExecute(bool isQualifBase)
    {
    }

    #endregion
}
