/*
 * Lists the machine's host name, then as text each IPv4 address that DNS resolves for that name;
 * the DNS lookup runs only if enumeration goes past the first item.
 */
using System.Collections.Generic;
using System.Linq;

namespace App.Views
{
    internal sealed partial class ConnexionEditorVM : MyKernel.RUI.VueModele.ProprieteVueModeleDCBase
    {
        private IEnumerable<string> GetHostNamesAndAddresses()
        {
            yield return System.Net.Dns.GetHostName();
            foreach (var address in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.Where(ad => ad.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
            {
                yield return address.ToString();
            }
        }
    }
}
