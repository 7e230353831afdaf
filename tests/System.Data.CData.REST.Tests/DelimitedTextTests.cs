using MelmeTro;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The CSV writer of the file operations (DelimitedTextEncoder): header line on request, quoted values with their
// quotes doubled, and the deletes that a row selector matches left out.
public class DelimitedTextTests
{
    private static MIRORELItem Options(string nom, string valeur)
    {
        ItemWrapper options = new ItemWrapper(new Item());
        options.SetWritable(true);
        options.SetAttr(nom, valeur);
        return options;
    }

    private static ItemList<string> Liste(params string[] valeurs) => new ItemList<string>(valeurs);

    private static string Ecrire(MIRORELItem options, params WriteMutation[] changements)
    {
        IO.MemoryStream sortie = new IO.MemoryStream();
        DelimitedTextEncoder encodeur = new DelimitedTextEncoder(new OutputStreamSink(sortie), options);
        foreach (WriteMutation changement in changements)
        {
            encodeur.Encode(changement);
        }
        encodeur.Finish();
        return Text.Encoding.UTF8.GetString(sortie.ToArray());
    }

    private static WriteMutation Insertion(params string[] valeurs) =>
        WriteMutation.WriteMutationBuilder.Create().SetOperation(WriteMutation.MutationType.Insert)
            .SetColumnNames(Liste("Id", "Nom")).SetValues(Liste(valeurs)).Build();

    [Fact]
    public void Les_lignes_inserees_suivent_l_en_tete_et_leurs_guillemets_sont_doubles()
    {
        MIRORELItem options = Options("HDR", "true");

        string texte = Ecrire(options, Insertion("1", "Dupont"), Insertion("2", "le \"grand\""));

        Assert.Equal("Id,Nom\r\n\"1\",\"Dupont\"\r\n\"2\",\"le \"\"grand\"\"\"\r\n", texte);
    }

    [Fact]
    public void Une_ligne_supprimee_par_sa_cle_n_est_pas_reecrite_les_autres_si()
    {
        MIRORELItem options = Options("QuoteCharacter", "NONE");
        WriteMutation Suppression(string cle) => WriteMutation.WriteMutationBuilder.Create().SetOperation(WriteMutation.MutationType.Delete)
            .SetColumnNames(Liste("Id", "Nom")).SetKeyColumns(Liste(cle, "x")).SetKeyIndex(0).SetKeyIndexColumns(Liste("42")).Build();

        Assert.Equal("7,x\r\n", Ecrire(options, Suppression("42"), Suppression("7")));
    }

    [Fact]
    public void Le_fichier_a_largeur_fixe_coupe_ou_complete_chaque_valeur_et_refuse_une_mise_a_jour()
    {
        IO.MemoryStream sortie = new IO.MemoryStream();
        FixedLengthEncoder encodeur = new FixedLengthEncoder(new OutputStreamSink(sortie), Options("Charset", "UTF-8"), new[] { 3, 5 });

        encodeur.Encode(Insertion("1", "Dupontel"));
        encodeur.Finish();

        Assert.Equal("1  Dupon\r\n", Text.Encoding.UTF8.GetString(sortie.ToArray()));
        Assert.Throws<MIRORELException>(() => encodeur.Encode(WriteMutation.WriteMutationBuilder.Create().SetOperation(WriteMutation.MutationType.Update)
            .SetColumnNames(Liste("Id")).SetValues(Liste("2")).Build()));
    }
}
