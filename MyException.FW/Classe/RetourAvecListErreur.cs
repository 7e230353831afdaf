using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Retour accumulant les erreurs de plusieurs opérations; réussi tant qu'aucune n'a échoué</summary>
    [DataContract(Name = "ReturnWithListError", Namespace = "TelbeZa.DataContract")]
    [CollectionBuilder(typeof(RetourAvecListErreur), nameof(Creer))]
    public partial class RetourAvecListErreur : IRetourAvecErreur
    {
        [DataMember(Name = "Errors")]
        private readonly List<RetourAvecErreur> erreurs = new List<RetourAvecErreur>();

        [DataMember(Name = "IsCancelled")]
        private bool isAnnuled;

        [DataMember(Name = "IsException")]
        private bool isException;

        [DataMember(Name = "StackTrace")]
        private string pileAppel;

        public RetourAvecListErreur() { }

        public RetourAvecListErreur(bool isAnnuled) { this.isAnnuled = isAnnuled; }

        public RetourAvecListErreur(IRetourAvecErreur retourAvecErreur, bool isAnnuled = false) : this(isAnnuled) { Add(retourAvecErreur); }

        public RetourAvecListErreur(IEnumerable<IRetourAvecErreur> retours) { AddRange(retours); }

        public RetourAvecListErreur(Exception ex, bool isAvecPileAppel = false, string message = null)
        {
            Add(new RetourAvecErreur(ex, isAvecPileAppel, message));
        }

        /// <summary>État repris tel quel (retour reçu à distance)</summary>
        protected RetourAvecListErreur(bool isException, string pileAppel, bool isAnnuled, IEnumerable<RetourAvecErreur> erreurs) : this(isAnnuled)
        {
            this.isException = isException;
            this.pileAppel = pileAppel;
            this.erreurs.AddRange(erreurs);
        }

        /// <summary>Les erreurs accumulées</summary>
        public List<RetourAvecErreur> Erreurs => erreurs;

        /// <summary>Ajoute le retour s'il est en échec (les erreurs d'une liste sont reprises une à une)</summary>
        public void Add(IRetourAvecErreur retourAvecErreur)
        {
            if (retourAvecErreur == null) { return; }

            if (retourAvecErreur is RetourAvecListErreur liste)
            {
                erreurs.AddRange(liste.Erreurs);
                isAnnuled |= liste.isAnnuled;
                return;
            }

            if (retourAvecErreur.IsOperationReussie) { return; }

            // Seul l'état de l'erreur est gardé, pas la valeur d'un retour générique.
            erreurs.Add(retourAvecErreur.GetType() == typeof(RetourAvecErreur) ? (RetourAvecErreur)retourAvecErreur : new RetourAvecErreur(retourAvecErreur));
        }

        public void AddRange(IEnumerable<IRetourAvecErreur> retours)
        {
            if (retours == null) { return; }

            foreach (IRetourAvecErreur retour in retours.ToList()) { Add(retour); }
        }

        public void AddRange(RetourAvecListErreur retourAvecListErreur) => Add(retourAvecListErreur);

        public void AddErreur(IRetourAvecErreur retourAvecErreur) => Add(retourAvecErreur);

        public void AddSiErreur(IRetourAvecErreur retourAvecErreur) => Add(retourAvecErreur);

        /// <summary>Construit la liste depuis une expression de collection: <c>[retour1, retour2]</c></summary>
        public static RetourAvecListErreur Creer(ReadOnlySpan<RetourAvecErreur> retours)
        {
            RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();
            foreach (RetourAvecErreur retour in retours) { retourAvecListErreur.Add(retour); }
            return retourAvecListErreur;
        }

        /// <summary>Parcourt les erreurs</summary>
        public List<RetourAvecErreur>.Enumerator GetEnumerator() => erreurs.GetEnumerator();

        public bool IsOperationReussie => !IsAnnuled && erreurs.Count == 0;

        public bool IsAnnuled => isAnnuled || erreurs.Any(e => e.IsAnnuled);

        public string MessageErreur => Joindre(erreurs.Select(e => e.MessageErreur));

        public string DetailErreur => Joindre(erreurs.Select(e => e.DetailErreur));

        public bool IsException => isException || erreurs.Any(e => e.IsException);

        public string PileAppel => pileAppel ?? Joindre(erreurs.Select(e => e.PileAppel));

        protected static string Joindre(IEnumerable<string> textes)
        {
            List<string> nonVides = textes.Where(t => !string.IsNullOrEmpty(t)).ToList();
            return nonVides.Count == 0 ? null : string.Join(Environment.NewLine, nonVides);
        }
    }

    /// <summary>Retour accumulant des erreurs et portant une valeur</summary>
    [DataContract(Name = "ReturnWithListErrorOf{0}", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecListErreur<T> : RetourAvecListErreur, IRetourAvecErreur<T>
    {
        public RetourAvecListErreur() { }

        public RetourAvecListErreur(T retour, bool isAnnuled = false) : base(isAnnuled) { Retour = retour; }

        public RetourAvecListErreur(IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur)
        {
            if (retourAvecErreur is IRetourAvecErreur<T> retourType) { Retour = retourType.Retour; }
        }

        public RetourAvecListErreur(IEnumerable<IRetourAvecErreur> retours) : base(retours) { }

        public RetourAvecListErreur(T retour, IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur) { Retour = retour; }

        /// <summary>Une valeur accompagnée des erreurs d'un autre retour</summary>
        public RetourAvecListErreur(T retour, IEnumerable<IRetourAvecErreur> erreurs) : base(erreurs) { Retour = retour; }

        public RetourAvecListErreur(Exception ex, bool isAvecPileAppel = false, string message = null) : base(ex, isAvecPileAppel, message) { }

        protected RetourAvecListErreur(T retour, bool isException, string pileAppel, bool isAnnuled, IEnumerable<RetourAvecErreur> erreurs)
            : base(isException, pileAppel, isAnnuled, erreurs)
        {
            Retour = retour;
        }

        /// <summary>La valeur retournée</summary>
        [DataMember(Name = "Return")]
        public T Retour { get; set; }

        public bool IsAvecPileAppel => IsException;
    }
}
