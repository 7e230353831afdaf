using System.Drawing;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyPersistance.FW.Tests
{
    public class GroupePersistantTests
    {
        private sealed class Point : IEnregistrable
        {
            public int X { get; set; }
            public string Nom { get; set; }
            public string Cle => "Point";

            public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
            {
                groupe.AjouterValeur(X, "X", 0);
                groupe.AjouterValeur(Nom, "Name", null);
            }

            public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
            {
                X = groupe.GetProprieteAndRemove<int>("X", null, 0);
                Nom = groupe.GetProprieteAndRemove("Name", "Nom", (string)null);
                return new RetourAvecListErreur();
            }
        }

        private enum EnumSens { Haut, Bas }

        private static GroupePersistantDico CreerGroupe()
        {
            var groupe = new GroupePersistantDico("racine");
            groupe.AjouterValeur("a\r\n b \u0001<&>", "Texte");
            groupe.AjouterValeur((string)null, "Vide");
            groupe.AjouterValeur(3.14159265358979, "Double");
            groupe.AjouterValeur(true, "Bool");
            groupe.AjouterValeur(new DateTime(2024, 2, 29, 13, 45, 10, 123, DateTimeKind.Utc), "Date");
            groupe.AjouterValeur(Guid.Parse("6f9619ff-8b86-d011-b42d-00c04fc964ff"), "Guid");
            groupe.AjouterValeur(EnumSens.Bas, "Sens");
            groupe.AjouterValeur((int?)7, "Nullable");
            groupe.AjouterValeur(new byte[] { 0, 1, 255 }, "Octets");
            groupe.AjouterValeur(Color.FromArgb(10, 20, 30, 40), "Couleur");
            groupe.AjouterIEnregistrable(EnumEnregistrerArgs.Defaut, new Point { X = 4, Nom = "p" }, false, "Point\nA");
            groupe.AjouterFromList(EnumEnregistrerArgs.Defaut, new[] { new Point { X = 1 }, new Point { X = 2, Nom = "" } }, "Points");
            groupe.AjouterFromIList(new List<int> { 5, 6 }, "Entiers");
            return groupe;
        }

        private static void VerifierGroupe(GroupePersistantDico groupe)
        {
            Assert.Equal("racine", groupe.Cle);
            Assert.Equal("a\r\n b \u0001<&>", groupe.GetProprieteAndRemove<string>("Texte"));
            Assert.Null(groupe.GetProprieteAndRemove("Vide", null, "defaut"));
            Assert.Equal(3.14159265358979, groupe.GetProprieteAndRemove<double>("Double"));
            Assert.True(groupe.GetProprieteAndRemove<bool>("Bool"));
            var date = groupe.GetProprieteDateTimeAndRemove("Date");
            Assert.Equal(new DateTime(2024, 2, 29, 13, 45, 10, 123, DateTimeKind.Utc), date);
            Assert.Equal(DateTimeKind.Utc, date.Value.Kind);
            Assert.Equal(Guid.Parse("6f9619ff-8b86-d011-b42d-00c04fc964ff"), groupe.GetProprieteAndRemove<Guid>("Guid"));
            Assert.Equal(EnumSens.Bas, groupe.GetProprieteAndRemove("Sens", EnumSens.Haut));
            Assert.Equal(7, groupe.GetProprieteAsNullableAndRemove<int>("Nullable"));
            Assert.Equal(new byte[] { 0, 1, 255 }, groupe.GetProprieteAndRemove<byte[]>("Octets"));
            Assert.Equal(Color.FromArgb(10, 20, 30, 40), groupe.GetProprieteAndRemove<Color>("Couleur"));

            var point = new Point();
            Assert.True(groupe.ChargerIEnregistrable(false, EnumEnregistrerArgs.Defaut, point, "Point\nA").IsOperationReussie);
            Assert.Equal((4, "p"), (point.X, point.Nom));

            List<Point> points = groupe.GetListAndRemove(false, EnumEnregistrerArgs.Defaut, "Points", null, d => new Point());
            Assert.Equal(new[] { (1, (string)null), (2, "") }, points.Select(p => (p.X, p.Nom)));
            var entiers = new List<int>();
            groupe.FillIListAndRemove(entiers, "Entiers");
            Assert.Equal(new[] { 5, 6 }, entiers);

            Assert.Equal(0, groupe.Count);
        }

        [Fact]
        public void GroupeEcritEnXmlSeRelitALIdentique()
        {
            string xml = ConvertisseurToXML.ToStringXML(CreerGroupe());

            GroupePersistantDico relu = ConvertisseurFromXML.GroupeFromXML(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), null, false);

            VerifierGroupe(relu);
        }

        [Fact]
        public void GroupeBinaireSeRelitALIdentiqueParLesOctetsEtLeMessageRpc()
        {
            GroupePersistantBinaire binaire = CreerGroupe().ToGroupePersistantBinaire();

            VerifierGroupe(new GroupePersistantBinaire(binaire.ToArray()).ToGroupePersistantDico());
            VerifierGroupe(GroupePersistantBinaire.GetGroupePersistantBinairePourProto(binaire.GetMessagePourProto()).ToGroupePersistantDico());
            Assert.Equal(0, GroupePersistantBinaire.GetGroupePersistantBinairePourProto(string.Empty).ToGroupePersistantDico().Count);
        }

        [Fact]
        public void CleAbsenteDonneLeDefautEtLaCleGrayPasseParSonConvertisseur()
        {
            var groupe = new GroupePersistantDico("g");
            groupe.AjouterValeur("oui", "AncienneCle");

            Assert.Equal(12, groupe.GetProprieteAndRemove("Absente", null, 12));
            Assert.Null(groupe.GetProprieteDateTimeAndRemove("Absente"));
            Assert.True(groupe.GetProprieteAndRemove("Cle", "AncienneCle", false, texte => texte == "oui"));
            Assert.False(groupe.Contains("AncienneCle"));
        }

        [Fact]
        public void ValeurDUnAutreTypeLeveFormatExceptionQuiNommeLaCle()
        {
            var groupe = new GroupePersistantDico("g");
            groupe.AjouterValeur("abc", "Nombre");

            var exception = Assert.Throws<FormatException>(() => groupe.GetProprieteAndRemove<int>("Nombre"));
            Assert.Contains("Nombre", exception.Message);
        }

        [Fact]
        public void BinaireDUneSorteInconnueLeveFormatException()
        {
            var reader = new BinaryReader(new MemoryStream(new byte[] { 9, 0 }));

            Assert.Throws<FormatException>(() => ConvertisseurFromBinaire.CreerFromBinaire(reader));
        }
    }
}
