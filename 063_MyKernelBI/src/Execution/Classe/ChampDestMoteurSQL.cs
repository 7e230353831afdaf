/*
 * Presents a Champ as a destination IChampSQL for one execution type. Aggregation, field type and
 * the IsAgrege flag are resolved once at construction for that execution. Nearly every other
 * member reads through to the wrapped Champ on each call, so later changes to the Champ show
 * through. Its only other state of its own is an SQL text that starts null.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Execution.Formule;
using System.Collections.Generic;
namespace MyKernel.BI.Execution.Classe
{
    public sealed class ChampDestMoteurSQL : IChampSQL
    {
        private readonly Champ _champ;
        /// <summary>
        /// Set only through _SetTexte; nothing here fills it from the Champ.
        /// </summary>
        private string? _texte;
        private readonly bool _isAgrege;
        private readonly EnumAgregation _agregation;
        private readonly EnumChamp _type;

        internal ChampDestMoteurSQL(Champ champ, EnumTypeExecution exec)
        {
            _champ = champ;
            _agregation = AgregationHelper.GetEffectiveAgregation(champ, exec);
            _type = champ.GetTypeChamp(exec);
            // Reads FormuleTelbeZa through the property, which goes to _champ. Setting
            // FormuleTelbeZa later does not recompute this flag.
            _isAgrege = _GetAgregation().IsAgreged() || (FormuleTelbeZa != null && FormuleTelbeZa.IsUtiliseFormuleSQLAgrege());
        }

        internal Champ _GetChamp() => _champ;

        internal string? _GetTexte() => _texte;
        internal void _SetTexte(string? a) => _texte = a;

        public bool IsAgrege => _isAgrege;

        public FormuleBase? FormuleTelbeZa
        {
            get => _champ.FormuleTelbeZa;
            // Writes into the wrapped Champ, so the new formula is seen by every other holder of
            // that Champ.
            set => _champ.FormuleTelbeZa = value;
        }
        public EnumCalcul Calcul => _champ.Calcul;
        internal ITriBase _GetTri() => _champ.Tri;
        public bool IsClePrimaire => _champ.IsClePrimaire;
        internal int _GetIndexTri() => _champ.IndexTri;

        internal EnumAgregation _GetAgregation() => _agregation;

        public IChampOwner? Owner => _champ.Owner;

        public string NomSQL => _champ.NomSQL;

        public string GetNomSourceSQL(EnumTypeExecution executionType) => _champ.GetNomSourceSQL(executionType);

        public string Identifiant => _champ.Identifiant;

        public string TypePersonnalised => _champ.TypePersonnalised;

        /// <summary>
        /// Returns the execution-specific type cached at construction, whereas TypeAvecAgregation
        /// reads the Champ directly.
        /// </summary>
        public EnumChamp Type => _type;

        public TexteFormule? TexteFormule => _champ.TexteFormule;

        /// <summary>
        /// Both get and set go through the Champ's IChampFormule interface.
        /// </summary>
        public string DernierFormuleCreer { get => ((IChampFormule)_champ).DernierFormuleCreer; set => ((IChampFormule)_champ).DernierFormuleCreer = value; }

        public EnumChamp TypeAvecAgregation => _champ.TypeAvecAgregation;
        public bool IsBlob => _champ.IsBlob;
        public IReadOnlyList<string> ReadOnlyBaseDeDonnesSansMoi => _champ.ReadOnlyBaseDeDonnesSansMoi;
        /// <summary>
        /// Unwraps Taille.Valeur on every read rather than caching it.
        /// </summary>
        public int Taille => _champ.Taille.Valeur;

        public bool IsTypePersonnalised => _champ.IsTypePersonnalised;

        public bool IsIndex => _champ.IsIndex;

        public string NomIndex => _champ.NomIndex;

        public string Nom => _champ.Nom;
        public bool IsDataBaseName => _champ.IsDataBaseName;

        internal bool _GetIsTriCroissant() => _champ.GetIsTriCroissant();

    }
}
