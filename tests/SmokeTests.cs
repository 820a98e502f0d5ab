using Xunit;

public class SmokeTests : World
{
    [Fact]
    public void MainMenuComesFirst()
    {
        var (scene, _) = Play("wait 0.1");
        Assert.True(scene.MainMenu.Canvas.enabled);
    }
}
