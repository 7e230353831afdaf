using GalroVik.FW.Interface;


namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// L'interface définissant une classe qui permet de générer des identifiants unique depuis un type T
    /// </summary>
    public interface IGenerateurIdentifiant<T>
        where T : class, IIdentifiable
    {
        /// <summary>
        /// Retourne l'identifiant préfixé en fonction du type pass
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        string GetPrefixeIdentifiant(T type);


        /// <summary>
        /// Retourne l'identifiant passé en paramètre et pouvant être adapté en fonction du type passé en paramètre 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        T GetByIdentifiant(string id, T type);
    }
}
