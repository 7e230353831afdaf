using MyException.FW.Interface;

namespace MyException.FW.Classe
{
    /// <summary>Accumule les erreurs et la valeur d'une opération puis construit le <see cref="RetourAvecListErreur{T}"/></summary>
    public partial class RetourAvecListErreurBuilder<T>
    {
        private readonly List<IRetourAvecErreur> erreurs = new List<IRetourAvecErreur>();

        private T retour;

        public void AddErreur(IRetourAvecErreur retourAvecErreur) => erreurs.Add(retourAvecErreur);

        public void AddRangeErreur(IEnumerable<IRetourAvecErreur> retours) => erreurs.AddRange(retours);

        public void SetRetour(T retour) => this.retour = retour;

        /// <summary>Le retour: la valeur fixée et les erreurs accumulées</summary>
        public RetourAvecListErreur<T> Build()
        {
            RetourAvecListErreur<T> retourAvecListErreur = new RetourAvecListErreur<T>(retour);
            retourAvecListErreur.AddRange(erreurs);
            return retourAvecListErreur;
        }
    }
}
