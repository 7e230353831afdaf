/*
 * Immutable account name and id pair for the data contract serializer. The DataMember attributes
 * sit on the private readonly fields, which carry the wire names AccountName and AccountId. A
 * default instance has a null name and id 0.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.Classe
{
    [DataContract(Name = "InfoAccountEmbedded", Namespace = "TelbeZa.DataContract")]
    public readonly struct InfoAccountEmbedded
    {
        [DataMember(Name = "AccountName")]
        private readonly string _accountName;

        [DataMember(Name = "AccountId")]
        private readonly int _accountId;

        public InfoAccountEmbedded(string accountName, int accountId)
        {
            _accountName = accountName;
            _accountId = accountId;
        }

        public string AccountName => _accountName;

        public int AccountId => _accountId;
    }
}
