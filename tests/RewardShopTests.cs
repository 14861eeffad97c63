using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("game")]
public class RewardShopTests
{
    readonly GameFixture game;
    readonly ITestOutputHelper output;

    public RewardShopTests(GameFixture game, ITestOutputHelper output)
    {
        this.game = game;
        this.output = output;
    }

    void Log(int from)
    {
        foreach (string line in Debug.logLines.Skip(from)) output.WriteLine(line);
    }

    // Runs frames while the reward screens show, tapping each one's dark screen as the player does, until done.
    static bool SeeRewards(System.Func<bool> done)
    {
        return GameFixture.FramesUntil(() =>
        {
            foreach (MultiAnimationScreen screen in Object.FindObjectsOfType<MultiAnimationScreen>())
                screen.darkScreen.SimulateClick();
            return done();
        }, 1200);
    }

    [Fact]
    public void DailyRewardCollectsTheDaysDiamondsOnceADay()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        int diamonds = player.Diamonds;
        Singleton<HUD>.instance.dailyRewardButtonScript.dailyRewardButton.SimulateClick();
        Engine.Frames(2);
        DailyRewardPanelScript panel = Object.FindObjectOfType<DailyRewardPanelScript>();
        Assert.NotNull(panel);
        Assert.True(panel.collectButton.SimulateClick());
        Assert.True(SeeRewards(() => player.Diamonds >= diamonds + 10));
        Engine.Frames(30);
        Assert.Equal(diamonds + 10, player.Diamonds);
        Assert.Equal(DailyRewardState.COLLECTED_TODAY, Singleton<DailyRewardModel>.instance.GetCollected());
        Assert.Equal(1, Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected);

        // collected today: the button is off, and the handler asks the server nothing more
        Assert.False(panel.collectButton.SimulateClick());
        panel.CollectButtonHandler();
        Engine.Frames(60);
        Assert.Equal(diamonds + 10, player.Diamonds);
        Assert.Equal(1, Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected);
        panel.smallCloseButton.SimulateClick();
        Engine.Frames(2);
        Assert.Null(Object.FindObjectOfType<DailyRewardPanelScript>());
    }
}
