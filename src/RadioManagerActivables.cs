/*
 * Keeps an ordered list of IActivatable entries and runs them as a radio group. Setting
 * ActiveIndex calls Activate(false) on the selected entry and Activate(true) on every other one,
 * so false means selected here. Entries register themselves, optionally at a fixed slot. A click
 * reported through ActivatableClicked selects that entry and sends its index to Listener through
 * SendMessage, using the method name in Message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadioManagerActivables : MonoBehaviour
{
    private List<IActivatable> myRadioActivables = new List<IActivatable>();
    private int _activeIndex = 0;

    public int GetRadioActivablesCount()
    {
        if (myRadioActivables != null)
        {
            return myRadioActivables.Count;
        }

        return 0;
    }
    /// <summary>
    /// Out-of-range values leave the selection unchanged. The error is logged only when the list is
    /// non-empty and the value isn't 0.
    /// </summary>
    public int ActiveIndex
    {
        get { return _activeIndex; }
        set
        {
            if (value > -1 && value < myRadioActivables.Count)
            {
                SetRadioByIndex(value);
                _activeIndex = value;
            }
            else
            {
                if (myRadioActivables.Count != 0 && value != 0) Debug.LogError("Trying to set an index out of range for the radio button", this.gameObject);
            }
        }
    }

    public string Message;
    public GameObject Listener;

    public void RegisterRadioButton(IActivatable radioActivatable)
    {
        if (!myRadioActivables.Contains(radioActivatable))
        {
            myRadioActivables.Add(radioActivatable);
        }
    }

    /// <summary>
    /// An index inside the list overwrites that slot, and index 0 on an empty list appends. A
    /// larger index pads the list with this same entry up to the index. Example: with count 1 and
    /// index 3, the entry fills slots 1, 2 and 3, so later registrations for slots 1 and 2
    /// overwrite it. An entry already in the list is ignored.
    /// </summary>
    public void RegisterRadioButton(IActivatable radioActivatable, int index)
    {
        if (!myRadioActivables.Contains(radioActivatable))
        {
            if (index < myRadioActivables.Count)
            {
                myRadioActivables[index] = radioActivatable;
            }
            else
            {
                if (index == 0)
                {
                    if (myRadioActivables.Count == 0)
                    {
                        myRadioActivables.Add(radioActivatable);
                    }
                }
                else
                {
                    for (int i = myRadioActivables.Count; i <= index; i++)
                    {
                        myRadioActivables.Add(radioActivatable);
                    }
                }
            }
        }
    }

    private void RemoveNulls()
    {
        myRadioActivables.RemoveAll((IActivatable item) => { return item == null; });
    }
    public void ClearRadioActivables()
    {
        myRadioActivables.Clear();
    }
    public void ActivatableClicked(IActivatable clicked)
    {
        if (myRadioActivables.Contains(clicked))
        {
            ActiveIndex = myRadioActivables.IndexOf(clicked);

            SendListenerIndex();
        }
    }

    private void SetRadioByIndex(int index)
    {
        if (index > -1 && index < myRadioActivables.Count)
        {
            for (int i = 0; i < myRadioActivables.Count; i++)
            {
                if (i == index)
                {
                    myRadioActivables[i].Activate(false);
                }
                else
                {
                    myRadioActivables[i].Activate(true);
                }
            }
        }
    }

    /// <summary>
    /// Listener receives the active index as the message argument.
    /// </summary>
    private void SendListenerIndex()
    {
        if (Listener != null)
        {
            Listener.SendMessage(Message, ActiveIndex);
        }
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
