// Two interfaces of src/ODataProvider/ODataProvider.8.cs, which stays out with the connection knot,
// that name no type of the knot, copied as they stand so that MatchFinder (the LZMA match finder over
// SlidingWindow) builds; the copies go when that file builds.
using System.IO;

namespace ODataProvider {
    /// <summary>
    /// IUintCodec extends IStreamCodec, so an implementer must also supply Attach, Start, Finish,
    /// ReadByte, Apply and GetValue.
    /// </summary>
    internal interface IUintCodec : IStreamCodec {
        void SetRange(uint first, uint second, uint third, uint fourth);

        uint ReadValues(uint[] values);

        void WriteValue(uint value);
    }

    internal interface IStreamCodec {
        void Attach(Stream stream);

        void Start();

        void Finish();

        byte ReadByte(int index);

        uint Apply(int bits, uint low, uint high);

        uint GetValue();
    }
}
