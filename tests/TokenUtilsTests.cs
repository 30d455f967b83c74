using Biped.GameCmd;
using Xunit;

public class TokenUtilsTests
{
    [Fact]
    public void QuotedTextStaysOneToken()
    {
        // A run of spaces and a tab both split. The quotes are dropped and the space inside them
        // is kept.
        Assert.Equal(new[] { "load", "level 1", "x" }, TokenUtils.Tokenize("load  \"level 1\"\tx").ToArray());
    }
}
