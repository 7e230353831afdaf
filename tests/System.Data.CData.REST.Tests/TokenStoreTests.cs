using System.Collections.Generic;
using MyCData.Data.Factory;
using MyDatabase.Interface.Classe;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The token store that the program hands the REST driver (021): one store per connection name.
public class TokenStoreTests
{
    private sealed class Service : ITokenWebService
    {
        public string Identifiant { get; set; }
        public string Token { get; set; }
    }

    [Fact]
    public void Le_store_du_driver_lit_et_ecrit_le_jeton_du_service_de_la_connexion()
    {
        var services = new Dictionary<string, Service> { ["Ventes"] = new Service { Identifiant = "Ventes", Token = "t1" } };
        ITokenStoreFactory factory = new MyTokenStoreFactory(nom => services.TryGetValue(nom, out var s) ? s : null);

        ITokenStore store = factory.GetStore("Ventes;OAuthAccessToken");
        Assert.Equal("t1", store.ReadToken("OAuthAccessToken"));
        store.WriteToken("OAuthAccessToken", "t2");
        Assert.Equal("t2", services["Ventes"].Token);
    }

    [Fact]
    public void Ecrire_un_jeton_sans_service_est_une_erreur()
    {
        ITokenStoreFactory factory = new MyTokenStoreFactory(nom => null);

        Assert.Throws<Exception>(() => factory.GetStore("Inconnue;x").WriteToken("x", "t"));
    }

    [Fact]
    public void Le_driver_lit_et_ecrit_le_jeton_par_son_propre_acces_au_store()
    {
        var services = new Dictionary<string, Service> { ["Ventes"] = new Service { Identifiant = "Ventes", Token = "t1" } };
        // The driver reaches the program's factory and store by their method names (TokenStoreFactory, TokenStoreProxy).
        OAuthClient.IDataValueProvider store = new OAuthClient.TokenStoreFactory(new MyTokenStoreFactory(nom => services.TryGetValue(nom, out var s) ? s : null)).GetTokenStore("Ventes");

        Assert.Equal("t1", OAuthClient.IDataValueProviderNames.ReadToken(store, "OAuthAccessToken"));
        OAuthClient.IDataValueProviderNames.WriteToken(store, "OAuthAccessToken", "t2");
        Assert.Equal("t2", services["Ventes"].Token);
    }

    // The encryptor of the stored OAuth settings, chosen by its method name (Encryptor.Create): AES256PKNEW takes a key of
    // 32 bytes or more in Base64 as it is, any other key as AES256PK does (derived); an unknown name gives none.
    [Fact]
    public void L_encrypteur_choisi_par_son_nom_rend_le_texte_chiffre()
    {
        string cle = Convert.ToBase64String(Text.Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef"));
        OAuthClient.Encryptor nouveau = OAuthClient.Encryptor.Create("AES256PKNEW", cle);
        OAuthClient.Encryptor derive = OAuthClient.Encryptor.Create("AES256PKNEW", "courte");

        string chiffre = nouveau.EncryptText("jeton d'accès");
        Assert.NotEqual("jeton d'accès", chiffre);
        Assert.Equal("jeton d'accès", OAuthClient.Encryptor.Create("AES256PKNEW", cle).DecryptText(chiffre));
        Assert.Equal("AES256PKNEW", nouveau.GetAlgorithmName());
        Assert.Equal("AES256PK", derive.GetAlgorithmName());
        // AES256 (CFB, zeros padding, which decryption leaves in place as .NET's Zeros does) on one instance.
        OAuthClient.Encryptor aes = OAuthClient.Encryptor.Create("AES256", "courte");
        Assert.Equal("jeton" + new string('\0', 11), aes.DecryptText(aes.EncryptText("jeton")));
        Assert.Null(OAuthClient.Encryptor.Create("AES128", cle));
    }
}
