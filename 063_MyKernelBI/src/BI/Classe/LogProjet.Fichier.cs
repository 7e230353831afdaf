using System;
using System.Collections.Generic;
using MyFile.Data.Helper;

namespace MyKernel.BI.BI.Classe
{
    public static partial class LogProjet
    {
        private readonly partial record struct LogFileKey
        {
            /// <summary>
            /// Le fichier de log d'un type (ETL, expédition, commande) dans le dossier : son entête, la colonne du début
            /// de l'exécution et celle du nom de l'objet lancé (le modèle, la diffusion, le produit).
            /// </summary>
            public static LogFileKey Create(string cheminMySystem, EnumTypeLog typeLog) => typeLog switch
            {
                EnumTypeLog.ETL => new LogFileKey(typeLog, GetEnteteLogETL(Constante.SEPARATEUR_CSV), Constante.NOM_FICHIER_LOG_DEBUT_ETL,
                    Constante.NOM_FICHIER_LOG_MODELE, PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_ETL)),
                EnumTypeLog.Expedition => new LogFileKey(typeLog, GetEnteteLogExpedition(Constante.SEPARATEUR_CSV), Constante.NOM_FICHIER_LOG_DEBUT_EXPEDITION,
                    Constante.NOM_FICHIER_LOG_DIFFUSION, PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_EXPEDITION)),
                EnumTypeLog.Commande => new LogFileKey(typeLog, GetEnteteLogCommandeCSV(Constante.SEPARATEUR_CSV), Constante.NOM_FICHIER_LOG_DEBUT_COMMANDE,
                    Constante.NOM_FICHIER_LOG_NOM_PRODUIT, PathHelper.Combiner(cheminMySystem, Constante.NOM_FICHIER_LOG_COMMANDE)),
                _ => throw new ArgumentOutOfRangeException(nameof(typeLog), typeLog, null),
            };
        }
    }

    /// <summary>
    /// Deux lignes d'historique identiques (toutes leurs valeurs) sont un doublon.
    /// </summary>
    internal sealed class EgaliteLogHistoriqueLancement : IEqualityComparer<LogHistoriqueLancement>
    {
        public bool Equals(LogHistoriqueLancement x, LogHistoriqueLancement y) => EqualityComparer<LogHistoriqueLancement>.Default.Equals(x, y);

        public int GetHashCode(LogHistoriqueLancement obj) => EqualityComparer<LogHistoriqueLancement>.Default.GetHashCode(obj);
    }

    /// <summary>
    /// Deux lancements sont le même quand ils ont le même type, le même lanceur, le même début de planification et le même
    /// début d'exécution, et (sauf isIgnorerNomObjet) le même objet, et (sauf isIgnorerResultat) le même résultat : avec un
    /// drapeau levé, la comparaison regroupe plus largement.
    /// </summary>
    internal sealed class ComparerLogHistoriqueLancement : IEqualityComparer<LogHistoriqueLancement>
    {
        private readonly bool _isIgnorerNomObjet;
        private readonly bool _isIgnorerResultat;

        public ComparerLogHistoriqueLancement(bool isIgnorerNomObjet, bool isIgnorerResultat)
        {
            _isIgnorerNomObjet = isIgnorerNomObjet;
            _isIgnorerResultat = isIgnorerResultat;
        }

        public bool Equals(LogHistoriqueLancement x, LogHistoriqueLancement y) =>
            x.Type == y.Type
            && x.LauncherId == y.LauncherId
            && x.SchedulesStartDateTime == y.SchedulesStartDateTime
            && x.StartDateTime == y.StartDateTime
            && (_isIgnorerNomObjet || x.NomObjet == y.NomObjet)
            && (_isIgnorerResultat || x.Result == y.Result);

        public int GetHashCode(LogHistoriqueLancement obj) => HashCode.Combine(obj.Type, obj.LauncherId, obj.SchedulesStartDateTime, obj.StartDateTime);
    }

    public readonly partial struct LogDetail
    {
        /// <summary>
        /// Le détail d'un objet dont l'historique n'a pas pu être lu : son nom, en erreur.
        /// </summary>
        public static LogDetail GetLogDetailPourErreur(string nomObjet) => new LogDetail(EnumTypeLog.Tout, nomObjet, EnumResultatLog.Error, null, null);

        /// <summary>
        /// Le détail d'un lancement de l'historique : son type, son objet, son résultat, son lanceur et son début.
        /// </summary>
        public static LogDetail GetLogDetailPourErreur(LogHistoriqueLancement lancement) =>
            new LogDetail(lancement.Type, lancement.NomObjet, lancement.Result, lancement.LauncherId, lancement.StartDateTime);
    }
}
