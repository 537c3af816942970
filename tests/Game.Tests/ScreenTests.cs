/*
 * Plays the game through Program.Act commands and simulated pointer events, then checks scenes, UI
 * text, colours, console markers and saved preferences. The constructor runs before every test. It
 * resets MainController's static flags, clears the NoAds preference, captures console output,
 * registers the scenes and loads the main menu. Helpers read grid cells from child transforms and
 * enumerate swipe paths over the puzzle grid. They then pick a path whose value matches the number
 * shown in QuestionText. Screen.height and closedBeforeReward are statics, so the tests that
 * change them restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game played as the example plays it: its scenes, the main menu loaded, then the user's
/// actions, a frame after each.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// Sound, browser and ad markers are printed to the console and collected here. Tests that only
    /// care about later output clear the builder first.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public ScreenTests()
    {
        // These statics outlive a test, so each test starts with the first ad due, cheat off and
        // no difficulty chosen.
        MainController.firstAds = true;
        MainController.cheat = false;
        MainController.difficulty = null;
        PlayerPrefs.DeleteKey("NoAds");
        Console.SetOut(output);
        Scenes.Register();
        Menu();
    }

    private static void Menu()
    {
        SceneManager.LoadScene(0);
        // An empty command acts on nothing but still runs the frame that follows every action, so
        // the loaded menu is live before a test acts.
        Program.Act("");
    }

    /// <summary>
    /// As the tests use them, index 0 is the main menu, 1 the game, 2 the records screen and 3
    /// help.
    /// </summary>
    private static int Scene => SceneManager.GetActiveScene().buildIndex;

    private static string Text(string name)
    {
        // Find returns null when no object has that name, so asking for an absent object throws
        // instead of returning empty text.
        return GameObject.Find(name).GetComponentInChildren<Text>().text;
    }

    private static string[] Cells(string grid)
    {
        // Enumerating a Transform yields its direct children in sibling order, which is the order
        // tile indices refer to.
        return GameObject.Find(grid).transform.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text).ToArray();
    }

    private static int Result(List<int> path)
    {
        string[] tiles = Cells("PuzzleField");
        // Maps each tile index to its label and has a new Easy PuzzleController evaluate the
        // labels in path order.
        return new PuzzleController("Easy").getResult(path.Select(i => tiles[i]).ToArray(), path.Count);
    }

    /// <summary>
    /// Skips the first two characters of the question text and parses the rest as the value a path
    /// must produce.
    /// </summary>
    private static int Target => int.Parse(Text("QuestionText").Substring(2));

    /// <summary>Every path of edge-adjacent, unused tiles that fills the answer slots.</summary>
    private static IEnumerable<List<int>> Paths(List<int> path = null)
    {
        path = path ?? new List<int>();
        // constraintCount is the number of columns, so tile t sits at row t / size and column t %
        // size.
        int size = GameObject.Find("PuzzleField").GetComponent<GridLayoutGroup>().constraintCount;
        // A path is complete once it has one tile per answer slot.
        if (path.Count == Cells("AnswerField").Length)
        {
            return new[] { path };
        }
        // Tiles are adjacent when their row and column distances add up to 1. On a 3x3 grid, tiles
        // 4 and 5 differ by one column and qualify, while 4 and 8 are 2 apart and do not. Because
        // && binds tighter than ||, any tile may start an empty path. SelectMany runs lazily and
        // depth first, so First stops building paths at the first match.
        return Enumerable.Range(0, size * size)
            .Where(t => path.Count == 0 || !path.Contains(t) && Math.Abs(t % size - path.Last() % size) + Math.Abs(t / size - path.Last() / size) == 1)
            .SelectMany(t => Paths(path.Append(t).ToList()));
    }

    private static void Solve()
    {
        // Sends the matching tile indices space-separated. First throws if no path reaches the
        // target.
        Program.Act("swipe " + string.Join(" ", Paths().First(p => Result(p) == Target)));
    }

    private static void Touch(int tile, bool down)
    {
        // Each tile object is named by its index.
        EventTrigger trigger = GameObject.Find(tile.ToString()).GetComponentInChildren<EventTrigger>();
        if (down)
        {
            // Pointer down starts a swipe and pointer enter extends it. A frame runs after each
            // touch so the game handles it before the next one.
            trigger.OnPointerDown(new BaseEventData());
        }
        else
        {
            trigger.OnPointerEnter(new BaseEventData());
        }
        Player.Frame();
    }

    [Fact]
    public void MainMenuLoadsEachScreen()
    {
        // Each entry gives a difficulty, the side length of its square grid and its number of
        // answer slots.
        foreach ((string name, int size, int slots) in new[] { ("Easy", 3, 3), ("Normal", 4, 3), ("Hard", 4, 4), ("Very Hard", 4, 5) })
        {
            Program.Act("LoadSceneByName " + name);
            Assert.Equal(1, Scene);
            Assert.Equal(name, UnityEngine.Object.FindObjectsOfType<GameController>()[0].difficulty);
            Assert.Equal(size * size, Cells("PuzzleField").Length);
            Assert.Equal(slots, Cells("AnswerField").Length);
            Menu();
        }
        Program.Act("LoadSceneByName Record");
        Assert.Equal(2, Scene);
        Menu();
        Program.Act("LoadSceneByName Help");
        Assert.Equal(3, Scene);
        Menu();
        Program.Act("LoadSceneByName Expert");
        // A name with no matching scene leaves the main menu active.
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void MainMenuLinksOpenTheStorePages()
    {
        Program.Act("ArithmeticLink");
        Program.Act("NumbersRecallLink");
        Assert.Contains("(browser opens) https://store.example/apps/details?id=com.example.ArithmeticPermutations", output.ToString());
        Assert.Contains("(browser opens) https://store.example/apps/details?id=com.example.NumbersRecall", output.ToString());
    }

    [Fact]
    public void CheatSwitchesAdsOffAndOn()
    {
        // Ten presses leave cheat off and play nothing. The eleventh turns it on, plays
        // soundSwitch and stores NoAds as 1.
        for (int i = 0; i < 10; i++)
        {
            Program.Act("Cheat");
        }
        Assert.False(MainController.cheat);
        Assert.DoesNotContain("(sound)", output.ToString());

        Program.Act("Cheat");
        Assert.True(MainController.cheat);
        Assert.Contains("(sound) soundSwitch", output.ToString());
        Assert.Equal(1, PlayerPrefs.GetInt("NoAds", 0));

        // Three more presses turn cheat off and delete NoAds, so GetInt falls back to the -1
        // default.
        for (int i = 0; i < 3; i++)
        {
            Program.Act("Cheat");
        }
        Assert.False(MainController.cheat);
        Assert.Equal(-1, PlayerPrefs.GetInt("NoAds", -1));

        // A stored NoAds of 1 turns cheat back on when the menu loads.
        PlayerPrefs.SetInt("NoAds", 1);
        Menu();
        Assert.True(MainController.cheat);
    }

    [Fact]
    public void EscapeOnTheMainMenuEndsTheProgram()
    {
        // Runs Program in its own dotnet process, so ending the program does not end the test run.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using (Process example = Process.Start(start))
        {
            // Record is queued after Escape. No scene 2 in the output shows the program stopped
            // before handling it.
            example.StandardInput.Write("key Escape\nLoadSceneByName Record\n");
            // Closing input tells the child that no more commands are coming.
            example.StandardInput.Close();
            string printed = example.StandardOutput.ReadToEnd();
            example.WaitForExit();

            Assert.Contains("--- scene 0", printed);
            Assert.DoesNotContain("--- scene 2", printed);
            Assert.NotEqual(0, example.ExitCode);
        }
    }

    [Fact]
    public void SwipesFollowTheRules()
    {
        Program.Act("LoadSceneByName Easy");
        // One solved puzzle moves the counter to 2 / 10 and plays soundFinish.
        Solve();
        Assert.Equal("2 / 10", Text("QuestionCountText"));
        Assert.Contains("(sound) soundFinish", output.ToString());

        List<int> wrong = Paths().First(p => Result(p) != Target);
        // A one-element touches array stands for a finger on the screen. Emptying it at 189 lifts
        // the finger, and the next frame clears the slots.
        Input.touches = new Touch[1];
        Touch(wrong[0], true);
        Touch(wrong[1], false);
        Touch(wrong[2], false);
        string[] tiles = Cells("PuzzleField");
        // A full but wrong path still shows its labels and plays soundError, and the counter does
        // not advance.
        Assert.Equal(wrong.Select(i => tiles[i]), Cells("AnswerField"));
        Assert.Contains("(sound) soundError", output.ToString());
        Assert.Equal("2 / 10", Text("QuestionCountText"));
        Input.touches = new Touch[0];
        Player.Frame();
        Assert.Equal(new[] { "?", "?", "?" }, Cells("AnswerField"));

        // On the 3x3 grid, tile 8 is 4 steps from tile 0 and is ignored. Tile 1 is adjacent and is
        // taken. Tile 0 again is already used, so only two slots fill.
        Input.touches = new Touch[1];
        Touch(0, true);
        Touch(8, false);
        Touch(1, false);
        Touch(0, false);
        Assert.Equal(new[] { tiles[0], tiles[1], "?" }, Cells("AnswerField"));
        Input.touches = new Touch[0];
        Player.Frame();
        output.GetStringBuilder().Clear();
        // With no touch active, pointer down selects nothing and plays no click.
        Touch(4, true);
        Assert.DoesNotContain("(sound) soundClick", output.ToString());
    }

    [Fact]
    public void TenSolvedPuzzlesEndTheGameAndKeepTheBestTime()
    {
        // With no saved best, the first finished run counts as a record, shown with "!" in red.
        PlayerPrefs.DeleteKey("Easy");
        Program.Act("LoadSceneByName Easy");
        for (int i = 0; i < 10; i++)
        {
            Solve();
        }
        Assert.NotNull(GameObject.Find("GameOverField"));
        Assert.EndsWith("!", Text("ThisTimeText"));
        Assert.Equal(Color.red, GameObject.Find("ThisTimeText").GetComponent<Text>().color);
        Assert.NotEqual(-1, PlayerPrefs.GetFloat("Easy", -1));

        // A best of 0.25 s is saved. The 300 ms sleep followed by a frame makes the second run
        // slower than that, so the best is kept. 0.25 displays as "0:00.2", with tenths cut off.
        PlayerPrefs.SetFloat("Easy", 0.25f);
        Menu();
        Program.Act("LoadSceneByName Easy");
        for (int i = 0; i < 9; i++)
        {
            Solve();
        }
        Thread.Sleep(300);
        Program.Act("");
        Solve();
        Assert.Equal("0:00.2", Text("BestTimeText"));
        Assert.DoesNotContain("!", Text("ThisTimeText"));
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("Easy", -1));
    }

    [Fact]
    public void ShowAnswerRevealsThePathThenSkipsThePuzzle()
    {
        Program.Act("LoadSceneByName Easy");
        // The first press fills the slots with a correct path, turns the skip button and timer
        // yellow and plays soundError.
        Program.Act("ShowAnswer");
        Assert.Equal(Target, new PuzzleController("Easy").getResult(Cells("AnswerField"), 3));
        Assert.Equal(Color.yellow, GameObject.Find("SkipButton").GetComponent<Image>().color);
        Assert.Equal(Color.yellow, GameObject.Find("TimeCountText").GetComponent<Text>().color);
        Assert.Contains("(sound) soundError", output.ToString());

        Thread.Sleep(600);
        // A second press after the wait clears the slots and restores white, and the counter still
        // reads 1 / 10.
        Program.Act("ShowAnswer");
        Assert.Equal(new[] { "?", "?", "?" }, Cells("AnswerField"));
        Assert.Equal(Color.white, GameObject.Find("SkipButton").GetComponent<Image>().color);
        Assert.Equal("1 / 10", Text("QuestionCountText"));
    }

    [Fact]
    public void LeavingAGameShowsAnAdOnlyWhenOneIsDue()
    {
        // With firstAds set, leaving a game shows an ad. The second leave shows none, and with
        // cheat on none shows even when firstAds is set.
        Program.Act("LoadSceneByName Easy");
        Program.Act("BackToMainScene");
        Assert.Equal(0, Scene);
        Assert.Contains("showed a blank", output.ToString());

        output.GetStringBuilder().Clear();
        Program.Act("LoadSceneByName Easy");
        Program.Act("BackToMainScene");
        Assert.Equal(0, Scene);
        Assert.DoesNotContain("showed a blank", output.ToString());

        MainController.firstAds = true;
        MainController.cheat = true;
        Program.Act("LoadSceneByName Easy");
        Program.Act("BackToMainScene");
        Assert.DoesNotContain("showed a blank", output.ToString());

        Program.Act("LoadSceneByName Easy");
        GameController game = UnityEngine.Object.FindObjectsOfType<GameController>()[0];
        // Restarting stays on scene 1 but builds a new GameController.
        Program.Act("RestartScene");
        Assert.Equal(1, Scene);
        Assert.NotSame(game, UnityEngine.Object.FindObjectsOfType<GameController>()[0]);
    }

    [Fact]
    public void F1SavesAScreenshot()
    {
        // Deleting any old file first means its existence afterwards proves F1 wrote it.
        File.Delete("image.png");
        Program.Act("LoadSceneByName Easy");
        Program.Act("key F1");
        Assert.True(File.Exists("image.png"));
    }

    [Fact]
    public void RecordsScreenShowsAndClearsBestTimes()
    {
        // 83.47 s is 1 minute and 23.47 s, shown as "1:23.4" because tenths are cut off rather
        // than rounded. A missing time shows as "----".
        PlayerPrefs.SetFloat("Easy", 83.47f);
        PlayerPrefs.DeleteKey("Normal");
        Program.Act("LoadSceneByName Record");
        Assert.Equal("1:23.4", Text("easyTimeText"));
        Assert.Equal("----", Text("normalTimeText"));

        Program.Act("ClearRecord Easy");
        Assert.Equal("----", Text("easyTimeText"));
        Assert.Equal(-1, PlayerPrefs.GetFloat("Easy", -1));

        // Seven Cheat presses on this screen change the easy time text and remove TextPanel.
        for (int i = 0; i < 7; i++)
        {
            Program.Act("Cheat");
        }
        Assert.Equal("Dad", Text("easyTimeText"));
        Assert.Null(GameObject.Find("TextPanel"));

        Program.Act("key Escape");
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void EscapeLeavesTheHelpScreen()
    {
        Program.Act("LoadSceneByName Help");
        Program.Act("key Escape");
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void RewardedVideoRunsTheCallbackAndLoadsTheNextAd()
    {
        AdRewardBasedVideo rewarded = GameObject.Find("AdRewardBasedVideo").GetComponent<AdRewardBasedVideo>();
        // An ad is already loaded at startup, and another is loaded after each showing.
        Assert.True(rewarded.IsReady());
        bool called = false;
        AdRewardBasedVideo.callback = () => called = true;

        rewarded.ShowRewardBasedVideo();
        Assert.True(called);
        Assert.True(rewarded.IsReady());

        called = false;
        // Closing before the reward skips the callback but still loads the next ad. The shared
        // flag is reset in finally so later tests see normal playback.
        RewardBasedVideoAd.Instance.closedBeforeReward = true;
        try
        {
            rewarded.ShowRewardBasedVideo();
            Assert.False(called);
            Assert.True(rewarded.IsReady());
        }
        finally
        {
            RewardBasedVideoAd.Instance.closedBeforeReward = false;
        }
    }

    [Fact]
    public void TallScreensSizeTheGridFromTheAspectRatio()
    {
        // 1920 is the height restored afterwards. At 2340, the Normal grid's cells are 201 wide.
        Screen.height = 2340;
        try
        {
            Program.Act("LoadSceneByName Normal");
            Assert.Equal(201, GameObject.Find("PuzzleField").GetComponent<GridLayoutGroup>().cellSize.x);
        }
        finally
        {
            Screen.height = 1920;
        }
    }
}
