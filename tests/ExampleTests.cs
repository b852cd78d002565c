/*
 * Drives the example scene through its text command interface. It checks that each command, and
 * each unknown or malformed input, comes back as a single reply line.
 */
using Xunit;

public class ExampleTests : SceneTest
{
    [Fact]
    public void AnswersEachCommandAndEachFaultWithOneLine()
    {
        Assert.Equal("MarkerA at (-1.00, 0.00, 0.00) heading 90", ExampleScene.Command("show MarkerA"));
        Assert.Equal("Target at (1.00, 0.00, 2.00) heading 45", ExampleScene.Command("move Target 1 0 2 45"));
        // The player's reply goes on past the following flag, so only its start is compared.
        Assert.StartsWith("Player at (0.00, 0.00, -4.00) heading 0 walking False following False", ExampleScene.Command("wait 0.1"));
        Assert.Equal("unknown command: fly", ExampleScene.Command("fly away"));
        Assert.Equal("no object Nobody", ExampleScene.Command("play Nobody"));
        Assert.Equal("no object Nobody", ExampleScene.Command("show Nobody"));
        Assert.Equal("bad number: wait soon", ExampleScene.Command("wait soon"));
        Assert.Equal("missing argument: key", ExampleScene.Command("key"));
        Assert.Equal("Ground has no Sequence", ExampleScene.Command("play Ground"));
    }
}
