/*
 * Displays a list of condition tiles and acts as both drag source and drop target for
 * TuileVM<ConditionVM, ReportCenter> items inside ListeTuiles.ListView. Its DataContext must be a
 * ListeTuileVM of the same types. Whenever the DataContext changes, it is copied to ListeTuiles,
 * and the drag and drop managers are created the first time ListeTuiles allows drag and drop. The
 * untyped IsAllowDrop and Dropper overloads check the object's exact runtime type and forward
 * matching tiles to the typed overloads. The typed overloads accept every tile as a move and hand
 * the drop, with its target index, to the view model's Dropper.
 */
#region Using Directives

using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using MyBuilder.RUI.Vue.Fenetres;
using MyBuilder.RUI.VueModele;
using VelmeRex.BI.Classe;
using MyKernel.RUI.VueModele;

#endregion Using Directives

namespace Dialogs
{
    internal sealed partial class ConditionTilesControl : System.Windows.Controls.UserControl, IListeTuileDragAndDropManager<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable<MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>>, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDroppable<MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>>, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDroppable
    {
        /// <summary>
        /// Created together with dropManager on the first DataContext change that allows drag and
        /// drop; afterwards both are only re-pointed at this control.
        /// </summary>
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>> dragManager;
        private MyKernel.RUI.Vue.DragAndDropManager.DropManager dropManager;

        /// <summary>
        /// Defaults to the TelbeZaLight colour converted to System.Drawing.Color; the property
        /// type is the drawing colour, not a WPF brush.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CouleurBoutonsDActionProperty = System.Windows.DependencyProperty.Register(ConfigStore.zt(1897962662), typeof(System.Drawing.Color), typeof(ConditionTilesControl), new System.Windows.PropertyMetadata(GalroVik.RUI.Helper.CouleursHelper.ToDrawingColor(GalroVik.RUI.Vue.Resources.Couleurs.TelbeZaLight.Color)));
        /// <summary>
        /// Accessors go through GetValue and SetValue so bindings and styles on the dependency
        /// property apply; the getter unboxes the stored System.Drawing.Color.
        /// </summary>
        public System.Drawing.Color CouleurBoutonsDAction
        {
            get => (System.Drawing.Color)GetValue(CouleurBoutonsDActionProperty);
            set => SetValue(CouleurBoutonsDActionProperty, value);
        }

        public ConditionTilesControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Direct cast: a DataContext of another type throws InvalidCastException and a null
        /// DataContext yields null, so Selecteur and the typed Dropper then fail.
        /// </summary>
        public ListeTuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter> GetListeTuileVM()
            => (ListeTuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>)DataContext;

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // ListeTuiles gets the view model before the drag and drop check, so the list is bound
            // even when drag and drop is off.
            ListeTuiles.DataContext = DataContext;

            if (!ListeTuiles.AllowDragAndDrop)
            {
                return;
            }

            MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable<MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>> monDraggable = this;

            MyKernel.RUI.Vue.DragAndDropManager.IConteneurDroppable monDroppable = this;

            // Managers are created on the inner ListView only once; later DataContext changes
            // reuse them instead of attaching a second pair.
            if (dragManager == null)
            {
                dragManager = MyKernel.RUI.Vue.DragAndDropManager.FabriqueDragManager.Create(ListeTuiles.ListView, monDraggable, MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.Report);
                dropManager = new MyKernel.RUI.Vue.DragAndDropManager.DropItemsControlManager<ListViewItem>(ListeTuiles.ListView, monDroppable);
                return;
            }

            dragManager.Draggable = monDraggable;
            dropManager.SetDroppable(monDroppable);
        }

        public void FinaliserDrag()
        {

        }

        public bool IsAllowDrag(System.Object o)
        {
            // Exact type comparison: a subclass of the tile type is rejected, and a null argument
            // throws on GetType.
            if (o.GetType() == typeof(MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>))
                return true;

            return false;
        }

        public GalroVik.RUI.VueModele.Interface.ISelecteur<MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>> Selecteur
            => GetListeTuileVM().Selecteur;

        public System.Windows.DragDropEffects IsAllowDrop(object o)
        {
            if (o.GetType() == typeof(MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>))
                return IsAllowDrop((MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>)o);

            return System.Windows.DragDropEffects.None;
        }

        public void Dropper(object o, int index, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable conteneurDraggableSource)
        {
            if (o.GetType() == typeof(MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>))
                Dropper((MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter>)o, index, conteneurDraggableSource);
        }

        /// <summary>
        /// This container never acts as a group receiver.
        /// </summary>
        public bool IsReceveurGroupe(object o)
            => false;

        /// <summary>
        /// Any tile of this type is accepted as a move, whatever container it came from.
        /// </summary>
        public System.Windows.DragDropEffects IsAllowDrop(MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter> o)
            => System.Windows.DragDropEffects.Move;

        /// <summary>
        /// The source container is not used; the view model's Dropper decides what the drop does at
        /// index.
        /// </summary>
        public void Dropper(MyKernel.RUI.VueModele.TuileVM<MyPage.RUI.VueModele.ConditionVM, VelmeRex.BI.Classe.ReportCenter> sender, int index, MyKernel.RUI.Vue.DragAndDropManager.IConteneurDraggable conteneurDraggableSource)
            => GetListeTuileVM().Dropper(sender, index);
    }
}
