using Microsoft.Data.Sqlite;
using MyDatabase.Interface;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.Helper;
using MyDatabase.Interface.MyEnum;
using MyDatabase.Interface.Struct;
using Xunit;

public class MyDatabaseInterfaceTests
{
    [Fact]
    public void Parametres_de_chaine_de_connexion_selon_le_fournisseur()
    {
        Assert.True(ParametreBaseDeDonneeHelper.IsParametreHostname("Data Source", EnumConnexion.SQLServer));
        Assert.False(ParametreBaseDeDonneeHelper.IsParametreHostname("Data Source", EnumConnexion.MySQL));
        Assert.True(ParametreBaseDeDonneeHelper.IsParametreFileOpen(ConstanteSSL.SSLCA, EnumConnexion.MariaDB));
        Assert.False(ParametreBaseDeDonneeHelper.IsParametreFileOpen("sslca", EnumConnexion.MariaDB));
        Assert.True(ParametreBaseDeDonneeHelper.IsParametreBooleen("naviFileOpen", EnumConnexion.ODBCAS400));
        Assert.True(ParametreBaseDeDonneeHelper.IsParametreODBCDatasource("DataSource", EnumConnexion.ODBCSAPHana));
    }

    [Fact]
    public void Connexions_proposees_sans_les_obsoletes()
    {
        var dw = EnumConnexionHelper.GetConnexionsCompatiblesDW().ToList();

        Assert.Contains(EnumConnexion.PostgreSQL, dw);
        Assert.DoesNotContain(EnumConnexion.OracleClient, dw);
        Assert.DoesNotContain(EnumConnexion.Fichier, EnumConnexionHelper.GetConnexionsConfigurables());
        Assert.Equal(new[] { EnumConnexion.MySQL, EnumConnexion.PostgreSQL, EnumConnexion.AccessOleDB }, EnumConnexionHelper.GetValeursForCoreFW);
    }

    [Fact]
    public void FabriqueConnecteur_passe_le_delai_des_parametres_au_constructeur()
    {
        TimeSpan? delaiRecu = null;
        FabriqueConnecteur.Add(EnumConnexion.SQLiteNatif, (chaine, nomBDD, delai) => { delaiRecu = delai; return null; });

        FabriqueConnecteur.GetConnecteur(new ParametresConnexion(EnumConnexion.SQLiteNatif, TimeSpan.FromSeconds(7)), new Dictionary<string, string>(), "base");

        Assert.Equal(TimeSpan.FromSeconds(7), delaiRecu);
        Assert.Throws<KeyNotFoundException>(() => FabriqueConnecteur.GetConnecteur(new ParametresConnexion(EnumConnexion.Informix, TimeSpan.Zero), new Dictionary<string, string>(), "base"));
    }

    [Fact]
    public void OuvrirReader_lit_la_requete_et_remonte_l_erreur_SQL()
    {
        using var connexion = new SqliteConnection("Data Source=:memory:");
        connexion.Open();
        using var commande = connexion.CreateCommand();
        commande.CommandText = "SELECT 41 + 1";

        using (var retour = ConnecteurHelper.OuvrirReader(commande, TimeSpan.Zero))
        {
            Assert.True(retour.IsOperationReussie);
            Assert.True(retour.Retour.Read());
            Assert.Equal(42L, retour.Retour.GetInt64(0));
            retour.Retour.Dispose();
        }

        commande.CommandText = "SELECT FROM";
        Assert.Throws<AggregateException>(() => ConnecteurHelper.OuvrirReader(commande, TimeSpan.FromSeconds(5)));
    }
}
