/*
 * Code-behind of the diffusion-center wizard window. It binds the given view model, keeps the
 * window vertically centred as its height changes, and runs the model's cancel command before
 * closing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using MyKernel.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;
using MyMessenger.RUI.VueModele;

namespace MyMessenger.RUI.Vue.Fenetres;

public sealed partial class FormAssistantDiffusionCenter
{
    public FormAssistantDiffusionCenter(AssistantDiffusionCenterDC dataContext)
    {
        InitializeComponent();
        DataContext = dataContext;
    }

    public override string NomUniquePourSizeForm { get; } = nameof(FormAssistantDiffusionCenter);

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (e.HeightChanged)
        {
            var oldH = e.PreviousSize.Height;
            var newH = e.NewSize.Height;
            // Half of the height change moves the top: growing from 400 to 500 raises Top by 50,
            // so the window grows evenly up and down.
            Top -= (newH - oldH) / 2.0;
        }
    }

    protected override void CloseClick(object sender, RoutedEventArgs e)
    {
        // The cast throws if DataContext has been replaced by another type. Cancel runs before the
        // base close, while the model is still bound.
        var model = ((AssistantDiffusionCenterDC)DataContext);
        ((ProprieteVueModeleDCBaseBase)model).AnnulerCommand.Execute(null!);
        base.CloseClick(sender, e);
    }
}
