/*
 * User control that shows glossary items as tiles and lets them be reordered by drag and drop. It
 * passes its DataContext, which must be a ListeTuileVM of glossary items, to the inner tile list.
 * It also acts as both drag source and drop target for that list's ListView. Drops are accepted
 * only for tiles of the exact glossary tile type, and each is handed to the list view model
 * together with its new position.
 */
using VelmeRex.BI.Classe;
using GalroVik.FW.Services.Outils;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.ExtMenu;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Ribbon;
using GalroVik.RUI.Helper.HelperService;
using MyKernel.RUI.Vue.DragAndDropManager;
using VelmeRex.BI.Services.Outils;

namespace Dialogs
{
    /// <summary>
    /// Logique d'interaction pour GlossaryTileListControl.xaml
    /// </summary>
    internal sealed partial class GlossaryTileListControl : UserControl, IListeTuileDragAndDropManager<ItemGlossaireVM, ItemGlossaire>
    {
        /// <summary>
        /// The default value is the TelbeZaLight brush color, converted to a System.Drawing.Color.
        /// </summary>
        public readonly static DependencyProperty CouleurBoutonsDActionProperty = DependencyProperty.Register(nameof(CouleurBoutonsDAction), typeof(System.Drawing.Color), typeof(GlossaryTileListControl), new PropertyMetadata(Couleurs.TelbeZaLight.Color.ToDrawingColor()));

        DragManager<TuileVM<ItemGlossaireVM, ItemGlossaire>> _dragManager;

        DropManager _dropManager;

        public System.Drawing.Color CouleurBoutonsDAction
        {
            get { return (System.Drawing.Color)GetValue(CouleurBoutonsDActionProperty); }
            set { SetValue(CouleurBoutonsDActionProperty, value); }
        }


        public GlossaryTileListControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += UCReport_DataContextChanged;
        }

        public ListeTuileVM<ItemGlossaireVM, ItemGlossaire> GetListeTuile()
        {
            // This is a direct cast: a DataContext of any other type throws, and a null one makes
            // callers such as Selecteur throw when they use the result.
            return (ListeTuileVM<ItemGlossaireVM, ItemGlossaire>)this.DataContext;
        }


        private void UCReport_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The inner list receives the DataContext even when drag and drop is turned off.
            this.tileList.DataContext = this.DataContext;
            if (this.tileList.AllowDragAndDrop == false) return;
            IConteneurDraggable<TuileVM<ItemGlossaireVM, ItemGlossaire>> draggable = this;
            IConteneurDroppable<TuileVM<ItemGlossaireVM, ItemGlossaire>> droppable = this;
            // The managers are built on the first DataContext change only. Later changes just
            // point the existing managers back at this control.
            if (this._dragManager == null)
            {
                this._dragManager = FabriqueDragManager.Create<TuileVM<ItemGlossaireVM, ItemGlossaire>>(this.tileList.ListView, draggable, EnumComposant.Centre);
                this._dropManager = new DropItemsControlManager<ListViewItem>(this.tileList.ListView, droppable);
            }
            else
            {
                this._dragManager.Draggable = draggable;
                this._dropManager.SetDroppable(droppable);
            }
        }


        public void FinaliserDrag()
        {
        }

        public bool IsAllowDrag(object draggable)
        {
            // The check is an exact type match, so subclasses of the tile type are refused.
            if (draggable.GetType() == typeof(TuileVM<ItemGlossaireVM, ItemGlossaire>)) return true;
            return false;
        }

        public ISelecteur<MyKernel.RUI.VueModele.TuileVM<ItemGlossaireVM, VelmeRex.BI.Classe.ItemGlossaire>> Selecteur => this.GetListeTuile().Selecteur;

        public DragDropEffects IsAllowDrop(object droppable)
        {
            if (droppable.GetType() == typeof(TuileVM<ItemGlossaireVM, ItemGlossaire>))
                return this.IsAllowDrop((TuileVM<ItemGlossaireVM, ItemGlossaire>)droppable);
            return DragDropEffects.None;
        }

        public void Dropper(object droppable, int newPosition, IConteneurDraggable draggable)
        {
            if (droppable.GetType() == typeof(TuileVM<ItemGlossaireVM, ItemGlossaire>))
                this.Dropper((TuileVM<ItemGlossaireVM, ItemGlossaire>)droppable, newPosition, draggable);
        }


        public bool IsReceveurGroupe(object objet)
        {
            // This list never takes a dropped item as a group receiver.
            return false;
        }

        #region IListeTuileDragAndDropManager

        public DragDropEffects IsAllowDrop(TuileVM<ItemGlossaireVM, ItemGlossaire> tuile)
        {
            // Every glossary tile that reaches here may be moved; no other check is made.
            return DragDropEffects.Move;
        }

        public void Dropper(TuileVM<ItemGlossaireVM, ItemGlossaire> tuile, int position, IConteneurDraggable draggable)
        {
            this.GetListeTuile().Dropper(tuile, position);
        }

        #endregion
    }
}
