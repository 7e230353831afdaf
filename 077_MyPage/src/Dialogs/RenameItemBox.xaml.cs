/*
 * Dialog prefilled with the given text in ValueTextBox. OkCommand and AnnulerCommand both close it
 * through WindowManager.CloseWindow, and they differ only in passing true or false as the second
 * argument.
 */
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using System.Windows.Controls;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace Dialogs;

/// <summary>
/// Logique d'interaction pour RenameItemBox.xaml
/// </summary>
internal sealed partial class TextInputDialog : FormVM
{
    private ICommand? _okCommand;
    private ICommand? _annulerCommand;

    public TextInputDialog(string puretmp)
    {
        InitializeComponent();
        ValueTextBox.Text = puretmp;
    }

    public override string NomUniquePourSizeForm => "RenameItemPageElementBox";

    /// <summary>
    /// The command is created on first access and then cached, so bindings that read it repeatedly
    /// get the same instance.
    /// </summary>
    public ICommand OkCommand =>
        this._okCommand ?? (this._okCommand = new DelegateCommand(() => WindowManager.CloseWindow(this, true, true)));

    public ICommand AnnulerCommand =>
        this._annulerCommand ?? (this._annulerCommand = new DelegateCommand(() => WindowManager.CloseWindow(this, false, true)));
}
