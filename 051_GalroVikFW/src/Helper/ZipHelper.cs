/*
 * Wraps a DotNetZip archive, either created empty or opened from a path, and returns its entries
 * wrapped in ZipElement, matched by name suffix or by lying at the archive root. Files and
 * directories can also be added and the whole archive written to a path. Disposing releases the
 * underlying archive, so lookups, adds and saves belong before Dispose.
 */
using Ionic.Zip;
using GalroVik.FW.Helper.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroVik.FW.Helper
{
    public sealed class ZipHelper : IDisposable
    {
        private readonly ZipFile _zipFile;

        public ZipHelper()
        {
            // Create a zipfile
            _zipFile = new ZipFile();
        }

        public ZipHelper(string pathFichier)
        {
            // Create a zipfile
            _zipFile = new ZipFile(pathFichier);
        }

        public void Dispose()
        {
            _zipFile.Dispose();
        }

        public IElementZip GetElementByExtension(string extension)
        {
            // This matches the end of the entry name; the first match
            // wins.
            var fichierByExtention = _zipFile.FirstOrDefault(x => x.FileName.EndsWith(extension));
            if (fichierByExtention == null)
            {
                return null;
            }

            return new ZipElement(fichierByExtention);
        }

        public IEnumerable<IElementZip> GetElementsByExtension(string extension)
        {
            // The query is deferred: it runs each time the result is enumerated, so it must be
            // consumed before Dispose.
            return _zipFile.Where(x => x.FileName.EndsWith(extension)).Select(x => new ZipElement(x));
        }

        public IElementZip GetFichierRacine()
        {
            // A name without a slash sits at the archive root, so "doc.xml" matches but
            // "img/a.png" does not.
            var fichier = _zipFile.FirstOrDefault(x => !x.FileName.Contains("/"));
            if (fichier == null)
            {
                return null;
            }
            return new ZipElement(fichier);
        }

        public void AddDirectory(string directoryName, string directoryPathInArchive)
        {
            _zipFile.AddDirectory(directoryName, directoryPathInArchive);
        }

        public void AddFile(string fileName, string directoryPathInArchive)
        {
            _zipFile.AddFile(fileName, directoryPathInArchive);
        }

        /// <summary>
        /// Writes every entry added or opened so far to the given file name.
        /// </summary>
        public void Save(string fileName)
        {
            _zipFile.Save(fileName);
        }
    }
}
