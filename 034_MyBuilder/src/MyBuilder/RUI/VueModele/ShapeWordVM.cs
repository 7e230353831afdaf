/*
 * Presents a table or chart shape taken from a workbook file, deriving its display name, tooltip
 * and type label from the stored path and the bound shape. A source-exists rule is built and
 * started in the constructor, and its IsRespected result enables or disables the command that
 * opens the file.
 */
using System.Windows.Input;
using MyBuilder.RUI.VueModele.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.RUI.VueModele;
using MyOffice.FW.FW.Classe;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

public sealed class ShapeWordVM : VueModeleBase<ShapeWord>, IShapeVM
{
    private readonly Regles.RegleClasseurSourceExiste regleClasseurSourceExiste;

    private readonly string pathClasseurComplet;

    private ICommand ouvrirFichierCommand;

    internal ShapeWordVM(ShapeWord c, string e)
        : base(c)
    {
        // Stored before the rule is built, so the path is already set when the rule receives this
        // instance.
        pathClasseurComplet = e;
        regleClasseurSourceExiste = new Regles.RegleClasseurSourceExiste(this);
        RegleClasseurSourceExiste.VerifierAsync();
    }

    public Regles.RegleClasseurSourceExiste RegleClasseurSourceExiste => regleClasseurSourceExiste;

    public string PathClasseurComplet => pathClasseurComplet;

    public string NomFichierSeul => PathHelper.GetNomFichier(PathClasseurComplet, true);

    public string ToolTipPathClasseurComplet => Traduction.rs_OuvrirLeFichier + ':' + PathClasseurComplet;

    public string Adresse => ((ShapeBase)ObjetBinded).Adresse;

    public string NomFeuille => ((ShapeBase)ObjetBinded).NomFeuille;

    public string TypeShape
    {
        get
        {
            // IsGraphique false yields the table label, and true yields the chart label.
            if (!((ShapeBase)ObjetBinded).IsGraphique)
            {
                return Traduction.rs_Tableau;
            }

            return Traduction.rs_Graphique;
        }
    }

    public ICommand OuvrirFichierCommand
    {
        get
        {
            // Built on first access and then reused, with CanOuvrirFichier supplying its
            // can-execute check.
            return ouvrirFichierCommand ?? (ouvrirFichierCommand = new GalroVik.RUI.VueModele.DelegateCommand(OuvrirFichier, CanOuvrirFichier));
        }
    }

    private void OuvrirFichier()
    {
        ProcessHelper.Start(PathClasseurComplet, string.Empty, false, false, false);
    }

    private bool CanOuvrirFichier()
    {
        return RegleClasseurSourceExiste.IsRespected;
    }
}
