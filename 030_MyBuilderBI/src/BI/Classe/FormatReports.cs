/*
 * Loads cross-table and listing formats by key from XML files embedded in this assembly and keeps
 * each result in a static dictionary, so later calls with the same key get the same instance. One
 * lock guards both dictionaries, and loading happens while it is held. A key with no matching
 * resource still yields an object with default values and the key as its name.
 */
namespace MyBuilder.BI.BI.Classe
{
    using System.Collections.Generic;
    using System.Reflection;
    using global::MyKernel.BI.BI.Classe;
    using global::MyPersistance.FW.Persistance.Classe;
    using global::MyPersistance.FW.Persistance.Interface;

    public  static class FormatReports
    {
        /// <summary>
        /// Cached objects are shared by every caller; changing a returned instance changes what
        /// later calls with that key return.
        /// </summary>
        private static readonly Dictionary<string, FormatTableauCroise> _dicoTableauCroise = new Dictionary<string, FormatTableauCroise>();
        private static readonly Dictionary<string, FormatListing> _dicoFormatListing = new Dictionary<string, FormatListing>();

        /// <summary>
        /// The assembly containing this class, where the format XML resources are looked up.
        /// </summary>
        private static readonly Assembly _assembly = Assembly.GetExecutingAssembly();
        private static readonly object _unLock = new object();
        private static FormatTableauCroise ChargerFormatTableauCroise(string cle)
        {
            FormatTableauCroise formatTableauCroise = new FormatTableauCroise();
            // For example, key "fTelbeZaViolet" resolves to
            // "BI.Ressource.Format.fTelbeZaViolet.xml", since nameof keeps only the last segment.
            var monResourcePathFormatXml = nameof(MyBuilder.BI) + ".Ressource.Format." + cle + ".xml";
            var groupePersistant = new GroupePersistantDico(ConstantePersistance.RACINE_DICO);
            using(var stream = _assembly.GetManifestResourceStream(monResourcePathFormatXml))
            {
                // A missing resource gives a null stream; the object then keeps its constructor
                // defaults.
                if (stream != null)
                {
                    ConvertisseurFromXML.RemplirFromXML(groupePersistant,stream, null);
                    formatTableauCroise.Charger(groupePersistant , EnumEnregistrerArgs.ProduitSaveObject, false);
                }
            }
            // Set after loading, so the name always equals the requested key whatever FormatName
            // the XML held.
            formatTableauCroise.NomModeleFormat = cle;

            return formatTableauCroise;
        }

        private static FormatListing ChargerFormatListing(string cle)
        {
            FormatListing formatListing = new FormatListing();
            var monResourcePathFormatXml = nameof(MyBuilder.BI) + ".Ressource.Format." + cle + ".xml";
            var groupePersistant = new GroupePersistantDico(ConstantePersistance.RACINE_DICO);
            using (var stream = _assembly.GetManifestResourceStream(monResourcePathFormatXml))
            {
                if (stream != null)
                {
                    ConvertisseurFromXML.RemplirFromXML(groupePersistant, stream, null);
                    formatListing.Charger(groupePersistant, EnumEnregistrerArgs.ProduitSaveObject, false);
                }
            }
            formatListing.NomModeleFormat = cle;
            return formatListing;
        }

        public static FormatTableauCroise GetFormatTableauCroise(string cle)
        {
            lock (_unLock)
            {
                // On a miss the resource is parsed under the lock; if loading throws, nothing is
                // stored and the next call tries again. A null key makes ContainsKey throw
                // ArgumentNullException.
                if (!_dicoTableauCroise.ContainsKey(cle))
                {
                    _dicoTableauCroise.Add(cle,ChargerFormatTableauCroise(cle));
                }
                return _dicoTableauCroise[cle];
            }
        }

        public static FormatListing GetFormatListing(string cle)
        {
            lock (_unLock)
            {
                if (!_dicoFormatListing.ContainsKey(cle))
                {
                    _dicoFormatListing.Add(cle, ChargerFormatListing(cle));
                }
                return _dicoFormatListing[cle];
            }
        }
    }
}
