/*
 * Reads an INI file at a fixed path through the IniParser library, returning either the section
 * names or the key/value pairs of one section.
 */
using IniParser;
using IniParser.Model;
using GalroVik.FW.Helper.Interface;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GalroVik.FW.Helper
{
    public sealed class FichierIniCoreHelper : IFichierIniHelper
    {
        #region Fields

        private readonly string _path;

        #endregion Fields

        #region Constructors

        public FichierIniCoreHelper(string path)
        {
            _path = path;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Each call parses the whole file again; nothing is cached between calls.
        /// </summary>
        public string[] ReadSectionNames()
        {
            var fileIni = new FileIniDataParser().ReadFile(_path);
            return fileIni.Sections.Select(cktSection => cktSection.SectionName).ToArray();
        }

        public List<KeyValuePair<string, string>> ReadSectionValues(string section)
        {
            var fileIni = new FileIniDataParser();
            // Section values are read with Encoding.Default, while ReadSectionNames uses the
            // parser's own default encoding.
            var collection = fileIni.ReadFile(_path, Encoding.Default);
            
            return collection[section].Select(cktKey => cktKey.ToKeyValue()).ToList();
        }
        #endregion Methods
    }

}
