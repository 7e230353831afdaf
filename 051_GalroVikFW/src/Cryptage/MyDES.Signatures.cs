namespace GalroVik.FW.Cryptage
{
    // Stand-in: called signatures only. The one-argument forms that MyKernel.BI calls (InfoExtension) are not in the
    // snapshot; like the hidden two-argument forms, they return null (README).
    public static partial class MyDES
    {
        public static string Crypter(string input) => null;

        public static string DeCrypter(string input) => null;
    }
}
