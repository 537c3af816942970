/*
 * Drives the record screen: on start it shows the best time stored in PlayerPrefs under each
 * difficulty name, with -1 meaning no record. ClearRecord deletes one key and resets its label.
 * Escape returns to scene 0, and Cheat counts calls, swapping the labels for a message on the
 * seventh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class RecordController : MonoBehaviour
{
    //record text object
    public GameObject easyTimeText;
    public GameObject normalTimeText;
    public GameObject hardTimeText;
    public GameObject veryhardTimeText;

    //for cheat code
    public GameObject TextPanel;
    public GameObject ButtonPanel;
    public GameObject BestTimeText;

    private int cheatCount;

    //score is saved
    public static float easyScoreSession = -1;
    /// <summary>
    /// Static, so the values last across scene loads; -1 matches the no-record value that the
    /// labels show as "----".
    /// </summary>
    public static float normalScoreSession = -1;
    public static float hardScoreSession = -1;
    public static float veryhardScoreSession = -1;

    // Start is called before the first frame update
    void Start()
    {
        //init text
        easyTimeText.GetComponent<Text>().text = GetTimeTextByFloat(PlayerPrefs.GetFloat("Easy", -1));
        // PlayerPrefs keys are the difficulty names, and a missing key yields -1.
        normalTimeText.GetComponent<Text>().text = GetTimeTextByFloat(PlayerPrefs.GetFloat("Normal", -1));
        hardTimeText.GetComponent<Text>().text = GetTimeTextByFloat(PlayerPrefs.GetFloat("Hard", -1));
        veryhardTimeText.GetComponent<Text>().text = GetTimeTextByFloat(PlayerPrefs.GetFloat("Very Hard", -1));
    }

    // Update is called once per frame
    void Update()
    {
        // Exceptions from the back-key check are logged rather than thrown out of Update.
        try
        {
            if(Input.GetKeyDown (KeyCode.Escape))    // 안드로이드용 뒤로가기 버튼 처리
            {
                    BackToMainScene();            // 이전화면으로
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("RecordController Update Exception!");
            Debug.Log(e);
        }
    }

    //back to main scene
    public void BackToMainScene()
    {
        SceneManager.LoadScene(0);
    }

    //delete key and update text
    public void ClearRecord(string difficulty)
    {
        // The key is deleted before the switch, so an unlisted name still removes any stored value
        // but updates no label.
        PlayerPrefs.DeleteKey(difficulty);

        switch (difficulty)
        {
            case "Easy":
                easyTimeText.GetComponent<Text>().text = GetTimeTextByFloat(-1);
                break;
            case "Normal":
                normalTimeText.GetComponent<Text>().text = GetTimeTextByFloat(-1);
                break;
            case "Hard":
                hardTimeText.GetComponent<Text>().text = GetTimeTextByFloat(-1);
                break;
            case "Very Hard":
                veryhardTimeText.GetComponent<Text>().text = GetTimeTextByFloat(-1);
                break;
            default:
                break;
        }
    }

    //time float to string
    private string GetTimeTextByFloat(float time) 
    {
        // Builds whole minutes, two-digit seconds and one tenths digit, each truncated: 125.37
        // gives 2, 05 and 3, shown as "2:05.3".
        string totalMin = string.Empty;
        string totalSec = string.Empty;
        string totalTenSec = string.Empty;

        if (time == -1)
        {
            return "----";
        }
        totalMin = ((int)time / 60).ToString();
        totalSec = ((int)time % 60).ToString("00");
        totalTenSec = ((int)(time * 10.0f) % 10).ToString();

        return (totalMin + ":" + totalSec + "." + totalTenSec);
    }

    //start_^7777777_^
    public void Cheat()
    {
        // Only the call that brings the count to exactly 7 acts; later calls keep counting but
        // change nothing. The count is per instance.
        cheatCount++;
        if(cheatCount == 7)
        {
            // Hides the surrounding panels and heading, then replaces the four record labels with
            // a short message at font size 108.
            TextPanel.SetActive(false);
            ButtonPanel.SetActive(false);

            BestTimeText.SetActive(false);
            easyTimeText.GetComponent<Text>().text = "Dad";
            normalTimeText.GetComponent<Text>().text = "I";
            hardTimeText.GetComponent<Text>().text = "♥";
            veryhardTimeText.GetComponent<Text>().text = "You";

            easyTimeText.GetComponent<Text>().fontSize = 108;
            normalTimeText.GetComponent<Text>().fontSize = 108;
            hardTimeText.GetComponent<Text>().fontSize = 108;
            veryhardTimeText.GetComponent<Text>().fontSize = 108;
        }
    }
}
