/*
 * Lazily collects the auto-filter cells below a cell, skipping operation cells and looking through
 * numeric database cells into their own children.
 */
#region

using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Classe;
using MyBuilder.Engine.Moteur.Interface;
using MyCore.FW.Helper;

#endregion

namespace MyBuilder.Engine.Moteur;

[DebuggerDisplay(
    "Profondeur = {ProfondeurLigne}-{ProfondeurColonne}, GetEnregistrement() = {_Debug._Debug}, Enregistrement = {Enregistrement._Debug}, Stocked = {new MyKernel.Moteur.Classe.Enregistrement(_ValeurStocked)._Debug}"
)]
public sealed partial class Cellule : IValueProvider, ICelluleMoteurMiseEnForme<Cellule>
{
    private IEnumerable<Cellule> PossedeEnfantsAutoFiltres()
    {
        // A cell with no children yields nothing.
        if (Fils != null)
            foreach (var fils in Fils)
            {
                if (fils.IsCelluleOperation)
                    continue;

                if (fils.EstChampReportAutoFiltre)
                {
                    yield return fils;
                    // An auto-filter child is returned as is, and its own children are not
                    // searched.
                    continue;
                }

                if (fils.IsNumeriqueBDD)
                {
                    // The recursion through a numeric child keeps only its first auto-filter
                    // descendant, so each numeric child adds zero or one cell.
                    var filleNumerique =
                        fils.PossedeEnfantsAutoFiltres().FirstOrDefault();

                    if (filleNumerique != null)
                    {
                        yield return filleNumerique;
                    }
                }
            }
    }
}
