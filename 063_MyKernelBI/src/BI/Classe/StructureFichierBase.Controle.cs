using MyException.FW.Classe;

namespace MyKernel.BI.BI.Classe
{
    public abstract partial class StructureFichierBase
    {
        /// <summary>
        /// Contrôle de la structure avant l'accès au fichier ; la structure de base n'a pas de règle propre.
        /// </summary>
        public virtual RetourAvecErreur IsValide() => RetourAvecErreur.OperationReussie;

        /// <summary>
        /// Les champs se synchronisent par leur nom plutôt que par leur identifiant ; par défaut, par identifiant.
        /// </summary>
        public virtual bool IsSynchroChampsViaNom() => false;
    }
}
