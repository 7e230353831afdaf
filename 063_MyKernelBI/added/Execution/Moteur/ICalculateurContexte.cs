namespace MyKernel.BI.Moteur.Interface
{
    /// <summary>
    /// Contexte de calcul des formules (implémenté par le Calculateur).
    /// </summary>
    public interface ICalculateurContexte
    {
    }
}
