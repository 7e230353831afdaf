/*
 * Undoable action that deletes a diffusion or folder from a messenger project. It removes the item
 * from its parent's list or from the project's top-level list, and when persistence is requested
 * it also deletes the diffused files through a streaming client and the stored record. Local
 * diffusions are found by casting the bound object at construction; for other items that field
 * stays null, and only a DiffusionGroupe is then deleted from storage.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo.Ope;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Helper;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using GalroVik.RUI.VueModele.Interface;
using MyTranslation.FW;
using MyKernel.BI.Service.Streaming;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service;
using static MyTranslation.FW.Traduction;

internal sealed class DiffusionDeleteAction : UndoRedoBase
{
    #region Fields

    private readonly IDiffusionBaseVM<DiffusionBase> _remove;
    private readonly DiffusionLocal _diffusion;
    private readonly ProjetMessengerDC _projetMessengerVM;
    private readonly ConfigurationServeur _configurationServeur;
    private readonly bool _isPersistance;

    #endregion Fields

    #region Constructeurs

    internal DiffusionDeleteAction(IDiffusionBaseVM<DiffusionBase> remove, ProjetMessengerDC projetMessengerVM, ConfigurationServeur configurationServeur, bool isPersistance)
    {
        _remove = remove;
        _projetMessengerVM = projetMessengerVM;
        _configurationServeur = configurationServeur;
        _isPersistance = isPersistance;
        // Null when the bound object is not a DiffusionLocal; InternalDo branches on this to
        // choose between diffusion deletion and group deletion.
        _diffusion = ((IVueModeleBase<DiffusionBase>)remove).ObjetBinded as DiffusionLocal;
    }

    #endregion Constructeurs

    #region Methodes

    protected override void InternalDo()
    {
        // Fetched once up front; both storage deletions below skip their call when it is null.
        var persistance = _projetMessengerVM.GetPersistance();
        if (_isPersistance && _diffusion != null)
        {
            // One client, disposed at the end of the block, serves every file removal for this
            // diffusion, each addressed by the diffusion's unique folder name and the file's
            // source.
            using var streamingClient = new StreamingClient(_configurationServeur, _projetMessengerVM.ObjetBinded.Projet.Nom);
            foreach (var item in _diffusion.ListeFichierDiffused)
            {
                streamingClient.SupprimerFichier(_diffusion.GetNomDossierDiffusionUnique(), item.Source, EnumEmplacementFichier.Messenger);
            }
        }
        // Top-level items have no parent and live in the project's Diffusions collection; nested
        // ones are removed from their parent's list.
        if (_remove.Parent == null)
        {
            _projetMessengerVM.Diffusions.Remove(_remove);
        }
        else
        {
            _remove.Parent.Liste.Remove(_remove);
        }
        _remove.IsSelected = false;
        if (_isPersistance)
        {
            if (_diffusion != null)
            {
                if (persistance != null)
                {
                    InterfacePersistanceMySystemClientLectureMessengerHelper.SupprimerDiffusion(persistance, _diffusion, true);
                }
            }
            else if (persistance != null && _remove.ObjetBinded is DiffusionGroupe groupe)
            {
                // Reached for any item whose bound object is a DiffusionGroupe.
                InterfacePersistanceMySystemClientLectureMessengerHelper.SupprimerDiffusionGroupe(persistance, groupe, true);
            }
        }
        // DiffusionCenterBE diffusions also get a deletion by identifier on the project's reading
        // client, after any helper deletion above.
        if (_isPersistance && _diffusion is DiffusionCenterBE)
        {
            _projetMessengerVM.PersistanceMySystemLectureMessengerClient.SupprimerDiffusionCenter(_remove.Identifiant);
        }
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // The label depends on type: a DiffusionVM is described as a diffusion, anything else as a
        // folder, each formatted with the item's name.
        return _remove is DiffusionVM ? string.Format(rs_SupprimerLaDiffusionX, _remove.Nom) : string.Format(rs_SupprimerLeDossierX, _remove.Nom);
    }

    #endregion Methodes
}
