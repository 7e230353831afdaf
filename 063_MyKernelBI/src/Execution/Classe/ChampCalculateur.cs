/*
 * Wraps one field's formula for calculation. The constructor copies calcul, type, aggregation and
 * formula from an IFormuleExecution, and keeps the owning IFormuleOnlyBI only for reference
 * checks. Two mutable flags record whether the field must be calculated or ignored. An index slot
 * and a link to another ChampCalculateur it depends on are filled in later by internal callers,
 * the link through _SetChampDependance over a set of candidates.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Interface;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Execution.Formule;

namespace MyKernel.BI.Execution.Classe
{

    [DebuggerDisplay("Nom = {Nom}, Type = {Type}, Calcul = {Calcul}, Agregation = {Agregation}, IsACalculer = {IsACalculer}, IsIgnored = {IsIgnored} ")]
    public sealed partial class ChampCalculateur
    {
        private readonly IFormuleOnlyBI _formuleOwner;
        private bool _isACalculer;
        private bool _isIgnored;
        private readonly FormuleBase _formuleExecution;
        private readonly EnumCalcul _calcul;
        private readonly EnumChamp _type;
        private readonly string _nom;
        private readonly EnumAgregation _agregation;
        private bool _isIndexUsed;
        private int _index;
        private ChampCalculateur? _champDependance;
        /// <summary>
        /// Derives isIgnored as the opposite of isACalculer. The five-argument constructor lets
        /// both flags be set freely, for example both true.
        /// </summary>
        public ChampCalculateur(IFormuleExecution formuleExecution, IFormuleOnlyBI formuleOwner, bool isACalculer, string nom)
            : this(formuleExecution, formuleOwner, isACalculer, !isACalculer, nom)
        {

        }

        public ChampCalculateur(IFormuleExecution formuleExecution, IFormuleOnlyBI formuleOwner, bool isACalculer, bool isIgnored, string nom)
        {
            _formuleOwner = formuleOwner;
            _calcul = formuleExecution.Calcul;
            _type = formuleExecution.Type;
            _nom = nom;
            _agregation = formuleExecution.Agregation;
            _formuleExecution = formuleExecution.FormuleTelbeZa;
            _isACalculer = isACalculer;
            _isIgnored = isIgnored;

        }

        internal bool _IsACalculer => _isACalculer;
        private void _SetIsACalculer(bool valeur) => _isACalculer = valeur;

        internal bool _IsIgnored => _isIgnored;
        private void _SetIsIgnored(bool valeur) => _isIgnored = valeur;

        public FormuleBase FormuleTelbeZa => _formuleExecution;

        internal EnumCalcul _GetCalcul() => _calcul;
        internal EnumChamp _GetTypeChamp() => _type;
        internal string _GetNom() => _nom;

        internal EnumAgregation _GetAgregation() => _agregation;
        public bool IsAgrege => _GetAgregation().IsAgreged();

        /// <summary>
        /// True only when champ is the very owner instance given to the constructor; a distinct but
        /// equal Champ gives false.
        /// </summary>
        public bool IsEgalAChamp(Champ champ) => ReferenceEquals(_formuleOwner, champ);
        /// <summary>
        /// _isIndexUsed and _index start at false and 0 and are set separately; nothing here ties
        /// one to the other.
        /// </summary>
        internal bool _GetIsIndexUsed() => _isIndexUsed;
        internal void _SetIsIndexUsed(bool valeur) => _isIndexUsed = valeur;
        internal int _GetIndex() => _index;
        internal void _SetIndex(int valeur) => _index = valeur;

        internal ChampCalculateur? _GetChampDependance() => _champDependance;
        private void _SetChampDependance(ChampCalculateur champDependance) => _champDependance = champDependance;

        /// <summary>
        /// Only a Champ owner whose ChampSource is also a Champ gets a dependency. The match is the
        /// first other candidate that is the source field itself, or that shares its formula
        /// instance by reference (a field read as it is has none, and is matched only as itself).
        /// If none matches, any dependency already set is kept.
        /// </summary>
        internal void _SetChampDependance(IEnumerable<ChampCalculateur> champsToSearch)
        {
            if (_formuleOwner is Champ champSQL && champSQL.ChampSource is Champ champforInternalSQL)
            {
                // x != this stops a field from depending on itself. Because && binds tighter than
                // ||, the formula reference test runs only when the source field has a formula.
                var champDependance = champsToSearch.FirstOrDefault(x => x != this && (ReferenceEquals(x._formuleOwner, champforInternalSQL) || champforInternalSQL.FormuleTelbeZa != null && ReferenceEquals(x.FormuleTelbeZa, champforInternalSQL.FormuleTelbeZa)));
                if (champDependance != null)
                {
                    _SetChampDependance(champDependance);
                }
            }

        }
        /// <summary>
        /// Keeps the two flags opposite, as the four-argument constructor does, overriding any
        /// independent values given to the five-argument one.
        /// </summary>
        public void DefinirIsACalculer(bool isACalculer)
        {
            _SetIsACalculer(isACalculer);
            _SetIsIgnored(!isACalculer);
        }
    }
}
