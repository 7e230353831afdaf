using System.Collections.Generic;
using System.Linq;
using App.Views;
using GalroVik.RUI.VueModele;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyOffice.FW.FW.Classe;

/// <summary>
/// The Builder's reports pasted into a PowerPoint presentation, slide by slide: each group's key is the
/// workbook that its shapes come from.
/// </summary>
internal sealed class ListVM : VueModeleBaseDC
{
    private readonly string _nomPresentation;
    private readonly MyObservableCollectionSimple<SlideViewModel> _diapositives;

    internal ListVM(IEnumerable<IGrouping<string, ShapeBase>> groupsShape, string nomPresentation)
    {
        _nomPresentation = nomPresentation;
        var shapes = groupsShape.SelectMany(group => group.Select(shape => new ShapeVM((ShapePpt)shape, group.Key)));
        _diapositives = new MyObservableCollectionSimple<SlideViewModel>(shapes.GroupBy(shape => shape.GetNomSlide()).Select(slide => new SlideViewModel(slide.Key, slide)));
    }

    public string NomPresentation => _nomPresentation;

    public MyObservableCollectionSimple<SlideViewModel> Diapositives => _diapositives;
}
