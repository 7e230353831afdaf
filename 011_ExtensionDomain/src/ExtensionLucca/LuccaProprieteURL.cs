/*
 * Normalises a Lucca address, given as a bare domain or a URL, into an https URL with a trailing
 * slash, and derives from it the host-plus-path form exposed as DomaineAvecVersion. Normalisation
 * runs once at construction; the other members read the stored string, and equality and hashing
 * compare it ordinally.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace Extension.Domain.ExtensionLucca;

public sealed class LuccaProprieteURL:IEquatable<LuccaProprieteURL>
{
    private readonly String _url;

    public LuccaProprieteURL(String urlOuDomaine) => _url=normaliserUrlSecurise(urlOuDomaine);

    private LuccaProprieteURL(LuccaProprieteURL luccaProprieteURL)=>_url=luccaProprieteURL._url;

    private Type getHashSeed()=>typeof(LuccaProprieteURL);

    public String DomaineAvecVersion=>IsConfigured?normaliserUrl(Url):String.Empty;
    public String Url=>_url;
    /// <summary>
    /// Null or empty input is stored as an empty string, for which this is false.
    /// </summary>
    public Boolean IsConfigured=>Uri.TryCreate(Url,UriKind.Absolute,out _);

    private static String normaliserUrlSecurise(String urlOuDomaine)
    {
        if(String.IsNullOrEmpty(urlOuDomaine)) return String.Empty;

        try
        {
            UriBuilder ub=new(urlOuDomaine) { Scheme=Uri.UriSchemeHttps,Port=443 }; // https sur port 443

            if(!ub.Path.EndsWith('/')) ub.Path+="/"; // Ajoute "/" en path

            return ub.Uri.AbsoluteUri;
        } catch(UriFormatException) { }

        // Input that cannot be parsed is kept as typed and counts as not configured.
        return urlOuDomaine;
    }

    private static String normaliserUrl(String url)
    {
        StringBuilder sb=new();

        if(!String.IsNullOrEmpty(url))
        {
            // Only reached with a value already accepted by Uri.TryCreate, since
            // DomaineAvecVersion checks IsConfigured first.
            UriBuilder ub=new(url);

            sb.Append(ub.Host);

            if(!ub.Path.Equals("/"))
                sb.Append(ub.Path); // on ajoute le path
        }

        return sb.ToString();
    }

    public static implicit operator LuccaProprieteURL(String url)=>new(url);

    public void Deconstruct(out String url) => url=Url;

    public override String ToString()
    {
        StringBuilder sb=new($"{{");
        sb.Append($" {nameof(LuccaProprieteURL)}");

        if(PrintMembers(sb)) sb.Append(' ');

        sb.Append('}');

        return sb.ToString();
    }

    private Boolean PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        sb.Append($"{nameof(DomaineAvecVersion)} = {DomaineAvecVersion}");
        sb.Append($", {nameof(Url)} = {Url}");
        sb.Append($", {nameof(IsConfigured)} = {IsConfigured}");

        return true;
    }
    public static Boolean operator !=(LuccaProprieteURL? left,LuccaProprieteURL? right)=>!(left==right);
    public static Boolean operator ==(LuccaProprieteURL? left,LuccaProprieteURL? right)=>ReferenceEquals(left,right)||left is not null&&left.Equals(right);
    public override Int32 GetHashCode()=>EqualityComparer<Type>.Default.GetHashCode(getHashSeed())*-1521134295+EqualityComparer<String>.Default.GetHashCode(_url);
    public override Boolean Equals(Object? obj)=>this.Equals(obj as LuccaProprieteURL);
    public Boolean Equals(LuccaProprieteURL? other)=>ReferenceEquals(this,other)||(other is not null&&
        getHashSeed()==other.getHashSeed()&&
        EqualityComparer<String>.Default.Equals(_url,other._url));
    public LuccaProprieteURL Clone()=>new(this);
}
