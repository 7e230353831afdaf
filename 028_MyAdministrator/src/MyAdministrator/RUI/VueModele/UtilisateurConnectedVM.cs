/*
 * Presents one connected user's licence tokens for display, exposing the user's name and email and
 * flattening the per-token product, machine and session into multi-line text. These values are
 * read live from the bound DTO, so after its token list changes the owner calls
 * NotifyJetonPropertiesChanged to refresh them. The disconnect command sends each token to the
 * serialisation client.
 */
using MyAdministrator.BI.Classe;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.DTO;
using MyKernel.BI.Classe;
using MyKernel.RUI.VueModele;
using System;
using System.Linq;
using System.Windows.Input;
using MyCore.FW.Helper;

namespace MyAdministrator.RUI.VueModele
{
    public sealed class UtilisateurConnectedVM : VueModeleBase<LicenceJetonsDTO>
    {
        private readonly ServiceSerialisationClient serviceSerialisationClient;
        private static readonly string nomProduit = ReflexionHelper<UtilisateurConnectedVM>.GetNomMembreAvecAjout(tu => tu.Produit);
        private static readonly string nomMachine = ReflexionHelper<UtilisateurConnectedVM>.GetNomMembreAvecAjout(tu => tu.Machine);
        private static readonly string nomSession = ReflexionHelper<UtilisateurConnectedVM>.GetNomMembreAvecAjout(tu => tu.Session);

        internal UtilisateurConnectedVM(LicenceJetonsDTO licence, ServiceSerialisationClient serviceSerialisationClient) : base(licence) => this.serviceSerialisationClient = serviceSerialisationClient;
        internal Int32 GetUserId() => ObjetBinded.IdUser;

        public String Nom => ObjetBinded.LastNameUser;
        public String Prenom => ObjetBinded.FirstNameUser;
        public String Email => ObjetBinded.EmailUser;
        /// <summary>
        /// Joins one entry per token in list order, so tokens with products A and B give "A", a
        /// newline, then "B". With no tokens the result is an empty string.
        /// </summary>
        public String Produit => string.Join(Environment.NewLine, ObjetBinded.Jetons.Select(tu => tu.Produit.ToString()));
        public String Machine => string.Join(Environment.NewLine, ObjetBinded.Jetons.Select(tu => tu.Machine));
        public String Session => string.Join(Environment.NewLine, ObjetBinded.Jetons.Select(tu => tu.Session));
        internal void NotifyJetonPropertiesChanged()
        {
            OnPropertyChanged(nomMachine);
            OnPropertyChanged(nomProduit);
            OnPropertyChanged(nomSession);
        }

        private ICommand deconnecterUtilisateurCommand;
        /// <summary>
        /// The command is created on first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand DeconnecterUtilisateurCommand => deconnecterUtilisateurCommand ?? (deconnecterUtilisateurCommand = new DelegateCommand(DeconnecterUtilisateur));
        private void DeconnecterUtilisateur()
        {
            // Makes one DeconnecterLicence call per token, and with no tokens makes none.
            foreach (Jeton jeton in ObjetBinded.Jetons)
                serviceSerialisationClient.DeconnecterLicence(jeton);
        }
    }
}
