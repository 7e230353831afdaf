using GalroVik.FW.Helper;

namespace TelbeZa
{
    /// <summary>
    /// The small ASCII-art font of the info banner: letters A to Z, three lines high, four columns wide.
    /// </summary>
    internal sealed class AsciiArtPetit : AsciiArtBase
    {
        public AsciiArtPetit() : base(4, 3,
        [
            " _   _   _   _   _   _   __                              _   _   _   _   _  ___                     __  ",
            "|_| |_) |   | \\ |_  |_  | _ |_|  |    | |/  |   |\\/ |\\| | | |_) | | |_) |_   |  | | | | | | \\/  \\_/  /  ",
            "| | |_) |_  |_/ |_  |   |_| | |  |  |_| |\\  |_  | | | | |_| |   |_\\ | \\  _|  |  |_| \\_/ |/| /\\   |  /_  "
        ])
        {
        }
    }
}
