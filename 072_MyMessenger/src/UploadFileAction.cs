/*
 * Undoable step that replaces a file on the streaming server. It deletes the file at the given
 * path in the unique folder and then sends the source file into that folder. Do runs this async
 * work through ThreadingHelper.CallAndWait. ModifyAttachmentAction registers it as a sub-action
 * when an upload is forced.
 */
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Streaming;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using System.Threading.Tasks;

internal sealed class UploadFileAction : UndoRedoBase
{
    #region private

    private readonly ConfigurationServeur _configurationServeur;
    private readonly string _emplacement;
    private readonly string _nomDossierFicherUnique;
    private readonly string _cheminFichier;
    private readonly string _source;

    #endregion

    #region constructeur

    public UploadFileAction(ConfigurationServeur configurationServeur, string emplacement, string nomDossierFicherUnique, string cheminFichier, string source)
    {
        _configurationServeur = configurationServeur;
        _emplacement = emplacement;
        _nomDossierFicherUnique = nomDossierFicherUnique;
        _cheminFichier = cheminFichier;
        _source = source;
    }

    #endregion

    #region Methode

    protected override void InternalDo()
    {
        ThreadingHelper.CallAndWait(Action);
    }

    protected override void InternalUnDo()
    {

    }

    protected override bool InternalIsUtile()
    {
        // Always recorded, since each run performs a transfer.
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }

    private async Task Action()
    {
        using StreamingClient streamingClient = new StreamingClient(_configurationServeur,_emplacement);

        // The old file is removed before the new one is sent, and both calls use the default
        // EnumEmplacementFichier value; the client is disposed by the using declaration when
        // Action ends.
        streamingClient.SupprimerFichier(_nomDossierFicherUnique, _cheminFichier, default(EnumEmplacementFichier));

        await streamingClient.EnvoyerFichier(_nomDossierFicherUnique, _source, default(EnumEmplacementFichier), true);
    }

    #endregion
}
