using MyException.FW.Classe;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace MyKernel.RUI.VueModele
{
    public sealed partial class ConfigurationWebServiceVM
    {
        /// <summary>
        /// The nodes of the web service's response that can hold the data, as the paths that
        /// TraitementXMLJson walks ("/a/b": the first segment is the root): the whole response
        /// first, then each object or array of a JSON response, or each element of an XML response
        /// that has elements, once per path.
        /// </summary>
        private RetourAvecErreur GetItemsRetour(List<ItemWebServiceVM> items)
        {
            try
            {
                var chemins = new List<string> { string.Empty };
                if (_accesDonneesEnJson)
                    AjouterCheminsJson(JToken.Parse(_donneesRetourWs!), string.Empty, chemins);
                else
                    AjouterCheminsXml(XElement.Parse(_donneesRetourWs!), string.Empty, chemins);
                items.AddRange(chemins.Select(chemin => new ItemWebServiceVM(chemin)));
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        private static void AjouterCheminsJson(JToken noeud, string chemin, List<string> chemins)
        {
            if (noeud is not JObject objet)
                return;
            foreach (JProperty propriete in objet.Properties())
            {
                if (propriete.Value is not (JObject or JArray))
                    continue;
                string cheminPropriete = chemin + "/" + propriete.Name;
                chemins.Add("/" + cheminPropriete);
                AjouterCheminsJson(propriete.Value, cheminPropriete, chemins);
            }
        }

        private static void AjouterCheminsXml(XElement noeud, string chemin, List<string> chemins)
        {
            foreach (XElement element in noeud.Elements().Where(e => e.HasElements))
            {
                string cheminElement = chemin + "/" + element.Name.LocalName;
                if (chemins.Contains("/" + cheminElement))
                    continue;
                chemins.Add("/" + cheminElement);
                AjouterCheminsXml(element, cheminElement, chemins);
            }
        }
    }
}
