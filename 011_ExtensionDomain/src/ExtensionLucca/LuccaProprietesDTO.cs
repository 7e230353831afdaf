/*
 * Carries the raw domain and access token strings as a value object and validates them with
 * FluentValidation before LuccaProprietes is built. The validator checks the domain in four
 * ordered steps, stopping at the first failure, and only checks that the token is present;
 * property selectors are built as expression trees over the property getters.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

using FluentValidation;

namespace Extension.Domain.ExtensionLucca;

public sealed class LuccaProprietesDTO:IEquatable<LuccaProprietesDTO>
{
    private readonly String _domaine;
    private readonly String _accessToken;

    /// <summary>
    /// Stores the strings unchanged, null included; normalisation happens only later in
    /// LuccaProprieteURL and LuccaProprieteAccessToken.
    /// </summary>
    public LuccaProprietesDTO(String Domaine,String AccessToken)
    {
        _domaine=Domaine;
        _accessToken=AccessToken;
    }
    private LuccaProprietesDTO(LuccaProprietesDTO luccaProprietesDTO)=>(_domaine,_accessToken)=luccaProprietesDTO;
    private Type getHashSeed()=>typeof(LuccaProprietesDTO);

    public String Domaine { get=>_domaine; init=>_domaine=value; }
    public String AccessToken { get=>_accessToken; init=>_accessToken=value; }

    public override String ToString()
    {
        StringBuilder sb=new($"{{");
        sb.Append($" {nameof(LuccaProprietesDTO)}");

        if(PrintMembers(sb)) sb.Append(' ');

        sb.Append('}');

        return sb.ToString();
    }

    private Boolean PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        sb.Append($"{nameof(Domaine)} = {Domaine}");
        // The token is always masked in the text form.
        sb.Append($", {nameof(AccessToken)} = ***");

        return true;
    }
    public static Boolean operator !=(LuccaProprietesDTO? left,LuccaProprietesDTO? right)=>!(left==right);
    public static Boolean operator ==(LuccaProprietesDTO? left,LuccaProprietesDTO? right)=>ReferenceEquals(left,right)||left is not null&&left.Equals(right);
    public override Int32 GetHashCode()=>(EqualityComparer<Type>.Default.GetHashCode(getHashSeed())*-1521134295+EqualityComparer<String>.Default.GetHashCode(_domaine))*-1521134295+EqualityComparer<String>.Default.GetHashCode(_accessToken);
    public override Boolean Equals(Object? obj)=>this.Equals(obj as LuccaProprietesDTO);
    public Boolean Equals(LuccaProprietesDTO? other)=>ReferenceEquals(this,other)||(other is not null&&
        getHashSeed()==other.getHashSeed()&&
        EqualityComparer<String>.Default.Equals(_domaine,other._domaine)&&
        EqualityComparer<String>.Default.Equals(_accessToken,other._accessToken));
    public LuccaProprietesDTO Clone()=>new(this);

    public void Deconstruct(out String Domaine,out String AccessToken)
    {
        Domaine=this.Domaine;
        AccessToken=this.AccessToken;
    }
}

public sealed class LuccaProprietesDTOValidator:AbstractValidator<LuccaProprietesDTO>
{
    /// <summary>
    /// Accepts dot-separated labels of 1 to 63 letters, digits or hyphens, none starting or ending
    /// with a hyphen, then a final label of 2 to 63 letters, at most 253 characters in all,
    /// ignoring case; "example.com" passes, "localhost" and "example.com/api" fail.
    /// </summary>
    private static readonly Regex RegexDomaine=new Regex(@"^(?=.{1,253}$)(?:(?!-)[a-z0-9-]{1,63}(?<!-)\.)+[a-z]{2,63}$",RegexOptions.Compiled|RegexOptions.IgnoreCase);
    /// <summary>
    /// Same pattern, applied to the host parsed by UriBuilder rather than to the raw text.
    /// </summary>
    private static readonly Regex RegexHote=new Regex(@"^(?=.{1,253}$)(?:(?!-)[a-z0-9-]{1,63}(?<!-)\.)+[a-z]{2,63}$",RegexOptions.Compiled|RegexOptions.IgnoreCase);

    public LuccaProprietesDTOValidator()
    {
        // Cascade Stop makes the domain rule report only its first failing check, so the later
        // checks never receive null or blank values; every domain failure carries the same error
        // code and differs only by message.
        var parameterExpression=Expression.Parameter(typeof(LuccaProprietesDTO),nameof(LuccaProprietesDTO));

        //**** Domaine
        RuleFor(Expression.Lambda<Func<LuccaProprietesDTO,String>>(Expression.Property(parameterExpression,typeof(LuccaProprietesDTO).GetMethod("get_Domaine",Type.EmptyTypes)!),parameterExpression))
            .Cascade(RuleLevelCascadeMode=CascadeMode.Stop)
            .Must(estRenseigne).WithErrorCode(nameof(RechercheErreur.ErreurCleAbsenteOuChampsVide))
            .WithMessage("Le domaine est obligatoire")
            .Must(estSchemaValide).WithErrorCode(nameof(RechercheErreur.ErreurCleAbsenteOuChampsVide))
            .WithMessage("Le schéma du domaine n'est pas valide")
            .Must(estDomaineValide).WithMessage("Le domaine a une format non valide 1")
            .WithErrorCode(nameof(RechercheErreur.ErreurCleAbsenteOuChampsVide))
            .Must(estHoteValide).WithMessage("Le domaine a une format non valide 2")
            .WithErrorCode(nameof(RechercheErreur.ErreurCleAbsenteOuChampsVide));

        // A fresh parameter expression is built for the token selector, whose rule only rejects
        // null, empty or whitespace values.
        parameterExpression=Expression.Parameter(typeof(LuccaProprietesDTO),nameof(LuccaProprietesDTO));
        //**** AccessToken
        RuleFor(Expression.Lambda<Func<LuccaProprietesDTO,String>>(Expression.Property(parameterExpression,typeof(LuccaProprietesDTO).GetMethod("get_AccessToken",Type.EmptyTypes)!),parameterExpression))
            .Cascade(RuleLevelCascadeMode=CascadeMode.Stop)
            .Must(estRenseigne).WithErrorCode(nameof(RechercheErreur.ErreurCleAbsenteOuChampsVide))
            .WithMessage("L'access token est obligatoire");
    }

    private Boolean estRenseigne(String value) => !String.IsNullOrWhiteSpace(value);
    private Boolean estDomaineValide(String value) => RegexDomaine.IsMatch((value.StartsWith(Uri.UriSchemeHttps+Uri.SchemeDelimiter,StringComparison.Ordinal)?value[(Uri.UriSchemeHttps.Length+Uri.SchemeDelimiter.Length)..]:value).TrimEnd('/')); // domaine;
    private Boolean estHoteValide(String value)
    {
        try
        {
            // A string that UriBuilder cannot parse throws and is reported as invalid rather than
            // letting the exception escape.
            UriBuilder builder=new(value);
            return RegexHote.IsMatch(builder.Host);
        } catch(System.Exception)
        {
        }

        return false;
    }

    private Boolean estSchemaValide(String url)
    {
        // Pour  https:// en début de chaîne
        if(url.StartsWith(Uri.UriSchemeHttps+Uri.SchemeDelimiter,StringComparison.Ordinal)) return true;
        return !url.Contains(Uri.SchemeDelimiter);
    }
}
