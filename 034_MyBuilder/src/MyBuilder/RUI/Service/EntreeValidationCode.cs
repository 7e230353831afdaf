/*
 * Data contract carrying a code together with the machine and session it is used from. All three
 * members are required, and each is serialized under a lowercase wire name.
 */
using System.Runtime.Serialization;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;

namespace MyBuilder.RUI.Service
{
    #region Signature

    [DataContract(Name = "EntreeValidationCode", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeValidationCode
    {
        private string m_ValeurCode;
        private string m_Machine;
        private string m_Session;

        #region Propriétés

        /// <summary>
        /// The wire name is code, while the backing field is m_ValeurCode.
        /// </summary>
        [DataMember(Name = "code", IsRequired = true)]
        public string Code
        {
            get { return m_ValeurCode; }
            set { m_ValeurCode = value; }
        }

        /// <summary>
        /// Callers such as the tracking entry fill this kind of field from Environment.MachineName.
        /// </summary>
        [DataMember(Name = "machine", IsRequired = true)]
        public string Machine
        {
            get { return m_Machine; }
            set { m_Machine = value; }
        }

        [DataMember(Name = "session", IsRequired = true)]
        public string Session
        {
            get { return m_Session; }
            set { m_Session = value; }
        }

        #endregion
    }

    #endregion
}
