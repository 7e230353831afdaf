using MyCoreBI =  MyKernel.BI;
using MyPersistanceFW =  MyPersistance.FW.Persistance;
using MyExceptionFw =  MyException.FW;
using System.Runtime.Serialization;
using MyBuilderBI = MyBuilder.BI;

namespace VelmeRex.BI.Classe.DTO
{
	/// <summary>
	/// DTO pour un champ KPI du centre de statistiques
	/// </summary>
    [DataContract]
	[MyCoreBI.Attribut.ClasseAutomatizedAttribute(Cle="CenterChampKPI")]
	public sealed class CenterChampKPIDTO :  MyCoreBI.BI.Interface.ICopyable, MyPersistanceFW.Interface.IEnregistrable
    {
        #region Constructeurs
        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public CenterChampKPIDTO()
        {
            // This class has no base class, so this call alone sets every field to its default.
            Initialiser();
        }
        #endregion

        #region Propriétés
        /// <summary>
        /// Nom du champ
        /// </summary>
        [DataMember(Name ="name")]
        [MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle="name", ValeurParDefaut = null)]
        public string Nom { get; set; }
        /// <summary>
        /// Identifiant du champ KPI
        /// </summary>
        [DataMember(Name = "id")]
        [MyCoreBI.Attribut.ProprieteAutomatizedAttribute(Cle = "id", ValeurParDefaut = null)]
        public string Identifiant { get; set; }
        #endregion

        #region Méthodes redéfinies
        /// <summary>
        /// Crée une instance de CenterChampKPIDTO avec les valeurs par défaut
        /// </summary>
        /// <returns>La nouvelle instance</returns>
        public  MyCoreBI.BI.Interface.ICopyable CreerInstance()
        {
            return new CenterChampKPIDTO();
        }
        /// <summary>
        /// Charger
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="args"></param>
        /// <param name="isChargerDepuisGray"></param>
        /// <returns></returns>
        public MyExceptionFw.Classe.RetourAvecListErreur Charger(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Every field is reset before reading. A key that is missing from the group therefore
            // cannot leave a value behind from an earlier load.
            Initialiser();
            var retour = new MyExceptionFw.Classe.RetourAvecListErreur();
            // Nom
            Nom = groupe.GetProprieteAndRemove("name");
            // Identifiant
            Identifiant = groupe.GetProprieteAndRemove("id");
            // No errors are ever added here, so the result always reports success.
            return retour;
        }
        /// <summary>
        /// Enregistrer
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="args"></param>
        public void Enregistrer(MyPersistanceFW.Classe.GroupePersistantDico groupe, MyPersistanceFW.Interface.EnumEnregistrerArgs args)
        {
            // Nom
            groupe.AjouterValeur(Nom, "name", null);
            // Identifiant
            groupe.AjouterValeur(Identifiant, "id", null);
        }
        /// <summary>
        /// Copy
        /// </summary>
        /// <param name="elementACopier"></param>
        /// <param name="copyArgs"></param>
        public void Copy(MyCoreBI.BI.Interface.ICopyable elementACopier, MyCoreBI.BI.Interface.CopyArgs copyArgs)
        {
            // There is no base copy to run, so the type check happens before any field is changed.
            var element = elementACopier as CenterChampKPIDTO;
            if (element == null)
                throw (new MyCore.FW.Classe.InterneException("L'élément à copier est de type " + elementACopier.GetType() + " au lieu de " + GetType()));

            // Nom
            Nom = element.Nom;
            // Identifiant
            Identifiant = element.Identifiant;
        }
        /// <summary>
        /// Initialiser
        /// </summary>
        private void Initialiser()
        {
            // Must stay the same as the null defaults in the attributes and in Enregistrer.
            Nom = null;
            Identifiant = null;
        }
        #endregion
        #region Propriétés héritées
        /// <summary>
        /// Valeur attendue par le DTO en valeur dans le dictionnaire.
        /// </summary>
        public string Cle => "CenterChampKPI";
        #endregion
    }
}
