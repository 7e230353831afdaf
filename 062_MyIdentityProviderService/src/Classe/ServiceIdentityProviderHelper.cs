using MyIdentityProvider.Abstraction.Classe;

namespace MyIdentityProvider.Service.Classe
{
    /// <summary>
    /// Lectures du fournisseur d'identité par son client (écrites depuis leurs appels dans 063).
    /// </summary>
    public static class ServiceIdentityProviderHelper
    {
        /// <summary>
        /// Le groupe de ce sid ; son Retour est null quand le fournisseur ne le rend pas.
        /// </summary>
        public static RetourGetGroupe ObtenirGroupe(ServiceIdentityProviderClient client, string sidGroupe) => new RetourGetGroupe(client.GetInfoGroupeBySid(sidGroupe));
    }

    /// <summary>
    /// La réponse d'une lecture de groupe : le groupe trouvé (null sinon) et l'erreur éventuelle.
    /// </summary>
    public sealed class RetourGetGroupe
    {
        public RetourGetGroupe(RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> retour)
        {
            Retour = retour.IsOperationReussie ? retour.Retour : null;
            MessageErreur = retour.MessageErreur;
        }

        public InfoGroupeIdentityProvider? Retour { get; }

        public string MessageErreur { get; }
    }
}
