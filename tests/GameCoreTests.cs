using System.IO;
using Biped;
using Xunit;

[Collection("Game")]
public class GameCoreTests
{
    readonly BootedGame game;

    public GameCoreTests(BootedGame game) { this.game = game; }

    // Game.Awake reads the player's settings.cfg (the boot fixture leaves keep.distance=20 in it); a level's systems
    // take the saved values, and the level's end writes its settings back, keeping the player's value.
    [Fact]
    public void SavedSettingsReachTheLevelAndItsEndWritesThemBack()
    {
        var level = GameplayJobsTests.BuildLevel();
        GameplayJobsTests.Start(level);
        GameplayJobsTests.Run(2);
        var keep = (KeepInDistanceSystem)ECS.Current.GetEntitySystem(EntitySystemType.EST_KeepInDistanceSystem);
        Assert.Equal(20f, keep.distanceRange.FloatValue);
        Assert.Equal(10f, keep.warningRange.FloatValue);

        GameplayJobsTests.Destroy(level);

        string[] lines = File.ReadAllLines(game.SettingsFile);
        Assert.Contains("keep.distance=20", lines);
        Assert.Contains("keep.warning=10", lines);
    }
}
