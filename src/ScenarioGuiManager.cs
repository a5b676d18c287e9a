/*
 * Drives the scenario selection UI. On start it fills a scenario list and a chapter list from
 * DummyScenarioImplementor, and later calls change the scenario, chapter and progression mode on
 * that implementor. Each list is rebuilt by turning names into Items and having the
 * CreateScrollList clear and repopulate. Changing the scenario empties the chapter radio group
 * before rebuilding the chapter list, so the new chapter entries register into an empty group.
 * Scenarios can also be chosen by key, through the key's position in GetScenarioKeys.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScenarioGUIManager : MonoBehaviour
{
    public DummyScenarioImplementor myDummyScenarioImplementor;
    public CreateScrollList ScenarioScrollView;
    public RadioManagerActivables ScenarioRMA;

    public CreateScrollList ChapterScrollView;
    public RadioManagerActivables ChapterRMA;

    [SerializeField]
    public List<string> CustomScenarioKeysToTranslate;

    public Text currentChapterText;
    public Text currentChapterTimeText;

    bool updatingLists;

    // Use this for initialization
    void Start()
    {
        if (myDummyScenarioImplementor != null)
        {
            if (ScenarioScrollView != null)
            {
                // When custom keys are set, they are translated and every scenario name equal to
                // one of the translations is left out of the scroll list.
                if (CustomScenarioKeysToTranslate != null)
                {
                    for(int i = 0; i < CustomScenarioKeysToTranslate.Count; i++)
                    {
                        // Translation replaces the stored keys, so the list holds translated text
                        // from here on.
                        CustomScenarioKeysToTranslate[i] = ApplicationManager.Instance.ReturnTranslationWithKey(CustomScenarioKeysToTranslate[i]);
                    }
                    List<string> names = new List<string>();
                    names.AddRange(myDummyScenarioImplementor.GetScenarioNames());
                    List<string> temp = new List<string>();
                    List<string> tempC = new List<string>();
                    for(int i = 0; i < names.Count; i++)
                    {
                        if (CustomScenarioKeysToTranslate.Contains(names[i]))
                        {
                            tempC.Add(names[i]);
                        }
                        else
                        {
                            temp.Add(names[i]);
                        }
                    }
                    UpdateScrollList(ScenarioScrollView, temp.ToArray());

                }
                else
                {
                    UpdateScrollList(ScenarioScrollView, myDummyScenarioImplementor.GetScenarioNames());
                }
            }
            if (ChapterScrollView != null)
            {
                UpdateScrollList(ChapterScrollView, myDummyScenarioImplementor.GetChapterNames());
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Starts true, so the first toggle switches the implementor to manual progression.
    /// </summary>
    private bool progressionAuto = true;
    public void ToggleScenarioProgression()
    {
        progressionAuto = !progressionAuto;
        if (progressionAuto)
        {
            myDummyScenarioImplementor.ProgressionScripted();
        }
        else
        {
            myDummyScenarioImplementor.ProgressionManual();
        }
    }

    /// <summary>
    /// Each Item's keyName is derived from its readable name by MakeKeyFromString. The old elements
    /// are cleared before the new items are assigned and populated.
    /// </summary>
    private void UpdateScrollList(CreateScrollList cs, string[] Names)
    {
        List<Item> _itemList = new List<Item>();

        foreach (string x in Names)
        {
            Item _item = new Item();
            _item.readableName = x;
            _item.keyName = _item.MakeKeyFromString(_item.readableName);
            _itemList.Add(_item);
        }

        cs.ClearElementList();
        cs.itemList = _itemList;
        cs.PopulateElementList();
    }


    /// <summary>
    /// Moves one chapter forward. Nothing happens when no chapter is active (-1) or the active one
    /// is the last.
    /// </summary>
    public void NextChapter()
    {
        int index = myDummyScenarioImplementor.GetActiveChapterIndex();
        if (index > -1)
        {
            int newIndex = index + 1;
            if (newIndex < myDummyScenarioImplementor.Chapters.Count)
            {
                if (myDummyScenarioImplementor != null)
                {
                    SetChapterIndex(newIndex);
                }
            }
        }
    }

    /// <summary>
    /// Moves one chapter back, stopping at index 0.
    /// </summary>
    public void LastChapter()
    {
        int index = myDummyScenarioImplementor.GetActiveChapterIndex();
        if (index > -1)
        {
            int newIndex = index - 1;
            if (newIndex >= 0)
            {
                if (myDummyScenarioImplementor != null)
                {
                    SetChapterIndex(newIndex);
                }
            }
        }
    }


    public void SetChapterIndex(int index)
    {
        if (myDummyScenarioImplementor != null)
        {
            myDummyScenarioImplementor.SetChapter(index);
        }
    }

    public void SetScenarioIndex(int index)
    {
        if (myDummyScenarioImplementor != null)
        {
            myDummyScenarioImplementor.SetScenario(index);

            if (ChapterScrollView != null && ChapterRMA != null)
            {
                updatingLists = true;
                // Empties the group first so the rebuilt chapter buttons register into an empty
                // list instead of joining the previous scenario's entries.
                ChapterRMA.ClearRadioActivables();
                UpdateScrollList(ChapterScrollView, myDummyScenarioImplementor.GetChapterNames());
                updatingLists = false;
            }
        }
    }
    /// <summary>
    /// Selects the scenario at the key's first position in GetScenarioKeys. A missing key only logs
    /// an error.
    /// </summary>
    public void SetScenarioIndexByKey(string key)
    {
        if(myDummyScenarioImplementor != null)
        {
            List<string> temp = myDummyScenarioImplementor.GetScenarioKeys();
            if (temp.Contains(key))
            {
                int keyIndex = temp.IndexOf(key);
                SetScenarioIndex(keyIndex);
            }
            else
            {
                Debug.LogError("Key was not found for scenario " + key);
            }
        }
    }

    /// <summary>
    /// Returns the key's first index, or -1 when the key is absent or no implementor is set.
    /// </summary>
    public int GetIndexOfKey(string key)
    {
        if (myDummyScenarioImplementor != null)
        {
            List<string> temp = myDummyScenarioImplementor.GetScenarioKeys();
            if (temp.Contains(key))
            {
                int keyIndex = temp.IndexOf(key);
                return keyIndex;
            }
            else
            {
                Debug.LogError("Key was not found for scenario " + key);
                return -1;
            }
        }
        return -1;
    }
}
