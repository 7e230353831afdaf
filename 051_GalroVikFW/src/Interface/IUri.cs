/*
 * Settable server name, port number and protocol describing a network endpoint.
 */
using GalroVik.FW.Helper;
using System;

namespace GalroVik.FW.Interface
{
    public interface IUri
    {
        String Serveur { get; set; }
        int Port { get; set; }
        EnumProtocole Protocole { get; set; }
    }
}
