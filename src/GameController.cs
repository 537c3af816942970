/*
 * Runs one round of a grid arithmetic puzzle. Start picks the grid size and path length from the
 * difficulty, builds the tiles and asks PuzzleController for questions. The player drags one
 * finger across orthogonally adjacent tiles: PuzzleEvent fills the answer slots, and once the path
 * reaches length, CheckAnswer compares getResult with questionNum. When the finger lifts, Update
 * clears any partial or wrong path. Ten correct paths end the game, and the elapsed time, minus
 * time spent with an answer shown, is compared with a best time kept in PlayerPrefs for each
 * difficulty. Leaving or restarting may first show an ad; the scene itself is loaded later from
 * Update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in the Inspector or, if empty, taken from MainController.difficulty; it is also the
    /// PlayerPrefs key under which the best time is stored.
    /// </summary>
    public string difficulty;
    public GameObject EdgeImage;
    public GameObject AnswerField;
	public GameObject Answer;
    public GameObject QuestionField;
    public GameObject PuzzleField;
    public GameObject Puzzle;
    public GameObject SkipButton;
    public GameObject QuestionCountText;
    public GameObject TimeCountText;
    public GameObject GameOverField;
    public GameObject BestTimeText;
    public GameObject ThisTimeText;
    /// <summary>
    /// Answer slots, one per path step, filled left to right.
    /// </summary>
    private List<GameObject> lstAnswer = new List<GameObject>();
    /// <summary>
    /// Tiles in row-major order, so a tile's list index equals y * size + x.
    /// </summary>
    private List<GameObject> lstPuzzle = new List<GameObject>();
    /// <summary>
    /// Tile indices of the current path in drag order; its count is kept equal to current.
    /// </summary>
    private List<int> lstPlayerAnswerIndex = new List<int>();

    /// <summary>
    /// True while the correct path is on screen; tile input is ignored and the clock is held.
    /// </summary>
    private bool showAnswerFlag = false;
    private bool gameoverFlag = false;

    /// <summary>
    /// Counts questions from 1; the game ends when a correct answer arrives with this at
    /// QuestionTotal.
    /// </summary>
    private int QuestionCount = 1;
    private int QuestionTotal = 10;
    /// <summary>
    /// Tiles per row and per column; Start overwrites these defaults from the difficulty.
    /// </summary>
    private int size = 3;
    /// <summary>
    /// Number of tiles in one path, and so the number of answer slots.
    /// </summary>
    private int length = 3;
    /// <summary>
    /// Recomputed in Start as size * size before any tile is created.
    /// </summary>
    private int PuzzleCount = 9;

    private DateTime startTime;
    /// <summary>
    /// Seconds since Start, refreshed every frame until game over and then frozen for the final
    /// time.
    /// </summary>
    private double thisTime;
    private DateTime pauseStartTime;
    /// <summary>
    /// Total seconds of finished answer pauses, subtracted from every displayed and stored time.
    /// </summary>
    private double pauseThisTime;

	/// <summary>
	/// Time of the last reveal; a second ShowAnswer press within 500 ms of it is ignored.
	/// </summary>
	private DateTime previousErrorTime;
    /// <summary>
    /// Scene load to run once the ad step ends; the ad result only sets needCallback, and Update
    /// then runs this.
    /// </summary>
    private Action callback;
    private bool needCallback = false;
    /// <summary>
    /// Set when the AdInterstitial path was used, so Update asks that component for a new
    /// interstitial after running the callback.
    /// </summary>
    private bool showAdmob = false;

    public AudioClip soundClick;
    public AudioClip soundError;
    public AudioClip soundFinish;

    public Sprite yellow_panel;
    public Sprite green_panel;

    private PuzzleController puzzleControlor;
    /// <summary>
    /// Number of tiles in the current path, which is also the index of the next answer slot to
    /// fill.
    /// </summary>
    private int current;

    void Start()
    {
        try
        {
			if(String.IsNullOrEmpty(difficulty))
			{
				difficulty = MainController.difficulty;
			}
            if (String.IsNullOrEmpty(difficulty))
            {
                difficulty = "Normal";
            }
            // Any other name keeps the defaults: a 3 by 3 grid with a path of 3.
            switch (difficulty)
            {
                case "Easy":
                    size = 3;
                    length = 3;
                    break;
                case "Normal":
                    size = 4;
                    length = 3;
                    break;
                case "Hard":
                    size = 4;
                    length = 4;
                    break;
                case "Very Hard":
                    size = 4;
                    length = 5;
                    break;
            }

            // Screens taller than 16:9 get a grid narrowed to fit. For 1080 by 2400, 1920 * 1080 /
            // 2400 = 864, minus 80 gives 784, so a 4-wide grid has cells 196 wide and 225 high.
            int gridWidth = 1000;
            if ((float)Screen.height / Screen.width > 16.0f / 9.0f)
            {
                gridWidth = 1920 * Screen.width / Screen.height - 80;
            }
            PuzzleField.GetComponent<GridLayoutGroup>().cellSize = new Vector2(gridWidth / size, 900 / size);
            PuzzleField.GetComponent<GridLayoutGroup>().constraintCount = size;

            PuzzleCount = size * size;

	        puzzleControlor = new PuzzleController(difficulty);

            // The clock starts here, before the first question is built.
            startTime = DateTime.Now;
            QuestionCountText.GetComponent<Text>().text = QuestionCount + " / " + QuestionTotal;
            previousErrorTime = DateTime.Now;

            CreateLayout();
            NewPuzzle();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("GameController Start Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    void Update()
    {
        try
        {
            // Runs the deferred scene load set up by BackToMainScene or RestartScene, exactly once
            // per ad result.
            if (needCallback)
            {
                needCallback = false;
                if (callback != null)
                {
                    callback();
                }
                if (showAdmob)
                {
                    showAdmob = false;
                    GameObject admobGo = GameObject.Find("AdInterstitial");
                    admobGo.GetComponent<AdInterstitial>().RequestInterstitial();
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BackToMainScene();
            }

            if (Input.GetKey(KeyCode.F1))
            {
                ScreenCapture.CaptureScreenshot("image.png");
            }

            // A finger lift (touch count no longer 1) drops the path, unless the answer is shown
            // or the game is over.
            if (!isDragging() && !showAnswerFlag && current != 0 && !gameoverFlag)
            {
                ClearAnswer();
            }

            if (!gameoverFlag)
            {
                double totalSecond = 0;
                // During a reveal, the running pause is also subtracted so the clock stands still.
                // Example: 100 s since start, 20 s of earlier pauses and 5 s into this one gives
                // 75 s, shown as "1:15".
                if (showAnswerFlag)
                {
                    totalSecond = (DateTime.Now - pauseStartTime).TotalSeconds;
                }
                thisTime = (DateTime.Now - startTime).TotalSeconds;
                string strMinute = ((int)(thisTime - pauseThisTime - totalSecond) / 60).ToString();
                string strSecond = ((int)(thisTime - pauseThisTime - totalSecond) % 60).ToString("00");
                TimeCountText.GetComponent<Text>().text = strMinute + ":" + strSecond;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("GameController Update Exception!");
            UnityEngine.Debug.Log(e);
        }
    }


    private void CreateLayout()
    {
        for (int i = 0; i < PuzzleCount; i++)
        {
	        GameObject go = CreatePuzzle(i);
	        lstPuzzle.Add(go);
        }

        for (int i = 0; i < length; i++)
        {
	        GameObject go = CreateAnswer(i);
	        lstAnswer.Add(go);
        }

        // Up to four slots use 200-wide cells; five use 180-wide cells so the frame stays
        // narrower. The frame is 30 wider than the slots in both cases.
        if ( length <= 4)
        {
            EdgeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(200 * length + 30, EdgeImage.GetComponent<RectTransform>().sizeDelta.y);
        }
        else
        {
            EdgeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(180 * length + 30, EdgeImage.GetComponent<RectTransform>().sizeDelta.y);
            AnswerField.GetComponent<GridLayoutGroup>().cellSize = new Vector2(180, 200);
        }
    }

    private GameObject CreatePuzzle(int i)
    {
        RectTransform CurrentPanel = PuzzleField.GetComponent<RectTransform>();

        GameObject newPuzzle = Instantiate(Puzzle);
        // The name is the tile index, but lookups go through lstPuzzle.IndexOf instead.
        newPuzzle.name = i.ToString();

        PuzzleAddEventTrigger(newPuzzle);

        newPuzzle.transform.SetParent(CurrentPanel, false);

	    return newPuzzle;
    }

	private GameObject CreateAnswer(int i)
    {
        RectTransform CurrentPanel = AnswerField.GetComponent<RectTransform>();

        GameObject newAnswer = Instantiate(Answer);
        newAnswer.transform.SetParent(CurrentPanel, false);

	    return newAnswer;
    }

    private void PuzzleAddEventTrigger(GameObject newPuzzle)
    {
        // Children are keyed by name, and the first of any duplicates wins. A child named
        // EventField carrying an EventTrigger must exist, or the lookup throws.
        Dictionary<string, Transform> dictObject = new Dictionary<string, Transform>();
        foreach (Transform each in newPuzzle.transform)
        {
            if (!dictObject.ContainsKey(each.name))
            {
                dictObject.Add(each.name, each);
            }
        }

        // PointerDown starts a path on the first tile touched; PointerEnter extends it as the
        // finger slides over others.
        AddEventTrigger(dictObject["EventField"].GetComponent<EventTrigger>(), PuzzleEvent, newPuzzle, EventTriggerType.PointerEnter);
        AddEventTrigger(dictObject["EventField"].GetComponent<EventTrigger>(), PuzzleEvent, newPuzzle, EventTriggerType.PointerDown);
    }

    private void PuzzleEvent(GameObject puzzle)
    {
        try
        {
            // Ignored unless exactly one finger is down.
            if (!isDragging())
            {
                return;
            }

            if (showAnswerFlag)
            {
                return;
            }

            // A full path accepts no more tiles until ClearAnswer resets it.
            if (current >= length)
            {
                return;
            }

            int index = lstPuzzle.IndexOf(puzzle);
            // A tile may appear only once in a path.
            if (lstPlayerAnswerIndex.Contains(index))
            {
                return;
            }
            
            // After the first tile, only orthogonal neighbours of the last one count. With size 4,
            // index 5 is (1,1); index 6 at (2,1) has distance 1 and is accepted, while index 10 at
            // (2,2) is diagonal and rejected.
            if (current != 0)
            {
                int puzzleX = index % size;
                int puzzleY = index / size;
                int lastX = lstPlayerAnswerIndex[current - 1] % size;
                int lastY = lstPlayerAnswerIndex[current - 1] / size;
                bool next = Math.Abs(puzzleX - lastX) + Math.Abs(puzzleY - lastY) == 1;
                if (!next)
                {
                    return;
                }
            }

            // Copies the tile's text into the next slot and marks the tile green before advancing
            // current.
            lstAnswer[current].GetComponentInChildren<Text>().text = puzzle.GetComponentInChildren<Text>().text;
            puzzle.GetComponentInChildren<Image>().sprite = green_panel;
            current++;
            lstPlayerAnswerIndex.Add(index);
            // The last tile triggers the check instead of the click sound.
            if (current == length)
            {
                CheckAnswer();
            }
            else
            {
                GetComponent<AudioSource>().PlayOneShot(soundClick, 1.0f);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("PuzzleEnter Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    private void AddEventTrigger(EventTrigger eventTrigger, UnityAction<GameObject> action, GameObject gameObject, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // The event data is discarded; the closure captures the tile, so PuzzleEvent knows which
        // tile fired.
        trigger.AddListener((eventData) =>
        {
            action(gameObject);
        });
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
        eventTrigger.triggers.Add(entry);
    }

    public void NewPuzzle()
    {
        try
        {
            QuestionCountText.GetComponent<Text>().text = QuestionCount + " / " + QuestionTotal;

            // question is indexed [x, y], so tile i is read from column i % size and row i / size.
            puzzleControlor.NewQuestion();
            for (int i = 0; i < PuzzleCount; i++)
            {
	            int x = i % size;
	            int y = i / size;
                lstPuzzle[i].GetComponentInChildren<Text>().text = puzzleControlor.question[x, y];
            }

            QuestionField.GetComponentInChildren<Text>().text = "= " + puzzleControlor.questionNum.ToString();
            for (int i = 0; i < length; i ++)
            {
                lstAnswer[i].GetComponentInChildren<Text>().text = "?";
            }

            // Tiles are reset to yellow, but current and the path list are left for ClearAnswer to
            // reset on the next finger lift.
            for (int i = 0; i < PuzzleCount; i++)
            {
                lstPuzzle[i].GetComponentInChildren<Image>().sprite = yellow_panel;
			}
		}
		catch (Exception e)
		{
			UnityEngine.Debug.Log("NewPuzzle Exception!");
			UnityEngine.Debug.Log(e);
		}
	}

	public void ShowAnswer()
	{
        try
        {
            // The first press reveals the answer and starts a pause; the next press ends the pause
            // and moves to a new question.
            if (!showAnswerFlag)
            {
                showAnswerFlag = true;
                pauseStartTime = DateTime.Now;
                previousErrorTime = DateTime.Now;
				for (int i = 0; i < length; i++)
                {
					lstAnswer[i].GetComponentInChildren<Text>().text
					    = puzzleControlor.question[puzzleControlor.answer[i].x, puzzleControlor.answer[i].y];
                    // answer[i].index picks the tile to highlight, while answer[i].x and .y read
                    // its text from question.
                    lstPuzzle[puzzleControlor.answer[i].index].GetComponentInChildren<Image>().sprite = green_panel;
                }
                SkipButton.GetComponent<Image>().color = Color.yellow;
                TimeCountText.GetComponent<Text>().color = Color.yellow;
                GetComponent<AudioSource>().PlayOneShot(soundError, 1.0f);
            }
            else
            {
                // Stops a press that comes too soon after the reveal from skipping the question at
                // once.
                if ((DateTime.Now - previousErrorTime).TotalMilliseconds < 500)
                {
                    return;
                }
                showAnswerFlag = false;
                // Adds this pause to the total. A new question follows without raising
                // QuestionCount, so a skipped question does not count toward the ten.
                pauseThisTime += (DateTime.Now - pauseStartTime).TotalSeconds;
                SkipButton.GetComponent<Image>().color = Color.white;
                TimeCountText.GetComponent<Text>().color = Color.white;
                NewPuzzle();
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("ShowAnswer Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    private void ClearAnswer()
    {
        try
        {
            // Also used after a finished path, whether right or wrong, once the finger lifts.
            current = 0;
            lstPlayerAnswerIndex.Clear();
            for (int i = 0; i < PuzzleCount; i++)
            {
                lstPuzzle[i].GetComponentInChildren<Image>().sprite = yellow_panel;
            }

            for (int i = 0; i < length; i++)
            {
                lstAnswer[i].GetComponentInChildren<Text>().text = "?";
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("ClearAnswer Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    private void CheckAnswer()
    {
        try
        {
            // Reads the tile values in drag order, because getResult works on that ordered list.
            string[] resultStrings = new string[length];
            for (int i = 0; i < length; i++)
            {
                int playerAnswerIndex = lstPlayerAnswerIndex[i];
                int x = playerAnswerIndex % size;
                int y = playerAnswerIndex / size;
                resultStrings[i] = puzzleControlor.question[x, y];
            }

            bool equal = puzzleControlor.getResult(resultStrings, length) == puzzleControlor.questionNum;
            if (equal)
            {
                PuzzleFinish();
                GetComponent<AudioSource>().PlayOneShot(soundFinish, 1.0f);
            }
            else
            {
                GetComponent<AudioSource>().PlayOneShot(soundError, 1.0f);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("CheckAnswer Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    private void PuzzleFinish()
    {
        // QuestionCount runs from 1 to QuestionTotal, so the game ends on the tenth correct
        // answer.
        if (QuestionCount < QuestionTotal)
        {
            QuestionCount++;
            NewPuzzle();
        }
        else
        {
            GameOver();
        }
    }

    private void GameOver()
    {
        gameoverFlag = true;
        GameOverField.SetActive(true);

	    // -1 marks that no best time has been stored yet for this difficulty.
	    float bestTime = PlayerPrefs.GetFloat(difficulty, -1);
        if (bestTime == -1)
        {
            BestTimeText.GetComponent<Text>().text = "----";
        }
        else
        {
            string strMinute = "";
            string strSecond = "";
            string strMillisecond = "";
            // Formats as minutes, two-digit seconds and tenths: 75.36 s gives "1:15.3".
            strMinute = ((int)bestTime / 60).ToString();
            strSecond = ((int)bestTime % 60).ToString("00");
            strMillisecond = ((int)(bestTime * 10) % 10).ToString();
            BestTimeText.GetComponent<Text>().text = strMinute + ":" + strSecond+ "." + strMillisecond;
        }

        string strM = "";
        string strS = "";
        string strMs = "";
        strM = ((int)(thisTime - pauseThisTime) / 60).ToString();
        strS = ((int)(thisTime - pauseThisTime) % 60).ToString("00");
        strMs = ((int)((thisTime - pauseThisTime) * 10) % 10).ToString();
        ThisTimeText.GetComponent<Text>().text = strM + ":" + strS+ "." + strMs;
        // A first finish or a faster time is shown in red with "!" and replaces the stored best.
        if (bestTime == -1 || bestTime > thisTime - pauseThisTime)
        {
            ThisTimeText.GetComponent<Text>().color = Color.red;
            ThisTimeText.GetComponent<Text>().text += "!";
            PlayerPrefs.SetFloat(difficulty, (float)(thisTime - pauseThisTime));
        }
    }

    public void BackToMainScene()
    {
		// The scene load is only stored here; ShowAd's result sets needCallback, and Update
		// performs the load.
		callback = () => {
			SceneManager.LoadScene(0);
		};
        
        ShowAd((ShowResult result) => {
			needCallback = true;
        });
    }

    public void RestartScene()
    {
		// Reloads the active scene by build index, deferred through Update in the same way as
		// BackToMainScene.
		callback = () => {
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		};
        
        ShowAd((ShowResult result) => {
			needCallback = true;
        });
    }

    public void ShowAd(Action<ShowResult> unityAdsCallback)
    {
        try
        {
            // Shows an ad only when the interval allows it and at least one provider is ready;
            // otherwise the callback runs at once.
            if (NeedShowAds() && AdsIsReady())
            {
                GameObject admobGo = GameObject.Find("AdInterstitial");

                System.Random rand = new System.Random();
                double randNum = rand.NextDouble();

                // && binds tighter than ||: Unity Ads is used on a 20 percent roll when it is
                // ready, or whenever AdInterstitial is not ready and Unity Ads is. Every other
                // case goes to AdInterstitial.
                if (randNum < 0.2 && Advertisement.IsReady() || !admobGo.GetComponent<AdInterstitial>().IsReady() && Advertisement.IsReady())
                {
                    UnityEngine.Debug.Log("show unity ads!");
                    ShowOptions options = new ShowOptions();
                    options.resultCallback = unityAdsCallback;
                    Advertisement.Show(options);
                }
                else
                {
                    UnityEngine.Debug.Log("show admob!");
                    showAdmob = true;
                    // The AdInterstitial path reports through a static callback, which is always
                    // passed ShowResult.Finished.
                    Action action = () =>
                    {
                        unityAdsCallback(ShowResult.Finished);
                    };
                    AdInterstitial.callback = action;
                    admobGo.GetComponent<AdInterstitial>().ShowInterstitial();
                }

                // Records that an ad was shown, restarting the 60-minute interval checked in
                // NeedShowAds.
                MainController.firstAds = false;
                MainController.previousAdsTime = DateTime.Now;
            }
            else
            {
                unityAdsCallback(ShowResult.Finished);
            }
        }
        catch (Exception e)
        {
            // On any failure the callback still runs, so leaving or restarting always goes ahead.
            unityAdsCallback(ShowResult.Finished);
            UnityEngine.Debug.Log("ShowAd Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    public bool NeedShowAds()
    {
        if (MainController.cheat)
        {
            return false;
        }
        // Returns true for the first ad of a session, and after that only once more than 60
        // minutes have passed since the last one.
        if (MainController.firstAds || !MainController.firstAds && (DateTime.Now - MainController.previousAdsTime).TotalMinutes > 60)
        {
            return true;
        }
        return false;
    }

    public bool AdsIsReady()
    {
        bool flag = false;
        try
        {
            // True if either provider is ready; if the lookup throws, whatever was found before
            // the exception is returned.
            flag = flag || Advertisement.IsReady();
            GameObject admobGo = GameObject.Find("AdInterstitial");
            flag = flag || admobGo.GetComponent<AdInterstitial>().IsReady();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("AdsIsReady Exception!");
            UnityEngine.Debug.Log(e);
        }
        return flag;
    }

    bool isDragging()
    {
        bool flag = false;
        // Only a single touch counts; mouse input and multi-touch both read as not dragging.
        if (Input.touchCount == 1)
        {
            flag = true;
        }
        return flag;
    }

    Vector3 getInputPosition()
    {
        // Returns zero unless exactly one finger is down.
        Vector3 position = Vector3.zero;
        if (Input.touchCount == 1)
        {
            Touch t1 = Input.touches[0];
            position = t1.position;
        }

        return position;
    }
}
