/*
 * Data contract with an optional distributor name and an optional integer error code. A member
 * missing from the data leaves null for the name and 0 for the error.
 */
using System.Runtime.Serialization;
using GalroVik.FW.Classe;

namespace MyBuilder.RUI.Service
{
    #region Signature

    [DataContract(Name = "SortieDistributorName", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieDistributorName
    {
        private string m_NomDistributeur;
        private int m_CodeErreur;

        #region Propriétés

        [DataMember(Name = "distributor_name", IsRequired = false)]
        public string NomDistributeur
        {
            get { return m_NomDistributeur; }
            set { m_NomDistributeur = value; }
        }

        /// <summary>
        /// Wire name error, shared with the other contracts that carry a result and an error.
        /// </summary>
        [DataMember(Name = "error", IsRequired = false)]
        public int Erreur
        {
            get { return m_CodeErreur; }
            set { m_CodeErreur = value; }
        }

        #endregion
    }

    #endregion
}
