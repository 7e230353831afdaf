using MyCore.FW.Helper;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public partial class AlerteVM
    {
        /// <summary>
        /// The value box serves the highlight and value types that compare with a value.
        /// </summary>
        public bool IsValeurVisible => selectedTypeAlerte != null
            && AlerteIconHelper.GetIconKind(selectedTypeAlerte.Valeur) is AlerteIconKind.Surbrillance or AlerteIconKind.Valeur
            && !selectedTypeAlerte.Valeur.IsIn(EnumAlerteAvanced.SurbrillanceCelluleVide, EnumAlerteAvanced.SurbrillanceCelluleNonVide, EnumAlerteAvanced.SurbrillanceDate, EnumAlerteAvanced.SurbrillanceDouble);

        /// <summary>
        /// The header choice serves an alert on a row or a column.
        /// </summary>
        public bool IsAfficherEnteteVisible => AppliquerA != null && AppliquerA.Valeur.IsIn(EnumAlerteAppliqueA.Ligne, EnumAlerteAppliqueA.Colonne);

        /// <summary>
        /// A data bar or an icon set draws in the cell, beside or instead of its value.
        /// </summary>
        public bool IsDeclancheur => selectedTypeAlerte != null && AlerteIconHelper.GetIconKind(selectedTypeAlerte.Valeur) is AlerteIconKind.Barre or AlerteIconKind.Icone;

        private sealed partial class CategoryScope
        {
            public NommableAlerteAvancedVM CreateNommable(EnumAlerteAvanced type) => new(type, ImagesGraphique.Uri("Alerte" + type), Categorie, t => t.GetLibelle(), null);
        }
    }
}
