/*
 * Runs xUnit tests that play the example's stadium scene end to end, each through a fresh
 * temporary save folder. Start builds the scene, points the save path at that folder, loads the
 * player and hands back the current GameInfo. Run feeds scripted click, touch and wait commands to
 * the scene, and Text reads a named label. Calling Start twice within one test reloads from the
 * same folder, which is how the save and offline-reward tests check a round trip.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Waypoints;
using Xunit;

// The engine stand-in and GameInfo.current are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's stadium scene with its own save folder.</summary>
public class StadiumTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own empty folder,
    /// and Dispose removes it recursively.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// The location is set on the scene's GameInfo, and persistentDataPath is set, before
    /// Player.Load runs, so loading reads and writes only this test's folder.
    /// </summary>
    private GameInfo Start(int location = 0)
    {
        var scene = Stadium.Build();
        scene.transform.GetComponentsInChildren<GameInfo>()[0].CurrentLocation = location;
        Application.persistentDataPath = folder;
        Player.Load(scene);
        return GameInfo.current;
    }

    private static void Run(params string[] commands)
    {
        foreach (var command in commands)
            Stadium.Command(command);
    }

    /// <summary>
    /// GameObject.Find returns nothing for a missing object, so tests that expect an object to be
    /// gone call Find directly instead of this helper.
    /// </summary>
    private static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void FirstStartShowsLevelOnePricesAndLogsIt()
    {
        // Console output is captured before Start so that the first-start log line can be found.
        var log = new StringWriter();
        Console.SetOut(log);
        Start();
        Assert.Contains("LogEvent: First start", log.ToString());
        Assert.Equal("$0", Text("MoneyHolder"));
        // Each label reads level, then price, in Price, Speed, Athlete, Fans order.
        Assert.Equal(new[] { "LVL.1 $3", "LVL.1 $2", "LVL.1 $2", "LVL.1 $3" },
            new[] { "Price", "Speed", "Athlete", "Fans" }.Select(b => Text(b + "ButtonLevel") + " " + Text(b + "ButtonPrice")));
        // A first start shows two hints; the reloaded game in SaveOnFocusLossLoadsOnStart shows
        // none.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Help").Length);
    }

    [Fact]
    public void UpgradeBuysOnlyWhatMoneyCoversByClickOrTouch()
    {
        var game = Start();
        game.Money = 4;
        Assert.Equal(Button.States.Growth, game.PriceButton.State);
        Run("click PriceButton");
        // With $4 and a level-one price of $3, one purchase leaves $1 and price level 2.
        Assert.Equal((1f, 2L), (game.Money, game.location[0].PriceLevel));
        Assert.Equal("LVL.2 $11", Text("PriceButtonLevel") + " " + Text("PriceButtonPrice"));
        Assert.Equal(Button.States.Default, game.PriceButton.State);
        Assert.True(game.PriceButton.GetComponentsInChildren<ParticleSystem>().Single().isPlaying);

        // Speed costs $2, so with $1 left this click changes nothing.
        Run("click SpeedButton");
        Assert.Equal((1f, 1L), (game.Money, game.location[0].SpeedLevel));
        game.Money = 2;
        // The click blocks the trigger path until the Mouse collider's next exit.
        Run("touch SpeedButton");
        Assert.Equal((2f, 1L), (game.Money, game.location[0].SpeedLevel));
        Run("touch SpeedButton");
        // The second touch buys the upgrade: $2 - $2 = $0 and speed level 2.
        Assert.Equal((0f, 2L), (game.Money, game.location[0].SpeedLevel));
    }

    [Fact]
    public void UpgradeStopsAtMax()
    {
        var game = Start();
        // One step below the cap, so a single click reaches level 100.
        game.location[0].FansLevel = 99;
        game.Money = 1000000;
        Run("click FansButton");
        Assert.Equal("LVL.100 MAX", Text("FansButtonLevel") + " " + Text("FansButtonPrice"));
        var money = game.Money;
        Run("click FansButton");
        // Even with plenty of money, a click at level 100 spends nothing and leaves the button out
        // of the Growth state.
        Assert.Equal((money, 100L), (game.Money, game.location[0].FansLevel));
        Assert.Equal(Button.States.Default, game.FansButton.State);
    }

    [Fact]
    public void CostsAtALevel()
    {
        var game = Start();
        // All four levels of location 1 are set to 10 before switching to it, so every cost getter
        // reads location 1.
        game.location[1].PriceLevel = game.location[1].SpeedLevel = game.location[1].AthleteLevel = game.location[1].FansLevel = 10;
        game.CurrentLocation = 1;
        Assert.Equal(new[] { 476L, 224, 252, 424, 39, 29 }, new[] { game.CostPrice, game.CostSpeed, game.CostAthlete, game.CostFans, game.CostLevel, game.LevelUpMoney });
    }

    [Theory]
    [InlineData(999, "999")]
    [InlineData(1500, "1.5K")]
    [InlineData(999999, "999.9K")]
    [InlineData(2000000, "2M")]
    [InlineData(1250000000, "1.2B")]
    [InlineData(5000000000000000, "5000T")]
    public void MoneyTextIsShortened(long value, string text) => Assert.Equal(text, Utils.SimpleMath.ConvertLongToString(value));

    [Fact]
    public void AthleteHintShowsOnFirstGrowthAndGoesOnFirstClick()
    {
        var game = Start();
        var help = GameObject.Find("HelpButtonAthlete").transform;
        game.Money = 2;
        // Reaching the $2 athlete price places the hint, and its position is checked before the
        // click.
        Assert.Equal((1.85f, -3f), (help.position.x, help.position.y));
        Run("click AthleteButton");
        Assert.Null(GameObject.Find("HelpButtonAthlete"));
        Assert.NotNull(GameObject.Find("HelpFans"));
    }

    [Fact]
    public void LevelUpPopupPaysOnceOrTwice()
    {
        var game = Start();
        // $38 of income is one short of a level, so the first bar click opens nothing.
        game.MoneyUp(38);
        Run("click ProgressBar");
        Assert.False(game.LevelUpPopup.IsOpen);
        game.MoneyUp(1);
        Run("click ProgressBar");
        Assert.True(game.LevelUpPopup.IsOpen);
        Assert.Equal("1", Text("ProgressBarLevel"));
        Assert.Equal("$29", Text("LevelUpAmount"));
        Run("click LevelUpCollect");
        // Collecting pays $29 once: 39 earned + 29 = 68, and experience resets to 0.
        Assert.Equal((2L, 0f, 68f, false, false), (game.Level, game.CurrentExp, game.Money, game.LevelUpPopup.IsOpen, game.ProgressBar.IsLevelUp));
        Assert.Equal("2", Text("ProgressBarLevel"));

        game.MoneyUp(49);
        Assert.False(game.ProgressBar.IsLevelUp);
        game.MoneyUp(1);
        Run("click ProgressBar", "click LevelUpX2");
        // Level 2 needs $50; the doubled reward pays 2 × 35, so money is 68 + 50 + 70.
        Assert.Equal((3L, 68f + 50 + 2 * 35), (game.Level, game.Money));
    }

    [Fact]
    public void LevelTenOpensLocationOneWhichPaysEverySecond()
    {
        var game = Start();
        game.Level = 10;
        Assert.True(game.location[1].isOpen);
        Assert.True(game.StadiumButtom.NewMarker.activeSelf);
        game.Level = 11;
        // Raising the level once more hides the new-location marker.
        Assert.False(game.StadiumButtom.NewMarker.activeSelf);
        Run("wait 1.5");
        Assert.Equal(2 * 5 * 1.535f / 60, game.Money, 4);
        // Every dollar earned also counts as experience, so the two stay equal.
        Assert.Equal(game.Money, game.CurrentExp);
    }

    [Fact]
    public void AthletesSpawnUpToAthleteLevel()
    {
        var game = Start();
        game.location[0].AthleteLevel = 3;
        Run("wait 5");
        // Three athletes spawn within five seconds, and only the first is marked isFirst.
        Assert.Equal(new[] { true, false, false }, game.GetComponentsInChildren<WaypointFollower>().Select(a => a.isFirst));
    }

    [Fact]
    public void RestoredAthleteKeepsRotationAndPaysALapAtItsSpeed()
    {
        var game = Start();
        game.location[0].SpeedLevel = 100;
        game.location[0].PriceLevel = 2;
        // 2.5 units before the lap's end, run at 5 units a second.
        game.SpawnPoint.Spawn(new AthleteData { x = -4, y = -0.5f, ry = 0.6f, rw = 0.8f, Skin = 3, ChunkIndex = 3, FollowIndex = 1 });
        var athlete = game.GetComponentsInChildren<Sportman>().Single();
        // The spawned athlete takes its rotation and skin from the saved data.
        Assert.Equal((0.6f, 0.8f, 3), (athlete.transform.rotation.y, athlete.transform.rotation.w, athlete.CurrentSkin));
        Run("wait 0.4");
        // At 5 units a second, 2.5 units take 0.5 seconds, so nothing is paid by 0.4 seconds but
        // the lap is paid by 0.6.
        Assert.Equal(0, game.Money);
        Run("wait 0.2");
        Assert.Equal((10f, 10f), (game.Money, game.CurrentExp));
        // Finishing the lap wraps the chunk index back to 0.
        Assert.Equal(0, athlete.GetComponent<WaypointFollower>().CurrentWaypointChunkIndex);
    }

    [Fact]
    public void FansAreSeatedUpToFansLevelLessOne()
    {
        var game = Start();
        Run("wait 0.1");
        // At fans level 1 no fans are seated.
        Assert.Empty(game.GetComponentsInChildren<Fan>());
        game.location[0].FansLevel = 4;
        Run("wait 0.1");
        var fans = game.GetComponentsInChildren<Fan>();
        // Level 4 seats three fans in three different cells, with exactly one marked first.
        Assert.Equal(3, fans.Select(f => f.Cell).Distinct().Count());
        Assert.Single(fans, f => f.isFirst);
    }

    [Fact]
    public void FanOvationPaysThroughItsAnimation()
    {
        var game = Start();
        game.location[0].FansLevel = 2;
        game.location[0].PriceLevel = 3;
        Run("wait 5");
        Assert.Equal(0, game.Money);
        Run("wait 1");
        Assert.Equal(3, game.Money);
        // The ovation pays between five and six seconds, and the animation label shows the amount.
        Assert.Equal("+$3", Text("MoneyAnimation"));
        Run("wait 1");
        Assert.Null(GameObject.Find("MoneyAnimation"));
        // After the animation goes, money is unchanged, so it was paid only once.
        Assert.Equal(3, game.Money);
    }

    [Fact]
    public void FanHintFollowsFirstFanUntilTouched()
    {
        var game = Start();
        game.location[0].FansLevel = 2;
        Run("wait 0.1");
        var fan = game.GetComponentsInChildren<Fan>().Single().transform.position;
        var help = GameObject.Find("HelpFans").transform.position;
        // The hint sits at the fan's position shifted by +0.35 in x and −1.5 in y.
        Assert.Equal((fan.x + .35f, fan.y - 1.5f), (help.x, help.y));
        Run("touch Fan");
        Assert.Null(GameObject.Find("HelpFans"));
    }

    [Fact]
    public void SaveOnFocusLossLoadsOnStart()
    {
        var game = Start();
        game.location[0].AthleteLevel = 2;
        game.location[0].FansLevel = 3;
        game.MoneyUp(30);
        Run("click PriceButton", "wait 4");
        // The local function reads the game variable when it is called, so after game is
        // reassigned it snapshots the reloaded scene. Value tuples compare field by field, so the
        // whole state matches only if every part matches.
        object Snapshot() => (game.Money, game.Level, game.CurrentExp, Text("ProgressBarLevel"), Text("PriceButtonLevel"), JsonUtility.ToJson(game.location),
            string.Join(";", game.GetComponentsInChildren<WaypointFollower>().Select(a => (a.transform.position.x, a.transform.position.y, a.transform.rotation.w,
                a.CurrentWaypointChunkIndex, a.CurrentFollowIndex, a.GetComponent<Sportman>().CurrentSkin))),
            string.Join(";", game.GetComponentsInChildren<Fan>().Select(f => (f.Cell, f.CurrentFan))));
        var saved = Snapshot();
        // Losing focus writes the save that the next Start loads.
        Player.Focus(false);

        game = Start();
        Assert.Equal(saved, Snapshot());
        Assert.Empty(GameObject.FindGameObjectsWithTag("Help"));
        // A reloaded save clears every first-time flag, and the welcome-back popup stays shut
        // right after saving.
        Assert.False(game.AthleteButton.isFirst || game.ProgressBar.isFirst || game.StadiumButtom.isFirst);
        Assert.False(game.BackRewardPopup.IsOpen);

        // A location never played starts empty, and saving there keeps location 0's stands.
        Player.Focus(false);
        game = Start(1);
        // Location 1 has never been played, so it starts with no athletes and no fans.
        Assert.Equal((0, 0), (game.GetComponentsInChildren<Sportman>().Length, game.GetComponentsInChildren<Fan>().Length));
        Player.Focus(false);
        game = Start();
        Assert.Equal(saved, Snapshot());
    }

    [Fact]
    public void OfflineRewardPaysMinutesAwayUpToADay()
    {
        Start();
        Player.Focus(false);
        // The file system reads the save from the temporary folder set by Start.
        var file = new Utils.FileSystem();
        var data = file.Load();
        GameInfo Away(TimeSpan time)
        {
            // LastTime is moved back by the given span and saved, so the next Start sees that much
            // time away.
            data.LastTime = DateTime.Now.Subtract(time).ToFileTimeUtc();
            file.Save(data);
            return Start();
        }

        var game = Away(TimeSpan.FromMinutes(90));
        Assert.Equal("$80", Text("BackRewardAmount"));
        Run("click BackRewardX2");
        // Ninety minutes pays $80, and the doubled button gives 160.
        Assert.Equal((160f, false), (game.Money, game.BackRewardPopup.IsOpen));

        game = Away(TimeSpan.FromDays(3));
        // Three days away pays 184 + 368 + 736 = 1288.
        Assert.Equal(184 + 368 + 736, game.BackRewardAmount);
        Run("click BackRewardCollect");
        Assert.Equal(1288f, game.Money);

        // Fifty seconds away opens no reward popup.
        Assert.False(Away(TimeSpan.FromSeconds(50)).BackRewardPopup.IsOpen);
    }
}
