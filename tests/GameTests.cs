/*
 * Drives the game headless through the Game driver, which takes typed commands (click, tap, key,
 * wait) and returns the screen as text. Every test class builds on GameTest: its constructor sets
 * the rewarded-video result to succeed and calls Game.Load, and its helpers open scenes, tap where
 * objects show and read the canvas. MenuTests check the main menu and level selection. LevelTests
 * check throwing, targets, streaks, the boss and the score board. RoundTests check winning,
 * losing, reviving by video and leaving a level. Game is called statically and PlayerPrefs is
 * shared, so the assembly attribute runs the tests one at a time.
 */
using System.Linq;
using EZCameraShake;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the example does and drives it with typed commands.</summary>
public abstract class GameTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins with a fresh Game.Load and a
    /// succeeding video result, even after an earlier test switched it to FAILURE.
    /// </summary>
    protected GameTest()
    {
        ASCSDKInterface.Instance.videoResult = CallBackStatus.SUCCEED;
        Game.Load();
    }

    /// <summary>
    /// Sends the commands in order and returns only the screen after the last one. With no commands
    /// it returns null.
    /// </summary>
    protected static string Do(params string[] commands)
    {
        string screen = null;
        foreach (var command in commands) screen = Game.Do(command);
        return screen;
    }

    /// <summary>
    /// Follows the load with a zero-length wait and returns that reply, so the caller gets the
    /// screen of the newly opened scene.
    /// </summary>
    protected static string Open(string scene)
    {
        SceneManager.LoadScene(scene);
        return Game.Do("wait 0");
    }

    /// <summary>Taps where the object shows and lets the axe fly.</summary>
    protected static string Throw(GameObject at, float wait = 0.5f)
    {
        // Game.ScreenOf gives the pixel where the object shows. Callers that inspect short-lived
        // effects, such as the hit sound, pass a wait shorter than the default 0.5 s.
        var (x, y) = Game.ScreenOf(at);
        Game.Do($"tap {x} {y}");
        // Invariant formatting keeps the decimal point a dot in the command whatever the current
        // culture is.
        return Game.Do(System.FormattableString.Invariant($"wait {wait}"));
    }

    protected static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
    /// <summary>
    /// Looked up by name on every use, so after any scene load it refers to the canvas of the
    /// current scene.
    /// </summary>
    protected static ButtonCanvas Canvas => GameObject.Find("ButtonCanvas").GetComponent<ButtonCanvas>();
    /// <summary>
    /// Thrown axes are the Player-tagged objects that carry an AxeController. Other Player-tagged
    /// objects are dropped.
    /// </summary>
    protected static AxeController[] Axes => Tagged("Player").Select(p => p.GetComponent<AxeController>()).Where(a => a != null).ToArray();
    protected static GameObject InGame(string name) => Canvas.transform.Find("InGame").Find(name).gameObject;

    /// <summary>
    /// Taps at (400, 50), the same point the wall-miss tests use, until the canvas count reaches 0.
    /// The closing 2.2 s wait comes before the screen is read.
    /// </summary>
    protected static string ThrowAllAtWall()
    {
        while (Canvas.axes > 0) Do("tap 400 50");
        return Do("wait 2.2");
    }
}

public class MenuTests : GameTest
{
    [Fact]
    public void MainMenuShowsTheSoundIconAndZeroesTheRound()
    {
        // Right after Game.Load the menu shows the icon white. With Source at 1 and the menu
        // reopened, it shows grey. The reopen also zeroes Score and ConTinAtk and writes 1 under
        // key "0".
        Assert.Contains("Music icon RGBA(1, 1, 1, 1)", Game.Screen());
        PlayerPrefs.SetInt("Score", 40);
        PlayerPrefs.SetInt("ConTinAtk", 3);
        PlayerPrefs.SetInt("Source", 1);
        Assert.Contains("Music icon RGBA(0.75686276, 0.75686276, 0.75686276, 1)", Open("MainMenu"));
        Assert.Equal((0, 0, 1), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("ConTinAtk"), PlayerPrefs.GetInt("0")));
    }

    [Fact]
    public void PlayOpensTheFirstUnclearedLevelThenTheLast()
    {
        // Nothing cleared opens level 1. Keys "1" to "3" set opens level 4. Adding key "49" opens
        // level 50, even though levels 4 to 48 are still uncleared.
        Assert.StartsWith("1关", Do("click MainMenu/Play"));
        Open("MainMenu");
        for (int i = 1; i <= 3; i++) PlayerPrefs.SetInt("" + i, 1);
        Assert.StartsWith("4关", Do("click MainMenu/Play"));
        Open("MainMenu");
        PlayerPrefs.SetInt("49", 1);
        Assert.StartsWith("50关", Do("click MainMenu/Play"));
    }

    [Fact]
    public void SoundOffSilencesTheAxeAndTheHits()
    {
        // The first pass checks the thrown axe's AudioSource is disabled and no HitSound object
        // exists. With sound back on, the screen is read after 0.35 s, when HitSound must exist.
        Assert.Contains("sound off", Do("click MainMenu/Music"));
        Open("1");
        Throw(Tagged("Target")[0]);
        Assert.False(Axes[0].GetComponent<AudioSource>().enabled);
        Assert.Null(GameObject.Find("HitSound"));
        Open("MainMenu");
        Assert.Contains("sound on", Do("click MainMenu/Music"));
        Open("1");
        Throw(Tagged("Target")[0], 0.35f);
        Assert.True(Axes[0].GetComponent<AudioSource>().enabled);
        Assert.NotNull(GameObject.Find("HitSound"));
    }

    [Fact]
    public void LevelsButtonOpensTheSelectionAndBackKeyQuits()
    {
        // Escape on the selection returns to the main menu. Escape on the main menu replies "quit"
        // and sets Host.quit.
        Assert.StartsWith("LevelSelection", Do("click MainMenu/Levels"));
        Assert.StartsWith("MainMenu", Do("key Escape"));
        Assert.Equal("quit", Do("key Escape"));
        Assert.True(Host.quit);
    }

    [Fact]
    public void SelectionOpensClearedLevelsOnly()
    {
        // Only key "3" is set, so the open levels are 1 and 4. allLevels is zero-based: index 1 is
        // level 2 (locked) and index 3 is level 4 (unlocked).
        PlayerPrefs.SetInt("3", 1);
        Assert.EndsWith("open: 1 4", Do("click MainMenu/Levels"));
        var levels = GameObject.Find("LSCanvas").GetComponent<LSCanvas>().allLevels;
        Assert.Equal("locked", levels[1].GetComponent<Image>().sprite.name);
        Assert.False(levels[1].transform.GetChild(0).GetComponent<Image>().enabled);
        Assert.False(levels[10].transform.GetChild(1).GetComponent<Image>().enabled);
        Assert.Equal("unlocked", levels[3].GetComponent<Image>().sprite.name);
        // Clicking locked level 2 leaves the selection showing. LevelLoad("7") below opens level 7
        // directly, although 7 is not open.
        Assert.StartsWith("LevelSelection", Do("click LSCanvas/2"));
        Assert.StartsWith("4关", Do("click LSCanvas/4"));
        Open("LevelSelection");
        GameObject.Find("LSCanvas").GetComponent<LSCanvas>().LevelLoad("7");
        Assert.StartsWith("7关", Do("wait 0"));
    }

    [Fact]
    public void SelectionBackKeyAndDeleteKey()
    {
        PlayerPrefs.SetInt("Source", 1);
        PlayerPrefs.SetInt("BestScore", 90);
        Open("LevelSelection");
        // Key D zeroes both Source and BestScore.
        Do("key D");
        Assert.Equal(0, PlayerPrefs.GetInt("Source") + PlayerPrefs.GetInt("BestScore"));
        Assert.StartsWith("MainMenu", Do("key Escape"));
    }
}

public class LevelTests : GameTest
{
    [Fact]
    public void LevelStartsWithAxesTargetsAndLabel()
    {
        // The screen line reads level label, five-digit score, best ("-" when none), axes left and
        // targets. Level 5 starts with 7 axes and a boss at 5.
        Assert.StartsWith("1关 | score 00000 | best - | axes 5 | targets: Target", Open("1"));
        Assert.Equal(Enumerable.Repeat(Color.white, 5), Canvas.axesParent.transform.GetComponentsInChildren<Image>().Select(i => i.color));
        Assert.False(Canvas.losePanel.activeSelf);
        Assert.Equal("1关 ", Canvas.levelNumber.text);
        Assert.StartsWith("5关 | score 00000 | best - | axes 7 | boss 5 | targets: Boss", Open("5"));
    }

    [Fact]
    public void RandomTargetShowsEachChildOneAtATime()
    {
        // Over 60 loads exactly one of the four children is active, and each index must turn up.
        // The chance that one never does is about 4 × 0.75^60 ≈ 1.3e-7.
        var seen = new bool[4];
        for (int load = 0; load < 60; load++)
        {
            Open("1");
            var children = GameObject.Find("RandomTarget").transform;
            var shown = Enumerable.Range(0, 4).Where(i => children.GetChild(i).gameObject.activeSelf).ToArray();
            Assert.Single(shown);
            seen[shown[0]] = true;
        }
        Assert.All(seen, Assert.True);
    }

    [Fact]
    public void MovingTargetSwingsUntilHitUnlessDontDestroy()
    {
        Open("1");
        var moving = GameObject.Find("Moving").transform;
        // Samples x every 0.1 s for 4 s. The spread must be 1.8 to 2.01 units, x must have risen
        // by the eleventh sample, and the last sample must be below the peak.
        var xs = Enumerable.Range(0, 40).Select(_ => { Do("wait 0.1"); return moving.position.x; }).ToArray();
        Assert.InRange(xs.Max() - xs.Min(), 1.8f, 2.01f);
        Assert.True(xs[39] < xs.Max() && xs[10] > xs[0]);
        // The target is the one whose grandparent is Moving. After the hit, x must hold still for
        // 0.5 s unless dontDestroy is set.
        Throw(Tagged("Target").Single(t => t.transform.parent.parent == moving));
        float stopped = moving.position.x;
        Do("wait 0.5");
        Assert.Equal(stopped, moving.position.x);

        Open("1");
        moving = GameObject.Find("Moving").transform;
        moving.GetComponent<MovementScript>().dontDestroy = true;
        Throw(Tagged("Target").Single(t => t.transform.parent.parent == moving), 0.4f);
        float x = moving.position.x;
        Do("wait 0.3");
        Assert.NotEqual(x, moving.position.x);
    }

    [Fact]
    public void ThrowSpendsAnAxeUnlessOverAButtonOrOut()
    {
        Open("1");
        // Clicking PlayVideo with all 5 axes keeps 5 and throws nothing, so a tap on a button
        // spends no axe.
        Assert.Contains("axes 5", Do("click ButtonCanvas/InGame/PlayVideo"));
        Assert.Empty(Axes);
        Assert.Contains("axes 4", Do("tap 400 50"));
        Assert.Equal(Canvas.disabledColor, Canvas.axesParent.transform.GetChild(4).GetComponent<Image>().color);
        var axe = Axes.Single();
        // Compared as text because ToString rounds to two decimals, which avoids exact float
        // equality on (0, -5.6, -2).
        Assert.Equal(new Vector3(0f, -5f - 0.6f, -2f).ToString(), axe.clickPosition.ToString());
        float z = axe.transform.position.z;
        Do("wait 0.1");
        Assert.True(axe.transform.position.z > z);
        // Once the axes are spent, a further tap must leave no axe that has not hit.
        ThrowAllAtWall();
        Do("tap 400 50");
        Assert.DoesNotContain(Axes, a => !a.hit);
    }

    [Fact]
    public void TargetHitsScoreWithStreakBonusAndShatter()
    {
        Open("1");
        var targets = Tagged("Target");
        var camera = Camera.main.transform;
        var rest = camera.position;
        // The first hit scores 10 and a second hit in a row adds 20, so 10 + 20 shows as "00030"
        // with a streak sprite named "2". The first hit also moves the camera, leaves HitSound and
        // HitParticles, and untags the hit piece.
        Assert.Contains("score 00010", Throw(targets[0], 0.4f));
        Assert.NotEqual(rest, camera.position);
        Assert.NotNull(GameObject.Find("HitSound"));
        Assert.NotNull(GameObject.Find("HitParticles"));
        var piece = targets[0].GetComponent<Rigidbody>();
        var body = piece.transform.parent;
        Assert.Equal("Untagged", piece.tag);
        Assert.Contains("score 00030", Throw(targets[1], 0.4f));
        Assert.Equal("2", GameObject.Find("Contin").transform.Find("Time").GetComponent<Image>().sprite.name);
        float y = piece.transform.position.y;
        // After 2 s the shaker is inactive, the camera is back at rest, the piece has fallen, and
        // Contin and HitParticles are gone. Three seconds later the body has no children.
        Do("wait 2");
        Assert.Equal(CameraShakeState.Inactive, camera.GetComponent<CameraShaker>().State);
        Assert.Equal(rest, camera.position);
        Assert.True(piece.transform.position.y < y);
        Assert.Null(GameObject.Find("Contin"));
        Assert.Null(GameObject.Find("HitParticles"));
        Do("wait 3");
        Assert.Equal(0, body.childCount);
    }

    [Fact]
    public void DangerLosesAtOnce()
    {
        Open("1");
        Throw(Tagged("Target")[0]);
        // Hitting Danger shows the lose panel at once and zeroes ConTinAtk. The best of 10 shows
        // on the next screen.
        Assert.Contains("lost: WatchAdCircle AdBar WatchAdBtn", Throw(Tagged("Danger")[0]));
        Assert.Equal(0, PlayerPrefs.GetInt("ConTinAtk"));
        Assert.Contains("best 10", Do("wait 0"));
    }

    [Fact]
    public void WallMissDropsTheAxeAndResetsTheStreak()
    {
        Open("1");
        Throw(Tagged("Target")[0]);
        Do("tap 400 50", "wait 1");
        // The dropped axe is the only non-kinematic one. It must fall more than 0.5 units in 0.5 s
        // and be gone 2.5 s later.
        var axe = Axes.Single(a => !a.rb.isKinematic);
        Assert.Equal(0, PlayerPrefs.GetInt("ConTinAtk"));
        float y = axe.transform.position.y;
        Do("wait 0.5");
        Assert.True(axe.transform.position.y < y - 0.5f);
        Do("wait 2.5");
        Assert.DoesNotContain(axe, Axes);
    }

    [Fact]
    public void WoodHoldsTheAxeAndResetsTheStreakButForALaterSingleBoard()
    {
        Open("1");
        var holder = GameObject.Find("WoodHolder");
        // Builds a trigger board named BoardHolderSingle under WoodHolder after the scene loads.
        // Hitting it keeps the streak at 1, while the scene's own Wood resets it to 0.
        var single = new GameObject("BoardHolderSingle") { tag = "Wood" };
        single.transform.parent = holder.transform;
        single.transform.position = new Vector3(5f, -5f, 0f);
        single.AddComponent<BoxCollider>().isTrigger = true;
        Throw(Tagged("Target")[0]);
        Throw(single);
        Assert.Equal(1, PlayerPrefs.GetInt("ConTinAtk"));
        Throw(Tagged("Wood")[0]);
        Assert.Equal(0, PlayerPrefs.GetInt("ConTinAtk"));
        // Both stuck axes sit kinematic under a child of WoodHolder.
        Assert.Equal(2, Axes.Count(a => a.transform.parent.parent == holder.transform && a.rb.isKinematic));
    }

    [Fact]
    public void BossTakesDamageShattersAndWins()
    {
        Open("5");
        var boss = Tagged("Boss")[0];
        for (int hit = 1; hit <= 4; hit++)
            Assert.Contains("boss " + (5 - hit), Throw(boss, 0.4f));
        Assert.Contains("streak badge", Do("wait 0"));
        Assert.DoesNotContain("boss", Throw(boss, 0.4f));
        Assert.Empty(Tagged("Player"));
        Assert.Empty(Tagged("BossParent"));
        Assert.StartsWith("6关", Do("wait 2.2"));
    }

    [Fact]
    public void StreakBadgeFadesAndStreakLapses()
    {
        Open("5");
        // Four boss hits set ConTinAtk to 4 and show the badge. After 2 s the streak is 0 and the
        // badge's alpha is at most 0.
        for (int hit = 0; hit < 4; hit++) Throw(Tagged("Boss")[0], 0.4f);
        var badge = InGame("Image").GetComponent<Image>();
        Assert.True(badge.gameObject.activeSelf);
        Assert.Equal(4, PlayerPrefs.GetInt("ConTinAtk"));
        Do("wait 2");
        Assert.Equal(0, PlayerPrefs.GetInt("ConTinAtk"));
        Assert.True(badge.color.a <= 0f);
    }

    [Fact]
    public void ScoreBoardShowsFiveDigitsAndBestWithoutLeadingZeros()
    {
        Open("1");
        // 123456 shows as "23456", the last five digits. The best shows with no padding: 4230 as
        // "4230", 7 as "7".
        PlayerPrefs.SetInt("Score", 123456);
        PlayerPrefs.SetInt("BestScore", 4230);
        Assert.Contains("score 23456 | best 4230 |", Do("wait 0"));
        PlayerPrefs.SetInt("BestScore", 7);
        Assert.Contains("best 7 |", Do("wait 0"));
    }
}

public class RoundTests : GameTest
{
    static void ClearLevel()
    {
        foreach (var target in Tagged("Target")) Throw(target, 0.4f);
    }

    [Fact]
    public void WinAddsFiftyAnAxeAndOpensTheNextLevel()
    {
        // Source at 1 goes with a disabled AudioSource on WinParticles. Standard error is captured
        // to find the "Interstitial shown" line.
        PlayerPrefs.SetInt("Source", 1);
        Open("1");
        ClearLevel();
        Assert.Contains("score 00060", Do("wait 0.7"));
        Assert.False(GameObject.Find("WinParticles").GetComponent<AudioSource>().enabled);
        var log = new System.IO.StringWriter();
        System.Console.SetError(log);
        // The score reads 60 at 0.7 s and 160 once level 2 opens, and key "1" is then 1.
        Assert.StartsWith("2关 | score 00160", Do("wait 1.5"));
        Assert.Contains("Interstitial shown", log.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("1"));
    }

    [Fact]
    public void LastLevelWinGoesBackToTheSelection()
    {
        Open("50");
        for (int hit = 0; hit < 5; hit++) Throw(Tagged("Boss")[0], 0.4f);
        Assert.StartsWith("LevelSelection", Do("wait 2.2"));
        // Winning level 50 returns to the selection with Score at 0 and key "50" set.
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("50")));
    }

    [Fact]
    public void OutOfAxesLosesAndTheAdBarDrainsToRetry()
    {
        Open("1");
        Throw(Tagged("Target")[0]);
        Assert.Contains("best 10 | axes 0 | lost: WatchAdCircle AdBar WatchAdBtn", ThrowAllAtWall());
        // After 5.2 s the panel lists Retry and no longer lists WatchAdBtn, whose button is no
        // longer interactable. Retry reopens level 1 with score 0, best 10 and 5 axes.
        Assert.Contains("lost: WatchAdCircle Retry AdBar", Do("wait 5.2"));
        Assert.False(Canvas.videoAdBar.transform.Find("WatchAdBtn").GetComponent<Button>().interactable);
        Assert.StartsWith("1关 | score 00000 | best 10 | axes 5", Do("click ButtonCanvas/LosePanel/Retry"));
        ThrowAllAtWall();
        Do("wait 5.2");
        Assert.StartsWith("LevelSelection", Do("key Escape"));
    }

    [Fact]
    public void RevivesByVideo()
    {
        Open("1");
        ThrowAllAtWall();
        // Reviving after a wall loss gives 3 axes and hides the lose panel. After a Danger loss
        // with 4 left, the count stays 4 and Boom is false.
        var reply = Do("click ButtonCanvas/LosePanel/AdBar/WatchAdBtn");
        Assert.Contains("axes 3", reply);
        Assert.DoesNotContain("lost", reply);
        Assert.Contains("axes 2", Do("tap 400 50"));

        Open("1");
        Throw(Tagged("Danger")[0]);
        Assert.Contains("axes 4", Do("click ButtonCanvas/LosePanel/AdBar/WatchAdBtn"));
        Assert.False(Canvas.Boom);

        Open("1");
        ThrowAllAtWall();
        ASCSDKInterface.Instance.videoResult = CallBackStatus.FAILURE;
        // A failed video leaves the panel listing AdBar and WatchAdBtn but no longer
        // WatchAdCircle.
        Assert.Contains("lost: AdBar WatchAdBtn", Do("click ButtonCanvas/LosePanel/AdBar/WatchAdBtn"));

        Open("1");
        ThrowAllAtWall();
        Do("wait 5.2");
        // PostRewardAd shows 3 on level 1 with 0 left, and 5 on a fresh level 5 that opens with 7,
        // so it does not simply add 3.
        Canvas.PostRewardAd();
        Assert.Contains("axes 3", Do("wait 0"));
        Open("5");
        Canvas.PostRewardAd();
        Assert.Contains("axes 5", Do("wait 0"));
    }

    [Fact]
    public void PlayVideoAddsAnAxeUpToTheStart()
    {
        Open("1");
        Do("tap 400 50");
        // A successful video restores the spent axe and whitens icon 4, but never goes above the
        // starting 5. A failed video keeps 4 and greys the PlayVideo icon.
        Assert.Contains("axes 5", Do("click ButtonCanvas/InGame/PlayVideo"));
        Assert.Equal(Color.white, Canvas.axesParent.transform.GetChild(4).GetComponent<Image>().color);
        Assert.Contains("axes 5", Do("click ButtonCanvas/InGame/PlayVideo"));
        ASCSDKInterface.Instance.videoResult = CallBackStatus.FAILURE;
        Do("tap 400 50");
        Assert.Contains("axes 4", Do("click ButtonCanvas/InGame/PlayVideo"));
        Assert.Equal(Canvas.disabledColor, InGame("PlayVideo").GetComponent<Image>().color);
        ASCSDKInterface.Instance.videoResult = CallBackStatus.SUCCEED;
        ThrowAllAtWall();
        Assert.EndsWith("axes 3", Do("click ButtonCanvas/LosePanel/AdBar/WatchAdBtn"));
    }

    [Fact]
    public void RestartLogsTheBestAndReloads()
    {
        Open("3");
        Throw(Tagged("Target")[0]);
        // Restart reopens the same level with score 0 and the best of 10 kept.
        Assert.StartsWith("3关 | score 00000 | best 10 | axes 5 | targets:", Do("click ButtonCanvas/InGame/Restart"));
    }

    [Fact]
    public void LeavingTheLevelLogsTheBest()
    {
        Open("1");
        Throw(Tagged("Target")[0]);
        // Return and Escape both move Score into BestScore and zero Score: 10, then 20.
        Assert.StartsWith("LevelSelection", Do("click ButtonCanvas/InGame/Return"));
        Assert.Equal((0, 10), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("BestScore")));
        Open("1");
        PlayerPrefs.SetInt("Score", 20);
        Assert.StartsWith("LevelSelection", Do("key Escape"));
        Assert.Equal((0, 20), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("BestScore")));
        Open("1");
        PlayerPrefs.SetInt("Score", 30);
        // Canvas.LevelSelection raises BestScore to 30 but leaves Score at 30. ResetAll zeroes
        // both.
        Canvas.LevelSelection();
        Assert.StartsWith("LevelSelection", Do("wait 0"));
        Assert.Equal((30, 30), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("BestScore")));
        Open("1");
        Canvas.ResetAll();
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("Score"), PlayerPrefs.GetInt("BestScore")));
    }
}
