using System.Collections.Generic;
using System.Linq;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace Dialogs
{
    /// <summary>
    /// What the palette choice's undo step reads of an editor: whether its palette is one of the theme's own
    /// (not inherited from the project), whether it is new, and the edits it writes into its palette.
    /// </summary>
    internal sealed partial class PaletteEditorVM
    {
        /// <summary>The palette belongs to the edited theme's manager (an inherited palette is only chosen).</summary>
        internal bool IsDefaultFromTheme { get; init; }

        /// <summary>The palette was added (or duplicated) in this window and is not yet in the manager.</summary>
        internal bool IsNouvelle { get; init; }

        /// <summary>The palette as it stood when the window opened, which undoing the choice restores.</summary>
        internal IPalette? Copie { get; init; }

        /// <summary>The list holds this palette and the editor changed nothing of it.</summary>
        internal bool IsEqual(IEnumerable<IPalette> palettes) => !IsModified && !IsNouvelle && palettes.Contains(ObjetBinded);

        /// <summary>Gives the palette back what it held when the window opened.</summary>
        internal void RestaurerPalette() => ObjetBinded.Copy(Copie!, new CopyArgs());

        /// <summary>Writes the edited name, colours, trend colours and variation into the palette.</summary>
        internal void AppliquerSurPalette()
        {
            if (ObjetBinded is Palette palette)
            {
                palette.Nom = Nom;
                palette.AddCouleurs(ListeCouleur.Select((item, index) => new CouleurTheme(EnumTypeCouleur.Palette, index, item.Couleur)).ToList());
                palette.TendancePositive = new CouleurTheme(EnumTypeCouleur.Tendance, 0, CouleurTendancePositive!.Couleur);
                palette.TendanceNeutre = new CouleurTheme(EnumTypeCouleur.Tendance, 1, CouleurTendanceNeutre!.Couleur);
                palette.TendanceNegative = new CouleurTheme(EnumTypeCouleur.Tendance, 2, CouleurTendanceNegative!.Couleur);
            }
            else if (ObjetBinded is PaletteTelbeZa paletteTelbeZa)
            {
                paletteTelbeZa.Variation = Variation;
                paletteTelbeZa.TendancePositive = new CouleurTheme(EnumTypeCouleur.Tendance, 0, CouleurTendancePositive!.Couleur);
                paletteTelbeZa.TendanceNeutre = new CouleurTheme(EnumTypeCouleur.Tendance, 1, CouleurTendanceNeutre!.Couleur);
                paletteTelbeZa.TendanceNegative = new CouleurTheme(EnumTypeCouleur.Tendance, 2, CouleurTendanceNegative!.Couleur);
            }
        }
    }
}
