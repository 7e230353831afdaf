/*
 * Counts how many items of a list that can wrap onto several rows sit below its first row, and
 * shows that count on a button inside the scroll viewer's template. The count is redone whenever
 * the list resizes and whenever one of its own item containers renders. The button is rewritten
 * only when the count changes. Wheel scrolling is swallowed, and a mouse-up anywhere on the list
 * runs the bound command.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MyCore.FW.Helper;

namespace GalroVik.RUI.Composant
{
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_ScrollButton", Type = typeof(Button))]
    public sealed class MyCompressedListBox : ListBox
    {
        private ScrollViewer m_scrollViewer;
        private Button m_scrollButton;
        /// <summary>
        /// Last computed count of items outside the first row; it starts at 0 and each new count is
        /// compared with it.
        /// </summary>
        private int m_scrollCount;

        /// <summary>
        /// Registers the four dependency properties, each under a name obtained from the helper
        /// given a lambda that selects the matching property. It then points the default style key
        /// at this type so the theme style for it applies.
        /// </summary>
        static MyCompressedListBox()
        {
            Expression<Func<MyCompressedListBox, string>> expLibelleBouton = a => a.LibelleBouton;
            LibelleBoutonPropertyName = ReflexionHelper<MyCompressedListBox>.GetNomMembreSansAjout(expLibelleBouton);

            LibelleBoutonProperty = DependencyProperty.Register(
            name: LibelleBoutonPropertyName,
            propertyType: typeof(string),
            ownerType: typeof(MyCompressedListBox),
            typeMetadata: new UIPropertyMetadata(null));

            Expression<Func<MyCompressedListBox, ICommand>> expMyCommand = a => a.MyCommand;
            MyCommandPropertyName = ReflexionHelper<MyCompressedListBox>.GetNomMembreSansAjout(expMyCommand);

            MyCommandProperty = DependencyProperty.Register(
            name: MyCommandPropertyName,
            propertyType: typeof(ICommand),
            ownerType: typeof(MyCompressedListBox),
            typeMetadata: new UIPropertyMetadata(null));

            Expression<Func<MyCompressedListBox, object>> expMyCommandParameter = a => a.MyCommandParameter;
            MyCommandParameterPropertyName = ReflexionHelper<MyCompressedListBox>.GetNomMembreSansAjout(expMyCommandParameter);

            MyCommandParameterProperty = DependencyProperty.Register(
            name: MyCommandParameterPropertyName,
            propertyType: typeof(object),
            ownerType: typeof(MyCompressedListBox),
            typeMetadata: new UIPropertyMetadata(null));

            Expression<Func<MyCompressedListBox, string>> expFiligrane = a => a.Filigrane;
            FiligranePropertyName = ReflexionHelper<MyCompressedListBox>.GetNomMembreSansAjout(expFiligrane);

            FiligraneProperty = DependencyProperty.Register(
                name: FiligranePropertyName,
                propertyType: typeof(string),
                ownerType: typeof(MyCompressedListBox),
                typeMetadata: new UIPropertyMetadata(null));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyCompressedListBox), new FrameworkPropertyMetadata(typeof(MyCompressedListBox)));
        }

        public MyCompressedListBox()
        {
            SizeChanged += MyCompressedListBox_SizeChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_scrollViewer = Template.FindName("PART_ScrollViewer", this) as ScrollViewer;
            if (m_scrollViewer != null)
            {
                // The button belongs to the scroll viewer's own template, so it is looked up only
                // once that viewer has loaded.
                m_scrollViewer.Loaded += m_scrollViewer_Loaded;
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Marking the wheel event handled before the base call keeps the inner scroll viewer
            // from scrolling the list.
            e.Handled = true;
            base.OnPreviewMouseWheel(e);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each container holds this list so that rendering the container triggers
            // RecountWrappedItems.
            return new MyCompressedListBoxItem(this);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Runs on every mouse-up over the list, items included, but only when the command
            // accepts the current parameter.
            if (MyCommand != null && MyCommand.CanExecute(MyCommandParameter))
            {
                MyCommand.Execute(MyCommandParameter);
            }
        }

        /// <summary>
        /// Counts generated containers whose top-left corner in screen coordinates lies more than
        /// one pixel off the list's content origin, which is just inside the border and padding.
        /// Example: a list top at screen Y 100 with a border of 1 and padding of 2 gives a
        /// reference Y of 103. An item at Y 103 is on the first row and is skipped, while one at Y
        /// 125 is counted. Items without a generated container are ignored.
        /// </summary>
        internal void RecountWrappedItems()
        {
            int nbItem = 0;
            Point itemPoint = PointToScreen(new Point(Padding.Left + BorderThickness.Left, Padding.Top + BorderThickness.Top));
            foreach (ListBoxItem item in Items.OfType<object>().Select(a => ItemContainerGenerator.ContainerFromItem(a) as ListBoxItem))
            {
                if (item != null)
                {
                    Point itemPointt = item.PointToScreen(new Point(0, 0));
                    if (Math.Abs(itemPointt.Y - itemPoint.Y) > 1)
                    {
                        nbItem++;
                    }
                }
            }

            // Skipping an unchanged count matters because every item render calls this method.
            if (m_scrollCount != nbItem)
            {
                m_scrollCount = nbItem;
                UpdateButton();
            }
        }

        private void m_scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            m_scrollViewer.Loaded -= m_scrollViewer_Loaded;
            m_scrollButton = m_scrollViewer.Template.FindName("PART_ScrollButton", m_scrollViewer) as Button;
            UpdateButton();
        }

        private static void MyCompressedListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is MyCompressedListBox myCompressedListBox)
            {
                myCompressedListBox.RecountWrappedItems();
            }
        }

        /// <summary>
        /// Does nothing until the button has been found. With no label the button shows the bare
        /// count. A label containing a brace is used as a format string with the count as argument
        /// 0, so "+{0}" with 3 gives "+3". Any other label is shown as is, without the count.
        /// </summary>
        private void UpdateButton()
        {
            if (m_scrollButton != null)
            {
                if (string.IsNullOrEmpty(LibelleBouton))
                    m_scrollButton.Content = m_scrollCount;
                else
                {
                    if (LibelleBouton.Contains("{", StringComparison.OrdinalIgnoreCase))
                        m_scrollButton.Content = string.Format(LibelleBouton, m_scrollCount);
                    else
                        m_scrollButton.Content = LibelleBouton;
                }

                m_scrollViewer?.Measure(new Size());
            }
        }

        /// <summary>
        /// Label or format string read by UpdateButton. It has no change callback, so a new label
        /// shows only on the next count change or load.
        /// </summary>
        public string LibelleBouton
        {
            get => (string) GetValue(LibelleBoutonProperty);
            set => SetValue(LibelleBoutonProperty, value);
        }

        public ICommand MyCommand
        {
            get => (ICommand) GetValue(MyCommandProperty);
            set => SetValue(MyCommandProperty, value);
        }

        public object MyCommandParameter
        {
            get => GetValue(MyCommandParameterProperty);
            set => SetValue(MyCommandParameterProperty, value);
        }

        public string Filigrane
        {
            get => (string) GetValue(FiligraneProperty);
            set => SetValue(FiligraneProperty, value);
        }

        public static readonly DependencyProperty LibelleBoutonProperty;
        private static readonly string LibelleBoutonPropertyName;

        public static readonly DependencyProperty MyCommandProperty;
        private static readonly string MyCommandPropertyName;

        public static readonly DependencyProperty MyCommandParameterProperty;
        private static readonly string MyCommandParameterPropertyName;

        public static readonly DependencyProperty FiligraneProperty;
        private static readonly string FiligranePropertyName;
    }

    /// <summary>
    /// Container that calls back into its owning list on every render, so the count is taken after
    /// layout has placed it.
    /// </summary>
    public sealed class MyCompressedListBoxItem : ListBoxItem
    {
        private readonly MyCompressedListBox m_myCompressedListBox;

        public MyCompressedListBoxItem(MyCompressedListBox myCompressedListBox)
        {
            m_myCompressedListBox = myCompressedListBox;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            m_myCompressedListBox?.RecountWrappedItems();
        }
    }
}
