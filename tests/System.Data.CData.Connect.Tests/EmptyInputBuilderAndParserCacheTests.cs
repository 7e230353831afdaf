using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// UNICODE and the datetime-to-time conversion on empty input, the builder's _persist_ keys and its converter, and the
// command's parser cache.
public class EmptyInputBuilderAndParserCacheTests
{
    private sealed class ConnexionFactice : DefaultConnectionHolder
    {
        public ConnexionFactice() : base("test") { }
        public override void Open() { }
    }

    [Fact]
    public void UNICODE_d_une_chaine_vide_donne_zero()
    {
        Assert.Equal(0, new UnicodeFunction().Evaluate(null, new object[] { "" }));
        Assert.Equal(65, new UnicodeFunction().Evaluate(null, new object[] { "AB" }));
    }

    [Fact]
    public void Un_datetime_vide_lu_en_time_donne_la_valeur_vide()
    {
        TemporalValueConverter conv = TemporalValueConverter.Create(new ConnexionFactice(), new ColumnInfo("d", 6, 8));

        Assert.Equal(conv.ConvertValue("", 6, 0), conv.ConvertValue("", 17, 0));
    }

    [Fact]
    public void Une_cle_persist_se_relit_sans_erreur()
    {
        var builder = new ConnectConnectionStringBuilder();

        Assert.Null(builder["_persist_token"]);
        Assert.Null(builder["_persist_token"]);
    }

    [Fact]
    public void Le_convertisseur_rend_la_chaine_de_connexion_du_builder()
    {
        var builder = new ConnectConnectionStringBuilder { ["User"] = "lecteur" };

        object texte = new ConnectConnectionStringBuilderConverter().ConvertTo(null, null, builder, typeof(string));

        Assert.Equal(builder.ConnectionString, texte);
    }

    [Fact]
    public void Deux_textes_qui_ne_different_que_par_la_casse_ont_chacun_leur_analyse()
    {
        using var commande = new ConnectCommand();

        commande.GetSqlParser("SELECT 'a'");

        Assert.Equal("SELECT 'A'", commande.GetSqlParser("SELECT 'A'").GetOriginal());
    }
}
