using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// The text of a formula as the editor shows it: the stored formula holds field identifiers, the
    /// editor reads and writes their names (FormuleLightDC).
    /// </summary>
    public sealed class TexteFormuleVM
    {
        private readonly TexteFormule _TexteFormule;
        private readonly ContainerGenerateurIdentifiantChamp _Generateur;
        private readonly IReadOnlyTableCorrespondanceOwner _TableCorrespondanceOwner;

        public TexteFormuleVM(TexteFormule texteFormule, ContainerGenerateurIdentifiantChamp generateur, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, IChampOwner owner)
        {
            _TexteFormule = texteFormule;
            _Generateur = generateur ?? new ContainerGenerateurIdentifiantChamp(owner);
            _TableCorrespondanceOwner = tableCorrespondanceOwner;
        }

        public EnumLangue Langue => _TexteFormule.Langue;

        /// <summary>
        /// The stored formula, with the identifiers of its fields.
        /// </summary>
        public TexteFormule ObjetBinded => _TexteFormule;

        /// <summary>
        /// The formula with the names of its fields.
        /// </summary>
        public string GetTexteAvecNomsChamps() => MoteurTraductionChampFormule.TraduireIdentifiantEtNom(_TexteFormule, _Generateur, EnumSensTraductionChamp.IdentifiantVersNom, _TableCorrespondanceOwner);

        /// <summary>
        /// Stores a formula typed with field names.
        /// </summary>
        public void SetTexteAvecNomsChamps(string formule) => _TexteFormule.SetTexte(formule, _TexteFormule.Langue, EnumSensTraductionChamp.IdentifiantVersIdentifiantNom, _Generateur);
    }
}
