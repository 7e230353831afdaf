/*
 * Window built around a GestionETLVM. It uses the view model as data context on first activation
 * and tells it to close ETL management when the window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using MyData.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace MyData.RUI.Vue.Fenetres;

/// <summary>
/// Logique d'interaction pour FormGestionETL.xaml
/// </summary>
public sealed partial class FormGestionETL : MyWindow
{
    private readonly GestionETLVM _gestionETL;

    public FormGestionETL(GestionETLVM gestion)
    {
        this._gestionETL = gestion;
        InitializeComponent();
    }

    public override string NomUniquePourSizeForm
    {
        get
        {
            return "FormGestionETL";
        }
    }

    protected override void OnActivated(EventArgs args)
    {
        base.OnActivated(args);

        // Only an empty DataContext is replaced, so a context assigned earlier is kept.
        if (DataContext == null)
        {
            DataContext = this._gestionETL;
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        // FermerGestionETL runs after the base handler, whether or not that handler set Cancel.
        this._gestionETL.FermerGestionETL();
    }
}
