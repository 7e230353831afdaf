/*
 * View model listing a document's shapes. Grouped shapes are flattened into one collection, each
 * wrapped with its group's key. It exposes the update-link and close commands.
 */
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyOffice.FW.FW.Classe;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

internal sealed partial class WordShapesVM : VueModeleBaseDC
{

    #region Fields

    private readonly MyObservableCollectionSimple<IShapeVM> _shapes;


    #endregion

    #region Constructors

    internal WordShapesVM(IEnumerable<IGrouping<string, ShapeBase>> groupsShape)
    {
        _shapes = new MyObservableCollectionSimple<IShapeVM>();

        foreach (IGrouping<string, ShapeBase> group in groupsShape)
        {
            foreach (ShapeBase shape in group)
            {
                // Each shape is cast to ShapeWord, so a shape of another type throws
                // InvalidCastException; groups keep their order.
                Shapes.Add(new ShapeWordVM((ShapeWord)shape, group.Key));
            }
        }
    }
    #endregion

    #region Properties



    public MyObservableCollectionSimple<IShapeVM> Shapes => _shapes;


    #endregion

    #region Command

    private ICommand _mettreAJourLienCommand;
    /// <summary>
    /// Each command is created once, on first access. This one can run only when CanFermer allows
    /// it.
    /// </summary>
    public ICommand MettreAJourLienCommand => _mettreAJourLienCommand ??= new DelegateCommand(MettreAJourLien, CanFermer);

    private ICommand _fermerCommand;
    public ICommand FermerCommand => _fermerCommand ??= new DelegateCommand(Fermer);
    #endregion
}
