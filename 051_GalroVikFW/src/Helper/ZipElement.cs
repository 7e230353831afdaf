using Ionic.Zip;
using GalroVik.FW.Helper.Interface;
using System.IO;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// IElementZip over a DotNetZip entry; valid while its ZipHelper is not disposed.
    /// </summary>
    internal sealed class ZipElement : IElementZip
    {
        private readonly ZipEntry _entry;

        public ZipElement(ZipEntry entry)
        {
            _entry = entry;
        }

        public string FileName => _entry.FileName;

        public void Extract(Stream stream)
        {
            _entry.Extract(stream);
        }

        public Stream ToStream()
        {
            var memoire = new MemoryStream();
            _entry.Extract(memoire);
            memoire.Position = 0;
            return memoire;
        }
    }
}
