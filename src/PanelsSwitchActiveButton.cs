/*
 * When enabled, brings a radio button group and the top panel mode in line with the field that the
 * layout manager has selected. If that field shows a curve display, the top panel switches to
 * waveforms and the radio button named after the curve is selected. Otherwise the field is matched
 * against the layout's lung, settings, ASV and monitoring buttons, or by its position against a
 * loop or trend panel. The top Graphics, Loops or Trend button and the matching radio buttons are
 * clicked. If no radio button was clicked on that path, every radio button is made interactable
 * instead.
 */
using RadioButtonGroup;
using UnityEngine;
using UnityEngine.UI;

public class PanelsSwitchActiveButton : MonoBehaviour {

    /// <summary>
    /// Radio button group whose MyRadioButtons are searched by GameObject name and selected through
    /// ButtonClicked.
    /// </summary>
    public RadioButtonManager RBM;
    /// <summary>
    /// Provides SelectedField and buttonToField, which maps layout buttons to their fields and is
    /// used both to test the selected field and to find buttons by position.
    /// </summary>
    public LayoutManager LM;
    public ModeManager TopPanelModeManager;

    /// <summary>
    /// Top panel mode buttons; each is used only when it is assigned and interactable, and it is
    /// driven by invoking its onClick listeners.
    /// </summary>
    public Button WaveFormTop;
    public Button GraphicsTop;
    public Button LoopsTop;
    public Button TrendTop;

    [SerializeField]
    private Dropdown dd_trends;


    void OnEnable ()
    {
        // Set whenever a top panel button is clicked, or is found to be already non-interactable.
        bool switchedTop = false;
        if(RBM != null)
        {

            if(LM != null)
            {
                // A non-null currentCD marks a curve display in the selected field; otherwise the
                // field holds a graphics, loop or trend panel.
                if(LM.SelectedField.currentCD != null)
                {
                    string curvename = LM.SelectedField.currentCD.name;

                    // Strips the prefix, so a display named "Curve Display Flow" yields "Flow",
                    // the key for the switch below.
                    curvename = curvename.Replace("Curve Display ", string.Empty);

                    // Switches to waveforms only if WaveFormTop is interactable; otherwise the top
                    // panel stays as it is and only the radio button below changes.
                    if(WaveFormTop != null)
                    {
                        if (WaveFormTop.interactable == true)
                        {
                            if (WaveFormTop.onClick != null)
                            {
                                WaveFormTop.onClick.Invoke();
                                switchedTop = true;                                
                            }
                        }
                    }

                    // Each listed curve selects the first radio button whose name starts with the
                    // curve name and has no "/". The "/" test skips loop buttons, whose prefixes
                    // are built below as pairs such as "Paw/Volume", so "Paw" can't pick a loop.
                    // Curve names not listed are only logged.
                    switch(curvename)
                    {
                        case "Paw":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/")  )
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        case "Volume":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/"))
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        case "Flow":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/"))
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        case "PCO2":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/"))
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        case "FCO2":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/"))
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        case "Pes":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/"))
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        case "Ptrach":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/"))
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        case "Ptranspulm":
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(curvename) && !b.gameObject.name.Contains("/"))
                                {
                                    RBM.ButtonClicked(b);
                                    break;
                                }
                            }
                            break;
                        default:
                            Debug.LogError("Current curve name " + curvename + " is unaccounted for.", LM.SelectedField.currentCD);
                            break;
                    }
                }
                else //graphics
                {
                    // Stays true only if no radio button gets clicked in this branch; the fallback
                    // at the end depends on it.
                    bool graphics = true;
                    if(LM.LungButton != null)
                    {
                        // When the lung button maps to the selected field, every radio button
                        // whose name starts with the lung button's name is clicked (there is no
                        // break, so more than one can be), and then the top panel goes to
                        // Graphics.
                        if(LM.buttonToField[LM.LungButton] == LM.SelectedField)
                        {
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                // In this loop, null entries are logged and skipped.
                                if(b != null)
                                {                                
                                    if (b.gameObject.name.StartsWith(LM.LungButton.gameObject.name))
                                    {
                                        RBM.ButtonClicked(b);
                                        graphics = false;
                                    }
                                }
                                else
                                {
                                    Debug.LogError("BUTTON is null and shouldn't be");
                                }
                            }

                            if (GraphicsTop != null && GraphicsTop.interactable == true)
                            {
                                if (GraphicsTop.onClick != null)
                                {
                                    GraphicsTop.onClick.Invoke();
                                    switchedTop = true;
                                }
                            }

                            
                        }
                    }
                    if(LM.SettingsButton != null)
                    {
                        // Same matching as for the lung button, using the settings button's name;
                        // the four layout buttons are each tested, so more than one can match.
                        if (LM.buttonToField[LM.SettingsButton] == LM.SelectedField)
                        {
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(LM.SettingsButton.gameObject.name))
                                {
                                    RBM.ButtonClicked(b);
                                    graphics = false;
                                }
                            }
                            if (GraphicsTop != null && GraphicsTop.interactable == true)
                            {
                                if (GraphicsTop.onClick != null)
                                {
                                    GraphicsTop.onClick.Invoke();
                                    switchedTop = true;
                                }
                            }

                            
                        }
                    }
                    if (LM.ASVButton != null)
                    {
                        // Same matching again, for the ASV button.
                        if (LM.buttonToField[LM.ASVButton] == LM.SelectedField)
                        {                            
                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(LM.ASVButton.gameObject.name))
                                {
                                    RBM.ButtonClicked(b);
                                    graphics = false;
                                }
                            }                            
                            if (GraphicsTop != null && GraphicsTop.interactable == true)
                            {
                                if (GraphicsTop.onClick != null)
                                {
                                    GraphicsTop.onClick.Invoke();
                                    switchedTop = true;
                                }
                            }


                        }
                    }
                    if (LM.MonitoringButton != null)
                    {
                        // Same matching again, for the monitoring button.
                        if (LM.buttonToField[LM.MonitoringButton] == LM.SelectedField)
                        {

                            foreach (Button b in RBM.MyRadioButtons)
                            {
                                if (b.gameObject.name.StartsWith(LM.MonitoringButton.gameObject.name))
                                {
                                    RBM.ButtonClicked(b);
                                    graphics = false;
                                }
                            }
                            if (GraphicsTop != null && GraphicsTop.interactable == true)
                            {
                                if (GraphicsTop.onClick != null)
                                {
                                    GraphicsTop.onClick.Invoke();
                                    switchedTop = true;
                                }
                            }


                        }
                    }

                    //switch to loop or trend mode
                    if (LM.SelectedField.rt != null)
                    {
                        Debug.Log("Selected field rt " + LM.SelectedField.rt.name, LM.SelectedField.rt);
                        // Finds the layout button at the selected field's position: the first
                        // non-null key of buttonToField whose field has the same position. Keys
                        // whose names start with "Field" are skipped, so only other buttons at
                        // that position can match.
                        Button target = null;
                        foreach (Button b in LM.buttonToField.Keys)
                        {
                            if (b == null)
                            {
                                continue;
                            }
                            if (b.name.StartsWith("Field"))
                            {
                                continue;
                            }
                            if (LM.SelectedField.position == LM.buttonToField[b].position)
                            {
                                target = b;
                                break;

                            }
                        }
                        if (target != null)
                        {
                            // A LoopPanelManager under the matched button marks a loop panel, and
                            // otherwise a TrendUI marks a trend panel; if neither is found, the
                            // top mode isn't changed here.
                            LoopPanelManager loop = target.GetComponentInChildren<LoopPanelManager>();
                            if (loop != null)
                            {
                                if (LoopsTop != null && LoopsTop.interactable == true)
                                {
                                    if (LoopsTop.onClick != null)
                                    {
                                        LoopsTop.onClick.Invoke();
                                        switchedTop = true;
                                    }
                                }

                                // Turns the loop panel's name into a radio button prefix: "Loop
                                // Display Paw Volume" becomes "Paw Volume" and then "Paw/Volume",
                                // and every radio button starting with that is clicked.
                                string panelname = loop.name;
                                panelname = panelname.Replace("Loop Display ", string.Empty);
                                panelname = panelname.Replace(" ", "/");
                                foreach (Button b in RBM.MyRadioButtons)
                                {
                                    if (b.gameObject.name.StartsWith(panelname))
                                    {
                                        RBM.ButtonClicked(b);
                                        graphics = false;
                                    }
                                }
                            }
                            else
                            {
                                // A trend panel only switches the top panel to Trend and selects
                                // no radio button, so graphics keeps its earlier value.
                                TrendUI trendUI = target.GetComponentInChildren<TrendUI>();

                                if (trendUI != null)
                                {

                                    if (TrendTop != null && TrendTop.interactable == true)
                                    {
                                        if (TrendTop.onClick != null)
                                        {
                                            TrendTop.onClick.Invoke();
                                            switchedTop = true;
                                        }
                                    }

                                    Debug.Log("TrendUI in selected field button gameObject");
                                }
                            }

                        }
                    }

                    // A top button that is already non-interactable also sets switchedTop, whether
                    // or not anything was clicked above.
                    if(GraphicsTop != null)
                    {
                        if(GraphicsTop.interactable == false)
                        {
                            switchedTop = true;
                        }
                    }

                    if(LoopsTop != null)
                    {
                        if (LoopsTop.interactable == false)
                        {
                            switchedTop = true;
                        }
                    }

                    if(TrendTop != null)
                    {
                        if (TrendTop.interactable == false)
                        {
                            switchedTop = true;
                        }
                    }

                    //fail case
                    if(graphics == true)
                    {
                        // Only the non-curve branch gets here. If no radio button was selected,
                        // every radio button is left interactable and nothing is selected, even
                        // when a top panel button was clicked.
                        foreach (Button b in RBM.MyRadioButtons)
                        {

                            b.interactable = true;
                        }
                    }
                   
                }                
            }            
        }
    }
}
