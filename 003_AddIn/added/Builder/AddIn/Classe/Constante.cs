namespace Builder.AddIn.Classe
{
    /// <summary>
    /// The arguments the add-in passes to the products it starts. Their texts are in no part: each
    /// takes the name of its constant.
    /// </summary>
    public static class Constante
    {
        public const string PARAMETRES_COLLECTE = "PARAMETRES_COLLECTE";
        public const string SEPARATEUR_PARAMETRE_NUMERIQUE = ";";
        public const string PARAMETRE_EXCEL = "PARAMETRE_EXCEL";
        public const string PARAMETRE_HOMETRUCK = "PARAMETRE_HOMETRUCK";
        public const string PARAMETRE_MESSENGER = "PARAMETRE_MESSENGER";
        public const string PARAMETRE_CYRITIA = "PARAMETRE_CYRITIA";
        public const string PARAMETRE_298 = "PARAMETRE_298";
        public const string PARAMETRE_BDF_STATS = "PARAMETRE_BDF_STATS";
        public const string PARAMETRE_EXTRACTIONBILAN = "PARAMETRE_EXTRACTIONBILAN";
        public const string PARAMETRE_COMPTER_COLLECTES = "PARAMETRE_COMPTER_COLLECTES";
        public const string PARAMETRE_LANCER_MESSENGER = "PARAMETRE_LANCER_MESSENGER";
        public const string PARAMETRE_LANCER_MESSENGER_TRANSFERTS = "PARAMETRE_LANCER_MESSENGER_TRANSFERTS";
        public const string PARAMETRE_EDITORMAGASIN = "PARAMETRE_EDITORMAGASIN";
        public const string PARAMETRE_MAGASIN = "PARAMETRE_MAGASIN";
        public const string PARAMETRE_EDITORTRANSFERTS = "PARAMETRE_EDITORTRANSFERTS";
        public const string PARAMETRE_TRANSFERTS = "PARAMETRE_TRANSFERTS";
        public const string PARAMETRE_VIEWERBUILDER = "PARAMETRE_VIEWERBUILDER";
        public const string PARAMETRE_VIEWERMESSENGER = "PARAMETRE_VIEWERMESSENGER";
        public const string PARAMETRE_VIEWERSOLVER = "PARAMETRE_VIEWERSOLVER";
        public const string PARAMETRE_EXECUTERSCENARIO = "PARAMETRE_EXECUTERSCENARIO";
        public const string PARAMETRE_VIEWARBRES = "PARAMETRE_VIEWARBRES";
        public const string PARAMETRE_GESTION = "PARAMETRE_GESTION";
        public const string PARAMETRE_MESSENGERECO = "PARAMETRE_MESSENGERECO";
        public const string PARAMETRE_OUVRIR_DERNIER_FICHIER = "PARAMETRE_OUVRIR_DERNIER_FICHIER";
        public const string PARAMETRE_SUPPRIMER = "PARAMETRE_SUPPRIMER";
        public const string PARAMETRE_ZOOM = "PARAMETRE_ZOOM";
        public const string PARAMETRE_CROISER = "PARAMETRE_CROISER";
        public const string PARAMETRE_CONSOLIDER = "PARAMETRE_CONSOLIDER";
        public const string PARAMETRE_SOURCE_EXCEL = "PARAMETRE_SOURCE_EXCEL";
        public const string PARAMETRE_ANNULER = "PARAMETRE_ANNULER";
        public const string PARAMETRE_RETABLIR = "PARAMETRE_RETABLIR";
        public const string PARAMETRE_MODIFIER_PAR_LOT = "PARAMETRE_MODIFIER_PAR_LOT";
        public const string PARAMETRE_GRAPHIQUE = "PARAMETRE_GRAPHIQUE";
        public const string PARAMETRE_DIALOGUE_GRAPHIQUE = "PARAMETRE_DIALOGUE_GRAPHIQUE";
        public const string PARAMETRE_INTERVERTIR = "PARAMETRE_INTERVERTIR";
        public const string PARAMETRE_COPIER_POWERPOINT = "PARAMETRE_COPIER_POWERPOINT";
        public const string PARAMETRE_COPIER_WORD = "PARAMETRE_COPIER_WORD";
        public const string PARAMETRE_DECONNEXION = "PARAMETRE_DECONNEXION";
        public const string PARAMETRE_PREFERENCES = "PARAMETRE_PREFERENCES";
        public const string PARAMETRE_APROPOS = "PARAMETRE_APROPOS";
        public const string IDMSO_ASSISTANCE = "IDMSO_ASSISTANCE";
        public const string IDMSO_GITHUB = "IDMSO_GITHUB";
    }
}
