/*
 * Holds process-wide diagnostic switches as static fields that any code can read or set at any
 * time. Initialiser is meant to run at program start: it looks for "-diagnostics" in the launch
 * arguments and turns IsActif on, and the IsActif setter reports the change on the console. The
 * other switches are plain static fields with fixed defaults and no side effects. Informations
 * renders a set of them as text, and private helpers compare the machine's DNS host name with
 * fixed names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net;

namespace GalroVik.FW.Diagnostics
{
    public static class Diagnostics
    {
        public const string DIAGNOSTICS = "diagnostics";

        static bool isActif;
        /// <summary>
        /// Lorsqu'il est actif, le mode diagnostics affiche des informations de diagnostic dans la console.
        /// Ce mode démarre au lancement de l'application ou module du projet si celui-ci contient le 
        /// Mot-clé/Argument "-diagnostics".
        /// </summary>
        public static bool IsActif
        {
            get { return isActif; }
            // The deactivation message is written before the field changes and only on a
            // true-to-false transition, while "Actif" is written on every assignment of true, so
            // setting true twice prints it twice.
            set
            {
                if(isActif && value == false)
                    ConsoleHelper.WriteLine("Mode diagnostics passe de Actif à Inactif");
                
                isActif = value;
                
                if(value)
                    ConsoleHelper.WriteLine("Mode diagnostics Actif");
            }
        }

        static bool isVerifierNomProprieteBinded;
        /// <summary>
        /// A plain backing-field property: unlike IsActif, assigning it writes nothing to the
        /// console.
        /// </summary>
        public static bool IsVerifierNomProprieteBinded
        {
            get { return isVerifierNomProprieteBinded; }
            set { isVerifierNomProprieteBinded = value; }
        }

        /// <summary>
        /// Doit être démarré au début du programme pour effectuer les manipulations afin de lancer en mode diagnostic
        /// s'il y a les arguments de lancement adéquate -diagnostics
        /// </summary>
        public static void Initialiser(IEnumerable<string> args)
        {
            // The IsActif == false guard stops a second call, or a call after IsActif was set by
            // hand, from printing the activation message again; if the key is absent, IsActif
            // keeps its current value rather than being forced to false.
            if (IsActif == false && Divers.ArgsContientCle(args, new string[] { "-diagnostics" }))
                IsActif = true;
        }

        /// <summary>
        /// IsFiger, IsEnregistrerExcel and IsInsererValeurDansETL start true, while the other
        /// switches start false, so code reading them before any assignment sees those defaults.
        /// </summary>
        static bool isFiger = true;
        public static bool IsFiger
        {
            get { return isFiger; }
            set { isFiger = value; }
        }

        static bool isEnregistrerExcel = true;
        public static bool IsEnregistrerExcel
        {
            get { return isEnregistrerExcel; }
            set { isEnregistrerExcel = value; }
        }

        static bool isMoteurReportingLocal;
        public static bool IsMoteurReportingLocal
        {
            get { return isMoteurReportingLocal; }
            set { isMoteurReportingLocal = value; }
        }

        static bool isMoteurRequetageLocal;
        public static bool IsMoteurRequetageLocal
        {
            get { return isMoteurRequetageLocal; }
            set { isMoteurRequetageLocal = value; }
        }

        static bool isDesactiverTopMost;
        public static bool IsDesactiverTopMost
        {
            get { return isDesactiverTopMost; }
            set { isDesactiverTopMost = value; }
        }

        static bool isBreakerSiOperationNonReussi;
        public static bool IsBreakerSiOperationNonReussi
        {
            get { return isBreakerSiOperationNonReussi; }
            set { isBreakerSiOperationNonReussi = value; }
        }

        static bool isInsererValeurDansETL = true;
        public static bool IsInsererValeurDansETL
        {
            get { return isInsererValeurDansETL; }
            set { isInsererValeurDansETL = value; }
        }

        static bool isGriserModeleNonCharged = false;
        public static bool IsGriserModeleNonCharged
        {
            get { return isGriserModeleNonCharged; }
            set { isGriserModeleNonCharged = value; }
        }

        static bool isMoteurCascade;
        public static bool IsMoteurCascade
        {
            get { return isMoteurCascade; }
            set { isMoteurCascade = value; }
        }

        static bool isLogCacheFichier = false;
        public static bool IsLogCacheFichier
        {
            get { return isLogCacheFichier; }
            set { isLogCacheFichier = value; }
        }

        static bool isLogRequetesWebService = false;
        public static bool IsLogRequetesWebService
        {
            get { return isLogRequetesWebService; }
            set { isLogRequetesWebService = value; }
        }

        static bool isServiceRemote = false;
        public static bool IsServiceRemote
        {
            get { return isServiceRemote; }
            set { isServiceRemote = value; }
        }

        /// <summary>
        /// Returns the very same reference without enumerating or copying it, so deferred queries
        /// stay deferred and a null argument comes back as null.
        /// </summary>
        public static IEnumerable<T> ToDebugList<T>(this IEnumerable<T> collection)
        {
            return collection;
        }

        static bool IsPoste(string nomPoste)
        {
            // Reads the host name again on every call and compares it ordinally, ignoring case, so
            // "abc" and "ABC" match.
            return string.Equals(Dns.GetHostName(), nomPoste, StringComparison.OrdinalIgnoreCase);
        }

        static bool IsPosteProd1()
        {
            return IsPoste("VXT0000435838");
        }

        static bool IsPosteProd2()
        {
            return IsPoste("VXT0000435822");
        }

        /// <summary>
        /// Public, unlike the two IsPosteProd checks above, so code outside this class can test for
        /// this machine.
        /// </summary>
        public static bool IsPosteMDU()
        {
            return IsPoste("VXT0000435845");
        }

        public static bool IsPosteABA()
        {
            return IsPoste("VXT0000435765");
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are removed when DEBUG is not
        /// defined, so in such builds the condition delegate is never evaluated and the action
        /// never runs.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static void If(Func<bool> condition, Action mesure)
        {
            if (condition())
                mesure();
        }

        /// <summary>
        /// Builds one line per switch in the form "Diagnostics.IsActif = False", using
        /// bool.ToString, so each value prints as True or False; each line ends with the platform
        /// newline from AppendLine.
        /// </summary>
        public static string Informations()
        {
            var informations = new StringBuilder();

            informations.AppendLine("Diagnostics.IsActif = " + IsActif.ToString());
            informations.AppendLine("Diagnostics.IsFiger = " + IsFiger.ToString());
            informations.AppendLine("Diagnostics.IsEnregistrerExcel = " + IsEnregistrerExcel.ToString());
            informations.AppendLine("Diagnostics.IsMoteurReportingLocal = " + IsMoteurReportingLocal.ToString());
            informations.AppendLine("Diagnostics.IsMoteurRequetageLocal = " + IsMoteurRequetageLocal.ToString());
            informations.AppendLine("Diagnostics.IsDesactiverTopMost = " + IsDesactiverTopMost.ToString());
            informations.AppendLine("Diagnostics.IsBreakerSiOperationNonReussi = " + IsBreakerSiOperationNonReussi.ToString());
            informations.AppendLine("Diagnostics.IsInsererValeurDansETL = " + IsInsererValeurDansETL.ToString());
            informations.AppendLine("Diagnostics.IsGriserModeleNonCharged = " + IsGriserModeleNonCharged.ToString());
            informations.AppendLine("Diagnostics.IsMoteurCascade = " + IsMoteurCascade.ToString());
            informations.AppendLine("Diagnostics.IsLogCacheFichier = " + IsLogCacheFichier.ToString());

            return informations.ToString();
        }
    }
}
