/*
 * Shows a PowerPoint shape's linked workbook source: its path, file name, sheet, address and
 * whether it is a table or a chart. The constructor stores the path and starts an asynchronous
 * existence check through RegleClasseurSourceExiste. OuvrirFichierCommand opens the path with the
 * system's associated program, and it is enabled only while that check reports the file as
 * present.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.Regles;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyOffice.FW.FW.Classe;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

public sealed class ShapeVM: VueModeleBase<ShapePpt>, IShapeVM
{
    private readonly RegleClasseurSourceExiste _regleClasseurSourceExiste;
    /// <summary>
    /// Full path given at construction; every path-based property and the open command read it.
    /// </summary>
    private readonly string _pathClasseurComplet;

    internal ShapeVM(ShapePpt shapePpt, string pathPpt) : base(shapePpt)
    {
        _pathClasseurComplet = pathPpt;
        // The rule receives this view model and its check is started right away, so the result is
        // available to CanOuvrirFichier.
        _regleClasseurSourceExiste = new RegleClasseurSourceExiste(this);
        RegleClasseurSourceExiste.VerifierAsync();
    }

    public RegleClasseurSourceExiste RegleClasseurSourceExiste
    {
        get { return _regleClasseurSourceExiste; }
    }

    #region PathClasseurComplet
 
    public string PathClasseurComplet { get { return _pathClasseurComplet; } }
    #endregion

    #region NomFichierSeul
 
    public string NomFichierSeul { get{ return PathHelper.GetNomFichier(PathClasseurComplet, true); } }
    #endregion
 
    #region ToolTipPathClasseurComplet
 
    /// <summary>
    /// The tooltip combines the translated "open file" label with the full path.
    /// </summary>
    public string ToolTipPathClasseurComplet { get { return Traduction.rs_OuvrirLeFichier + ": " + PathClasseurComplet; } }
    #endregion
 
    
    #region Adresse
 
    public string Adresse { get { return ObjetBinded.Adresse; } }
    #endregion
 
    #region NomFeuille
 
    public string NomFeuille { get { return ObjetBinded.NomFeuille; } }
    #endregion


    internal string GetNomSlide()
    {
        return ObjetBinded.NomSlide;
    }
 

    #region TypeShape
 
    public string TypeShape
    {
        get 
        {
            // A shape that is not a chart is labelled as a table.
            if (ObjetBinded.IsGraphique == false)
                return Traduction.rs_Tableau;
            else
                return Traduction.rs_Graphique;
        }
    }
    #endregion

    #region OuvrirFichierCommand

    public ICommand OuvrirFichierCommand
    {
        get
        {
            // The command is created on first read; its ability to run depends on the
            // source-exists rule.
            return _ouvrirFichierCommand ??= new DelegateCommand(OnOuvrirFichier, CanOuvrirFichier);
        }
    }
    private ICommand _ouvrirFichierCommand;
    private void OnOuvrirFichier()
    {
        // Starts the workbook by its path with empty arguments, so the system's default program
        // for that file type opens it.
        ProcessHelper.Start(PathClasseurComplet, string.Empty);
    }
    private bool CanOuvrirFichier()
    {
        // Opening is offered only while the existence rule is respected.
        return RegleClasseurSourceExiste.IsRespected;
    }
    #endregion
}
