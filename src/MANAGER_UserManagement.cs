using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Keeps the local user state across scenes: the current user, the stored credentials (key.json), the
/// trial flag and trial clock, and the basic-auth header for the vendor's servers. Sign-in and the trial
/// allowance are asked of the vendor's services; the trial ends in ApplicationManager.TrialHasExpired.
/// </summary>
public class MANAGER_UserManagement : MonoBehaviour
{
    public static MANAGER_UserManagement Instance { get; private set; }

    /// <summary>
    /// True until a login or registration succeeds.
    /// </summary>
    public bool b_isTrialVersion = true;

    [SerializeField]
    private string str_registrationUrl = "https://www.simulator-vendor.example/Landingpages/Simulation-registration";

    /// <summary>
    /// Trial time left in real seconds, as granted by the licence server when the count starts.
    /// </summary>
    private double d_trialSecondsLeft = 0;
    private Coroutine cor_trialCount;

    /// <summary>
    /// Never null while the manager exists: a guest until a login succeeds.
    /// </summary>
    public Object_User CurrentUser { get; set; }

    private static string CredentialsPath
    {
        get { return Path.Combine(Application.persistentDataPath, "key.json"); }
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        CurrentUser = new Object_User();
        CurrentUser.SetAsTrial();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Asks the licence server for the trial time left and counts it down on real time; when it is used
    /// up, the application's expired menu is shown.
    /// </summary>
    public void StartTrialCount()
    {
        if (cor_trialCount != null)
        {
            StopCoroutine(cor_trialCount);
        }
        cor_trialCount = StartCoroutine(TrialCountCoroutine());
    }

    private IEnumerator TrialCountCoroutine()
    {
        yield return StartCoroutine(VendorServices.RequestTrialSeconds((granted) => { d_trialSecondsLeft = granted; }));
        while (b_isTrialVersion && d_trialSecondsLeft > 0)
        {
            yield return null;
            d_trialSecondsLeft -= Time.unscaledDeltaTime;
        }
        if (b_isTrialVersion)
        {
            d_trialSecondsLeft = 0;
            ApplicationManager.Instance.TrialHasExpired();
        }
        cor_trialCount = null;
    }

    /// <summary>
    /// The trial time left as {"trial": "h:mm:ss"}.
    /// </summary>
    public JSONNode GetTrialPeriod()
    {
        JSONObject node = new JSONObject();
        node["trial"] = TimeSpan.FromSeconds(Math.Ceiling(d_trialSecondsLeft)).ToString(@"h\:mm\:ss");
        return node;
    }

    public void OnValnolorWebsiteOpen()
    {
        Application.OpenURL(str_registrationUrl);
    }

    /// <summary>
    /// Signs in through the vendor's service and reports (success, user JSON or "Returning") or
    /// (false, reason). After a success the user is stored in key.json when "remember me" is ticked.
    /// </summary>
    public IEnumerator OnLoginCoroutine(Action<KeyValuePair<bool, string>> onResult, string credentials, string password)
    {
        KeyValuePair<bool, string> result = new KeyValuePair<bool, string>(false, string.Empty);
        yield return StartCoroutine(VendorServices.SignIn(credentials, password, (value) => { result = value; }));

        onResult(result);
        if (result.Key && RememberMe.IsRememberMeActive())
        {
            StoreCredentials(CurrentUser);
        }
    }

    private void StoreCredentials(Object_User user)
    {
        JSONObject node = new JSONObject();
        foreach (Object_Property property in user.Properties)
        {
            // Stored under the names ApplicationManager reads back, e.g. "firstName" as "FirstName".
            string key = property.Name.Equals("academicTitle") ? "Title" : property.Name.Equals("username") ? "UserName" : char.ToUpperInvariant(property.Name[0]) + property.Name.Substring(1);
            node[key] = property.Value;
        }
        node["Groups"] = string.Join("||", user.Groups.ToArray());
        File.WriteAllText(CredentialsPath, node.ToString(), Encoding.UTF8);
    }

    /// <summary>
    /// The stored user of key.json, or null when there is none.
    /// </summary>
    public JSONNode GetCredentials()
    {
        if (!File.Exists(CredentialsPath))
        {
            return null;
        }
        return JSON.Parse(File.ReadAllText(CredentialsPath, Encoding.UTF8));
    }

    /// <summary>
    /// The value of an AUTHORIZATION header for HTTP basic authentication.
    /// </summary>
    public string authenticateBasic(string user, string password)
    {
        return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
    }
}
