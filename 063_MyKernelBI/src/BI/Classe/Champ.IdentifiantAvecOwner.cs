using GalroVik.FW.Interface;

namespace MyKernel.BI.BI.Classe
{
    public partial class Champ
    {
        /// <summary>
        /// L'identifiant du champ précédé de celui de son propriétaire (used in 030: two fields of two
        /// owners may share an identifier).
        /// </summary>
        public string IdentifiantAvecOwner => (Owner as IIdentifiable)?.Identifiant + "|" + Identifiant;
    }
}
