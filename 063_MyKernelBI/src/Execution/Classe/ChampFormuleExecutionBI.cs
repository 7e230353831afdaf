/*
 * Pairs a Champ with a formula, an aggregation and a calculation kind for BI execution. Name,
 * identifier and type are copied from the Champ at construction, and the formula is supplied
 * separately. Only aggregation and calculation can change afterwards, through SetAgregation and
 * SetCalculInterne. Equality combines the Champ reference with the identifier, calcul, type and
 * aggregation, and leaves the formula out.
 */
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;
using System.Diagnostics;
namespace MyKernel.BI.Execution.Classe
{
    [DebuggerDisplay("Nom = {Name}, Calcul = {Calcul}, Type = {Type}, Agregation = {Agregation}")]
    public sealed class ChampFormuleExecutionBI<T> : IFormuleExecutionBI<T> where T : Champ
    {
        private readonly T _formuleBI;
        private readonly string _nom;
        private readonly string _identifiant;
        private readonly FormuleBase _formuleTelbeZa;
        private EnumCalcul _calcul;
        private readonly EnumChamp _type;
        private EnumAgregation _agregation;
        public ChampFormuleExecutionBI(T champ, FormuleBase formuleTelbeZa, EnumAgregation agregation, EnumCalcul calcul)
        {
            _formuleBI = champ;
            _nom = champ.Nom;
            _identifiant = champ.Identifiant;
            _formuleTelbeZa = formuleTelbeZa;
            _SetAgregation(agregation);
            _SetCalcul(calcul);
            _type = _formuleBI.Type;
        }

        public T FormuleBI => _formuleBI;
        public string Name => _nom;
        public string Identifiant => _identifiant;

        /// <summary>
        /// Also left out of _EqualsCore and GetHashCode, so two instances that differ only by
        /// formula compare equal.
        /// </summary>
        [CompareIgnore]
        public FormuleBase FormuleTelbeZa => _formuleTelbeZa;

        public EnumCalcul Calcul => _calcul;
        private void _SetCalcul(EnumCalcul valeur) => _calcul = valeur;

        public EnumChamp Type => _type;

        public EnumAgregation Agregation => _agregation;
        private void _SetAgregation(EnumAgregation valeur) => _agregation = valeur;

        public void SetAgregation(EnumAgregation agreg)
        {
            _SetAgregation(agreg);
        }

        /// <summary>
        /// Only switches to Interne; no public member sets any other calculation value.
        /// </summary>
        public void SetCalculInterne()
        {
            _SetCalcul(EnumCalcul.Interne);
        }
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is ChampFormuleExecutionBI<T> other && this._EqualsCore(other);

        }
        /// <summary>
        /// FormuleBI is compared by reference and Identifiant by string value. Identifiant is the
        /// copy taken at construction, so it would differ from FormuleBI.Identifiant if the Champ's
        /// identifier changed later.
        /// </summary>
        private bool _EqualsCore(ChampFormuleExecutionBI<T> other) => ReferenceEquals(FormuleBI, other.FormuleBI) &&
                                                                      Identifiant == other.Identifiant &&
                                                                      Calcul == other.Calcul &&
                                                                      Type == other.Type &&
                                                                      Agregation == other.Agregation;

        /// <summary>
        /// Calcul and Agregation are mutable and hashed. Changing either while the instance is a
        /// key in a hash set or dictionary leaves it stored under its old hash.
        /// </summary>
        public override int GetHashCode() => System.HashCode.Combine(FormuleBI, Identifiant, Calcul, Type, Agregation);



    }
}
