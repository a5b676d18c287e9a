/*
 * Loads language strings from StreamingAssets and writes them into the texts registered on every
 * ButtonRefHolder in the scene, and also reads and logs a config file and the scenario files.
 * Start launches three coroutines that run side by side; only the language one has an inner order,
 * because the index-to-key map from LanguageMapping.txt must be complete before the lines of the
 * language file can be matched to keys. MatchKeysMakeNewDict then fills finalLangDict and calls
 * FillText, which looks up each text's id in it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using TMPro;
using System;
using System.IO;

public class DebugStringForFiles : MonoBehaviour {

    /// <summary>
    /// Maps a line index in the language file to its key name; filled by MakeIntToLangKeysDict.
    /// </summary>
    Dictionary<int, string> iToSLangKeys = new Dictionary<int, string>();
    public List<TranslateRefHolder> _AllTranslationRefs= new List<TranslateRefHolder>();


    public Dictionary<string, string> finalLangDict = new Dictionary<string, string>();
    



    #region Config File Management

    const string configFileName = ("id_list.csv");
    const string scenarioFolderName = ("scenarios");
    #endregion
    // Scenario File Management
    #region Scenario Files
    private ButtonRefHolder[] _AllButtonRefs; 
    

    /// <summary>
    /// URL form of the scenarios folder, used for the config request; loadScenarios lists files
    /// through a plain path because DirectoryInfo needs a file system path, not a URL.
    /// </summary>
    string basepath
    {
        get
        {
            string val = "file:///" + Application.dataPath + "/StreamingAssets";
            return System.IO.Path.Combine(val, scenarioFolderName);
        }
    }
    List<string> m_scenarioNames = new List<string> { };

    public void FindButtonRefs()
    {
        _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];
    }

    #endregion

    // Use this for initialization
    void Start () {
        StartCoroutine(_initModel());
        StartCoroutine(loadScenarios());
     


        StartCoroutine(LoadLanguage("enGB"));

    }

    private IEnumerator LoadLanguage(string langFileCode)
    {
        yield return StartCoroutine(MakeIntToLangKeysDict());
        yield return StartCoroutine(MakeLangStringsFromFile(langFileCode));
    }

   IEnumerable Thread()
    {
        yield return null;
        yield return new System.TimeSpan(2000);
    }

    /// <summary>
    /// Texts whose id has no entry keep their current content; each found string goes to T when it
    /// is set and to altT otherwise.
    /// </summary>
    public void FillText() {
        _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];

        // loop through ButtonRef holders
        foreach (ButtonRefHolder button in _AllButtonRefs)
        {
            // parse through textLines in buttonRefHolder
            foreach(IdText t in button.idTexts)
            {
                // if texctLine has id that exists in finalLangDictionary
                if (finalLangDict.ContainsKey(t.id))
                {
                    if (t.T) {
                        t.T.text = finalLangDict[t.id];
                    }
                    else {
                        t.altT.text = finalLangDict[t.id];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each line of the enum block is read as name = number. Example: "LM_Foo = 12," splits at '='
    /// into "LM_Foo" and " 12,"; splitting the right side at non-digits leaves "12" as the first
    /// parseable piece, so index 12 maps to LM_Foo. Lines without a number after '=' are skipped,
    /// and a later line with the same number replaces the earlier name.
    /// </summary>
    IEnumerator MakeIntToLangKeysDict()
    {
        var path = "file:///" + Application.dataPath + "/StreamingAssets/Languages/Software Language Packet/LanguageMapping.txt";
        WWW LangKeySheet = new WWW(path);
        string contents = string.Empty;
        yield return LangKeySheet;
        if (LangKeySheet.isDone)
        {
            contents = LangKeySheet.text;
        }
        // The file must contain this opening marker and the closing "\n};", since only the text
        // between them is read.
        string[] matchIndexToKeys = Regex.Split(contents, @"enum TLanguageID {\r");
        matchIndexToKeys = Regex.Split(matchIndexToKeys[1], "\n};");

        string sLogicalList = matchIndexToKeys[0];
        string[] sLineArray = Regex.Split(sLogicalList, "\n");
        for (int i = 0; i < sLineArray.Length; i++)
        {
            {
                if (sLineArray[i] != null && sLineArray[i] != string.Empty) {
                    string[] SplitName = sLineArray[i].Split('=');
                    int num = -1;
                    if (SplitName[0] != null && SplitName[0] != string.Empty) {
                        SplitName[0] = SplitName[0].Trim();
                        if (SplitName.Length > 1 && SplitName[1] != null && SplitName[1] != string.Empty) {
                            bool hasThisValue = false;
                            string[] alsoNumsInString = Regex.Split(SplitName[1], @"\D+");
                            foreach (string s in alsoNumsInString) {
                                
                                if (Int32.TryParse(s, out num) && !hasThisValue) {
                                    iToSLangKeys[num] = SplitName[0];
                                    hasThisValue = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        List<string> vals = new List<string>();
        vals.AddRange(iToSLangKeys.Values);
    }
    /// <summary>
    /// Reads from the file and will parse the file to make keys for the objects
    /// </summary>
    /// <param name="langFileCode">Code we use to find specific languages file for us to parse</param>
    /// <returns></returns>
    IEnumerator MakeLangStringsFromFile(string langFileCode) {
        // Built from the language code, so "enGB" reads languages/enGB.txt.
        var path = "file:///" + Application.dataPath + "/StreamingAssets/Languages/Software Language Packet/languages/" + langFileCode + ".txt";
        WWW LangCodeSheet = new WWW(path);
        Debug.Log(path);
        string contents = string.Empty;
        
        yield return LangCodeSheet;
        if (LangCodeSheet.isDone)
        {
            contents = LangCodeSheet.text;
        }
        // Every bracket is removed anywhere in the text, and the split drops empty lines, so line
        // indices count only non-empty lines.
        contents = contents.Replace("[", string.Empty);
        contents = contents.Replace("]", string.Empty);

        string[] lines = contents.Split(new[] { "\r\n", "\r", "\n", }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            // Turns the two-character escape backslash-n into a real line break inside each
            // string.
            lines[i] = lines[i].Replace(@"\n", "\n");
        }

        MatchKeysMakeNewDict(lines);        
    }

    void MatchKeysMakeNewDict(string[] lines) {
        List<string> linesYes = new List<string>();
        linesYes.AddRange(lines);
        // When the blank-symbol key is mapped, a single space is inserted at this fixed position,
        // moving every later line one index up so it lines up with the map.
        if(iToSLangKeys.ContainsValue("LM_LanguageID_Label_SymbolBlank"))
           linesYes.Insert(1436, " ");

        lines = linesYes.ToArray();

        // Mapped indices past the end of the file are skipped, so their keys get no entry and
        // FillText leaves those texts unchanged.
        foreach (int i in iToSLangKeys.Keys) {
            if (i < lines.Length) {
                finalLangDict[iToSLangKeys[i]] = lines[i];
            }
        }

        Debug.Log("Lang file dict length "+iToSLangKeys.Keys.Count + " Final lang dict count " +finalLangDict.Keys.Count);
        FindButtonRefs();
        FillText();
    }

    #region ConfigParsing
    IEnumerator _initModel()
    {
        string systemPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        WWW config = new WWW(System.IO.Path.Combine(basepath, configFileName));
        string contents = string.Empty;
        yield return config;
        if (config.isDone)
            contents = config.text;

        Debug.Log(contents);
    }
    #endregion

    #region scenario file loader
    /// <summary>
    /// Lists the folder through the file system, sorts the names, keeps those ending in .SCE in any
    /// letter case, then requests each as a file URL one after another, so scenList keeps the
    /// sorted order.
    /// </summary>
    IEnumerator loadScenarios()
    {
        string treeroot = Application.dataPath + "/StreamingAssets";

        var path = Path.Combine(treeroot, scenarioFolderName);

       
        Debug.Log("Directory.GetFiles(path: " + path);
        var info = new DirectoryInfo(path);
        FileInfo[] fileInfo = info.GetFiles();

        if (fileInfo == null)
        {
            Debug.Log("DirectoryInfo info didn't not work.");
        }

        var fileNames = Directory.GetFiles(path);

        if (fileNames == null)
        {
            Debug.Log("Directory.GetFiles didn't not work.");
        }
        
        {
            foreach (var fileName in fileNames)
            {
                Debug.Log("file names for directory " + fileName);
            }
        }
        

        Array.Sort(fileNames);

        List<string> scenarioFileNames = new List<string>();

        // create a sorted list
        for (int i = 0; i < fileNames.Length; i++)
        {
            if (fileNames[i].ToUpper().EndsWith(".SCE"))
            {
                string webPath = "file:///" + fileNames[i];
                Debug.Log("N file names " + webPath);
                scenarioFileNames.Add(webPath);
            }
        }

        int ret = 0;

        List<string> scenList = new List<string>();
        
        
        {
            for (int i = 0; i < scenarioFileNames.Count; i++)
            {
                WWW request = new WWW(scenarioFileNames[i]);
                yield return request;
                if (request.isDone)
                {
                    scenList.Add(request.text);
                }
            }

            foreach (string s in scenList) {
                Debug.Log(s);
            
            }

            ret += 1;
            yield return ret;
        }
    }
    #endregion
}
