// Stands in for the game's four scene files: builds each scene in code as the scene file would hold
// it, and registers it with the stand-in's SceneManager under its build index.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Must run before the first load, because LoadPendingScene calls builders[index] directly, so
    /// loading an index with no builder throws.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register(0, MainMenu);
        SceneManager.Register(1, Game);
        SceneManager.Register(2, Records);
        SceneManager.Register(3, Help);
    }

    public static void MainMenu()
    {
        GameObject main = new GameObject("MainController");
        main.AddComponent<MainController>();
        // The clip given here is the name AudioSource.Play prints when this source plays.
        main.AddComponent<AudioSource>().clip = new AudioClip("soundSwitch");

        // AdInterstitial's Awake keeps the first instance across loads with DontDestroyOnLoad and
        // destroys any later one, so coming back to scene 0 builds a copy that removes itself at
        // once.
        AdInterstitial interstitial = new GameObject("AdInterstitial").AddComponent<AdInterstitial>();
        interstitial.Android_unitId = "android-interstitial-placeholder";
        interstitial.IOS_unitId = "ios-interstitial-placeholder";

        AdRewardBasedVideo rewarded = new GameObject("AdRewardBasedVideo").AddComponent<AdRewardBasedVideo>();
        rewarded.Android_unitId = "android-rewarded-placeholder";
        rewarded.IOS_unitId = "ios-rewarded-placeholder";
    }

    public static void Game()
    {
        GameObject gameObject = new GameObject("GameController");
        GameController game = gameObject.AddComponent<GameController>();
        gameObject.AddComponent<AudioSource>();

        game.PuzzleField = new GameObject("PuzzleField");
        // While constraintCount is 0, PrintScreen prints every cell of the grid on one row.
        game.PuzzleField.AddComponent<GridLayoutGroup>();
        game.AnswerField = new GameObject("AnswerField");
        game.AnswerField.AddComponent<GridLayoutGroup>();

        game.Puzzle = new GameObject("Puzzle");
        game.Puzzle.AddComponent<Image>();
        Label("Text", "", game.Puzzle);
        // Program's swipe finds a tile by name and reaches this EventTrigger through
        // GetComponentInChildren, so the trigger must sit on the tile or one of its children.
        Child(game.Puzzle, "EventField").AddComponent<EventTrigger>();
        // AsPrefab takes the template out of the live list, so Find, FindObjectsOfType and the
        // frame all skip it, and only its Instantiate copies are in the scene.
        game.Puzzle.AsPrefab();
        game.Answer = new GameObject("Answer");
        Label("Text", "", game.Answer);
        game.Answer.AsPrefab();

        game.QuestionField = new GameObject("QuestionField");
        Label("QuestionText", "", game.QuestionField);
        game.EdgeImage = new GameObject("EdgeImage");
        game.SkipButton = new GameObject("SkipButton");
        game.SkipButton.AddComponent<Image>();
        game.QuestionCountText = Label("QuestionCountText");
        game.TimeCountText = Label("TimeCountText");

        game.GameOverField = new GameObject("GameOverField");
        game.BestTimeText = Label("BestTimeText", "", game.GameOverField);
        game.ThisTimeText = Label("ThisTimeText", "", game.GameOverField);
        // Starting inactive keeps both time texts out of FindObjectsOfType, so PrintScreen shows
        // them only once the field is activated.
        game.GameOverField.SetActive(false);

        game.yellow_panel = new Sprite("yellow_panel");
        game.green_panel = new Sprite("green_panel");
        game.soundClick = new AudioClip("soundClick");
        game.soundError = new AudioClip("soundError");
        game.soundFinish = new AudioClip("soundFinish");
    }

    public static void Records()
    {
        RecordController records = new GameObject("RecordController").AddComponent<RecordController>();
        records.easyTimeText = Label("easyTimeText");
        records.normalTimeText = Label("normalTimeText");
        records.hardTimeText = Label("hardTimeText");
        records.veryhardTimeText = Label("veryhardTimeText");
        records.TextPanel = Label("TextPanel", "Easy / Normal / Hard / Very Hard");
        records.ButtonPanel = Label("ButtonPanel", "ClearRecord buttons");
        records.BestTimeText = Label("BestTimeText", "Best Time");
    }

    public static void Help()
    {
        HelpController help = new GameObject("HelpController").AddComponent<HelpController>();
        help.Scroll = new GameObject("Scroll");
        help.Scroll.AddComponent<ScrollSnapRect>();
    }

    private static GameObject Label(string name, string text = "", GameObject parent = null)
    {
        // With no parent the label is a root object; either way the caller gets the GameObject,
        // not its Text, and the text starts empty unless one is given.
        GameObject label = parent == null ? new GameObject(name) : Child(parent, name);
        label.AddComponent<Text>().text = text;
        return label;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // Adding the child to the parent's list lets GetComponentInChildren, Destroy and
        // Instantiate reach it, and lets PrintScreen's InGrid walk up through parent.
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
