/*
 * Strategy paired with AucuneAuthentificationParametres. It claims only those parameters, whatever
 * the client, and its Authentifier reports success without using the client or the parameters.
 */
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using MyKernel.BI.Authentification;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.Authentification
{
    public sealed class AuthentificationAucuneStrategie : AuthentificationStrategieBase<AucuneAuthentificationParametres>
    {
        public override bool PeutGerer<TClientAuthentification, TParametres1>(TClientAuthentification clientAuthentification, TParametres1 authentificationParametres)
        {
            // The client plays no part; the parameter type alone decides.
            return authentificationParametres is AucuneAuthentificationParametres;
        }

        public override RetourAvecErreur Authentifier<TClientAuthentification, TParametres>(TClientAuthentification authentification, TParametres parametres)
        {
            return RetourAvecErreur.OperationReussie;
        }
    }
}
