using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;


/// <summary> Modification de l'email erreur par défaut </summary>
internal sealed class EmailDefaultErrorUndoRedo : UndoRedoBase
{
    /// <summary> Constructeur </summary>
    internal EmailDefaultErrorUndoRedo(EmailErreurParDefautDC emailErreurParDefautDC, EmailInformation emailInformation, EmailInformationVM emailInformationVM, PersistanceMySystemClientProgramation persistanceMySystemClientProgramation)
    {
        // The three values are captured at construction, so a later change to the source object
        // does not alter what this step applies.
        _emailInformation = emailInformation;
        _emailInformationVM = emailInformationVM;
        _persistanceMySystemClientProgramation = persistanceMySystemClientProgramation;
        //On initialise nos valeurs undo/redo
        _emailDestinataireUndoRedo = emailErreurParDefautDC.EmailDestinataireUndoRedo;
        _objetUndoRedo = emailErreurParDefautDC.ObjetUndoRedo;
        _corpsUndoRedo = emailErreurParDefautDC.CorpsUndoRedo;
    }

    #region Champs privés
    /// <summary> Information de l'email recupérée en base </summary>
    private readonly EmailInformation _emailInformation;

    /// <summary> Information de l'email VM </summary>
    private readonly EmailInformationVM _emailInformationVM;

    private readonly PersistanceMySystemClientProgramation _persistanceMySystemClientProgramation;

    /// <summary> Destinataire email erreur par défaut </summary>
    private readonly string _emailDestinataireUndoRedo;

    /// <summary> Objet email erreur par défaut </summary>
    private readonly string _objetUndoRedo;

    /// <summary> Contenu email erreur par défaut </summary>
    private readonly string _corpsUndoRedo;
   
    #endregion

    #region Protected
    protected override void InternalDo()
    {
        _emailInformation.Destinataire = _emailDestinataireUndoRedo;
        _emailInformation.Objet = _objetUndoRedo;
        _emailInformation.Corps = _corpsUndoRedo;
        // Each Do writes the values to the store immediately, not only to the in-memory object.
        _persistanceMySystemClientProgramation.EnregistrerEmailErreurParDefaut(_emailInformation, EditeurRUI.Produit);
        // The view model is optional; validation is refreshed only when one was supplied.
        _emailInformationVM?.RefreshValidation();
    }

    /// <summary>
    /// Undo leaves both the object and the stored email as they are, so undoing this step does not
    /// restore the previous values.
    /// </summary>
    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile()
    {
        // The step is always kept, even when the new values equal the current ones.
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationEmailErreurDefaut;
    }
    #endregion
}
