using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.Engine.Moteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.Engine.Moteur.Classe
{
    /// <summary>
    /// Classe qui récupère les différentes valeurs des zones, attributs et variables.
    /// </summary>
    [DataContract(IsReference = true, Name = "ValuesGetter", Namespace = "TelbeZa.DataContract")]
    public sealed class RecuperateurValeurs : IReadOnlyRecuperateurValeursUtilisation, IReadOnlyTableCorrespondanceOwner, IRecuperateurValeursInitialisation, ICopyable
    {
        /// <summary>
        /// Liste des valeurs par zone.
        /// </summary>
        [DataMember(Name = "ZonesValues")] private readonly Dictionary<string, List<object>> _dicZones;

        /// <summary>
        /// Liste des valeurs par attribut.
        /// </summary>
        [DataMember(Name = "AttributesValues")] private readonly Dictionary<string, List<AttributExecution>> _dicAttributs;

        /// <summary>
        /// Liste des valeurs par variable.
        /// </summary>
        [DataMember(Name = "VariablesValues")] private readonly Dictionary<string, string> _dicVariables;

        /// <summary>
        /// Liste des tables de correspondance.
        /// </summary>
        private List<TableCorrespondance> _tablesCorrespondance;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <summary>Erreur de la dernière création d'enregistrements faite avec ce récupérateur (null si elle a réussi).</summary>
        public string RetourErreur { get; set; }

        /// <summary>Détail de cette erreur.</summary>
        public string RetourWarning { get; set; }

        public RecuperateurValeurs()
        {
            _dicZones = new Dictionary<string, List<object>>();
            _dicAttributs = new Dictionary<string, List<AttributExecution>>();
            _dicVariables = new Dictionary<string, string>();
            TablesCorrespondance = new List<TableCorrespondance>();
        }

        /// <summary>
        /// Liste des tables de correspondance.
        /// </summary>
        public List<TableCorrespondance> TablesCorrespondance
        {
            get
            {
                return _tablesCorrespondance;
            }
            private set
            {
                _tablesCorrespondance = value;
            }
        }

        /// <summary>
        /// Liste des tables de correspondance (lecture seule.)
        /// </summary>
        public IReadOnlyList<TableCorrespondance> ReadOnlyTablesCorrespondance
        {
            get
            {
                return TablesCorrespondance;
            }
        }

        #region Méthodes de manipulation des Zones

        /// <summary>
        /// Permet de mettre à jour les valeurs d'une zone (ou de créer la zone avec ses valeurs).
        /// </summary>
        /// <param name="nomZone">Nom de la zone.</param>
        /// <param name="valeurs">Liste des valeurs.</param>
        public void AjouterZone(string nomZone, List<object> valeurs)
        {
            // A zone is replaced, never merged: a second call with the same name drops the earlier
            // list.
            if (!HasZone(nomZone))
            {
                _dicZones.Add(nomZone, valeurs);
            }
            else
            {
                _dicZones[nomZone] = valeurs;
            }
        }

        /// <summary>
        /// Permet de vérifier si une zone existe.
        /// </summary>
        /// <param name="nomZone">Nom de la zone à vérifier.</param>
        /// <returns>Il possède ou non la zone en fonction du nom spécifié.</returns>
        public bool HasZone(string nomZone)
        {
            return _dicZones.ContainsKey(nomZone);
        }

        /// <summary>
        /// Retourne la liste des valeurs de la zone.
        /// </summary>
        /// <param name="nomZone">Nom de la zone.</param>
        /// <returns>Liste des valeurs.</returns>
        public IReadOnlyList<object> GetZone(string nomZone)
        {
            // An unknown zone gives a new empty list rather than an exception.
            if (_dicZones.Count > 0 && HasZone(nomZone))
            {
                return _dicZones[nomZone];
            }

            return new List<object>();
        }

        /// <summary>
        /// Retourne la liste des valeurs de la zone converties en string.
        /// </summary>
        /// <param name="nomZone">Nom de la zone.</param>
        /// <returns>Liste des valeurs.</returns>
        public IReadOnlyList<string> GetZoneString(string nomZone)
        {
            // Unlike GetZone, this throws for an unknown zone, and the cast throws if a value is
            // not a string.
            return _dicZones[nomZone].Select(x => (string)x).ToList();
        }

        /// <summary>
        /// Retourne la liste des valeurs de la zone converti en string (et qui peut être séparées par des points virgules).
        /// </summary>
        /// <param name="nomZone">Nom de la zone.</param>
        /// <returns>Liste des valeurs.</returns>
        public IReadOnlyList<string> GetZoneStringMultiple(string nomZone)
        {
            List<string> retour = new List<string>();

            foreach (string chaine in GetZoneString(nomZone))
            {
                // "a;b" followed by "b" gives ["a", "b"]: values are split on semicolons and
                // duplicates are removed, first order kept.
                string[] sousGroupes = chaine.Split(';');

                if (sousGroupes.Length == 1)
                {
                    retour.Add(chaine);
                    continue;
                }

                retour.AddRange(sousGroupes);
            }

            return retour.Distinct().ToList();
        }

        /// <summary>
        /// Retourne la liste des noms des zones.
        /// </summary>
        /// <returns>Liste des noms.</returns>
        public IReadOnlyList<string> GetZones()
        {
            return _dicZones.Keys.ToList();
        }

        #endregion

        #region Méthodes de manipulation des Attributs

        /// <summary>
        /// Permet de mettre à jour les valeurs d'un attribut (ou de créer l'attribut avec ses valeurs).
        /// </summary>
        /// <param name="nomAttribut">Nom de l'attribut.</param>
        /// <param name="valeurs">Liste des valeurs.</param>
        public void AjouterAttribut(string nomAttribut, List<AttributExecution> valeurs)
        {
            // Unlike zones and variables, attributes accumulate: a second call appends to the
            // existing list, which is the caller's own list object.
            if (!HasAttribut(nomAttribut))
            {
                _dicAttributs.Add(nomAttribut, valeurs);
            }
            else
            {
                _dicAttributs[nomAttribut].AddRange(valeurs);
            }
        }

        /// <summary>
        /// Permet de vérifier si un attribut existe.
        /// </summary>
        /// <param name="nomAttribut">Nom de l'attribut à vérifier.</param>
        /// <returns>Il possède ou non l'attribut en fonction du nom spécifié.</returns>
        public bool HasAttribut(string nomAttribut)
        {
            return _dicAttributs.ContainsKey(nomAttribut);
        }

        /// <summary>
        /// Retourne la liste des valeurs de l'attribut.
        /// </summary>
        /// <param name="nomAttribut">Nom de l'attribut.</param>
        /// <returns>Liste des valeurs (vide pour un attribut que l'utilisateur n'a pas donné).</returns>
        public IReadOnlyList<AttributExecution> GetAttribut(string nomAttribut)
        {
            return _dicAttributs.TryGetValue(nomAttribut, out List<AttributExecution> valeurs) ? valeurs : [];
        }

        #endregion

        #region Méthodes de manipulation des Variables

        /// <summary>
        /// Permet de mettre à jour la valeur d'une variable (ou de créer la variable avec sa valeur).
        /// </summary>
        /// <param name="nomVariable">Nom de la variable.</param>
        /// <param name="valeur">Valeur de la variable.</param>
        public void AjouterVariable(string nomVariable, string valeur)
        {
            if (!_dicVariables.ContainsKey(nomVariable))
            {
                _dicVariables.Add(nomVariable, valeur);
            }
            else
            {
                _dicVariables[nomVariable] = valeur;
            }
        }

        /// <summary>
        /// Retourne la valeur de la variable.
        /// </summary>
        /// <param name="nomVariable">Nom de la variable.</param>
        /// <returns>Valeur de la variable.</returns>
        public string GetVariable(string nomVariable)
        {
            // Throws for an unknown variable name.
            return _dicVariables[nomVariable];
        }

        #endregion

        #region Proto

        /// <summary>
        /// Utilisé par le TelbeZa Stream Manager pour enregistrer les groupes de correspondance.
        /// </summary>
        [DataMember(Name = "Correspondence")]
        public List<GroupePersistantDico> _GroupeTablesCorrespondances
        {
            // Every get builds new groups from the current tables, so changes to the returned list
            // are not kept.
            get
            {
                List<GroupePersistantDico> gpds = new List<GroupePersistantDico>();

                foreach (TableCorrespondance tableCorrespondance in TablesCorrespondance)
                {
                    GroupePersistantDico gpd = new GroupePersistantDico(tableCorrespondance.Cle);
                    tableCorrespondance.Enregistrer(gpd, EnumEnregistrerArgs.EnregistrerToutSaufNonPersistant);
                    gpds.Add(gpd);
                }

                return gpds;
            }
            set
            {
                // Deserialization replaces all tables with those rebuilt from the groups.
                TablesCorrespondance = new List<TableCorrespondance>();

                foreach (GroupePersistantDico dico in value)
                {
                    TableCorrespondance tableCorrespondance = new TableCorrespondance();
                    tableCorrespondance.Charger(dico, EnumEnregistrerArgs.EnregistrerToutSaufNonPersistant, false);
                    TablesCorrespondance.Add(tableCorrespondance);
                }
            }
        }
        #endregion

        #region Interface ICopyable

        /// <summary>
        /// Copie les informations de l'élément ace à copier donné en paramètre.
        /// </summary>
        /// <param name="elementACopier">Elément à copier.</param>
        /// <param name="copyArgs">Options de copie.</param>
        /// <exception cref="IBaseException">Peut émettre une exception si elementACopier n'est pas du bon type.</exception>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            RecuperateurValeurs recuperateurValeursSource = elementACopier as RecuperateurValeurs;

            if (recuperateurValeursSource == null)
            {
                throw new InterneException($"L'élément {elementACopier.GetType()} n'est pas de type {GetType()} attendu.");
            }

            // Zones copy references to the source lists, so the two instances then share them;
            // attribute lists are copied.
            _dicZones.Clear();

            foreach (KeyValuePair<string, List<object>> zone in recuperateurValeursSource._dicZones)
            {
                AjouterZone(zone.Key, zone.Value);
            }

            _dicAttributs.Clear();

            foreach (KeyValuePair<string, List<AttributExecution>> attribut in recuperateurValeursSource._dicAttributs)
            {
                AjouterAttribut(attribut.Key, new List<AttributExecution>(attribut.Value));
            }

            _dicVariables.Clear();

            foreach (KeyValuePair<string, string> variables in recuperateurValeursSource._dicVariables)
            {
                AjouterVariable(variables.Key, variables.Value);
            }

            TablesCorrespondance.Clear();
            // Correspondence tables are copied through the cloner with the given options.
            Cloneur.CopyList(TablesCorrespondance, recuperateurValeursSource.TablesCorrespondance, copyArgs);
        }

        public ICopyable CreerInstance()
        {
            return new RecuperateurValeurs();
        }

        #endregion

        #region Utilisation

        /// <summary>
        /// Returns the live dictionaries, not copies; changes by the caller affect this instance.
        /// </summary>
        public (Dictionary<string, List<object>>, Dictionary<string, List<AttributExecution>>, Dictionary<string, string>) GetInformationsForProto()
        {
            return (_dicZones, _dicAttributs, _dicVariables);
        }
        #endregion
    }
}
