using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    internal sealed class SizeFormWindow : MyWindow, IComponentConnector
    {
        private readonly SizeFormViewModel _viewModel;

        internal SizeFormWindow RootElement;

        internal TextBox ValueTextBox;

        internal GalroVik.RUI.Composant.TextBoxFiligrane WatermarkTextBox;

        internal DatePicker DateSelector;

        internal CheckBox ActiveCheckBox;

        internal GalroVik.RUI.Composant.MyCompressedListBox CompressedList;

        internal TextBox CommentTextBox;

        private bool _contentLoaded;

        public SizeFormWindow(SizeFormViewModel viewModel)
        {
            DataContext = viewModel;
            _viewModel = viewModel;
            InitializeComponent();
        }

        public override string NomUniquePourSizeForm => StringResolver.GetText(-1034653671);

        private void WatermarkTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            _viewModel.OuvrirSelection();
        }

        private void DateSelector_Loaded(object sender, RoutedEventArgs args)
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            Uri resourceLocator = new Uri(StringResolver.GetText(-1034653695), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    RootElement = (SizeFormWindow)target;
                    break;
                case 2:
                    ValueTextBox = (TextBox)target;
                    break;
                case 3:
                    WatermarkTextBox = (GalroVik.RUI.Composant.TextBoxFiligrane)target;
                    WatermarkTextBox.PreviewMouseUp += new MouseButtonEventHandler(WatermarkTextBox_PreviewMouseUp);
                    break;
                case 4:
                    DateSelector = (DatePicker)target;
                    DateSelector.Loaded += new RoutedEventHandler(DateSelector_Loaded);
                    break;
                case 5:
                    ActiveCheckBox = (CheckBox)target;
                    break;
                case 6:
                    CompressedList = (GalroVik.RUI.Composant.MyCompressedListBox)target;
                    break;
                case 7:
                    CommentTextBox = (TextBox)target;
                    break;
                default:
                    _contentLoaded = true;
                    break;
            }
        }
    }
}
