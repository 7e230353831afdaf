using System.Linq;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Clés de persistance et formats du filtre que le premier commit appelle sans les définir. Les valeurs des clés ne
    /// sont pas dans le code (README) : chaque clé reprend le nom de sa constante.
    /// </summary>
    public partial class Filtre
    {
        /// <summary>Instance partagée, créée une fois par le constructeur statique.</summary>
        public static Filtre FiltrePourGetByIdentifiant;

        /// <summary>
        /// Charge dans le groupe les filtres d'une liste enregistrée : un groupe de filtres pour chaque entrée de la clé
        /// des groupes, sinon un filtre du propriétaire.
        /// </summary>
        internal static void ChargerFiltreBase(IChampOwner owner, FiltreGroupe groupeFiltre, GroupePersistantList groupes, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            string cleGroupe = new FiltreGroupe().Cle;
            foreach (GroupePersistantDico groupe in groupes.OfType<GroupePersistantDico>())
            {
                FiltreBase filtre = groupe.Cle == cleGroupe
                    ? new FiltreGroupe(string.Empty, groupeFiltre)
                    : new Filtre(owner, string.Empty, groupeFiltre);
                filtre.Charger(groupe, args, isChargerDepuisGray);
                groupeFiltre.Liste.Add(filtre);
            }
        }

        /// <summary>
        /// Retrouve dans un modèle le champ d'un ancien filtre : par son identifiant, sinon par son nom SQL.
        /// </summary>
        private static class ModeleNavigation
        {
            internal static Champ GetChampByModeleChamp(Modele modele, string idChampModele, string nomChamp)
                => modele.GetChampDestByIdentifiant<Champ>(idChampModele) ?? modele.GetChampDestByNomSQL<Champ>(nomChamp);
        }

        /// <summary>Le filtre est enregistré comme filtre d'un utilisateur (marqué par UtilisateurBase).</summary>
        public bool IsEstFiltreUtilisateur { get; set; }

        /// <summary>Formule du filtre (celle de IFormuleOnlyBI), modifiable par l'exécution.</summary>
        public Execution.Formule.FormuleBase? FormuleTelbeZa
        {
            get => _formuleTelbeZa;
            set => _formuleTelbeZa = value;
        }
        // Formats d'affichage standard de .NET.
        private const string DATECOURTES = "d";
        private const string DATELONGUES = "D";
        private const string HEURECOURTES = "t";
        private const string HEURELONGUES = "T";
        private const string DATEHEURECOURTES = "g";
        private const string DATEHEURECOURTESLONGUES = "G";
        private const string DUREECOURTE = "g";

        private const string APOSTROPHE = "'";
        private const string TOKENENUMERATION = ";";
        private const string EMPTY = "<Empty>";
        private const string EMPTYGRAY = "<empty>";
        private const string NULLGRAY = "null";

        // Clés de persistance.
        private const string ATTRIBUT1KEY = "ATTRIBUT1";
        private const string ATTRIBUT2 = "ATTRIBUT2";
        private const string ATTRIBUT2GRAY = "ATTRIBUT2GRAY";
        private const string CALCULKEY = "CALCUL";
        private const string CHAMP1 = "CHAMP1";
        private const string CHAMP1DEST1FORMULE = "CHAMP1DEST1FORMULE";
        private const string CHAMP2 = "CHAMP2";
        private const string CHAMP2DEST2FORMULE = "CHAMP2DEST2FORMULE";
        private const string CHOIXTYPEGRAY = "CHOIXTYPEGRAY";
        private const string CLEKEY = "CLE";
        private const string DISABLELISTNULL = "DISABLELISTNULL";
        private const string FILTERTYPEKEY = "FILTERTYPE";
        private const string GRAYAGREGATION = "GRAYAGREGATION";
        private const string HEADERLABEL = "HEADERLABEL";
        private const string HEADERLABELDYNAMIC = "HEADERLABELDYNAMIC";
        private const string HEADERLABELGRAY = "HEADERLABELGRAY";
        private const string HEADERLABELKEY = "HEADERLABEL";
        private const string HEADERVALUE = "HEADERVALUE";
        private const string HEADERVALUEDYNAMIC = "HEADERVALUEDYNAMIC";
        private const string ISTEXTEDYNAMIQUEGRAY = "ISTEXTEDYNAMIQUEGRAY";
        private const string ISTEXTEDYNAMIQUEKEY = "ISTEXTEDYNAMIQUE";
        private const string IsActiveGRAY = "IsActiveGRAY";
        private const string IsActiveKEY = "IsActive";
        private const string IsAfficherFiltreGRAY = "IsAfficherFiltreGRAY";
        private const string IsAfficherFiltreKEY = "IsAfficherFiltre";
        private const string IsTOUJOURSAPPLIQUEDGRAY = "IsTOUJOURSAPPLIQUEDGRAY";
        private const string IsTOUJOURSAPPLIQUEDKEY = "IsTOUJOURSAPPLIQUED";
        private const string KEYAGREGATION = "KEYAGREGATION";
        private const string LISTATTRIBUT = "LISTATTRIBUT";
        private const string LISTSTRING = "LISTSTRING";
        private const string LISTVAR = "LISTVAR";
        private const string MAINFIELD = "MAINFIELD";
        private const string MAINFIELDFORMULE = "MAINFIELDFORMULE";
        private const string MAINQUERYIDE = "MAINQUERYIDE";
        private const string MAINQUERYIDEGRAY = "MAINQUERYIDEGRAY";
        private const string MULTIPLESTRING = "MULTIPLESTRING";
        private const string OPERTORGRAY = "OPERTORGRAY";
        private const string OPERTORKEY = "OPERTOR";
        private const string SINGLESTRING = "SINGLESTRING";
        private const string VALUE1KEY = "VALUE1";
        private const string VALUE2GRAY = "VALUE2GRAY";
        private const string VALUE2KEY = "VALUE2";
        private const string VAR2 = "VAR2";
        private const string ZONE1 = "ZONE1";
        private const string ZONE2 = "ZONE2";
        private const string ZONELISTEDEROULENTE = "ZONELISTEDEROULENTE";
        private const string ZONELISTEDEROULENTEGRAY = "ZONELISTEDEROULENTEGRAY";
        private const string ZONESAISIELIBRE = "ZONESAISIELIBRE";
        private const string ZONETYPE1 = "ZONETYPE1";
        private const string ZONETYPE2 = "ZONETYPE2";
    }
}
