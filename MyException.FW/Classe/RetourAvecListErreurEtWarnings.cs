using System.Runtime.Serialization;
using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Liste d'erreurs accompagnée d'avertissements qui ne font pas échouer l'opération</summary>
    [DataContract(Name = "ReturnWithListErrorAndWarnings", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecListErreurEtWarnings : RetourAvecListErreur
    {
        [DataMember(Name = "Warnings")]
        private readonly List<RetourAvecErreur> warnings = new List<RetourAvecErreur>();

        public RetourAvecListErreurEtWarnings() { }

        public RetourAvecListErreurEtWarnings(bool isAnnuled) : base(isAnnuled) { }

        public RetourAvecListErreurEtWarnings(IRetourAvecErreur retourAvecErreur, bool isAnnuled = false) : base(retourAvecErreur, isAnnuled)
        {
            if (retourAvecErreur is RetourAvecListErreurEtWarnings liste) { warnings.AddRange(liste.Warnings); }
        }

        public RetourAvecListErreurEtWarnings(Exception ex, bool isAvecPileAppel = false, string message = null) : base(ex, isAvecPileAppel, message) { }

        protected RetourAvecListErreurEtWarnings(bool isException, string pileAppel, bool isAnnuled, IEnumerable<RetourAvecErreur> erreurs, IEnumerable<RetourAvecErreur> warnings)
            : base(isException, pileAppel, isAnnuled, erreurs)
        {
            this.warnings.AddRange(warnings);
        }

        /// <summary>Les avertissements accumulés</summary>
        public List<RetourAvecErreur> Warnings => warnings;

        public string MessageWarnings => Joindre(warnings.Select(w => w.MessageErreur));

        public string DetailWarnings => Joindre(warnings.Select(w => w.DetailErreur));
    }

    /// <summary>Liste d'erreurs et d'avertissements portant une valeur</summary>
    [DataContract(Name = "ReturnWithListErrorAndWarningsOf{0}", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecListErreurEtWarnings<T> : RetourAvecListErreurEtWarnings, IRetourAvecErreur<T>
    {
        public RetourAvecListErreurEtWarnings(T retour, bool isAnnuled = false) : base(isAnnuled) { Retour = retour; }

        public RetourAvecListErreurEtWarnings(IRetourAvecErreur retourAvecErreur, bool isAnnuled = false) : base(retourAvecErreur, isAnnuled)
        {
            if (retourAvecErreur is IRetourAvecErreur<T> retourType) { Retour = retourType.Retour; }
        }

        public RetourAvecListErreurEtWarnings(Exception ex, bool isAvecPileAppel = false, string message = null) : base(ex, isAvecPileAppel, message) { }

        private RetourAvecListErreurEtWarnings(T retour, bool isException, string pileAppel, bool isAnnuled, IEnumerable<RetourAvecErreur> erreurs, IEnumerable<RetourAvecErreur> warnings)
            : base(isException, pileAppel, isAnnuled, erreurs, warnings)
        {
            Retour = retour;
        }

        /// <summary>Reconstruit un retour reçu à distance avec son état tel quel</summary>
        public static RetourAvecListErreurEtWarnings<T> CreerFromProto(T retour, bool isException, string pileAppel, bool isAnnuled, IEnumerable<RetourAvecErreur> erreurs, IEnumerable<RetourAvecErreur> warnings)
            => new RetourAvecListErreurEtWarnings<T>(retour, isException, pileAppel, isAnnuled, erreurs, warnings);

        [DataMember(Name = "Return")]
        public T Retour { get; set; }

        public bool IsAvecPileAppel => IsException;

        public void Deconstruct(out T retour, out bool isException, out string pileAppel, out bool isAnnuled, out List<RetourAvecErreur> erreurs, out List<RetourAvecErreur> warnings)
        {
            retour = Retour;
            isException = IsException;
            pileAppel = PileAppel;
            isAnnuled = IsAnnuled;
            erreurs = Erreurs;
            warnings = Warnings;
        }
    }
}
