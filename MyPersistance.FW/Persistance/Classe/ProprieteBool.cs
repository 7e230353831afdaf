namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>
    /// Une valeur booléenne d'un groupe (écrite comme les autres valeurs, par son texte ; appelée par la persistance
    /// dossier de MyKernel.BI).
    /// </summary>
    public partial class ProprieteBool : ProprietePersistante<bool>
    {
        public ProprieteBool(string cle, bool valeur) : base(cle, valeur)
        {
        }
    }
}
