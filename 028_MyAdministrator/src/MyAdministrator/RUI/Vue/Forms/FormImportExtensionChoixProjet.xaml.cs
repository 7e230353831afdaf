/*
 * Project-selection window for extension import. It binds the given ImportExtensionChoixProjetDC
 * directly after InitializeComponent.
 */
using MyAdministrator.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace MyAdministrator.RUI.Vue.Forms;

public sealed partial class FormImportExtensionChoixProjet : MyWindow
{
    public FormImportExtensionChoixProjet(ImportExtensionChoixProjetDC dataContext)
    {
        this.InitializeComponent();

        this.DataContext = dataContext;
    }

    public override string NomUniquePourSizeForm => "idiotize";
}
