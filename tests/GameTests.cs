/*
 * Runs the game end to end through a Host built on a temporary folder. Each test writes level map
 * files, captures console output and sends commands: swipes ("R", "U"), "wait" seconds, "tap" of a
 * named handler, "pause", "resume" and "back". It then checks the printed board, the status line,
 * the captured event lines and the game's static instances. Run writes the maps and the saved
 * level, then calls Restart, which shuts the engine down, resets a private static flag and builds
 * a new Host, so a second Restart shows what the save folder kept. Said drains the captured
 * output, so each check sees only what was printed since the previous call.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using ZALVALIX;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game's jobs, run from the example host on a fresh save folder, one program run after another.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Map rows use '#' for the border, 'o' for the ball and '.' for unpainted tiles; the interior
    /// holds 11 '.' tiles.
    /// </summary>
    const string room = "######\n#o...#\n#....#\n#....#\n######";
    /// <summary>
    /// A three-cell corridor: one right swipe paints both '.' tiles and finishes the level.
    /// </summary>
    const string line = "#####\n#o..#\n#####";
    /// <summary>
    /// xUnit builds a new class instance for each test, so every test gets its own folder for maps
    /// and saves.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Saves go to a subfolder apart from the maps, so each test starts with no saved progress.
        Application.persistentDataPath = Path.Combine(folder, "save");
        // This static outlives test instances, so it is reset here; interstitial tests set it
        // themselves.
        UI.deathCount = 0;
        // Game events print as console lines such as "[sound] Splat"; capturing them lets Said and
        // Count check them.
        Console.SetOut(output);
    }

    public void Dispose() => Engine.Quit();

    /// <summary>
    /// Starts a run at the saved level, with maps for Level_0 and the levels from there on.
    /// </summary>
    Host Run(int level, params string[] maps)
    {
        // Level_0 always gets the first map, so a win on the last level can wrap back to level 0
        // and find a map.
        File.WriteAllText(Path.Combine(folder, "Level_0.txt"), maps[0]);
        // For example, Run(8, line, line) writes Level_8 and Level_9, so winning level 8 has a
        // next map.
        for (var i = 0; i < maps.Length; i++) File.WriteAllText(Path.Combine(folder, $"Level_{level + i}.txt"), maps[i]);
        UI.Data.instance.level = level;
        return Restart();
    }

    Host Restart()
    {
        Engine.Quit();
        // The flag is private and static, so it keeps its value across Hosts in one process; it is
        // set to false before each new Host.
        typeof(GameManager).GetField("firstTimeLoadGame", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        return new Host(folder);
    }

    string Said()
    {
        var text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>
    /// Splitting gives one more piece than there are non-overlapping matches: three "[sound] Splat"
    /// lines give four pieces, so 3.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;

    [Fact]
    public void SwipesSlideTheBallToTheWallAndPaintEachTileOnce()
    {
        var host = Run(0, room);
        Said();
        // The ball slides from column 1 to the right wall and paints the three '.' tiles it
        // passes.
        host.Command("R");
        Assert.Equal(3, Count(Said(), "[sound] Splat"));
        host.Command("D");
        host.Command("L");
        Assert.Equal("######\n#****#\n#...*#\n#o***#\n######", host.Board());
        // splatCount counts unpainted tiles: 11 − 3 (R) − 2 (D) − 3 (L) = 3.
        Assert.Equal(3, GameManager.instance.splatCount);

        // The ball already rests against the left wall, so the board and the count stay the same.
        host.Command("L");
        Assert.Equal("######\n#****#\n#...*#\n#o***#\n######", host.Board());
        // Moving up crosses one unpainted tile, and the painted top-left tile is not counted
        // again, so the count goes from 3 to 2.
        host.Command("U");
        Assert.Equal(2, GameManager.instance.splatCount);
    }

    [Fact]
    public void FirstSceneLoadsTheSavedLevelWhichCountsItsTilesAndTakesItsColour()
    {
        var host = Run(1, "#####\n#o..#\n#.%.#\n#####");
        // Level index 1 is shown as LEVEL: 2, and the map's four '.' tiles give splatCount 4.
        Assert.StartsWith("Level_1 | LEVEL: 2", host.Status());
        Assert.Equal(4, GameManager.instance.splatCount);
        Assert.Equal(15, GameManager.instance.whiteBlock.Count);
        Assert.Equal(2, UI.Data.instance.colorDatas.Count);
        // The level's own entry in colorDatas, index 1 here, becomes the splat material colour.
        Assert.Equal(UI.Data.instance.colorDatas[1], GameConfig.instance.data.splatMaterial.color);
    }

    [Fact]
    public void PaintingTheLastTileWinsAndTheNextLevelLoadsASecondLaterAfterAnInterstitial()
    {
        // With the death count already at the ads frequency, the next level load shows an
        // interstitial.
        UI.deathCount = GameConfig.instance.data.adsFrequency;
        var host = Run(10, line, line);
        host.Command("R");
        var said = Said();
        Assert.Contains("[vibrate]\n[sound] Success 1\n[particles] Victory", said);
        // The saved level advances at once, but the next map loads only after the one-second wait
        // below.
        Assert.Equal(11, UI.Data.instance.level);

        host.Command("wait 1");
        Assert.Contains("[admob] InterstitialAd shown", Said());
        Assert.StartsWith("Level_11", host.Status());
    }

    [Fact]
    public void WinningTheLastLevelWrapsToTheFirstAndClearsTheColours()
    {
        // A rated user is not offered the rating panel, so this win runs without one.
        SocialManager.Data.instance.isUserRated = true;
        var host = Run(GameConfig.instance.data.maxLevel - 1, line);
        host.Command("R");
        Assert.Equal(0, UI.Data.instance.level);
        Assert.Empty(UI.Data.instance.colorDatas);
    }

    [Fact]
    public void CountdownShowsTheTimeLeftTicksTheLastSecondsAndEndsTheRound()
    {
        var host = Run(0, room);
        // Halfway through the 60-second round the filler stands at 0.5.
        host.Command("wait 30");
        Assert.Contains("time 30", host.Status());
        Assert.Equal(0.5f, UI.instance.filler.fillAmount, 2);

        // At 59.5 s the last soundCountAt seconds have each ticked and the counter is scaled up,
        // yet the round lasts until 60 s.
        host.Command("wait 29.5");
        Assert.Equal(GameConfig.instance.data.soundCountAt, Count(Said(), "[sound] Counting"));
        Assert.True(UI.instance.timeCounter.transform.localScale.x > 1);
        Assert.False(GameManager.instance.isGameOver);

        host.Command("wait 0.5");
        Assert.True(GameManager.instance.isGameOver);
    }

    [Fact]
    public void GameOverOffersAReviveCountsDownAndRestartsTheLevel()
    {
        var host = Run(0, room);
        var board = host.Board();
        host.Command("R");
        // The round ends within this wait, and the revive panel's counter starts at 10 and drops
        // by one each second.
        host.Command("wait 58.5");
        Assert.Contains("[sound] EggCrack", Said());
        Assert.Contains("open [gameover revive]", host.Status());
        Assert.Equal("10", UI.instance.continueCounter.text);

        // Nine seconds take the counter from 10 to 1, and the next second restarts the level with
        // the board unpainted again.
        host.Command("wait 9");
        Assert.Equal("1", UI.instance.continueCounter.text);
        host.Command("wait 1");
        Assert.Equal(board, host.Board());
        Assert.Contains("open []", host.Status());
    }

    /// <summary>
    /// Each row gives the level, whether ads are removed and whether an interstitial is expected;
    /// only level 10 with ads kept shows one.
    /// </summary>
    [Theory]
    [InlineData(10, false, true)]
    [InlineData(5, false, false)]
    [InlineData(19, false, false)]
    [InlineData(10, true, false)]
    public void AnInterstitialFollowsEveryFewDeathsFromLevelTenOnWhenAdsAreKept(int level, bool removed, bool shown)
    {
        SocialManager.Data.instance.isUserRated = true;
        UI.Data.instance.isRemoveAds = removed;
        UI.deathCount = GameConfig.instance.data.adsFrequency;
        var host = Run(level, room);
        host.Command("wait 60");
        Assert.Equal(shown, Said().Contains("[admob] InterstitialAd shown"));
    }

    [Fact]
    public void ReviveResumesTheRoundWithTheFullTimeAndNoRestart()
    {
        var host = Run(0, room);
        host.Command("R");
        host.Command("wait 61");
        // The revive plays a rewarded video, then resets the timer to 60 and keeps the 8 tiles
        // left (11 − 3 from the swipe).
        host.Command("tap UI.Revive");
        Assert.Contains("[admob] RewardBasedVideoAd shown", Said());
        Assert.Contains("time 60 | left 8 | open []", host.Status());

        var board = host.Board();
        host.Command("wait 15");
        Assert.Equal(board, host.Board());
        Assert.Contains("time 45", host.Status());
    }

    [Fact]
    public void RemovingAdsHidesTheBannerAndTheButtonsAndKeepsThemOff()
    {
        Run(0, room);
        Assert.Contains("[admob] banner at Bottom", Said());
        // RemoveAds hides the banner, turns StartApp return ads off and hides both ad buttons.
        UI.instance.RemoveAds(new Product());
        var said = Said();
        Assert.Contains("[admob] banner hidden", said);
        Assert.Contains("[startapp] return ads off", said);
        Assert.False(UI.instance.adsBtn.activeSelf || UI.instance.restoreBtn.activeSelf);

        // After a restart the removal still holds: no banner is placed and no StartApp rewarded
        // video is created.
        var host = Restart();
        Assert.DoesNotContain("[admob] banner at", Said());
        Assert.Null(ZALVALIX.StartApp.instance.rewardedVideo);

        // With no interstitial from the first network either, the round still ends without a revive.
        typeof(Monetization).GetField("interstitial", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Monetization.instance, new GoogleMobileAds.Api.InterstitialAd());
        // Game over at 60 s opens the non-revive panel, and its counter reads 9 one second later.
        host.Command("wait 61");
        Assert.Contains("open [gameover other]", host.Status());
        Assert.Equal("9", UI.instance.continueCounter.text);
    }

    [Fact]
    public void SoundButtonMutesAndSwitchesTheIconAndTheStateIsKept()
    {
        var host = Run(0, room);
        // Muting silences every [sound] line, and the muted state survives a Restart.
        host.Command("tap UI.ToggleSoundState");
        Assert.Contains("sound off", host.Status());
        Said();
        host.Command("R");
        Assert.DoesNotContain("[sound]", Said());

        host = Restart();
        Assert.Contains("sound off", host.Status());
        host.Command("tap UI.ToggleSoundState");
        Assert.Contains("sound on", host.Status());
    }

    [Fact]
    public void RatingOpensOnTheTenthLevelPausesAndSendsTheUserToTheStore()
    {
        // Winning level 8 loads index 9, the tenth level, one second later; the rating panel then
        // opens with time paused.
        var host = Run(8, line, line);
        host.Command("R");
        host.Command("wait 1");
        Assert.Contains("open [rating]", host.Status());
        Assert.Equal(0, Time.timeScale);

        // Rating opens the store page for the app identifier, closes the panel and sets time
        // running again.
        host.Command("tap SocialManager.DoRating");
        Assert.Contains("[open] https://play.google.com/store/apps/details?id=" + Application.identifier, Said());
        Assert.Contains("open []", host.Status());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RatingClosesWithoutRatingAndIsNotOfferedToARatedUser()
    {
        var host = Run(8, line, line);
        host.Command("R");
        host.Command("wait 1");
        host.Command("tap SocialManager.DoCloseRating");
        Assert.Equal(1, Time.timeScale);
        Assert.False(SocialManager.Data.instance.isUserRated);

        SocialManager.Data.instance.isUserRated = true;
        // With the user rated and no rating request pending, a restart opens no panel.
        UI.Data.instance.isRequestRated = false;
        host.Command("tap UI.Restart");
        Assert.Contains("open []", host.Status());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void PausingSchedulesOneReminderADayAheadAndResumingCancelsIt()
    {
        var host = Run(0, room);
        // Pausing twice still leaves a single reminder one day ahead, and resuming clears it.
        host.Command("pause");
        host.Command("pause");
        var said = Said();
        Assert.Contains("[notification] 1 pending: ", said);
        Assert.Contains("(in 1.00:00:00)", said);
        Assert.DoesNotContain("[notification] 2 pending", said);

        host.Command("resume");
        Assert.Contains("[notification] 0 pending", Said());
    }

    [Fact]
    public void StartAppShowsAndReloadsItsAdsAndTheBackKeyClosesThemWithTheReward()
    {
        var host = Run(0, room);
        var startApp = ZALVALIX.StartApp.instance;
        var rewarded = false;
        // The reward callback fires only when the ad closes; the back key closes it below.
        startApp.ShowRewardedVideo(() => rewarded = true);
        Assert.Contains("[startapp] Rewarded ad open", Said());
        Assert.True(startApp.rewardedVideo.IsReady());
        Assert.False(rewarded);

        host.Command("back");
        Assert.True(rewarded);
        // ShowInterstitial reports true, and afterwards the interstitial is ready again.
        Assert.True(startApp.ShowInterstitial());
        Assert.True(startApp.interstitialAd.IsReady());
    }

    [Fact]
    public void LevelColoursAndRatingSurviveARestart()
    {
        var host = Run(0, line, line);
        host.Command("R");
        host.Command("wait 1");
        SocialManager.Data.instance.isUserRated = true;
        // ToList takes a copy, so the check compares against the colours saved before the restart.
        var colours = UI.Data.instance.colorDatas.ToList();

        host = Restart();
        Assert.StartsWith("Level_1", host.Status());
        Assert.Equal(colours, UI.Data.instance.colorDatas);
        Assert.True(SocialManager.Data.instance.isUserRated);
    }

    [Fact]
    public void CameraAspectSetsTheCameraToWidthOverHeight()
    {
        var camera = new GameObject("Camera").AddComponent<Camera>();
        var aspect = camera.gameObject.AddComponent<CameraAspect>();
        aspect.w = 9;
        aspect.h = 16;
        Engine.Frame(0.02f);
        Assert.Equal(9 / 16f, camera.aspect);
    }

    [Fact]
    public void SpiralMovesATransformAndARigidbodyAboutTheAxisAndStops()
    {
        var transform = new GameObject("Spiral").transform;
        var body = new GameObject("Body").AddComponent<Rigidbody>();
        // Both tweens run for one second about the forward axis, so the transform and the
        // rigidbody should end at the same point.
        transform.DOSpiral(1, Vector3.forward, SpiralMode.Expand, 2, 0.25f, 1);
        body.DOSpiral(1, Vector3.forward, SpiralMode.Expand, 2, 0.25f, 1);

        Engine.Frame(0.5f);
        // Halfway through, clearing z leaves the distance from the axis, which is 1, and z has
        // reached 0.5.
        Assert.Equal(1, transform.localPosition.set(z: 0).magnitude, 3);
        Assert.Equal(0.5f, transform.localPosition.z, 3);

        Engine.Frame(0.5f);
        // Two more half-second frames run past the one-second end, and both positions stay at (0,
        // −2, 1).
        Engine.Frame(0.5f);
        foreach (var position in new[] { transform.localPosition, body.position })
        {
            Assert.Equal(0, position.x, 3);
            Assert.Equal(-2, position.y, 3);
            Assert.Equal(1, position.z, 3);
        }
    }
}
