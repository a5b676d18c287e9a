/*
 * Loads UI translations. A mapping text gives each label name a numeric id, a language text
 * supplies one translated line per id, and the two are joined into finalLangDict (label to text).
 * Loading starts in Awake with the language code saved in PlayerPrefs, and LangChanged runs it
 * again. After each load, the dictionary is written into every ButtonRefHolder and
 * TranslateRefHolder text, and single strings are looked up through GetTranslatedText and the
 * curve and mode helpers. When the scene with build index 2 loads, this instance takes over
 * another instance's dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valve.Newtonsoft.Json;
using Valve.Newtonsoft.Json.Linq;
using TMPro;
using System.Text.RegularExpressions;
using System.Linq;

public class LangScript : MonoBehaviour {
    //TranslationRef is labels, ButtonRef is buttons
    //The indexes will always be the id of the translation.
    public GameObject[] enableOnReady;
#region Fields
    public TextAsset LangMapping;
    public TextAsset LangMapping_C3;
    public TextAsset LangMapping_C6;

    [SerializeField]
    public List<TextAsset> languageTexts;

    public List<TranslateRefHolder> _AllTranslationRefs = new List<TranslateRefHolder>();
    private ButtonRefHolder[] _AllButtonRefs;

    /// <summary>
    /// Maps a numeric id from the mapping to its label name; an id that occurs twice keeps the
    /// label from the later line.
    /// </summary>
    private Dictionary<int,string> iToSLangKeys = new Dictionary<int, string>();
    /// <summary>
    /// Maps a label name to its translated text; cleared and refilled on each load, and shared by
    /// reference with another instance after the scene-load handler.
    /// </summary>
    public Dictionary<string,string> finalLangDict = new Dictionary<string, string>();

    public string langFileName = "enGB";
    [SerializeField]
    private List<string> TEMPKEYS = new List<string>();
    [SerializeField]
    private List<string> TEMPVALUES = new List<string>();
#endregion
	// Use this for initialization
	void Awake () {

        if (PlayerPrefs.HasKey("langCode"))
        {
            string code = PlayerPrefs.GetString("langCode");
            CallLangStart(code);
        }
            
        else
        {
            // The default code is stored first, so later LangChanged calls read the same code
            // back.
            PlayerPrefs.SetString("langCode", langFileName);

            CallLangStart(PlayerPrefs.GetString("langCode", langFileName));
        }

        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
	}

    private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1)
    {
        if (arg0.buildIndex.Equals(2))
        {
            // FindObjectsOfType returns this instance too, so it is removed. This instance then
            // points at the first remaining instance's dictionary object, so later loads by either
            // one are seen by both.
            List<LangScript> copies = new List<LangScript>(FindObjectsOfType<LangScript>());
            copies.Remove(this);

            if (copies.Count > 0)
            {
                this.finalLangDict = copies[0].finalLangDict;
            }
        }

    }

    /// <summary>
    /// Forwards to LangChanged; the string argument is ignored and the code is read again from
    /// PlayerPrefs.
    /// </summary>
    private void Instance_OnLanguageChanged(string obj)
    {
        LangChanged();
    }

    /// <summary>
    /// Copies a fixed window of entries into serialized lists for inspection. The window ends early
    /// when the dictionary is smaller.
    /// </summary>
    void PopulateTempLists()
    {
        TEMPKEYS.Clear();
        TEMPVALUES.Clear();
        // Takes positions 580 to 629 in the dictionary's enumeration order: with 600 entries it
        // copies 20 pairs, and with 580 or fewer it copies none.
        for (int i = 580; i < 630 && i < finalLangDict.Count; i++)
        {
            TEMPKEYS.Add(finalLangDict.ElementAt(i).Key);
            TEMPVALUES.Add(finalLangDict.ElementAt(i).Value);
        }
    }

    IEnumerable Thread()
    {
        yield return null; // this is the wait
        yield return new TimeSpan(2000);
    }
    //this call will happen when the list needs changing
    public void LangChanged()
    {
        string reloadLang = PlayerPrefs.GetString("langCode");
		Debug.Log (reloadLang);
        CallLangStart(reloadLang);

    }
    /// <summary>
    /// The order matters: MakeLangStringsFromFile matches lines against iToSLangKeys by position,
    /// so the id map must be built first.
    /// </summary>
    public void CallLangStart(string langCode)
    {
        MakeIntToLangKeysDict(langCode);
        MakeLangStringsFromFile(langCode);
    }

    public void FindButtonRefs()
    {
        _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];

        // you should not populate all the references here, because ButtonRefHolder scripts
        // may be instantiated after this call. You should only populate all the text references
        // when the button refs might be changed outside (through lang change, ...), which
        // means that all the needed UI is surely present in the scene.
    }


    /// <summary>
    /// Translates one holder's texts at once, preferring T over altT for each entry; ids missing
    /// from finalLangDict leave the text untouched. _AllButtonRefs must already be set by
    /// FindButtonRefs or FillText, because AddRange rejects null.
    /// </summary>
    public void AddAndFillButtonRef(ButtonRefHolder br)
    {
        List<ButtonRefHolder> tempButtonRefs = new List<ButtonRefHolder>();
        tempButtonRefs.AddRange(_AllButtonRefs);
        if (!tempButtonRefs.Contains(br))
        {
            tempButtonRefs.Add(br);
        }

        foreach (IdText idT in br.idTexts)
        {
            if (finalLangDict.ContainsKey(idT.id))
            {

                if (idT.T)
                {
                    idT.T.text = finalLangDict[idT.id];

                }
                else if (idT.altT)
                {
                    idT.altT.text = finalLangDict[idT.id];
                }

            }
        }



    }

    /// <summary>
    /// An unknown id returns "MISSING ID " followed by the id, for example "MISSING ID LM_X", so
    /// the gap shows on screen instead of throwing.
    /// </summary>
    public string GetTranslatedText(string id)
    {
        if (finalLangDict.ContainsKey(id))
        {
            return finalLangDict[id];
        }
        else
        {
            return "MISSING ID "+id;
        }
    }

    /// <summary>
    /// Rescans the scene on each call. For legacy Text, best fit is switched on with the current
    /// font size as its maximum, so a longer translation shrinks to fit but never grows past the
    /// designed size. Button holders come from FindObjectsOfType, which returns only active
    /// objects. Translation holders come from Resources.FindObjectsOfTypeAll, which also returns
    /// inactive ones, so hidden labels are translated before they appear.
    /// </summary>
    public void FillText()
    {
        _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];

        foreach (ButtonRefHolder b in _AllButtonRefs)
        {
            foreach (IdText idT in b.idTexts)
            {
                if (finalLangDict.ContainsKey(idT.id))
                {
                    if (idT.T)
                    {
                        idT.T.text = finalLangDict[idT.id];
                        int f = idT.T.fontSize;

                        idT.T.resizeTextForBestFit = true;
                        idT.T.resizeTextMaxSize = f;
                       
                    } else if (idT.altT)
                    {
                        idT.altT.text = finalLangDict[idT.id];
                    }
                }
            }
        }

        //https://docs.unity3d.com/ScriptReference/Resources.FindObjectsOfTypeAll.html
        _AllTranslationRefs.Clear();
        _AllTranslationRefs.AddRange(Resources.FindObjectsOfTypeAll<TranslateRefHolder>());

        foreach (TranslateRefHolder trh in _AllTranslationRefs)
        {
            if (trh == null)
            {
                Debug.LogWarning("TRH should not be null");
                continue;
            }

            if (finalLangDict.ContainsKey(trh.id))
                {

                    if (trh.T != null)
                    {
                    trh.T.text = finalLangDict[trh.id];
                        int f = trh.T.fontSize;

                        trh.T.resizeTextForBestFit = true;
                        trh.T.resizeTextMaxSize = f;

                }
                    else if (trh.TP)
                    {
                        trh.TP.text = finalLangDict[trh.id];
                }
            }
        }

    }
    /// <summary>
    /// Applies the same rules as FillText to holders the caller supplies, and either array may be
    /// null. When T is not set, the other field (altT or TP) is written without a check, so each
    /// holder needs one of the two assigned.
    /// </summary>
    public void FillNewText(ButtonRefHolder[] brholders, TranslateRefHolder[] trholders)
    {
        if (brholders != null)
        {
            foreach (ButtonRefHolder b in brholders)
            {
                foreach (IdText idT in b.idTexts)
                {
                    if (finalLangDict.ContainsKey(idT.id))
                    {
                        if (idT.T)
                        {
                            idT.T.text = finalLangDict[idT.id];
                            int f = idT.T.fontSize;

                            idT.T.resizeTextForBestFit = true;
                            idT.T.resizeTextMaxSize = f;
                        }
                        else
                        {
                            idT.altT.text = finalLangDict[idT.id];
                        }
                    }
                }
            }
        }

        if (trholders != null)
        {
            foreach (TranslateRefHolder trh in trholders)
            {
                if (finalLangDict.ContainsKey(trh.id))
                {
                    if (trh.T)
                    {
                        trh.T.text = finalLangDict[trh.id];
                        int f = trh.T.fontSize;

                        trh.T.resizeTextForBestFit = true;
                        trh.T.resizeTextMaxSize = f;
                    }
                    else
                    {
                        trh.TP.text = finalLangDict[trh.id];
                    }
                }
            }
        }
    }

    /* here we parse the master langFile */


#region LANGUAGE_IMPORT

    void MakeIntToLangKeysDict(string langCode = "")
    {
        string fetchedFileText = string.Empty;

        // The mapping comes from the LangMapping asset when it is assigned, and is otherwise read
        // from StreamingAssets during this call.
        if (LangMapping == null)
        {
            string langFileFetchLocation =
                "file:///"
                + Application.dataPath
                + @"/StreamingAssets/Languages/Software Language Packet/LanguageMapping.txt";

            WWW fL = new WWW(langFileFetchLocation);
            // Each pass creates a fresh Thread enumerator and advances it only to its first yield,
            // so the loop just polls isDone and blocks the caller until the request ends. A failed
            // request is logged and its text is used anyway.
            while (!fL.isDone)
            {
                Thread().GetEnumerator().MoveNext();
            }
            if (fL.isDone)
            {
                if (fL.error != null)
                {
                    Debug.Log("vn.error " + fL.error);
                }
                fetchedFileText = fL.text;
            }

        }
        else
        {
            fetchedFileText = LangMapping.text;
        }




		        // The text must contain the header "enum TLanguageID {" followed by a carriage
		        // return, or there is no element 1; everything after it up to the first "\n};" is
		        // kept as the body.
		        string[] langmap_split = Regex.Split(fetchedFileText, "enum TLanguageID {\r");
        langmap_split = Regex.Split(langmap_split[1], "\n};");
		string remaining_langmap_split = langmap_split [0];

        string[] current_split = Regex.Split(remaining_langmap_split, "\n");



        for (int i=0;i< current_split.Length;i++) {
			if (current_split [i] != null && current_split [i] != string.Empty) {
				// A body line such as "Label = 12," maps id 12 to "Label". Splitting the right
				// side on runs of non-digits gives "", "12", "", and only the first piece that
				// parses as an int is used. Lines without '=' or with an empty side are skipped.
				string[] labelSplit = current_split [i].Split (new char[1]{ '=' });


                int labelvalue = -1;

                if (labelSplit [0] != null && labelSplit [0] != string.Empty) {
                        labelSplit [0] = labelSplit [0].Trim ();
                       
							if (labelSplit.Length > 1 && labelSplit [1] != null && labelSplit [1] != string.Empty) {

                            bool foundValue = false;
							string [] splitString = Regex.Split (labelSplit [1],"\\D+");


								foreach (string q in splitString) {

							    if (int.TryParse(q, out labelvalue) && !foundValue)
							  {
							    iToSLangKeys[labelvalue] = labelSplit[0];
                                foundValue=true;
                            }

							}
						
					}

				}
			}
		}
    }

    /// <summary>
    /// Picks the asset whose name equals the code, the last one if several match. If the list is
    /// not empty but nothing matches, the text stays empty and no line exists for any id. Without a
    /// list, "&lt;code&gt;.txt" is read from StreamingAssets.
    /// </summary>
    void MakeLangStringsFromFile(string langFileCode)
    {
        string fetchedLangFile = string.Empty;

        if(languageTexts != null && languageTexts.Count>0){
            foreach(TextAsset t in languageTexts){
                if(t.name==langFileCode){
                    fetchedLangFile = t.text;
                }
            }
        }else{
            string langFileLocation =
                "file:///" +
                 Application.dataPath +
                  "/StreamingAssets/Languages/Software Language Packet/languages/" +
                   langFileCode + ".txt";

            WWW fL = new WWW(langFileLocation);
            while (!fL.isDone)
            {
                Thread().GetEnumerator().MoveNext();
            }
            if (fL.isDone)
            {
                if (fL.error != null)
                {
                    Debug.Log("vn.error " + fL.error);
                }
                fetchedLangFile = fL.text;
            }
        }

        // Square brackets are removed anywhere in the text, not only around lines.
        fetchedLangFile = fetchedLangFile.Replace("[", string.Empty);
        fetchedLangFile = fetchedLangFile.Replace("]", string.Empty);

        // RemoveEmptyEntries drops blank lines and treats CRLF as a single break, so line indexes
        // count only non-empty lines. Escaped "\n" sequences become real breaks only after this
        // split, so they stay inside a single entry.
        string[] langLines = fetchedLangFile.Split(new char[2] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < langLines.Length; i++)
        {
            langLines[i] = langLines[i].Replace(@"\n", "\n");
        }

        finalLangDict.Clear();
        MatchKeysMakeNewDict(langLines);
    }

    /// <summary>
    /// The line index is the id. With 0 mapped to "LM_A", 1 to "LM_B" and the lines "Yes" and "No",
    /// the result is LM_A="Yes" and LM_B="No". Ids at or beyond the line count are logged and left
    /// out. Only after the dictionary is filled are the enableOnReady objects shown and all texts
    /// refreshed.
    /// </summary>
    void MatchKeysMakeNewDict(string[] lines)
    {

        List<string> templines= new List<string>();
        templines.AddRange(lines);

        // When the mapping defines LM_LanguageID_Label_SymbolBlank, an empty entry is inserted at
        // position 1670, moving each later line to the next id. List.Insert needs at least 1670
        // lines at that point.
        if (iToSLangKeys.ContainsValue("LM_LanguageID_Label_SymbolBlank"))
        {
            templines.Insert(1670, string.Empty);
        }

        lines = templines.ToArray();

        foreach (int r in iToSLangKeys.Keys)
        {
            if (r < lines.Length)
            {
                finalLangDict[iToSLangKeys[r]] = lines[r];
            } else {
                Debug.Log("Missed translation value " + iToSLangKeys[r] + " for line " + r);
            }
        }


        if (enableOnReady != null)
        {
            foreach(GameObject go in enableOnReady){
                go.SetActive(true);
            }
        }
        FindButtonRefs();
        FillText();
    } 

#endregion

    /// <summary>
    /// Maps a curve's display name to its label id and translates it; "Pes" uses the Paux label.
    /// Names not listed leave the id empty and go through the same lookup. Each call also refreshes
    /// the Inspector slice.
    /// </summary>
    public string GetCurveNameTranslation(string curveDisplayName)
    {
        string ID = string.Empty;
        switch (curveDisplayName)
        {
            case "Paw":
                ID = "LM_LanguageID_Label_CurveCaptionPressure";
                break;
            case "Flow":
                ID = "LM_LanguageID_Label_CurveCaptionFlow";
                break;
            case "Volume":
                ID = "LM_LanguageID_Label_CurveCaptionVolume";
                break;
            case "PCO2":
                ID = "LM_LanguageID_Label_CurveCaptionPCO2";
                break;
            case "FCO2":
                ID = "LM_LanguageID_Label_CurveCaptionFCO2";
                break;
            case "Pes":
                ID = "LM_LanguageID_Label_Paux";
                break;
            case "Ptranspulm":
                ID = "LM_LanguageID_Label_Ptranspulm";
                break;

            default:
                break;
        }
        PopulateTempLists();
        
        return GetTranslatedText(ID);
    }

    /// <summary>
    /// Same scheme for mode names; "I-ASV" and "INTELLiVENT - ASV" share one label.
    /// </summary>
    public string GetModeNameTranslation(string modeName)
    {
        string ID = string.Empty;
        switch (modeName)
        {
            case "APVcmv":
                ID = "LM_LanguageID_Label_ModeAPVCMV";
                break;
            case "APVsimv":
                ID = "LM_LanguageID_Label_ModeAPVSIMV";
                break;
            case "(S)CMV":
                ID = "LM_LanguageID_Label_ModeSCMV";
                break;
            case "SIMV":
                ID = "LM_LanguageID_Label_ModeSIMV";
                break;
            case "PCV+":
                ID = "LM_LanguageID_Label_ModePCV";
                break;
            case "PSIMV+":
                ID = "LM_LanguageID_Label_ModeFSIMPV";
                break;
            case "SPONT":
                ID = "LM_LanguageID_Label_ModePSVSpont";
                break;
            case "DuoPAP":
                ID = "LM_LanguageID_Label_ModeDuoPAP";
                break;
            case "APRV":
                ID = "LM_LanguageID_Label_ModeAPRV";
                break;
            case "ASV":
                ID = "LM_LanguageID_Label_ModeASV";
                break;
            case "NIV":
                ID = "LM_LanguageID_Label_ModeNIV";
                break;
            case "NIV-ST":
                ID = "LM_LanguageID_Label_ModeNIVST";
                break;
            case "HiFlowO2":
                ID = "LM_LanguageID_Label_ModeHighFlowO2";
                break;
            case "I-ASV":
            case "INTELLiVENT - ASV":
                ID = "LM_LanguageID_Label_INTELLiVENT_ASV";
                break;
            default:
                break;
        }
        return GetTranslatedText(ID);
    }
}
