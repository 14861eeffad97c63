using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("game")]
public class StartTests
{
    readonly GameFixture game;
    readonly ITestOutputHelper output;

    public StartTests(GameFixture game, ITestOutputHelper output)
    {
        this.game = game;
        this.output = output;
    }

    [Fact]
    public void NewGameLoadsOnStageOne()
    {
        foreach (string line in Debug.logLines.Take(200)) output.WriteLine(line);
        Assert.True(GameController.isGameLoaded);
        Assert.Equal(1, (int)Singleton<StageLogicController>.instance.currentStage);
    }
}
