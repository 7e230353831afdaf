/*
 * Wraps a Lucca access token as a full authorization header string, normalised at construction so
 * that a bare token or a complete header store the same value. AccessToken and IsConfigured are
 * derived on each read from that stored header, and equality, hashing and cloning all work on it.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace Extension.Domain.ExtensionLucca;

public sealed class LuccaProprieteAccessToken:IEquatable<LuccaProprieteAccessToken>
{
    public const String TOKEN_HEADER="Authorization: Lucca application=";
    private readonly String _customHeader;

    public LuccaProprieteAccessToken(String accestokenOuCustomHeader) => _customHeader=normaliserCustomHeader(accestokenOuCustomHeader);

    private LuccaProprieteAccessToken(LuccaProprieteAccessToken luccaProprieteAccessToken)=>_customHeader=luccaProprieteAccessToken._customHeader;

    private Type getHashSeed()=>typeof(LuccaProprieteAccessToken);

    /// <summary>
    /// Removes every case-insensitive occurrence of the prefix, so "authorization: lucca
    /// application=abc", which the ordinal check in normaliserCustomHeader does not match and so
    /// gets a second prefix, still yields "abc".
    /// </summary>
    public String AccessToken=>CustomHeader.Replace(TOKEN_HEADER,String.Empty,StringComparison.OrdinalIgnoreCase).Trim();
    public String CustomHeader=>_customHeader;
    /// <summary>
    /// Constructing from an empty or blank string stores the prefix alone, giving an empty token
    /// and false here.
    /// </summary>
    public Boolean IsConfigured=>!String.IsNullOrEmpty(AccessToken);

    private static String normaliserCustomHeader(String accestokenOuCustomHeader)
    {
        // A null argument throws here, as Trim is called on it.
        String v=accestokenOuCustomHeader.Trim();
        StringBuilder sb=new();

        if(!v.StartsWith(TOKEN_HEADER,StringComparison.Ordinal)) sb.Append(TOKEN_HEADER);

        sb.Append(v);

        return sb.ToString();
    }

    public static implicit operator LuccaProprieteAccessToken(String accessToken)=>new(accessToken);

    public void Deconstruct(out String customHeader) => customHeader=CustomHeader;

    public override String ToString()
    {
        StringBuilder sb=new($"{{");
        sb.Append($" {nameof(LuccaProprieteAccessToken)}");

        if(PrintMembers(sb)) sb.Append(' ');

        sb.Append('}');

        return sb.ToString();
    }

    private Boolean PrintMembers(StringBuilder sb)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        // Token values are masked so ToString never prints them.
        sb.Append($"{nameof(AccessToken)} = ***");
        sb.Append($", {nameof(CustomHeader)} = {TOKEN_HEADER}***");
        sb.Append($", {nameof(IsConfigured)} = {IsConfigured}");

        return true;
    }
    public static Boolean operator !=(LuccaProprieteAccessToken? left,LuccaProprieteAccessToken? right)=>!(left==right);
    public static Boolean operator ==(LuccaProprieteAccessToken? left,LuccaProprieteAccessToken? right)=>ReferenceEquals(left,right)||left is not null&&left.Equals(right);
    public override Int32 GetHashCode()=>EqualityComparer<Type>.Default.GetHashCode(getHashSeed())*-1521134295+EqualityComparer<String>.Default.GetHashCode(_customHeader);
    public override Boolean Equals(Object? obj)=>this.Equals(obj as LuccaProprieteAccessToken);
    public Boolean Equals(LuccaProprieteAccessToken? other)=>ReferenceEquals(this,other)||(other is not null&&
        getHashSeed()==other.getHashSeed()&&
        EqualityComparer<String>.Default.Equals(_customHeader,other._customHeader));
    public LuccaProprieteAccessToken Clone()=>new(this);
}
