using System.Drawing;
using GalroVik.RUI.Helper;
using Xunit;

/// <summary>
/// The text colour that the views derive from a background so that the text stays readable.
/// </summary>
public class CouleursHelperTests
{
    [Fact]
    public void A_text_on_a_light_background_that_must_turn_black_stays_visible()
    {
        Color? texteClair = Color.FromArgb(255, 250, 250, 250);

        Assert.Equal(Color.FromArgb(255, 0, 0, 0), texteClair.GetCouleurSelonFond(Color.White));
        Assert.Equal(Color.FromArgb(255, 0, 0, 0), ((Color?)null).GetCouleurSelonFond(Color.White));
    }
}
