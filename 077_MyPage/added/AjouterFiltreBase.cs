using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele;

/// <summary>
/// A filter appended to a filter group, after the steps queued before it have run (the group's count is read at the
/// first Do): the group's own creation step does the work and its undo.
/// </summary>
internal sealed class AjouterFiltreBase : UndoRedoBase
{
    private readonly IFiltreBaseVM<FiltreBase> _filtre;
    private readonly FiltreGroupeVM _groupe;
    private bool _isCreationPrete;

    internal AjouterFiltreBase(IFiltreBaseVM<FiltreBase> filtre, FiltreGroupeVM groupe)
    {
        _filtre = filtre;
        _groupe = groupe;
    }

    protected override void InternalDo()
    {
        if (!_isCreationPrete)
        {
            _isCreationPrete = true;
            AddSousAction(new CreerFiltre(_filtre, _groupe, _groupe.Liste.Count, string.Empty, null));
        }
    }

    protected override void InternalUnDo()
    {
    }

    protected override bool InternalIsUtile() => true;

    public override string GetLibelle() => string.Format(Traduction.rs_NouveauFiltre0, string.Empty);
}
