using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// La structure d'un fichier texte : sa première ligne est-elle un en-tête ; son découpage (séparateur ou
    /// largeurs fixes, délimiteur de texte, caractère d'échappement), son encodage et ses lignes d'en-tête et de
    /// première importation (numérotées à partir de 1), tels que TraitementTexte et la vue de configuration (066) les lisent.
    /// </summary>
    public sealed class StructureTexte : StructureFichierBase
    {
        public bool IsEntete { get; set; }

        public EnumTypeFichier TypeFichier { get; set; } = EnumTypeFichier.Delimite;

        public EnumSeparateur Separateur { get; set; } = EnumSeparateur.PointVirgule;

        /// <summary>
        /// Le séparateur quand Separateur vaut Autre.
        /// </summary>
        public string AutreSeparateur { get; set; } = string.Empty;

        public char DelimiteurTexte { get; set; } = '"';

        public char CaractereEchappement { get; set; } = '"';

        public EnumEncodage Encodage { get; set; } = EnumEncodage.UTF8;

        public int NoLigneEntete { get; set; } = 1;

        /// <summary>
        /// La ligne d'en-tête, quand il y en a une, n'est jamais importée : 1 importe toutes les autres lignes.
        /// </summary>
        public int NoPremiereLigneImportation { get; set; } = 1;

        /// <summary>
        /// Les fins de colonne d'un fichier à largeurs fixes.
        /// </summary>
        public List<int> LargeurFixe { get; private set; } = new List<int>();

        internal override bool IsLigneEntete => IsEntete;

        public string GetSplitCaractere() => Separateur.GetSeparateur(AutreSeparateur);

        internal override bool SupportsSharing() => true;

        internal override bool IsSameSettings(StructureFichierBase obj) => obj is StructureTexte autre && autre.IsEntete == IsEntete
            && autre.TypeFichier == TypeFichier && autre.GetSplitCaractere() == GetSplitCaractere() && autre.DelimiteurTexte == DelimiteurTexte
            && autre.CaractereEchappement == CaractereEchappement && autre.Encodage == Encodage && autre.NoLigneEntete == NoLigneEntete
            && autre.NoPremiereLigneImportation == NoPremiereLigneImportation && autre.LargeurFixe.SequenceEqual(LargeurFixe);

        public override ICopyable CreerInstance() => new StructureTexte();

        public override string Cle => nameof(StructureTexte);

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = base.Charger(groupe, args, isChargerDepuisGray);
            IsEntete = groupe.GetProprieteAndRemove(nameof(IsEntete), null, false);
            TypeFichier = groupe.GetProprieteAndRemove(nameof(TypeFichier), null, EnumTypeFichier.Delimite);
            Separateur = groupe.GetProprieteAndRemove(nameof(Separateur), null, EnumSeparateur.PointVirgule);
            AutreSeparateur = groupe.GetProprieteAndRemove(nameof(AutreSeparateur), null, string.Empty);
            DelimiteurTexte = groupe.GetProprieteAndRemove(nameof(DelimiteurTexte), null, '"');
            CaractereEchappement = groupe.GetProprieteAndRemove(nameof(CaractereEchappement), null, '"');
            Encodage = groupe.GetProprieteAndRemove(nameof(Encodage), null, EnumEncodage.UTF8);
            NoLigneEntete = groupe.GetProprieteAndRemove(nameof(NoLigneEntete), null, 1);
            NoPremiereLigneImportation = groupe.GetProprieteAndRemove(nameof(NoPremiereLigneImportation), null, 1);
            string largeurs = groupe.GetProprieteAndRemove(nameof(LargeurFixe), null, string.Empty);
            LargeurFixe = largeurs.Length == 0 ? new List<int>() : largeurs.Split(';').Select(int.Parse).ToList();
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterValeur(IsEntete, nameof(IsEntete));
            groupe.AjouterValeur(TypeFichier, nameof(TypeFichier));
            groupe.AjouterValeur(Separateur, nameof(Separateur));
            groupe.AjouterValeur(AutreSeparateur, nameof(AutreSeparateur));
            groupe.AjouterValeur(DelimiteurTexte, nameof(DelimiteurTexte));
            groupe.AjouterValeur(CaractereEchappement, nameof(CaractereEchappement));
            groupe.AjouterValeur(Encodage, nameof(Encodage));
            groupe.AjouterValeur(NoLigneEntete, nameof(NoLigneEntete));
            groupe.AjouterValeur(NoPremiereLigneImportation, nameof(NoPremiereLigneImportation));
            groupe.AjouterValeur(string.Join(";", LargeurFixe), nameof(LargeurFixe));
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            if (elementACopier is not StructureTexte structure)
            {
                throw new InterneException(TypeCopieIncompatibleException.Message + elementACopier.GetType() + TypeCopieIncompatibleException.MessageCopieQuNotCopier + GetType());
            }
            IsEntete = structure.IsEntete;
            TypeFichier = structure.TypeFichier;
            Separateur = structure.Separateur;
            AutreSeparateur = structure.AutreSeparateur;
            DelimiteurTexte = structure.DelimiteurTexte;
            CaractereEchappement = structure.CaractereEchappement;
            Encodage = structure.Encodage;
            NoLigneEntete = structure.NoLigneEntete;
            NoPremiereLigneImportation = structure.NoPremiereLigneImportation;
            LargeurFixe = structure.LargeurFixe.ToList();
        }
    }
}
