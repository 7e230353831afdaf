#if NOYAU_AUTRE_VERSION
using MyData.BI.Bl.Classe;
using MyData.BI.Classe;
using MyData.BI.Manager;
using MyData.BI.Persistance.Classe;
using MyData.Classe.Exporteur;
using MyData.Helper;
using MyData.Manager;
using MyIdentity.BI.BI.Classe;
using MyIdentity.BI.BI.Helper;
using MyIdentity.BI.BI.Manager;
using MyIdentity.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Manager;
using MyKernel.BI.Extracteur.Helper;
using MyKernel.BI.Manager;
using MyKernel.BI.Requeteur;
using MyKernel.FW.Requeteur;
using MyFile.Data.FileManager.V1;
using GalroVik.FW.Manager;
using MyFile.Data.Helper;
using MyKernel.BI.Optimiseur.Classe;
using MyKernel.BI.Persistance.Manager;
using MyKernel.BI.Extracteur.Initialisateur.Base;
using MyKernel.BI.Serveur.Manager;
using MyKernel.BI.Persistance.Helper;
using MyKernel.BI.Extension;
#endif
using System.Collections.Generic;
using System.Linq;

namespace MyData.BI.Helper
{
    public static partial class DictionnaireChampHelper
    {
#if NOYAU_AUTRE_VERSION
        /// <summary>
        /// Lazy iterator: nothing runs until enumerated, and each enumeration walks the models
        /// again.
        /// </summary>
        public static IEnumerable<ValeurDictionnaire> EnumererValeursDictionnaire(IEnumerable<Modele> modeles)
        {
            // Only these model types feed the dictionary; any other type, including one added
            // later, is silently left out until it is listed here.
            foreach (Modele modele in modeles
                .Where(m => m.EnumTypeModele == EnumTypeModele.IsModeleEvent
                || m.EnumTypeModele == EnumTypeModele.IsModeleFlux
                || m.EnumTypeModele == EnumTypeModele.IsModeleNotification
                || m.EnumTypeModele == EnumTypeModele.IsModeleHistorisationModeleConso
                || m.EnumTypeModele == EnumTypeModele.IsModeleHistorisationModeleRef
                || m.EnumTypeModele == EnumTypeModele.IsModeleHistorisationModeleRefProgression
                || m.EnumTypeModele == EnumTypeModele.IsModeleHistorisationModeleRefStructure
                || m.EnumTypeModele == EnumTypeModele.IsModelePerformance
                || m.EnumTypeModele == EnumTypeModele.IsModeleProcess
                || m.EnumTypeModele == EnumTypeModele.IsModeleProcessAnnotation
                || m.EnumTypeModele == EnumTypeModele.IsModeleProcessProgression
                || m.EnumTypeModele == EnumTypeModele.IsModeleProcessSite
                || m.EnumTypeModele == EnumTypeModele.IsModeleProcessStructure))
            {
                // Unused fields and fields with no source column are skipped, since the key is
                // built from the source column. The tree is flattened first, so nested fields
                // count too, and OfType keeps only Champ nodes.
                foreach (Champ champ in ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>().Where(c => c.EstPasUtilise == false && c.ChampSource != null))
                {
                    yield return new ValeurDictionnaire()
                    {
                        IsActif = true,
                        Clef = ((Table)champ.ChampSource.Owner).Nom + "." + champ.ChampSource.NomSQL,
                        Libelle = champ.Nom,
                        Description = champ.Description,
                        Qualification = champ.Qualification,
                        Type = champ.Type,
                        Masque = champ.Masque,
                    };
                }
            }
        }
#endif
    }
}
