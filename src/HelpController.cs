/*
 * Drives the help screen: Escape returns to the first scene, and each frame copies
 * ScrollSnapRect's current page into currentPage.
 */
using System.Diagnostics;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HelpController : MonoBehaviour
{
    public GameObject Scroll;
    /// <summary>
    /// Starts at -1, so the first Update always picks up the scroller's page.
    /// </summary>
    private int currentPage = -1;

    void Update()
    {
        try
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BackToMainScene();
            }

            if (Scroll.GetComponent<ScrollSnapRect>()._currentPage != currentPage)
            {
                currentPage = Scroll.GetComponent<ScrollSnapRect>()._currentPage;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("RecordController Update Exception!");
            UnityEngine.Debug.Log(e);
        }
    }

    public void BackToMainScene()
    {
        SceneManager.LoadScene(0);
    }
}
