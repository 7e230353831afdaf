/*
 * ListBox that shows join items as TreeLinkItem containers on a canvas found in its template, and
 * works with a SelectableDiagramControl host. Each container is created with bindings to
 * properties of its item, using names taken from JointureVM. It also gets command and flag
 * bindings that are resolved against this list box under its ScaleSize path. Selecting a container
 * raises it above its siblings on the canvas. SetHost must be called before FindTreeItem, and the
 * canvas is only known after OnApplyTemplate has run.
 */
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

namespace App.Views
{
    [TemplatePart(Name = "PART_Canvas", Type = typeof(Canvas))]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(TreeLinkItem))]
    internal sealed class CanvasListBox : ListBox
    {
        #region Members

        /// <summary>
        /// Canvas named PART_Canvas in the template; it is null until OnApplyTemplate runs, or when
        /// the template has no such Canvas.
        /// </summary>
        private Canvas m_Canvas;
        /// <summary>
        /// Diagram control whose drag canvas FindTreeItem searches; it is set from outside through
        /// SetHost.
        /// </summary>
        private SelectableDiagramControl m_Host;
        #endregion Members
        #region Constructor

        public CanvasListBox()
        {

        }

        #endregion Constructor

        #region Properties
        internal Canvas GetCanvas()
        {
            return m_Canvas;
        }
        private void SetCanvas(Canvas value)
        {
            m_Canvas = value;
        }
        internal SelectableDiagramControl GetHost()
        {
            return m_Host;
        }
        internal void SetHost(SelectableDiagramControl e)
        {
            m_Host = e;
        }


        #region ItemWidth
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ItemWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register(nameof(ItemWidth), typeof(double), typeof(CanvasListBox), new PropertyMetadata(1.0d));
        #endregion ItemWidth
        #endregion Properties

        #region Override
        protected override DependencyObject GetContainerForItemOverride()
        {
            // The container keeps a reference to this list box. The item-level bindings below have
            // no Source, so they resolve against the container's data context, which the
            // ItemsControl sets to the item.
            TreeLinkItem lien = new TreeLinkItem(this);
            // Binding
            lien.SetBinding(TreeLinkItem.FirstFieldProperty, new Binding(JointureVM.Champ1Name)
            {
                Mode =  BindingMode.OneWay
            });
            lien.SetBinding(TreeLinkItem.SecondFieldProperty, new Binding(JointureVM.Champ2Name)
            {
                Mode =  BindingMode.OneWay
            });
            // The colour value passes through a converter to a brush before it reaches LinkColor.
            lien.SetBinding(TreeLinkItem.LinkColorProperty, new Binding(JointureVM.ApercuCouleurName)
            {
                Mode = BindingMode.OneWay, Converter = GalroVik.RUI.Vue.Resources.Converters.ConverterMediaColorToBrush
            });
            lien.SetBinding(TreeLinkItem.IsVirtualLinkProperty, new Binding(JointureVM.IsLienVirtuelName)
            {
                Mode = BindingMode.OneWay
            });
            lien.SetBinding(TreeLinkItem.IsExternal1Property, new Binding(JointureVM.IsExterne1Name)
            {
                Mode = BindingMode.OneWay
            });
            lien.SetBinding(TreeLinkItem.IsExternal2Property, new Binding(JointureVM.IsExterne2Name)
            {
                Mode = BindingMode.OneWay
            });
            // This binding is two-way, unlike the others, so selecting the container writes
            // IsSelected back to the item, and a change on the item selects or deselects the
            // container.
            lien.SetBinding(ListBoxItem.IsSelectedProperty, new Binding(SelectedBaseVM<Jointure>.IsSelectedName)
            {
                Mode = BindingMode.TwoWay
            });
            lien.SetBinding(TreeLinkItem.IsFilterVisibleProperty, new Binding(JointureVM.HasFiltreName)
            {
                Mode = BindingMode.OneWay
            });
            lien.SetBinding(TreeLinkItem.FilterTextProperty, new Binding(JointureVM.FiltreTexteName)
            {
                Mode = BindingMode.OneWay
            });
            lien.SetBinding(TreeLinkItem.DifferentTypeInfoProperty, new Binding(JointureVM.InformationChampTypeDifferentName)
            {
                Mode = BindingMode.OneWay
            });
            lien.SetBinding(TreeLinkItem.JoinRuleProperty, new Binding(JointureVM.RegleIndexJointureName)
            {
                Mode = BindingMode.OneWay
            });

            // Binding pour JoinPropertiesCommand
            var b = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ScaleSize." + ConstructionModeleVM.PropertyNameCopie),
                Mode = BindingMode.OneWay
            };

            // These command and flag bindings set Source to this list box, so each path
            // ("ScaleSize." followed by a constant name) is looked up on the list box rather than
            // on the item. Every container therefore shares the same targets.
            lien.SetBinding(TreeLinkItem.JoinPropertiesCommandProperty, b);
            // Binding pour DeleteCommand
            var d = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ScaleSize." + ConstructionModeleVM.PropertyNameUndo),
                Mode = BindingMode.OneWay
            };

            lien.SetBinding(TreeLinkItem.DeleteCommandProperty, d);
            // Binding pour ConvertCommand
            var c = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ScaleSize." + ConstructionModeleVM.PropertyNameRedo),
                Mode =  BindingMode.OneWay
            };

            lien.SetBinding(TreeLinkItem.ConvertCommandProperty, c);

            // Binding pour ShowMultiQuery
            var e = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ScaleSize." + ConstructionModeleVM.ChampsDestinationsPropertyName),
                Mode = BindingMode.OneWay
            };
            lien.SetBinding(TreeLinkItem.ShowMultiQueryProperty, e);

            // Binding pour VerifyJoinCommand
            var f = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ScaleSize." + ConstructionModeleVM.PropertyNamePaste),
                Mode = BindingMode.OneWay
            };

            lien.SetBinding(TreeLinkItem.VerifyJoinCommandProperty, f);
            // The handler is attached once for each created container; on selection it raises that
            // container on the canvas.
            lien.Selected += RoutedEventHandler;
            return lien;
        }

        private void RoutedEventHandler(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeLinkItem;
            // Only a container that is a direct child of the canvas is brought to front. The
            // canvas must already have been found by OnApplyTemplate.
            if (this.GetCanvas().Children.Contains(item))
            {
                MyData.RUI.Vue.Composants.CanvasHelper.BringToFront(this.GetCanvas(), item);
            }
        }
        #endregion Override

        #region Méthode Public
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // FindName runs after base.OnApplyTemplate so that the template is applied. The as
            // cast leaves the canvas null when PART_Canvas is missing or is not a Canvas.
            this.SetCanvas(this.Template.FindName("PART_Canvas", this) as Canvas);
        }
        #endregion Méthode Public

        #region Méthode Privé
        public DraggableResizableItem FindTreeItem(IChampArbre champ)
        {
            // Only items of the host's drag canvas that implement ITableMapping are searched;
            // other items are skipped.
            var tableMappings = this.GetHost().GetDragCanvas().Items.OfType<ITableMapping>();

            // The match is by reference identity with the field's TableMapping, so an equal but
            // distinct object does not match; the first match wins.
            var result = tableMappings.FirstOrDefault(x => ReferenceEquals(x, champ.TableMapping));
            if (result is not null)
            {
                // Returns the generated container for the matched item; when no item matches, the
                // method falls through to return null.
                return this.GetHost().GetDragCanvas().ContainerFromItem(result);
            }

            return null;
        }
        #endregion Méthode Privé
    }
}
