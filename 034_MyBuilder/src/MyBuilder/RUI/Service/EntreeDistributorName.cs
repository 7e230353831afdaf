/*
 * Data contract carrying a single distributor id, serialized as the required member distrib_id.
 */
using System.Runtime.Serialization;
using GalroVik.FW.Classe;

namespace MyBuilder.RUI.Service
{
    #region Signature

    [DataContract(Name = "EntreeDistributorName", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeDistributorName
    {
        private string m_IdDistributeur;

        #region Propriétés

        /// <summary>
        /// Required, so serialization fails if the member is missing.
        /// </summary>
        [DataMember(Name = "distrib_id", IsRequired = true)]
        public string IdDistributeur
        {
            get { return m_IdDistributeur; }
            set { m_IdDistributeur = value; }
        }

        #endregion
    }

    #endregion
}
