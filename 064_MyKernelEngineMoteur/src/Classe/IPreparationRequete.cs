namespace MyKernel.Engine.Moteur.Classe;

/// <summary>
/// Une RequÃªte prÃ©parÃ©e pour lâ€™exÃ©cution
/// </summary>
public interface IPreparationRequete
{
    /// <summary>
    /// Nom de la RequÃªte prÃ©parÃ©e
    /// </summary>
    string NomRequete { get; }
}
