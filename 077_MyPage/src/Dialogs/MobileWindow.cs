/*
 * Shows the blocks of a MobileBlocsContainer in ListBoxBlocs and, the first time the window is
 * activated, makes that list both a drag source and a drop target, with the container acting as
 * draggable and droppable for both managers.
 */
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using MyBuilder.RUI.VueModele;
using System.Windows.Controls;
using MyKernel.RUI.Vue.DragAndDropManager;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using GalroVik.RUI.Vue.Composants;
using MyBuilder.Engine.Interface;
using MyTranslation.FW;
using Dialogs;
using MyPage.RUI.VueModele;
using static IdentityModel.OidcConstants;
using MyBuilder.RUI.Vue.Fenetres;

namespace Dialogs
{
    internal sealed partial class MobileWindow : GalroVik.RUI.Vue.Fenetres.MyWindow
    {

        internal MobileWindow(MobileBlocsContainer e)
        {
            // DataContext is set before InitializeComponent so bindings in the markup resolve
            // against the container as the elements load.
            DataContext = e;
            InitializeComponent();
        }

        public override string NomUniquePourSizeForm
        {
            get => ConfigStore.zt(1897957080);
        }

        /// <summary>
        /// Returns null if DataContext has been replaced by something other than a
        /// MobileBlocsContainer.
        /// </summary>
        private MobileBlocsContainer GetConteneurBlocs()
            => DataContext as MobileBlocsContainer;

        private bool _dragDropAttache;

        /// <summary>
        /// Runs on every activation; drag and drop managers are attached to ListBoxBlocs
        /// only the first time the window is activated.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (_dragDropAttache)
                return;
            _dragDropAttache = true;

            // Both managers receive the same container, which serves as the drag source and the
            // drop handler for ListBoxBlocs.
            FabriqueDragManager.Create<MyPage.RUI.VueModele.BlocMobileVM>(ListBoxBlocs, GetConteneurBlocs(), MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.ListBox);
            new DropItemsControlManager<ListBoxItem>(ListBoxBlocs, GetConteneurBlocs());
        }
    }
}
