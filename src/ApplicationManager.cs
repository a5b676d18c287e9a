/*
 * Acts as the scene's central manager: a singleton found in the scene or created on demand,
 * translation lookup built from line-indexed text assets, switching of four monitoring panels, and
 * the trial-version flow. Start decides whether the trial UI survives. In trial mode, a real-time
 * loop refreshes the corner text until a successful login or registration clears b_isTrialVersion.
 * Time-scale changes go through EventSystemExtension.ChangeTimeScale, which Awake subscribes to,
 * so an expired trial pauses the game and a login resumes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ApplicationManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only by the Instance getter and not by Awake, so appIsActive reads false until
    /// Instance has been accessed once.
    /// </summary>
    private static ApplicationManager _appManagerInstance;
    public bool isC6;

    public bool b_debug;

    /// <summary>
    /// Script work with the text (LangScript)
    /// </summary>
    public LangScript SceneLangScript;

    /// <summary>
    /// Script to switch between two Modi
    /// </summary>
    public ModeManager mainModeManager;

    public TextAsset keys;

    /// <summary>
    /// Contain Key and English text
    /// </summary>
    public TextAsset enDefault;

    /// <summary>
    /// select a Languages
    /// </summary>
    public string Lang = "en";

    /// <summary>
    /// Switched on or off together by DisplayDebugConsole, starting from b_debug in Awake.
    /// </summary>
    public List<GameObject> list_debugObjects = new List<GameObject>();

    [SerializeField] private GameObject go_trialCanvas;
    [SerializeField] private GameObject go_loginLoading;
    [SerializeField] private Text txt_trialVersion;

    [SerializeField] private GameObject go_monitoringWindow;
    [SerializeField] private GameObject go_monitoringWindow1;
    [SerializeField] private GameObject go_monitoringWindow2;
    [SerializeField] private GameObject go_monitoringWindow3;
    [SerializeField] private GameObject go_monitoringWindow4;

    [SerializeField] private CanvasGroup cgr_trialExpiredMenu;
    [SerializeField] private CanvasGroup cgr_miniLoginMenu;


    [SerializeField] private Button btn_redirectionToValnolor;
    [SerializeField] private Button btn_login;
    [SerializeField] private InputField if_credentials;
    [SerializeField] private InputField if_password;

    /// <summary>
    /// Handle to the login coroutine in flight, kept so a repeated click can stop it.
    /// </summary>
    Coroutine cor_LoginCoroutine;

    /// <summary>
    /// Contain a String which is the key and a Int which is its line index
    /// </summary>
    private Dictionary<string, int> stringKeysToIntKeyDict = new Dictionary<string, int>();

    /// <summary>
    /// Contain a Int which is the line index and a string which is the key
    /// </summary>
    private Dictionary<int, string> intKeyToKeysDict = new Dictionary<int, string>();

    /// <summary>
    /// Contain a int which is the key and a string which is the english text
    /// </summary>
    private Dictionary<int, string> englishDefaultDict = new Dictionary<int, string>();

    /// <summary>
    /// Contain two Dictionaries on is with a string as a key and a Dictionary as a data and the others Dictionarie is with a int as a key and a string as a data.
    /// </summary>
    private Dictionary<string, Dictionary<int, string>> languages = new Dictionary<string, Dictionary<int, string>>();

    /// <summary>
    /// The final key counts only while every key in this list is held down.
    /// </summary>
    [SerializeField] private List<KeyCode> list_debugModeKeys = new List<KeyCode>();
    [SerializeField] private KeyCode key_finalKey = KeyCode.D;

    [SerializeField] public List<TextAsset> LanguagesNonMachine;

    public static bool appIsActive
    {
        get { return _appManagerInstance != null; }
    }

    public static ApplicationManager Instance
    {
        get
        {
            if (_appManagerInstance == null)
            {
                //Search for existing instance.
                _appManagerInstance = (ApplicationManager)FindObjectOfType(typeof(ApplicationManager));

                //Create new instance if one doesn't already exist.
                if (_appManagerInstance == null)
                {
                    // The created object survives scene loads. Its added component has none of the
                    // inspector references, and its Awake leaves the translation dictionaries
                    // empty because keys is null.
                    GameObject singleton = new GameObject("_appManager");
                    DontDestroyOnLoad(singleton);
                    _appManagerInstance = singleton.AddComponent<ApplicationManager>();
                }
            }
            return _appManagerInstance;
        }
    }

    void Awake()
    {
        if (GoogleAnalyticsV4.instance)
        {
            GoogleAnalyticsV4.instance.LogScreen(isC6 ? "C6 Ventilator" : "C3 Ventilator");
        }
        EventSystemExtension.ChangeTimeScale.AddListener(ExecuteTimeScaleChange);

        SceneLangScript = FindObjectOfType<LangScript>();

        // The language code comes from the langCode preference; the default "enGB" maps to English
        // below.
        Lang = PlayerPrefs.GetString("langCode", "enGB");
        // If any of the three assets is missing, the dictionaries stay empty, and every lookup
        // logs an error and returns the key itself.
        if (keys != null && enDefault != null && LanguagesNonMachine != null)
        {
            intKeyToKeysDict = fillIntDictWithTextAsset(keys);

            foreach (int i in intKeyToKeysDict.Keys)
            {
                // Builds the reverse map from key text to line index; if the same key text appears
                // twice, the later line index wins.
                stringKeysToIntKeyDict[intKeyToKeysDict[i]] = i;
            }

            englishDefaultDict = fillIntDictWithTextAsset(enDefault);
            
            // "en" and "enGB" share the same dictionary instance.
            languages["en"] = englishDefaultDict;
            languages["enGB"] = englishDefaultDict;

            for (int i = 0; i < LanguagesNonMachine.Count; ++i)
            {
                // Each translation is registered under its asset name with ".txt" removed; a name
                // matching an existing code replaces that entry.
                string langString = LanguagesNonMachine[i].name.Replace(".txt", string.Empty);
                languages[langString] = fillIntDictWithTextAsset(LanguagesNonMachine[i]);
            }
        }

        DisplayDebugConsole(b_debug);
    }

    public void DisplayDebugConsole(bool display)
    {
        foreach (GameObject o in list_debugObjects)
        {
            o.SetActive(display);
        }
    }

    /// <summary>
    /// Display or hide the Window
    /// </summary>
    /// <param name="display">Bool to Display</param>
    /// <param name="window">Int to display which Window (1-4) inside the MonitoringWindow</param>
    public void DisplayMonitoringWindow(bool display, int window)
    {
        if (display)
        {
            go_monitoringWindow.SetActive(true);
            go_monitoringWindow1.SetActive(false);
            go_monitoringWindow2.SetActive(false);
            go_monitoringWindow3.SetActive(false);
            go_monitoringWindow4.SetActive(false);
            // Any number outside 1 to 4 leaves all four panels hidden inside a visible container.
            switch (window)
            {
                case 1:
                    go_monitoringWindow1.SetActive(true);
                    break;
                case 2:
                    go_monitoringWindow2.SetActive(true);
                    break;
                case 3:
                    go_monitoringWindow3.SetActive(true);
                    break;
                case 4:
                    go_monitoringWindow4.SetActive(true);
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Panel 1 is left active while the container itself is hidden.
            go_monitoringWindow1.SetActive(true);
            go_monitoringWindow.SetActive(false);
        }
    }

    void Start()
    {
        // The trial canvas is destroyed unless user management exists and reports a trial version.
        if (MANAGER_UserManagement.Instance != null)
        {
            if (MANAGER_UserManagement.Instance.b_isTrialVersion)
            {
                txt_trialVersion.gameObject.SetActive(true);
                StartCoroutine(UpdateTrialTextCoroutine());
                MANAGER_UserManagement.Instance.StartTrialCount();
            }
            else
            {
                Destroy(go_trialCanvas);
            }
        }
        else
        {
            Destroy(go_trialCanvas);
        }
    }

    /// <summary>
    /// Refreshes once per real second. WaitForSecondsRealtime ignores Time.timeScale, so the text
    /// keeps updating while an expired trial has paused the game at 0. The loop ends once
    /// b_isTrialVersion is false.
    /// </summary>
    IEnumerator UpdateTrialTextCoroutine()
    {
        if (MANAGER_UserManagement.Instance)
        {
            while (MANAGER_UserManagement.Instance.b_isTrialVersion)
            {
                var trialData = MANAGER_UserManagement.Instance.GetTrialPeriod();
                if (trialData != null)
                {
                    // The trial value from the trial data replaces the tags in the translated
                    // corner message.
                    txt_trialVersion.text = Utils.ReplaceTagsWith(GUITranslationTable.Instance.GetTextByID("startup_trialcornermessage_h"), (string)trialData["trial"]);
                }
                else
                {
                    Debug.LogError("Couldn't update trial version text");
                }

                yield return new WaitForSecondsRealtime(1.0f);
            }
            yield return null;
        }
        yield return null;
    }

    public void TrialHasExpired()
    {
        // Shows the trial-expired menu and pauses the game by broadcasting a time scale of 0 to
        // every listener.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_trialExpiredMenu, 0.35f, 1.0f, true,true,true);
        EventSystemExtension.TriggerChangeTimeScale(0);
    }

    public void OnRedirectionToValnolor()
    {
        // Brings up the small login menu in place of the expired menu before handing off to user
        // management.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_miniLoginMenu, 0.55f, 1.0f, true, true, true);
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_trialExpiredMenu, 0.15f, 0.0f, false, false, true);
        MANAGER_UserManagement.Instance.OnValnolorWebsiteOpen();
    }

    public void OnReadManual()
    {
        // Opens the manual page in the system browser.
        Application.OpenURL("https://www.simulator-vendor.example/Landingpages/Simulation-manual");
    }

    public void OnQuit()
    {
        Application.Quit();
    }

    public void OnLogin()
    {
        btn_login.interactable = false;
        go_loginLoading.SetActive(true);

        // Both fields are read before the coroutine starts, so the login uses the text present at
        // click time.
        string cred = if_credentials.text;
        string pass = if_password.text;

        // Stopping the earlier coroutine keeps at most one login in flight.
        if (cor_LoginCoroutine != null)
        {
            StopCoroutine(cor_LoginCoroutine);
        }

        cor_LoginCoroutine = StartCoroutine(MANAGER_UserManagement.Instance.OnLoginCoroutine((value) =>
        {
            // The result's Key marks success. A failure re-enables the button and clears both
            // input fields.
            if (value.Key)
            {
                // "Returning" rebuilds the user from stored credentials; any other value is parsed
                // as a JSON user record.
                if (value.Value.Equals("Returning"))
                {
                    MANAGER_UserManagement.Instance.CurrentUser = new Object_User();
                    var data = MANAGER_UserManagement.Instance.GetCredentials();
                    if (data != null)
                    {
                        MANAGER_UserManagement.Instance.CurrentUser.Name = data["Name"];
                        MANAGER_UserManagement.Instance.CurrentUser.FirstName = data["FirstName"];
                        MANAGER_UserManagement.Instance.CurrentUser.LastName = data["LastName"];
                        MANAGER_UserManagement.Instance.CurrentUser.UserName = data["UserName"];
                        MANAGER_UserManagement.Instance.CurrentUser.Gender = data["Gender"];
                        MANAGER_UserManagement.Instance.CurrentUser.Title = data["Title"];
                        MANAGER_UserManagement.Instance.CurrentUser.Country = data["Country"];
                        MANAGER_UserManagement.Instance.CurrentUser.State = data["State"];
                        MANAGER_UserManagement.Instance.CurrentUser.City = data["City"];
                        MANAGER_UserManagement.Instance.CurrentUser.ZipCode = data["ZipCode"];
                        MANAGER_UserManagement.Instance.CurrentUser.Language = data["Language"];
                        MANAGER_UserManagement.Instance.CurrentUser.Company = data["Company"];
                        MANAGER_UserManagement.Instance.CurrentUser.Department = data["Department"];
                        MANAGER_UserManagement.Instance.CurrentUser.Position = data["Position"];
                        MANAGER_UserManagement.Instance.CurrentUser.Email = data["Email"];
                        MANAGER_UserManagement.Instance.CurrentUser.Profession = data["Profession"];
                        MANAGER_UserManagement.Instance.CurrentUser.Address = data["Address"];
                        MANAGER_UserManagement.Instance.CurrentUser.Phone = data["Phone"];
                        MANAGER_UserManagement.Instance.CurrentUser.Mobile = data["Mobile"];

                        // Groups are stored joined by "||", so "a||b||" becomes the list a, b.
                        string[] groups = ((string)data["Groups"]).Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                        MANAGER_UserManagement.Instance.CurrentUser.Groups = new List<string>(groups);
                    }
                }
                else
                {
                    var data = JSON.Parse(value.Value);
                    MANAGER_UserManagement.Instance.CurrentUser = new Object_User(data);
                }

                // The trial flag is cleared only once the login succeeded, which also ends the trial
                // text loop on its next pass.
                MANAGER_UserManagement.Instance.b_isTrialVersion = false;
                // Hides both trial menus and resumes the game at time scale 1.
                Utils.FadeTargetCanvasGroup_SmootherStep(cgr_trialExpiredMenu, 0.35f, 0.0f, false, false, true);
                Utils.FadeTargetCanvasGroup_SmootherStep(cgr_miniLoginMenu, 0.35f, 0.0f, false, false, true);
                EventSystemExtension.TriggerChangeTimeScale(1);
                btn_login.interactable = true;
                go_loginLoading.SetActive(false);
                // Group setup depends on whether the active scene's name equals the literal tested
                // here.
                MANAGER_UserManagement.Instance.CurrentUser.InitializeUserGroups(SceneManager.GetActiveScene().name.Equals("C6"));
                txt_trialVersion.gameObject.SetActive(false);
            }
            else
            {
                btn_login.interactable = true;
                go_loginLoading.SetActive(false);
                if_credentials.text = string.Empty;
                if_password.text = string.Empty;
            }
        }, cred, pass));

    }

    public void OnRegistrationSuccessful()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_miniLoginMenu, 0.15f, 0.0f, false, false, false);

        txt_trialVersion.gameObject.SetActive(false);
        // Clearing the flag also ends UpdateTrialTextCoroutine on its next pass; the canvas is
        // destroyed two seconds later.
        MANAGER_UserManagement.Instance.b_isTrialVersion = false;
        EventSystemExtension.TriggerChangeTimeScale(1);
        Destroy(go_trialCanvas, 2);
    }

    void Update()
    {
        int keysPressed = 0;
        foreach (KeyCode key in list_debugModeKeys)
        {
            if (Input.GetKey(key))
            {
                keysPressed++;
            }
        }

        // With an empty key list, keysPressed and Count are both 0, so the final key alone
        // satisfies this test.
        if (keysPressed.Equals(list_debugModeKeys.Count) && Input.GetKeyDown(key_finalKey))
        {
        }
    }

    /// <summary>
    /// Keys are zero-based line numbers. Empty lines are skipped but still counted, so the same
    /// line number refers to the same text across the key, English and language files.
    /// </summary>
    private Dictionary<int, string> fillIntDictWithTextAsset(TextAsset langTxt)
    {
        Dictionary<int, string> lang = new Dictionary<int, string>();

        string[] lines = Regex.Split(langTxt.text, "\n");
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] != null && lines[i] != string.Empty)
            {
                // Example: text "a\n\nb" yields 0 → "a" and 2 → "b".
                lang.Add(i, lines[i]);
            }
        }

        return lang;
    }

    /// <summary>
    /// Tries the selected language first and falls back to English when the line is missing or
    /// empty. It returns an empty string if neither has it, and returns the key itself if the key
    /// is unknown.
    /// </summary>
    public string ReturnTranslationWithKey(string key)
    {
        if (stringKeysToIntKeyDict.ContainsKey(key))
        {
            int index = stringKeysToIntKeyDict[key];

            string text = string.Empty;
            if (languages.ContainsKey(Lang) && languages[Lang].ContainsKey(index))
            {
                text = languages[Lang][index];
            }
            if (text == string.Empty && englishDefaultDict.ContainsKey(index))
            {
                text = englishDefaultDict[index];
            }

            return text;
        }
        Debug.LogError("Language key not present");
        return key;
    }

    //Accessing Google analytics
    private void OnApplicationQuit()
    {
        if (GoogleAnalyticsV4.instance)
        {
            // Sends a quit event to analytics only when its instance exists.
            GoogleAnalyticsV4.instance.LogEvent("Application", "Quit", " ", 0);
        }
    }

    public void EditTimeScale(float newTimeScale)
    {
        // Routing through the event lets every subscriber, including ExecuteTimeScaleChange, react
        // to the change.
        EventSystemExtension.TriggerChangeTimeScale(newTimeScale);
    }

    void ExecuteTimeScaleChange(float newTimeScale)
    {
        Time.timeScale = newTimeScale;
    }
}
