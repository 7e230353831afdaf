using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using Xunit;

namespace MyException.FW.Tests
{
    public class RetourAvecErreurTests
    {
        private static Exception CreerException()
        {
            try
            {
                try { throw new InvalidOperationException("interne"); }
                catch (Exception interne) { throw new IOException("externe", interne); }
            }
            catch (Exception ex) { return ex; }
        }

        [Fact]
        public void Retour_ReussiOuEnErreur_EtAnnuleReussiImpossible()
        {
            Assert.True(RetourAvecErreur.OperationReussie.IsOperationReussie);

            RetourAvecErreur erreur = new RetourAvecErreur(false, "message", "detail");
            Assert.False(erreur.IsOperationReussie);
            Assert.Equal("message", erreur.MessageErreur);
            Assert.Equal("detail", erreur.DetailErreur);

            Assert.Throws<ArgumentException>(() => new RetourAvecErreur(true, true, "annulé"));
        }

        [Fact]
        public void Retour_DepuisException_PileAppelSeulementSurDemande()
        {
            Exception ex = CreerException();

            RetourAvecErreur sansPile = new RetourAvecErreur(ex);
            Assert.False(sansPile.IsOperationReussie);
            Assert.Equal("externe", sansPile.MessageErreur);
            Assert.Contains("interne", sansPile.DetailErreur);
            Assert.False(sansPile.IsException);
            Assert.Null(sansPile.PileAppel);

            RetourAvecErreur<int> avecPile = new RetourAvecErreur<int>(ex, true, "contexte");
            Assert.Equal("contexte", avecPile.MessageErreur);
            Assert.True(avecPile.IsException);
            Assert.Contains(nameof(CreerException), avecPile.PileAppel);
        }

        [Fact]
        public void RetourGenerique_String_UnArgumentEstLaValeur()
        {
            RetourAvecErreur<string> valeur = new RetourAvecErreur<string>("valeur");
            Assert.True(valeur.IsOperationReussie);
            Assert.Equal("valeur", valeur.Retour);

            RetourAvecErreur<string> erreur = new RetourAvecErreur<string>("message", (string)null);
            Assert.False(erreur.IsOperationReussie);
            Assert.Null(erreur.Retour);

            RetourAvecErreur<int> implicite = 3;
            Assert.True(implicite.TryGetRetour(out int retour));
            Assert.Equal(3, retour);
        }

        [Fact]
        public void Conversions_GardentLEtatEtLaValeur()
        {
            RetourAvecErreur<int> echec = new RetourAvecErreur<int>(0, false, "échec", "détail");

            RetourAvecErreur nonGenerique = echec.ToRetourAvecErreur();
            Assert.False(nonGenerique.IsOperationReussie);
            Assert.Equal("échec", nonGenerique.MessageErreur);

            RetourAvecErreur<string> autreType = echec.ToRetour<string>();
            Assert.False(autreType.IsOperationReussie);
            Assert.Equal("détail", autreType.DetailErreur);

            IRetourAvecErreur reussi = RetourAvecErreurHelper.Create(5);
            Assert.Equal(5, reussi.ToRetour<int>().Retour);
            Assert.Same(RetourAvecErreur.OperationReussie, reussi.ToRetourAvecErreur());
            Assert.True(RetourAvecErreurHelper.CreateAnnuled<int>().IsAnnuled);
        }

        [Fact]
        public void ListErreur_AccumuleLesEchecsSeulement()
        {
            RetourAvecListErreur liste = new RetourAvecListErreur();
            liste.Add(RetourAvecErreur.OperationReussie);
            Assert.True(liste.IsOperationReussie);

            liste.Add(new RetourAvecErreur(false, "un"));
            RetourAvecListErreur autre = new RetourAvecListErreur(new RetourAvecErreur(false, "deux"));
            liste.AddRange(autre);

            Assert.False(liste.IsOperationReussie);
            Assert.Equal(2, liste.Erreurs.Count);
            Assert.Equal("un" + Environment.NewLine + "deux", liste.MessageErreur);

            RetourAvecListErreurBuilder<string> builder = new RetourAvecListErreurBuilder<string>();
            builder.SetRetour("valeur");
            builder.AddErreur(new RetourAvecErreur(false, "trois"));
            RetourAvecListErreur<string> construit = builder.Build();
            Assert.Equal("valeur", construit.Retour);
            Assert.False(construit.IsOperationReussie);
        }

        [Fact]
        public void ToTAvecErreur_SepareValeursEtEchecs()
        {
            RetourAvecListErreur<int> echec = new RetourAvecListErreur<int>(new RetourAvecErreur(false, "ko"));
            List<RetourAvecListErreur<int>> retours = new[] { 1, 2 }.ToEnumerableRetourAvecListErreur().Append(echec).ToList();
            List<RetourAvecListErreur<int>> erreurs = new List<RetourAvecListErreur<int>>();

            Assert.Equal(new[] { 1, 2 }, retours.ToTAvecErreur(erreurs).ToList());
            Assert.Same(echec, Assert.Single(erreurs));
        }

        [Fact]
        public void ErreurEtWarning_UnAvertissementNeFaitPasEchouer()
        {
            Assert.True(new RetourAvecErreurEtWarning(EnumRetour.Warning, "attention").IsOperationReussie);
            Assert.False(new RetourAvecErreurEtWarning(EnumRetour.Erreur, "erreur").IsOperationReussie);
            Assert.Equal(EnumRetour.Erreur, new RetourAvecErreurEtWarning(new RetourAvecErreur(false, "x")).Resultat);

            RetourAvecListErreurEtWarnings avertissements = new RetourAvecListErreurEtWarnings();
            avertissements.Warnings.Add(new RetourAvecErreur(false, "avertissement"));
            Assert.True(avertissements.IsOperationReussie);
            Assert.Equal("avertissement", avertissements.MessageWarnings);
        }

        [Fact]
        public void Disposable_LibereLaValeur()
        {
            MemoryStream flux = new MemoryStream();
            using (new RetourAvecErreurDisposable<MemoryStream>(flux)) { }
            Assert.Throws<ObjectDisposedException>(() => flux.WriteByte(1));
        }

        [Fact]
        public void GetMessage_ExceptionsInternesEtPile()
        {
            Exception ex = CreerException();
            Assert.Equal("externe" + Environment.NewLine + "interne", ex.GetMessage());
            Assert.Contains(nameof(CreerException), ExceptionHelper.GetMessage(ex, true));
        }
    }
}
