using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.RUI.VueModele.Interface;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// A Messenger project opened in the main window: its tree of diffusions, read through the
/// project's persistence client.
/// </summary>
public sealed class ProjetMessengerDC : VueModeleBase<ProjetMessenger>
{
    private readonly SourceProjetClient _source;

    public ProjetMessengerDC(ProjetMessenger projet, MessengerDC messengerDC, SourceProjetClient source, EnumEditionProduit edition, UndoRedoManager undoRedoManager) : base(projet)
    {
        _source = source;
        MessengerDC = messengerDC;
        Edition = edition;
        UndoRedoManager = undoRedoManager;
        Diffusions = new MyObservableDiffusionCollection(projet.Diffusions, this, new SelecteurUnique<IDiffusionBaseVM>());
    }

    public MessengerDC MessengerDC { get; }

    public SourceProjetClient Source => _source;

    public EnumEditionProduit Edition { get; }

    public UndoRedoManager UndoRedoManager { get; }

    public MyObservableDiffusionCollection Diffusions { get; }

    public IDiffusionBaseVM? SelectedDiffusion { get; set; }

    public PersistanceMySystemClientLectureMessenger GetPersistance() => (PersistanceMySystemClientLectureMessenger)_source.PersistanceProjet.GetPersistance();

    internal MyKernel.BI.Classe.Jeton GetJetonPersistance() => GetPersistance().Jeton;
}
