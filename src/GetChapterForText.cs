/*
 * Shows the scenario's current chapter as "current/last" text and manages the UI while the chapter
 * changes. The ChangeChapter event starts a change: listed objects are hidden or shown, listed
 * buttons are locked, and the back and forward checks are paused. FixedUpdate polls the model's
 * chapter. When it differs from the cached value, FixedUpdate refreshes the text and reverses that
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using ValnoLor;
//Attach this script as a component to a GameObject that has a text component, so you can get the string which will be outputted and display it as text
public class GetChapterForText : MonoBehaviour
{
    public Text ChapText;
    public GameObject[] disableOnChapterChangeStart;
    public GameObject[] enableOnChapterChangeStart;
    public Button[] buttonsToDisableOnChapterChangeStart;
    public GoBackDisableCheck myGoBack;
    public GoForwardDIsableCheck myGoForward;

    /// <summary>
    /// Last chapter seen by FixedUpdate. It starts at 0, so the text shows 0 until the first poll
    /// finds a different chapter.
    /// </summary>
    private int currentChapter;

    private void Start() 
    {
        if (ChapText == null)
        {
            ChapText = gameObject.GetComponent<Text>();
        }
        ChangeChapText();
        Debug.Log("Game object name " + gameObject.name);
        // Subscribed in Start and removed only in OnDestroy, so a disabled but living object still
        // reacts to chapter changes.
        EventSystemExtension.ChangeChapter.AddListener(ChapterChangeStarted);
    }

    private void OnEnable()
    {
        ChangeChapText();
    }

    private void OnDestroy()
    {
        EventSystemExtension.ChangeChapter.RemoveListener(ChapterChangeStarted);
    }

    private void ChapterChangeStarted()
    {
        if(disableOnChapterChangeStart != null)
        {
            foreach(GameObject a in disableOnChapterChangeStart)
            {
                a.SetActive(false);
            }
        }

        if (enableOnChapterChangeStart != null)
        {
            foreach (GameObject a in enableOnChapterChangeStart)
            {
                if(a.name == "Chapter")
                {
                    Debug.Log("Chapter.");
                }
                a.SetActive(true);
            }
        }

        if (buttonsToDisableOnChapterChangeStart != null)
        {
            // The back and forward checks are paused first; otherwise their per-frame Update could
            // make these buttons interactable again during the change.
            if (myGoBack != null)
            {
                myGoBack.bCheckMe = false;
            }
            if (myGoForward != null)
            {
                myGoForward.bCheckMe = false;
            }
            foreach (Button a in buttonsToDisableOnChapterChangeStart)
            {
                a.interactable = false;
            }
        }
    }

    private void ChapterChangeEnded()
    {
        if (disableOnChapterChangeStart != null)
        {
            foreach (GameObject a in disableOnChapterChangeStart)
            {
                a.SetActive(true);
            }
        }

        if (enableOnChapterChangeStart != null)
        {
            foreach (GameObject a in enableOnChapterChangeStart)
            {
                a.SetActive(false);
            }
        }

        if (buttonsToDisableOnChapterChangeStart != null)
        {
            // Buttons are restored before the checks resume, so the checks' next Update can lock a
            // button again at the first or last chapter.
            foreach (Button a in buttonsToDisableOnChapterChangeStart)
            {
                a.interactable = true;
            }
            if (myGoBack != null)
            {
                myGoBack.bCheckMe = true;
            }
            if (myGoForward != null)
            {
                myGoForward.bCheckMe = true;
            }
        }
    }

    private void FixedUpdate()
    {
        // A chapter change is detected only here, not through an event. Any difference, including
        // the first poll after start, also runs ChapterChangeEnded.
        if (VentilatorLogic.Instance.patientModel.getCurrentChapter() != currentChapter)
        {
             currentChapter = VentilatorLogic.Instance.patientModel.getCurrentChapter();
              ChangeChapText();
              ChapterChangeEnded();
        }
    }

    public void ChangeChapText()
    {
        if(ChapText != null)
        {
            // The last index is the chapter count minus one: with 6 chapters and chapter 2 cached,
            // the text reads "2/5".
            string s = currentChapter.ToString() + "/" + (VentilatorLogic.Instance.patientModel.getChapterCount() - 1).ToString();
            ChapText.text = s;
        }
    }
}
