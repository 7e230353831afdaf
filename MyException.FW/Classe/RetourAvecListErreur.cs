using System.Runtime.Serialization;
using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Retour accumulant les erreurs de plusieurs opérations; réussi tant qu'aucune n'a échoué</summary>
    [DataContract(Name = "ReturnWithListError", Namespace = "TelbeZa.DataContract")]
    public partial class RetourAvecListErreur : IRetourAvecErreur
    {
        [DataMember(Name = "Errors")]
        private readonly List<IRetourAvecErreur> erreurs = new List<IRetourAvecErreur>();

        public RetourAvecListErreur() { }

        public RetourAvecListErreur(IRetourAvecErreur retourAvecErreur) { Add(retourAvecErreur); }

        public RetourAvecListErreur(IEnumerable<IRetourAvecErreur> retours) { AddRange(retours); }

        public RetourAvecListErreur(Exception ex, bool isAvecPileAppel = false, string message = null)
        {
            Add(new RetourAvecErreur(ex, isAvecPileAppel, message));
        }

        /// <summary>Les erreurs accumulées</summary>
        public List<IRetourAvecErreur> Erreurs => erreurs;

        /// <summary>Ajoute le retour s'il est en échec (les erreurs d'une liste sont reprises une à une)</summary>
        public void Add(IRetourAvecErreur retourAvecErreur)
        {
            if (retourAvecErreur == null || retourAvecErreur.IsOperationReussie) { return; }

            if (retourAvecErreur is RetourAvecListErreur liste) { AddRange(liste.Erreurs); }
            else { erreurs.Add(retourAvecErreur); }
        }

        public void AddRange(IEnumerable<IRetourAvecErreur> retours)
        {
            if (retours == null) { return; }

            foreach (IRetourAvecErreur retour in retours.ToList()) { Add(retour); }
        }

        public void AddRange(RetourAvecListErreur retourAvecListErreur) => Add(retourAvecListErreur);

        /// <summary>Ajoute une erreur décrite par son message</summary>
        public void AddErreur(string messageErreur, string detailErreur = null) => Add(new RetourAvecErreur(messageErreur, detailErreur));

        public bool IsOperationReussie => erreurs.Count == 0;

        public bool IsAnnuled => erreurs.Any(e => e.IsAnnuled);

        public string MessageErreur => Joindre(erreurs.Select(e => e.MessageErreur));

        public string DetailErreur => Joindre(erreurs.Select(e => e.DetailErreur));

        public bool IsException => erreurs.Any(e => e.IsException);

        public string PileAppel => Joindre(erreurs.Select(e => e.PileAppel));

        private static string Joindre(IEnumerable<string> textes)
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

        public RetourAvecListErreur(T retour) { Retour = retour; }

        public RetourAvecListErreur(T retour, IRetourAvecErreur retourAvecErreur) : base(retourAvecErreur) { Retour = retour; }

        public RetourAvecListErreur(Exception ex, bool isAvecPileAppel = false, string message = null) : base(ex, isAvecPileAppel, message) { }

        /// <summary>La valeur retournée</summary>
        [DataMember(Name = "Return")]
        public T Retour { get; set; }

        public bool IsAvecPileAppel => IsException;
    }
}
