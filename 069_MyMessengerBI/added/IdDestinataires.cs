using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Launcher.BI;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyMessenger.BI.BI.Classe
{
    /// <summary>
    /// Destinataire désigné par son identifiant dans le projet (ou son Sid d'annuaire), écrit depuis ses appelants
    /// (DiffusionLocal).
    /// </summary>
    public sealed class IdDestinataireProjet : IdDestinataireBase
    {
        public string Id { get; set; }

        public override string Cle => PersistanceProjetLauncher.CLE_DEFINITION_TYPENOM;

        public override ICopyable CreerInstance() => new IdDestinataireProjet();

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = base.Charger(groupe, args, isChargerDepuisGray);
            Id = groupe.GetProprieteAndRemove<string>(nameof(Id), null, string.Empty);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Id, nameof(Id), string.Empty);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            Id = ((IdDestinataireProjet)elementACopier).Id;
        }

        protected override void Initialiser()
        {
            Id = string.Empty;
        }
    }

    /// <summary>
    /// Destinataire désigné par son compte de licence, écrit depuis ses appelants (DiffusionLocal).
    /// </summary>
    public sealed class IdDestinataireLicence : IdDestinataireBase
    {
        public IdDestinataireLicence()
        {
        }

        public IdDestinataireLicence(int idUserLicence, string login, string email, string sid)
        {
            IdUserLicence = idUserLicence;
            Login = login;
            Email = email;
            Sid = sid;
        }

        public int IdUserLicence { get; set; }

        public string Login { get; set; }

        public string Email { get; set; }

        public string Sid { get; set; }

        public override string Cle => PersistanceProjetLauncherLicence.NOM_DONNEE_BASE_DEFINITION_TYPE_TYPE;

        public override ICopyable CreerInstance() => new IdDestinataireLicence();

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = base.Charger(groupe, args, isChargerDepuisGray);
            IdUserLicence = groupe.GetProprieteAndRemove<int>(nameof(IdUserLicence), null, -1);
            Login = groupe.GetProprieteAndRemove<string>(nameof(Login), null, string.Empty);
            Email = groupe.GetProprieteAndRemove<string>(nameof(Email), null, string.Empty);
            Sid = groupe.GetProprieteAndRemove<string>(nameof(Sid), null, string.Empty);
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(IdUserLicence, nameof(IdUserLicence), -1);
            groupe.AjouterValeur(Login, nameof(Login), string.Empty);
            groupe.AjouterValeur(Email, nameof(Email), string.Empty);
            groupe.AjouterValeur(Sid, nameof(Sid), string.Empty);
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            var source = (IdDestinataireLicence)elementACopier;
            IdUserLicence = source.IdUserLicence;
            Login = source.Login;
            Email = source.Email;
            Sid = source.Sid;
        }

        protected override void Initialiser()
        {
            IdUserLicence = -1;
            Login = string.Empty;
            Email = string.Empty;
            Sid = string.Empty;
        }
    }
}
