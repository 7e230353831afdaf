using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The formatters that the Connect driver's engine calls by name (TableLoader).
public class FormatterTests
{
    internal static string Call(TableLoader f, string value, params string[] args)
    {
        return f.Evaluate(new[] { value }, args);
    }

    [Fact]
    public void Checksum_calcule_le_chiffre_de_controle_GS1_128()
    {
        Assert.Equal("8", Call(new ChecksumFormatter(), "1234"));
    }

    [Fact]
    public void Checksum_refuse_un_type_inconnu()
    {
        var e = Assert.Throws<ProviderException>(() => Call(new ChecksumFormatter(), "1234", "EAN-8"));
        Assert.Contains("EAN-8", e.Message);
    }

    [Fact]
    public void Xmlflatten_joint_le_texte_des_noeuds_du_xpath_par_le_separateur()
    {
        const string xml = "<r><a>1</a><b>x</b><a>2</a></r>";
        Assert.Equal("1,2", Call(new XmlFlattenFormatter(), xml, "a"));
        Assert.Equal("1|2", Call(new XmlFlattenFormatter(), xml, "a", "|"));
    }

    [Fact]
    public void Le_formateur_FORMAT_du_registre_formate_une_date()
    {
        // the registry named the SQL function FORMAT, which is no formatter (FormatFunction.Formatter.cs's class is)
        var f = (TableLoader)Activator.CreateInstance(FunctionTypeRegistry.ResolveFunctionType("MELMETRO.FORMATTERS.FORMAT"))!;
        Assert.Equal("2024/03/05", Call(f, "2024-03-05", "yyyy'/'MM'/'dd"));
    }

    [Fact]
    public void Un_formateur_refuse_plusieurs_valeurs()
    {
        TableLoader f = new ChecksumFormatter();
        Assert.Throws<ProviderException>(() => f.Evaluate(new[] { "1", "2" }, new string[0]));
    }

    [Fact]
    public void Datecompare_est_negatif_quand_la_valeur_est_apres_le_parametre()
    {
        Assert.Equal("-1", Call(new DateCompareFormatter(), "2024-03-02", "2024-03-01"));
    }
}

public class HashAndMatchFormatterTests
{
    private static string Call(TableLoader f, string value, params string[] args) => FormatterTests.Call(f, value, args);

    private const string Message = "The quick brown fox jumps over the lazy dog";
    private const string HmacHex = "f7bc83f430538424b13298e6aa6fb143ef4d59a14946175997479dbc2d1a3cd8";

    [Fact]
    public void Hmacsha256_rend_du_base64_par_defaut_et_de_l_hexadecimal_sur_demande()
    {
        Assert.Equal(Convert.ToBase64String(Convert.FromHexString(HmacHex)), Call(new HmacSha256(), Message, "key"));
        Assert.Equal(HmacHex, Call(new HmacSha256(), Message, "key", "false"));
    }

    [Fact]
    public void Hmacsha256_sans_cle_est_refuse()
    {
        Assert.Throws<ProviderException>(() => Call(new HmacSha256(), Message));
    }

    [Fact]
    public void Ifmatches_compare_au_motif_et_rend_les_valeurs_donnees()
    {
        Assert.Equal("oui", Call(new IfMatches(), "Orders#Cache", "*#Cache", "oui", "non"));
        Assert.Equal("non", Call(new IfMatches(), "Orders", "*#Cache", "oui", "non"));
        Assert.Equal("true", Call(new IfMatches(), "abc", "a?c"));
    }

    [Fact]
    public void Urlencode_d_une_URL_entiere_n_encode_que_la_requete()
    {
        Assert.Equal("http://h/p?a%20b=c%26d&flag", Call(new UrlEncodeFormatter(), "http://h/p?a b=c%26d&flag", "false"));
        Assert.Equal("http%3A%2F%2Fh%2Fp", Call(new UrlEncodeFormatter(), "http://h/p"));
    }

    [Fact]
    public void Jsescape_echappe_sur_une_ligne_et_entoure_de_guillemets_sur_demande()
    {
        Assert.Equal(@"a\\b\nc\'d", Call(new JsEscapeFormatter(), "a\\b\nc'd"));
        Assert.Equal("\"x\\\"y\"", Call(new JsEscapeFormatter(), "x\"y", "TRUE"));
    }
}
