using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The QUIC connection's keys (src/KeyUpdateState.cs): a new next key keeps the one it replaces as the previous key; the
// same key set again changes nothing.
public class KeyUpdateTests
{
    [Fact]
    public void Une_nouvelle_cle_garde_l_ancienne_comme_cle_precedente()
    {
        KeyUpdateState cles = new KeyUpdateState();
        byte[] ancienne = cles.GetNextKey();

        cles.SetNextKey(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });

        Assert.Same(ancienne, cles.GetPreviousKey());
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, cles.GetNextKey());
        Assert.Equal(8, cles.GetCurrentKey().Length);
    }

    [Fact]
    public void La_meme_cle_remise_ne_change_rien()
    {
        KeyUpdateState cles = new KeyUpdateState();
        byte[] suivante = cles.GetNextKey();

        cles.SetNextKey((byte[])suivante.Clone());

        Assert.Empty(cles.GetPreviousKey());
        Assert.Same(suivante, cles.GetNextKey());
    }
}
