/*
 * Pairs a normalised Lucca URL with a normalised access token as an immutable value object,
 * configured only when both parts are. Instances come from the nested Factory: Creer builds
 * without checks, while ValiderEtCreer first runs the injected validator over the raw strings and
 * either returns its errors or builds through Creer, where the implicit string conversions
 * normalise both values.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Extension.Domain.Commun;
using FluentValidation;

namespace Extension.Domain.ExtensionLucca;

public sealed class LuccaProprietes:IEquatable<LuccaProprietes>
{
    private readonly LuccaProprieteURL _url;
    private readonly LuccaProprieteAccessToken _accessToken;

    private LuccaProprietes(LuccaProprieteURL url,LuccaProprieteAccessToken accessToken)
    {
        _url=url;
        _accessToken=accessToken;
    }

    /// <summary>
    /// Copies by deconstructing the source, so the clone shares the same URL and token instances.
    /// </summary>
    private LuccaProprietes(LuccaProprietes luccaProprietes)=>(_url,_accessToken)=luccaProprietes;
    private Type getHashSeed()=>typeof(LuccaProprietes);
    public Boolean IsConfigured=>AccessToken.IsConfigured&&Url.IsConfigured;
    public LuccaProprieteURL Url=>_url;
    public LuccaProprieteAccessToken AccessToken=>_accessToken;

    public void Deconstruct(out LuccaProprieteURL url,out LuccaProprieteAccessToken accessToken)
    {
        url=Url;
        accessToken=AccessToken;
    }

    public override String ToString()
    {
        StringBuilder sb=new($"{{");
        sb.Append($" {nameof(LuccaProprietes)}");

        if(PrintMembers(sb)) sb.Append(' ');

        sb.Append('}');

        return sb.ToString();
    }

    private Boolean PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        sb.Append($"{nameof(IsConfigured)} = {IsConfigured}");
        sb.Append($", {nameof(Url)} = {Url}");
        // The token's own ToString masks its value, so this output does not reveal it.
        sb.Append($", {nameof(AccessToken)} = {AccessToken}");

        return true;
    }

    public static Boolean operator !=(LuccaProprietes? left,LuccaProprietes? right)=>!(left==right);
    public static Boolean operator ==(LuccaProprietes? left,LuccaProprietes? right)=>ReferenceEquals(left,right)||left is not null&&left.Equals(right);
    /// <summary>
    /// Combines a type seed with the hashes of both parts using the same multiplier twice, matching
    /// the member-by-member comparison in Equals.
    /// </summary>
    public override Int32 GetHashCode()=>(EqualityComparer<Type>.Default.GetHashCode(getHashSeed())*-1521134295+EqualityComparer<LuccaProprieteURL>.Default.GetHashCode(_url))*-1521134295+EqualityComparer<LuccaProprieteAccessToken>.Default.GetHashCode(_accessToken);
    public override Boolean Equals(Object? obj)=>this.Equals(obj as LuccaProprietes);
    public Boolean Equals(LuccaProprietes? other)=>ReferenceEquals(this,other)||(other is not null&&
        getHashSeed()==other.getHashSeed()&&
        EqualityComparer<LuccaProprieteURL>.Default.Equals(_url,other._url)&&
        EqualityComparer<LuccaProprieteAccessToken>.Default.Equals(_accessToken,other._accessToken));

    public LuccaProprietes Clone()=>new(this);

    public sealed class Factory
    {
        private readonly IValidator<LuccaProprietesDTO> _validator;

        public Factory(IValidator<LuccaProprietesDTO> validatorPoco) => _validator=validatorPoco;

        /// <summary>
        /// Does no validation; callers passing strings directly get whatever the normalisation
        /// produces, including unconfigured parts.
        /// </summary>
        public LuccaProprietes Creer(LuccaProprieteURL url,LuccaProprieteAccessToken accessToken) => new(url,accessToken);

        /// <summary>Valider et créer.</summary>
        /// <param name="url">Peut être soit un domaine ou sand une url. Sera normalisé en <see cref="LuccaProprieteURL"/></param>
        /// <param name="accessToken">peut être soit l'access token ou sand le custom header contenant le access token. Sera normalisé en <see cref="LuccaProprieteAccessToken"/></param>
        public RetourAvecListCodeErreur<LuccaProprietes> ValiderEtCreer(String url,String accessToken)
        {
            // Validation sees the strings as typed, before any normalisation, so its rules must
            // accept both a bare domain and an https URL.
            var validationresult=_validator.Validate(new LuccaProprietesDTO(url,accessToken));

            if(!validationresult.IsValid) return RetourAvecListCodeErreur<LuccaProprietes>.Erreur(validationresult.Errors);

            // Strings reach Creer through the implicit conversions, which normalise them into
            // https URL and authorization header forms.
            return RetourAvecListCodeErreur<LuccaProprietes>.Reussi(Creer(url,accessToken));
        }
    }
}
