using System.Collections.Generic;

namespace GalroVik.FW.Helper.Interface
{
    public interface IFichierIniHelper
    {
        string[] ReadSectionNames();

        List<KeyValuePair<string, string>> ReadSectionValues(string section);
    }
}
