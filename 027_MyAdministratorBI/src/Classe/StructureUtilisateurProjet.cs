/*
 * Describes the six-column CSV layout used to import and export users. Each column is a static
 * ColonneCsv whose first constructor argument is its position. GetStructure lists the columns in
 * that order, and IsObligatoire and GetValeur both switch on that same position. One shared
 * instance is reached through Singleton, and the internal static getters hand single columns to
 * other code in the assembly. Updating existing users through this layout is declared impossible.
 */
using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyTranslation.FW;

namespace MyAdministrator.BI.Classe
{
    public sealed class StructureUtilisateurProjet: StructureCsvBase<Utilisateur>
    {
        #region Singleton

        private StructureUtilisateurProjet()
        {
        }

        /// <summary>
        /// The private constructor does nothing, so building the instance here is harmless even
        /// though the column fields below are assigned later. If the constructor ever read a
        /// column, it would see null, because static fields are initialised in textual order.
        /// </summary>
        private static readonly StructureUtilisateurProjet _Singleton = new StructureUtilisateurProjet();

        public static StructureUtilisateurProjet Singleton
        {
            get { return _Singleton; }
        }

        #endregion Singleton

        internal static ColonneCsv GetColonneLogin()
        {
            return _ColonneIdentifiant;
        }

        internal static ColonneCsv GetColonneNomUtilisateur()
        {
            return _ColonneUser;
        }

        internal static ColonneCsv GetColonnePrenom()
        {
            return _ColonneName;
        }

        internal static ColonneCsv GetColonneEmail()
        {
            return _ColonneEmail;
        }

        internal static ColonneCsv GetColonneIsAd()
        {
            return _ColonneIsAD;
        }

        internal static ColonneCsv GetColonneIsActif()
        {
            return _ColonneActif;
        }

        #region Colonnes

        /// <summary>
        /// The index passed first must match the case labels in IsObligatoire and GetValeur.
        /// Reordering or inserting a column means changing both switches and the list in
        /// GetStructure.
        /// </summary>
        private static readonly ColonneCsv _ColonneIdentifiant = new ColonneCsv(0, Langue.NomUtilisateur, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
        private static readonly ColonneCsv _ColonneUser        = new ColonneCsv(1, Langue.NomUtilisateur, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
        private static readonly ColonneCsv _ColonneName        = new ColonneCsv(2, Langue.Nom, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
        private static readonly ColonneCsv _ColonneEmail       = new ColonneCsv(3, Langue.Email, Traduction.rs_ExempleString, EnumChamp.Texte, string.Empty);
        private static readonly ColonneCsv _ColonneIsAD        = new ColonneCsv(4, "ActiveDirectory", Traduction.rs_ExempleBooleen, EnumChamp.Booleen, "Oui");
        private static readonly ColonneCsv _ColonneActif       = new ColonneCsv(5, Langue.Actif, Traduction.rs_ExempleBooleen, EnumChamp.Texte, null);

        #endregion Colonnes

        /// <summary>
        /// Whether a column is required depends on the other fields of the same line. Login is
        /// required when email is blank, and email when login is blank, so at least one of them is
        /// needed. User name and first name are required only when login is blank and the
        /// ActiveDirectory field equals "Oui", ignoring case. For example, login "", email "x" and
        /// ActiveDirectory "oui" make columns 1, 2 and 3 required but not column 0. Column 4 and
        /// any unknown index are always required, and column 5 never. The line needs at least six
        /// fields, or the indexer throws.
        /// </summary>
        public override bool IsObligatoire(ColonneCsv colonne, List<string> splittedLigne, MyEnum.EnumTypeImport typeImport)
        {
            switch (colonne.GetIndex())
            {
                case 0:
                    return string.IsNullOrWhiteSpace(splittedLigne[_ColonneEmail.GetIndex()]);
                case 1:
                    return string.IsNullOrWhiteSpace(splittedLigne[_ColonneIdentifiant.GetIndex()]) && splittedLigne[_ColonneIsAD.GetIndex()].Equals("Oui", System.StringComparison.OrdinalIgnoreCase);
                case 2:
                    return string.IsNullOrWhiteSpace(splittedLigne[_ColonneIdentifiant.GetIndex()]) && splittedLigne[_ColonneIsAD.GetIndex()].Equals("Oui", System.StringComparison.OrdinalIgnoreCase);
                case 3:
                    return string.IsNullOrWhiteSpace(splittedLigne[_ColonneIdentifiant.GetIndex()]);
                case 4:
                    return true;
                case 5:
                    return false;
                default:
                    return true;
            }
        }

        public override bool IsMiseAJourPossible
        {
            get { return false; }
        }

        /// <summary>
        /// A new list is built on each call, in column index order.
        /// </summary>
        public override IReadOnlyList<ColonneCsv> GetStructure()
        {
            return new List<ColonneCsv>
                   {
                       _ColonneIdentifiant,
                       _ColonneUser,
                       _ColonneName,
                       _ColonneEmail,
                       _ColonneIsAD,
                       _ColonneActif
                   };
        }

        /// <summary>
        /// Each property is formatted by its own column's FormatValue. IsFailed is false in every
        /// case, an unknown index yields an empty string, and IsActif is written as "Oui" or "Non"
        /// before formatting.
        /// </summary>
        protected override (string Valeur, bool IsFailed) GetValeur(ColonneCsv colonne, Utilisateur objet)
        {
            switch (colonne.GetIndex())
            {
                case 0:
                    return (colonne.FormatValue(objet.Login), false);
                case 1:
                    return (colonne.FormatValue(objet.NomUtilisateur), false);
                case 2:
                    return (colonne.FormatValue(objet.Prenom), false);
                case 3:
                    return (colonne.FormatValue(objet.Email), false);
                case 4:
                    return (colonne.FormatValue(objet.IsAD), false);
                case 5:
                    return (colonne.FormatValue(objet.IsActif ? "Oui" : "Non"), false);
                default:
                    return (string.Empty, false);
            }
        }
    }
}
