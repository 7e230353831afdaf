/*
 * Holds a model and its destination fields for a web service query. It also takes the model's
 * parent web service connection, and the internal getters expose all three.
 */
#nullable enable
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using System.Collections.Generic;
using System.Linq;
namespace MyKernel.BI.Service.Requeteur
{
    public sealed partial class ParametreRequeteurWebService : IParametreRequeteur
    {
        private readonly List<Champ> _champsDestination;
        private readonly ConnexionWebService _connexionWS;

        public ParametreRequeteurWebService(ModeleFichier modele, IEnumerable<Champ> champsDestination)
        {
            _champsDestination = champsDestination.ToList();
            _modele = modele;
            // The connection is read once here; GetConnexionWebService returns this stored value
            // rather than asking the model again. A null model throws at this line.
            _connexionWS = modele.GetConnexionWebServiceParent();
        }

        internal List<Champ> GetChamps()
        {
            return _champsDestination;
        }

        internal ModeleFichier GetModele()
        {
            return _modele;
        }

        internal ConnexionWebService GetConnexionWebService()
        {
            return _connexionWS;
        }
    }
}
