using MyException.FW.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using System;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Regle contenant une fonction inlinée dans le constructeur permettant de l'utiliser sans avoir a la creer
    /// Note : La fonction inlinée doit etre une <see cref="IRetourAvecErreur"/>
    /// </summary>
    public sealed class RegleLambda : RegleBase
    {
        /// <summary>
        /// Unlike RegleVM, the constructor does not run a check, so the first result only appears
        /// after Verifier is called.
        /// </summary>
        private readonly Func<IRetourAvecErreur> _Fonction;

        /// <param name="fonction">Fonction execute a chaque tick pour verifier que la règle est respectée</param>
        /// <param name="icone">Icone a afficher lorsque la regle n'est pas respectée</param>
        public RegleLambda(Func<IRetourAvecErreur> fonction, EnumRegleIcone icone = EnumRegleIcone.Warning)
        {
            _Fonction = fonction;
            RegleIcone = icone;
        }

        protected override void InternalVerifier()
        {
            var retour = _Fonction();
            IsRespected = retour.IsOperationReussie;
            // Message and detail are cleared on success so an old error text does not stay on
            // screen.
            Description = IsRespected ? string.Empty : retour.MessageErreur;
            Detail = IsRespected ? string.Empty : retour.DetailErreur;
        }
    }
}
