/*
 * Loads one news item from an RSS-like XML feed in the background and exposes its title, image,
 * description and link for binding. The constructor builds the feed URL from the current language
 * and the edition, and a background worker downloads and parses the feed; the completion handler
 * then updates the bound properties. Each item carries a weight, and one item is drawn at random
 * with probability proportional to it. Any download or parsing error yields a fallback item
 * pointing to Lien_MyConnect. The read-more command opens the chosen link, adding encoded tracking
 * data unless the link is Lien_MyConnect.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace MyKernel.RUI.Commun
{
    public sealed partial class RSSManagerVM : VueModeleBase
    {
        private readonly ManagerProjetClient _Manager;

        /// <summary>
        /// This worker runs RSSManagerVM_DoWork off the UI thread, and its completion handler
        /// applies the result to the properties.
        /// </summary>
        private readonly AbortableBackgroundWorker _bw;

        /// <summary>
        /// Link of the shown item; it drives IsLireSuiteVisible and the read-more command.
        /// </summary>
        private string _Lien;
        private string _Titre;
        /// <summary>
        /// Property names used in change notifications, computed once by the static constructor.
        /// </summary>
        private static readonly string _MonTitre;
        private ImageSource _Image;
        private static readonly string _MonImage;
        private string _Description;
        private static readonly string _MaDescription;
        private static readonly string _MonIsLireSuiteVisible;
        private ICommand _LireSuiteCommand;

        public RSSManagerVM(WorkerManager workerManager, ManagerProjetClient manager)
        {
            _Manager = manager;
            _bw = new AbortableBackgroundWorker(workerManager, Traduction.rs_ChargementFluxRSS, true, false);
            _bw.DoWork += RSSManagerVM_DoWork;
            _bw.RunWorkerCompleted += RSSManagerVM_RunWorkerCompleted;
            // In command-line mode no feed is downloaded, so every property stays at its default.
            if (!MyApplication.IsLigneDeCommande)
            {
                ConstruireUrlFlux();
            }
        }

        static RSSManagerVM()
        {
            _MonTitre = ReflexionHelper<RSSManagerVM>.GetNomMembreAvecAjout(m => m.Titre);
            _MonImage = ReflexionHelper<RSSManagerVM>.GetNomMembreAvecAjout(m => m.Image);
            _MaDescription = ReflexionHelper<RSSManagerVM>.GetNomMembreAvecAjout(m => m.Description);
            _MonIsLireSuiteVisible = ReflexionHelper<RSSManagerVM>.GetNomMembreAvecAjout(m => m.IsLireSuiteVisible);
        }

        public string Titre
        {
            get { return _Titre; }
            private set
            {
                _Titre = value;
                OnPropertyChanged(_MonTitre);
            }
        }

        public ImageSource Image
        {
            get { return _Image; }
            set
            {
                _Image = value;
                OnPropertyChanged(_MonImage);
            }
        }

        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged(_MaDescription);
            }
        }

        /// <summary>
        /// Has no setter; the completion handler raises its change notification itself after
        /// updating _Lien.
        /// </summary>
        public bool IsLireSuiteVisible => !string.IsNullOrEmpty(_Lien);

        public ICommand LireSuiteCommand => _LireSuiteCommand ?? (_LireSuiteCommand = new DelegateCommand(LireSuiteCommand_Executed));

        private void LireSuiteCommand_Executed()
        {
            try
            {
                if (!string.IsNullOrEmpty(_Lien))
                {
                    string parameters = string.Empty;
                    // Tracking data is added only for links other than Lien_MyConnect, and only
                    // when the configuration loads; otherwise the link opens without parameters.
                    if (_Lien != Lien_MyConnect)
                    {
                        var retourLoadRS = new PersistanceConfigurationFichier(EditeurRUI.Produit).ChargerInfosWire();
                        if (retourLoadRS.IsOperationReussie)
                        {
                            // The email defaults to empty. The entry is serialised to JSON and
                            // Base64-encoded from UTF-8, then appended after _Lien_Parameter.
                            string email = retourLoadRS.Retour.GetProprieteAndRemove(ConfigProp_Email, string.Empty);
                            EntreeTracking e = new EntreeTracking()
                            {
                                Solution = Editeur.Solution,
                                Range = Editeur.GammeCourt,
                                Product = EditeurRUI.GetNomProduit(false, EnumGamme.Reseau),
                                Version = Editeur.VersionComplete,
                                IsFreemium = Editeur.IsEditeurFreemium,
                                Email = email,
                            };
                            string encoded = ConvertAndEncode(JsonConvert.SerializeObject(e));
                            parameters = _Lien_Parameter + encoded;
                        }
                    }
                    string url = _Lien + parameters;
                    // Any exception here, from loading the configuration to starting the process,
                    // is logged and otherwise ignored.
                    ProcessHelper.Start(url, string.Empty, true, false, false);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
            }
        }

        /// <summary>
        /// Produces Base64 of the UTF-8 bytes; for example, "{}" becomes "e30=".
        /// </summary>
        private static string ConvertAndEncode(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            string encoded = Convert.ToBase64String(bytes);
            return encoded;
        }

        internal void ConstruireUrlFlux()
        {
            // Appends a language part (French, otherwise English) and then an edition part
            // (freemium or professional) to _Url_Reseau.
            string url = _Url_Reseau;
            if (_Manager.ManagerLangue.LangueEnCours == EnumLangue.Francais)
            {
                url = url + _Url_Francais;
            }
            else
            {
                url = url + _Url_English;
            }
            if (Editeur.IsEditeurFreemium)
            {
                url = url + _Url_Freemium;
            }
            else
            {
                url = url + _Url_Professionnel;
            }
            Telecharger(url);
        }

        private void Telecharger(string url)
        {
            // A request made while a download is still running is ignored rather than queued.
            if (!_bw.IsBusy)
            {
                _bw.RunWorkerAsync(url);
            }
        }

        private void RSSManagerVM_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // DoWork always stores a RetourAvecErreur<StringQuad>, including the fallback on
                // error. Empty strings are turned into null properties.
                var retour = (e.Result as RetourAvecErreur<StringQuad>).Retour;
                if (string.IsNullOrEmpty(retour.Titre))
                {
                    Titre = null;
                }
                else
                {
                    Titre = retour.Titre;
                }

                if (string.IsNullOrEmpty(retour.Image))
                {
                    Image = null;
                }
                else
                {
                    // The image string must be an absolute URI. An invalid one throws and is
                    // logged; Titre is already updated by then, but Description and the link keep
                    // their previous values.
                    Image = new BitmapImage(new Uri(retour.Image));
                }

                if (string.IsNullOrEmpty(retour.Description))
                {
                    Description = null;
                }
                else
                {
                    Description = retour.Description;
                }
                _Lien = retour.Lien;
                OnPropertyChanged(_MonIsLireSuiteVisible);
            }
            catch (Exception ec)
            {
                Journal.EcrireException(ec);
                return;
            }
        }

        private static void RSSManagerVM_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = RechercherdActualite(e.Argument as string);
        }

        /// <summary>
        /// Weight of an item: missing or empty text gives 1, and a parsable number gives that
        /// number. Unparsable text gives 0, because TryParse sets its output to 0 on failure. An
        /// item with a weight of 0 or less is never chosen.
        /// </summary>
        private static int MonNextRandom(string nbreProb)
        {
            int nbr = 1;
            if (string.IsNullOrEmpty(nbreProb))
            {
                return nbr;
            }
            int.TryParse(nbreProb, out nbr);
            return nbr;
        }

        private static RetourAvecErreur<StringQuad> RechercherdActualite(string url)
        {
            RetourAvecErreur<StringQuad> retour;
            try
            {
                // DTDs are ignored while reading the feed, and whitespace is skipped.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreWhitespace = true };
                XDocument xml;
                using (var reader = XmlReader.Create(url, settings))
                {
                    xml = XDocument.Load(reader);
                }
                // Every item needs title, description, image, link and nbre elements. A missing
                // one makes Value throw on null, and the catch below returns the fallback item.
                var xe = xml.Descendants("item").Select(l => new { titre = l.Element("title").Value, description = l.Element("description").Value, image = l.Element("image").Value, lien = l.Element("link").Value, nbre = MonNextRandom(l.Element("nbre").Value) }).ToList();
                if (xe.Count == 0)
                {
                    retour = RechercherdActualiteEchec();
                }
                else
                {
                    // Each item index is added once per unit of weight, which turns a uniform draw
                    // over the list into a weighted draw. For example, weights 2 and 1 give [0, 0,
                    // 1], so the first item is chosen two times in three. If every weight is 0,
                    // the list is empty, indexing throws, and the fallback item is returned.
                    int j;
                    List<int> liens = new List<int>();
                    for (int i = 0; i < xe.Count; i++)
                    {
                        for (j = 0; j < xe[i].nbre; j++)
                        {
                            liens.Add(i);
                        }
                    }
                    var ra = new Random((int)DateTime.Now.Ticks);
                    var actualite = xe[liens[ra.Next(liens.Count)]];
                    retour = new StringQuad(actualite.titre, actualite.lien, actualite.image, actualite.description);
                }
            }
            catch
            {
                retour = RechercherdActualiteEchec();
            }
            return retour;
        }

        private static RetourAvecErreur<StringQuad> RechercherdActualiteEchec()
        {
            // The fallback item's title is the translated text followed by Lien_MyConnect on a new
            // line. Its link is that same address, and it has no image or description.
            return new StringQuad(Traduction.rs_RetrouvezTouteNotreActualiteSur + Environment.NewLine + Lien_MyConnect, Lien_MyConnect, string.Empty, string.Empty);
        }
    }
}
