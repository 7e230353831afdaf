/*
 * Abstract base for authentication strategies. Subclasses supply PeutGerer, which
 * AuthentificationService calls to pick a strategy, and Authentifier, which it then calls with the
 * same client and parameters.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyTranslation.FW;

namespace GalroVik.FW.Authentification
{
    public abstract class AuthentificationStrategieBase<TAuthentificationParametres> : IAuthentificationStrategie where TAuthentificationParametres : IAuthentificationParametres
    {
        public abstract bool PeutGerer<TClientAuthentification, TParametres>(TClientAuthentification clientAuthentification, TParametres authentificationParametres) where TParametres : IAuthentificationParametres;

        public abstract RetourAvecErreur Authentifier<TClientAuthentification, TParametres>(TClientAuthentification clientAuthentification, TParametres authentificationParametres) where TParametres : IAuthentificationParametres;
    }
}
