/*
 * Immutable URL plus basic-auth settings that can be built only through the nested Factory.
 * ValiderEtCreer flattens the inputs into a DTO and runs the injected validator. On failure it
 * returns the errors, and on success it returns the built object.
 */
using Extension.Domain.Commun;
using Extension.Domain.Propriete;

using FluentValidation;

namespace Extension.Domain.ExtensionTalneria;

public sealed record TalneriaProprietes
{
    private TalneriaProprietes(TalneriaProprieteURL url, ProprieteODataBasicAuth basicAuth)
    {
        Url = url;
        BasicAuth = basicAuth;
    }

    public sealed class Factory(IValidator<TalneriaProprietesDTO> validatorPoco)
    {
        /// <summary>
        /// Builds without running the validator.
        /// </summary>
        public TalneriaProprietes Creer(TalneriaProprieteURL url, ProprieteODataBasicAuth basicAuth) => new(url, basicAuth);

        public RetourAvecListCodeErreur<TalneriaProprietes> ValiderEtCreer(
            string url,
            ProprieteODataBasicAuth basicAuth
        )
        {
            // The auth password is validated under the DTO's MotDePasse field.
            var dto = new TalneriaProprietesDTO(url, basicAuth.Login, basicAuth.Password);
            var validation = validatorPoco.Validate(dto);
            if (!validation.IsValid)
                return RetourAvecListCodeErreur<TalneriaProprietes>.Erreur(validation.Errors);
            // The raw url string converts implicitly to TalneriaProprieteURL here.
            return RetourAvecListCodeErreur<TalneriaProprietes>.Reussi(Creer(url, basicAuth));
        }
    }

    /// <summary>
    /// Requires both a non-empty URL and configured basic auth.
    /// </summary>
    public bool IsConfigured => Url.IsConfigured && BasicAuth.IsConfigured;

    public TalneriaProprieteURL Url { get; }

    public ProprieteODataBasicAuth BasicAuth { get; }

    public void Deconstruct(out TalneriaProprieteURL url, out ProprieteODataBasicAuth basicAuth)
    {
        url = Url;
        basicAuth = BasicAuth;
    }
}
