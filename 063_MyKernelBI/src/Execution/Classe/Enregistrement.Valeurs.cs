namespace MyKernel.BI.Execution.Classe
{
    public sealed partial class Enregistrement
    {
        /// <summary>La valeur d'un champ, par sa position dans l'enregistrement (used by 037's MoteurAlertesCenter).</summary>
        public object GetValeur(int index) => this[index];

        /// <summary>Remplace la valeur d'un champ, par sa position dans l'enregistrement.</summary>
        public void SetValeur(int index, object valeur) => this[index] = valeur;
    }
}
