using System.Runtime.Serialization;
using GalroVik.FW.Classe;

namespace MyBuilder.RUI.Service
{
    #region Signature

    /// <summary>
    /// Same shape as SortieValidationCode: optional integers result and error. Each defaults to 0
    /// when absent, so zero and a missing member read the same.
    /// </summary>
    [DataContract(Name = "SortieVerificationMail", Namespace = "TelbeZa.DataContract")]
    public sealed class SortieVerificationMail
    {
        private int m_Result;
        private int m_CodeErreur;

        #region Propriétés

        [DataMember(Name = "result", IsRequired = false)]
        public int Result
        {
            get { return m_Result; }
            set { m_Result = value; }
        }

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
