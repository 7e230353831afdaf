using EvdeFen.Sql;
using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The casts that a replication applies to a source value for the type of the destination column (CastFactory).
public class CastTests
{
    [Fact]
    public void Une_date_vers_un_texte_prend_le_format_demande()
    {
        var contexte = new CastContext { I = true };
        ValueCast cast = CastFactory.GetCast(new ColumnInfo("Jour", 5, 10), new ColumnInfo("Texte", 16, 50), contexte);

        Assert.IsType<DateCast>(cast);
        Assert.Equal("2024-03-05", cast.mv(new DateTime(2024, 3, 5), contexte));
        contexte.aoz = "dd/MM/yyyy";
        Assert.Equal("05/03/2024", cast.mv(new DateTime(2024, 3, 5), contexte));
    }

    [Fact]
    public void Un_nombre_vers_un_autre_type_numerique_est_converti_et_le_meme_type_ne_l_est_pas()
    {
        var contexte = new CastContext();

        ValueCast cast = CastFactory.GetCast(new ColumnInfo("Quantite", 11, 10), new ColumnInfo("Montant", 8, 15), contexte);
        Assert.Equal(12.5, cast.mv("12.5", contexte));
        Assert.Null(CastFactory.GetCast(new ColumnInfo("A", 11, 10), new ColumnInfo("B", 11, 10), contexte));
    }

    [Fact]
    public void Une_valeur_qui_n_est_pas_une_date_est_refusee()
    {
        var contexte = new CastContext();

        var e = Assert.Throws<MIRORELException>(() => new DateCast().mv("hier", contexte));
        Assert.Contains("String", e.Message);
    }
}
