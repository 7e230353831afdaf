using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Le destinataire d'un audit, que la création d'un tableau donne à l'utilisateur qui la demande, et la persistance du
    /// projet que le serveur lui donne.
    /// </summary>
    public sealed partial class Audit
    {
        public bool HasDestinataires => _destinataires.Count > 0;

        public void SetDestinataire(Utilisateur utilisateur)
        {
            _destinataires.Clear();
            _destinataires.Add(new AuditUtilisateur(utilisateur.Login, utilisateur.Prenom, utilisateur.Nom, utilisateur.Identifiant, false));
        }

        public PersistanceMySystemClientLecture? PersistanceMySystem { get; private set; }

        public void SetPersistanceMySystem(PersistanceMySystemClientLecture? persistance) => PersistanceMySystem = persistance;
    }
}
