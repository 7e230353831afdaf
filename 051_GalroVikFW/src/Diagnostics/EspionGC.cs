using System.Collections.Concurrent;
using System.Threading;

namespace GalroVik.FW.Diagnostics
{
    /// <summary>
    /// Espion du ramasse-miettes : compte, par type, les objets suivis encore vivants
    /// (créé avec l'objet, finalisé avec lui).
    /// </summary>
    public sealed class EspionGC
    {
        private static readonly ConcurrentDictionary<string, int> instancesVivantes = new ConcurrentDictionary<string, int>();

        private readonly string nomType;

        private EspionGC(string nomType)
        {
            this.nomType = nomType;
            instancesVivantes.AddOrUpdate(nomType, 1, (cle, nombre) => nombre + 1);
            InstanceCompteurGC.Compter(nomType, true);
        }

        ~EspionGC()
        {
            instancesVivantes.AddOrUpdate(nomType, 0, (cle, nombre) => nombre - 1);
            InstanceCompteurGC.Compter(nomType, false);
        }

        /// <summary>
        /// Suit l'objet donné ; rien n'est suivi quand <paramref name="isActif"/> est faux.
        /// </summary>
        public static EspionGC Creer(object objet, bool isActif = true) => isActif && objet != null ? new EspionGC(objet.GetType().FullName) : null;

        /// <summary>
        /// Nombre d'objets suivis du type donné encore vivants.
        /// </summary>
        public static int GetNombreInstances(string nomType) => instancesVivantes.TryGetValue(nomType, out int nombre) ? nombre : 0;
    }
}
