namespace MyException.FW
{
    /// <summary>
    /// Fabrique des erreurs; 009 l'importe (using static) sans y appeler de membre aujourd'hui.
    /// </summary>
    public static class rFactoryErreur
    {
    }
}
