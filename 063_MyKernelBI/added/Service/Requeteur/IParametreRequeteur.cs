namespace MyKernel.BI.Service.Requeteur.Interface
{
    /// <summary>
    /// Paramètres d'une requête de lecture de source ; chaque requêteur reçoit le type qui lui correspond.
    /// </summary>
    public interface IParametreRequeteur
    {
    }
}
