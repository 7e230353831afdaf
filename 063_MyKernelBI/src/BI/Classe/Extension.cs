using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.BI.BI.Classe
{
    public readonly partial struct ItemPersistantBinaire
    {
        /// <summary>Clé du nom d'un dossier ou d'un tableau de bord dans l'index des tableaux de bord.</summary>
        public const string XmlKeyNom = MyKernel.BI.Service.Persistance.DataPrivateConst.ID_DATA_LIBELLE;
    }

    public sealed partial class Attribut
    {
        /// <summary>Niveau d'héritage en cours d'enregistrement, -1 hors enregistrement.</summary>
        public int NiveauHeritageAEnregistrer { get; private set; } = -1;

        public void SetNiveauAEnregistrer(int niveau) => NiveauHeritageAEnregistrer = niveau;

        public void SetInfoExtension(InfoExtension infoExtension) => InfoExtension = infoExtension;

        /// <summary>Reprend le nom, le type et l'extension de l'attribut importé ; le nom système reste la clé.</summary>
        public void Copy(Attribut attribut)
        {
            Nom = attribut.Nom;
            Type = attribut.Type;
            InfoExtension.Copy(attribut.InfoExtension, CopyArgs.Defaut);
        }
    }

    public partial class Projet
    {
        public IEnumerable<Programmation> GetProgrammationsExtension(string cleProduit) => Programmations.FiltrerElementsExtension(cleProduit);
    }

    public partial class GestionUtilisateurs
    {
        /// <summary>
        /// Les filtres des groupes lisent leurs champs différés une fois le projet chargé (leurs modèles sont alors connus).
        /// </summary>
        public void ChargerFiltresGroupes()
        {
            foreach (UtilisateurGroupe groupe in Groupes.Where(g => g.FiltreWhere != null))
                foreach (FiltreUtilisateur filtre in groupe.FiltreWhere.Enumerer().OfType<FiltreUtilisateur>())
                    filtre.ChargerChampsDiffere();
        }
    }
}

namespace MyKernel.BI.BI.Helper
{
    public static class ProgrammableHelper
    {
        /// <summary>Programme qui rafraîchit un modèle lu d'un fichier.</summary>
        public static bool IsModeleFichier(this IProgrammable programme) => programme is ModeleFichier;
    }
}
