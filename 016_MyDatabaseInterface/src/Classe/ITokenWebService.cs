/*
 * Gives an identifiable object a settable Token string.
 */
using GalroVik.FW.Interface;

namespace MyDatabase.Interface.Classe
{
    public interface ITokenWebService : IIdentifiable
    {
        public string Token { get; set; }
    }
}
