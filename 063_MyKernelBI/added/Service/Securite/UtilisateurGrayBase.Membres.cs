using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Securite.Classe
{
    public abstract partial class UtilisateurGrayBase
    {
        public abstract string Cle { get; }

        /// <summary>
        /// Le filtre de l'utilisateur lu depuis la liste de conditions de l'ancien format.
        /// </summary>
        private FiltreGroupe CreerModeleInternal(IEnumerable<DonneePersistanteBase> conditions, EnumEnregistrerArgs args, bool isChargerDepuisGray)
            => new FiltreGroupe().Charger((IGroupePersistance)conditions, m_FournisseurDonneesUtilisateur, args, isChargerDepuisGray);
    }
}
