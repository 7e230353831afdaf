/*
 * Holds three strings describing an extension, a name plus an editor-side name and key, and moves
 * them through data contract serialization, a key-based persistence group and copying between
 * instances. Charger resets all three to null and then takes each value out of the group by key.
 * Enregistrer writes them under the same keys, so a save followed by a load gives back the same
 * values.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe.DTO
{
    [System.Runtime.Serialization.DataContractAttribute()]
    [MyKernel.BI.Attribut.ClasseAutomatized(Cle = "InfoExtension")]
    public class InfoExtensionDTO : ICopyable, IEnregistrable
    {
        private string _name;
        private string _editorInsideName;
        private string _editorInsideKey;

        public InfoExtensionDTO()
        {
            Initialiser();
        }

        [System.Runtime.Serialization.DataMember(Name = "name")]
        [MyKernel.BI.Attribut.ProprieteAutomatized(Cle = "name")]
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        [System.Runtime.Serialization.DataMember(Name = "editorInsideName")]
        [MyKernel.BI.Attribut.ProprieteAutomatized(Cle = "editorInsideName")]
        public string EditorInsideName
        {
            get
            {
                return _editorInsideName;
            }

            set
            {
                _editorInsideName = value;
            }
        }

        [System.Runtime.Serialization.DataMember(Name = "editorInsideKey")]
        [MyKernel.BI.Attribut.ProprieteAutomatized(Cle = "editorInsideKey")]
        public string EditorInsideKey
        {
            get
            {
                return _editorInsideKey;
            }

            set
            {
                _editorInsideKey = value;
            }
        }

        public virtual ICopyable CreerInstance()
        {
            return new InfoExtensionDTO();
        }

        /// <summary>
        /// Errors are never collected here: the returned list stays empty whatever the group holds.
        /// </summary>
        public virtual RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first keeps a reused instance from carrying values over from an earlier
            // load.
            Initialiser();

            RetourAvecListErreur retour = new();

            // Each read takes the entry and removes it from the group, so the same key cannot be
            // read twice from one group.
            Name = groupe.GetProprieteAndRemove<string>("name");
            EditorInsideName = groupe.GetProprieteAndRemove<string>("editorInsideName");
            EditorInsideKey = groupe.GetProprieteAndRemove<string>("editorInsideKey");

            return retour;
        }

        /// <summary>
        /// Uses the two-argument AjouterValeur, with no default value passed, unlike the ETL
        /// destinations.
        /// </summary>
        public virtual void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterValeur(Name, "name");
            groupe.AjouterValeur(EditorInsideName, "editorInsideName");
            groupe.AjouterValeur(EditorInsideKey, "editorInsideKey");
        }

        /// <exception cref="InterneException">Lorsque <paramref name="elementACopier" /> est différent de ce type.</exception>
        public virtual void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The as-cast accepts an InfoExtensionDTO or any subclass; any other ICopyable leads
            // to an InterneException naming both types.
            InfoExtensionDTO info = elementACopier as InfoExtensionDTO;
            if (info == null)
            {
                throw new InterneException("Le type de l'argument " + elementACopier.GetType() + " n'est pas de type " + this.GetType());
            }

            Name = info.Name;
            EditorInsideName = info.EditorInsideName;
            EditorInsideKey = info.EditorInsideKey;
        }

        /// <summary>
        /// Virtual and called from the constructor, so a subclass override runs before that
        /// subclass's own constructor body.
        /// </summary>
        protected virtual void Initialiser()
        {
            this.Name = null;
            this.EditorInsideName = null;
            this.EditorInsideKey = null;
        }
        /// <summary>
        /// The persistence key returned here is InfoExtensionDTO, while the ClasseAutomatized
        /// attribute uses InfoExtension.
        /// </summary>
        public virtual string Cle
        {
            get
            {
                return "InfoExtensionDTO";
            }
        }
    }
}
