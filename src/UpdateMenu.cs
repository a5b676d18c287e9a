/*
 * Checks at start, and again on request, whether the server publishes a version different from the
 * local one. The check fetches a versioning file with a basic-authorization header, reads an
 * identifier from it, downloads the document that identifier names, and parses a version number
 * and a download link. If that version differs from the local one, it either opens the update
 * dialog, whose buttons open the link or snooze it, or only shows a small update-available marker.
 * Which one depends on a remind-later time kept in PlayerPrefs for seven days and on whether the
 * check was forced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpdateMenu : MonoBehaviour {
    [SerializeField]
    GameObject go_menu;
    [SerializeField]
    GameObject go_updateAvailable;
    [SerializeField]
    GameObject go_loading;
    [SerializeField]
    Text txt_content;
    [SerializeField]
    Button btn_update;
    [SerializeField]
    Button btn_remindLater;
    /// <summary>
    /// Seconds allowed for the first request before the check gives up.
    /// </summary>
    [SerializeField]
    float f_timeOutOnCheck;

    /// <summary>
    /// Found with FindObjectOfType in Start; it supplies the local version string that is compared
    /// against the server's.
    /// </summary>
    VersionNumber ref_versionNumber;
    /// <summary>
    /// Set from the server document; DisplayUpdateMenu and its button handlers read it.
    /// </summary>
    VersioningClass ref_versioning;

    /// <summary>
    /// Shared with GetUUIDFromFileAt so that both requests carry the same authorization header.
    /// </summary>
    Dictionary<string, string> headers = new Dictionary<string, string>();

    /// <summary>
    /// PlayerPrefs key whose value is the epoch time, as a string, of the last remind-later press.
    /// </summary>
    string str_remindLaterKey = "RemindLater";

    // Use this for initialization
    void Start () {
        ref_versionNumber = FindObjectOfType<VersionNumber>();
        StartCoroutine(CompareVersionNumbersCoroutine());
    }

    /// <summary>
    /// Forced checks show the loading indicator and open the dialog even inside the snooze week;
    /// the coroutine hides the indicator when it ends.
    /// </summary>
    public void ForceUpdateCheck() {
        go_loading.SetActive(true);
        StartCoroutine(CompareVersionNumbersCoroutine(forceUpdate : true));
    }

    public IEnumerator CompareVersionNumbersCoroutine(bool forceUpdate = false) {
        string currentVersionNumber = ref_versionNumber.CurSimNumber;
        string serverVersionNumber = string.Empty;
        
        string authorization = MANAGER_UserManagement.Instance.authenticateBasic("<USERNAME>", "<PASSWORD>");
        // Cleared first because Dictionary.Add throws on an existing key, and every check reuses
        // the same dictionary.
        headers.Clear();
        headers.Add("AUTHORIZATION", authorization);
        // The machine name taken from the product name selects which versioning file is requested.
        string machineName = Application.productName.Contains("C6") ? "C6" : "C3";
        string path = "https://www.simvendor.example/.rest/nodes/v1/dam/Static/sim/" + machineName + "/versioning-file.json";
        string uuid = string.Empty;
        WWW www = new WWW(path, null, headers);
        float timer = 0f;
        // Polls every 0.1 s of real time; timer counts polls rather than elapsed time, so with
        // f_timeOutOnCheck at 5 the loop stops once timer passes 5, after about 51 polls.
        while (!www.isDone && (timer <= f_timeOutOnCheck)) {
            timer += 0.1f;
            Debug.Log("fetching version file... ");
            yield return new WaitForSecondsRealtime(0.1f);
        }
        yield return null;
        // On time-out nothing else changes; only the loading indicator is hidden below.
        if(timer > f_timeOutOnCheck) {
            Debug.LogWarning("Fetching Version Number: TIME OUT");
        } else {
            // versioning file fetched from server
            if (www.bytesDownloaded > 0) {
                if (string.IsNullOrEmpty(www.error)) {
                    // on success, request UUID
                    yield return StartCoroutine(GetUUIDFromFileAt(value => { if (!string.IsNullOrEmpty(value)) { uuid = value; } }, path));
                } else {
                    Debug.LogWarning("ERROR while getting Versioning file!");
                }
            } else {
                Debug.LogWarning("Versioning file could not be found!");
            }        
            string urlWithUUID = "https://www.simvendor.example/dam/jcr:" + uuid;
            WWW request = new WWW(urlWithUUID);
            // Waits for this second request with no time limit.
            while (!request.isDone) {
                yield return null;
            }
            if (request.bytesDownloaded > 0) {
                string result = request.text.Replace("@", string.Empty);
                SimpleJSON.JSONNode versioningJson = SimpleJSON.JSON.Parse(result);
                // The string indexers on the parsed JSON give the two fields kept for the dialog.
                ref_versioning = new VersioningClass(versioningJson["version-number"], versioningJson["download-link"]);
                serverVersionNumber = ref_versioning.versionNumber;

                // Check when the remind later button was pressed last
                // if it is less than 7 days dont display anything
                // else if it is older than 7 days display message again and save it again

                Debug.LogError(serverVersionNumber + " /// " + currentVersionNumber);
                // With no saved reminder time, the menu is shown whenever the versions differ.
                if (PlayerPrefs.HasKey(str_remindLaterKey)) {
                    // No saved time, or a week passed, means differing versions open the dialog;
                    // inside the week they only show the marker unless the check is forced; equal
                    // versions hide the marker in every case.
                    string savedEpoch = PlayerPrefs.GetString(str_remindLaterKey);
                    // The saved string must parse as an int, as written by RemindMeLater;
                    // span.Days counts whole days, so 6 days 23 hours still falls inside the week.
                    DateTime savedTime = Utils.GetDateFromEpochInt(int.Parse(savedEpoch));
                    DateTime currentTime = DateTime.Now;
                    TimeSpan span = currentTime - savedTime;
                    Debug.Log(span);
                    if (span.Days >= 7) { // at least one week since outOfDate msg was shown
                        if (!serverVersionNumber.Equals(currentVersionNumber)) { // Display Message
                            DisplayUpdateMenu();
                        } else { // do nothing
                            go_updateAvailable.SetActive(false);
                        }
                    } else { // dont display message again till a week has passed
                        if (!serverVersionNumber.Equals(currentVersionNumber)) { // Display Message
                            if (forceUpdate) {
                                DisplayUpdateMenu();
                            } else {
                                go_updateAvailable.SetActive(true);
                            }
                        } else { // do nothing
                            go_updateAvailable.SetActive(false);
                        }
                    }
                } else if (!serverVersionNumber.Equals(currentVersionNumber)) { // Display Message
                    DisplayUpdateMenu();
                } else { // do nothing
                    go_updateAvailable.SetActive(false);
                }
            } else {
                Debug.LogError("versioning file not found on server!");
            }
        }     
        // Reached on every path, time-out included, so the loading indicator is hidden after each
        // check.
        go_loading.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Waits for the request with no time limit, then passes the identifier field of the parsed
    /// response to the callback, or an empty string when the response text is empty.
    /// </summary>
    public IEnumerator GetUUIDFromFileAt(System.Action<string> returnUUID, string url) {
        WWW request = new WWW(url, null, headers);
        while (!request.isDone) {
            yield return null;
        }
        string result = request.text.Replace("@", string.Empty);
        if (string.IsNullOrEmpty(result)) {
            Debug.LogError("UUID NOT FOUND");
            returnUUID.Invoke(string.Empty);            
        } else {
            SimpleJSON.JSONNode versioningJson = SimpleJSON.JSON.Parse(result);
            string uuid = versioningJson["identifier"];
            returnUUID.Invoke(uuid);
        }
        yield return null;
    }
    void DisplayUpdateMenu() {
        go_menu.SetActive(true);
        // The translated message has its tags replaced by the local and server version strings, in
        // that order.
        txt_content.text = Utils.ReplaceTagsWith(GUITranslationTable.Instance.GetTextByID("startup_outofdate_h"), new string[] { ref_versionNumber.CurSimNumber, ref_versioning.versionNumber });

        // Runtime listeners are removed before adding, so repeated displays don't stack handlers
        // that would open the link several times.
        btn_update.onClick.RemoveAllListeners();
        btn_update.onClick.AddListener(() => {
            go_menu.SetActive(false);
            Application.OpenURL(ref_versioning.downloadLink);
        });

        btn_remindLater.onClick.RemoveAllListeners();
        btn_remindLater.onClick.AddListener(() => {
            go_menu.SetActive(false);
            RemindMeLater();
        });
    }

    /// <summary>
    /// Saving the current time starts the seven-day window in which later unforced checks show only
    /// the marker.
    /// </summary>
    void RemindMeLater() {
        PlayerPrefs.SetString(str_remindLaterKey, Utils.GetEpochAsString());
        go_updateAvailable.SetActive(true);
    }

    public class VersioningClass {
        public string versionNumber = string.Empty;
        public string downloadLink = string.Empty;
        public VersioningClass(string versionNumber, string downloadLink) {
            this.versionNumber = versionNumber;
            this.downloadLink = downloadLink;
        }
    }
}
