/*
 * Handles the menu scene and holds static state that other scenes read. LoadSceneByName stores the
 * chosen difficulty and opens scene 1, or opens the record or help scene. A hidden tap counter
 * turns the NoAds flag on or off and saves it, and Start restores that flag on load. The static ad
 * fields are updated by GameController.ShowAd.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour
{
    /// <summary>
    /// Static, so it lasts across scene loads for the whole session; GameController clears it after
    /// the first ad.
    /// </summary>
    public static bool firstAds = true;
    /// <summary>
    /// Read by GameController.Start when its own difficulty field is empty.
    /// </summary>
    public static string difficulty;
    public static DateTime previousAdsTime;
    /// <summary>
    /// When true, NeedShowAds always returns false.
    /// </summary>
    public static bool cheat;
    private int cheatCount = 0;

    private void Start()
    {
        try
        {
            if (PlayerPrefs.GetInt("NoAds", 0) == 1)
            {
                cheat = true;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("MainController Start Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    void Update()
    {
        try
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape on the menu ends the process at once rather than loading another scene.
                Process.GetCurrentProcess().Kill();
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("MainController Update Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    public void LoadSceneByName(string name)
    {
        // Any other name is ignored.
        switch (name)
        {
            case "Easy":
            case "Normal":
            case "Hard":
            case "Very Hard":
                difficulty = name;
                SceneManager.LoadScene(1);
                break;
            case "Record":
                SceneManager.LoadScene(2);
                break;
            case "Help":
                SceneManager.LoadScene(3);
                break;
        }
    }

    public void ArithmeticLink()
    {
        Application.OpenURL("https://store.example/apps/details?id=com.example.ArithmeticPermutations");
    }

    public void NumbersRecallLink()
    {
        Application.OpenURL("https://store.example/apps/details?id=com.example.NumbersRecall");
    }

    public void Cheat()
    {
        try
        {
            cheatCount++;
            // Eleven taps turn the flag on and three turn it off; a toggle resets the count and
            // plays a sound.
            if ((!cheat && cheatCount >= 11) || (cheat && cheatCount >= 3))
            {
                GetComponent<AudioSource>().Play();
                cheat = !cheat;
                cheatCount = 0;
                if (cheat)
                {
                    PlayerPrefs.SetInt("NoAds", 1);
                }
                else
                {
                    PlayerPrefs.DeleteKey("NoAds");
                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("MainController Cheat Exception!");
            UnityEngine.Debug.Log(e);
        }
    }
}
