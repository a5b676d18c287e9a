using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Method to handle the Checkbox UI for the 'Accept Policy' message on the welcome scene.
/// 
/// Methods for the flag PolicyAgreement (PlayerPrefs).
/// </summary>
public class PolicyAgreement : MonoBehaviour
{
    /// <summary>
    /// This PlayerPrefs key holds 1 for accepted and 0 for not accepted; IsPolicyConfirmed treats a
    /// missing key the same as 0.
    /// </summary>
    public static string str_keyName = "PolicyAgreement";
    private bool b_isPolicyConfirmed;

    /// <summary>
    /// Based on button --> change color to show it is marked/unmarked.
    /// </summary>
    private Button btn_checkBox;
    [SerializeField]
    private Image img_checkBox;
    [SerializeField]
    private Color col_selected = Color.white;

    [SerializeField]
    private Text txt_toPingPong;
    [SerializeField]
    private float f_maxValue;
    [SerializeField]
    private float f_minValue;
    [SerializeField]
    private float f_duration;

    [SerializeField]
    private Outline ref_outline;
    private Color col_outlineOG = Color.white;

    private void Awake()
    {
        // The original outline colour must be captured before Update starts overwriting it with
        // red.
        col_outlineOG = ref_outline.effectColor;

        if (!btn_checkBox)
        {
            btn_checkBox = GetComponent<Button>();
        }
        if (PlayerPrefs.HasKey(str_keyName))
        {
            // Applying the stored value through Checked also wires up the first click listener;
            // with no stored value, Checked(false) writes 0, so the key exists from then on.
            Checked(PlayerPrefs.GetInt(str_keyName).Equals(1) == true ? true : false);
        }
        else
        {
            Checked(false);
            Debug.Log("SET TO false BY DEFAULT");
        }
    }

    private void Update()
    {
        // The outline stays red every frame until the policy is accepted.
        if (!IsPolicyConfirmed())
        {
            ref_outline.effectColor = Color.red;
        }
        else
        {
            ref_outline.effectColor = col_outlineOG;
        }
    }

    /// <summary>
    /// Method to handle if checkbox is clicked.
    /// </summary>
    public void Checked(bool toggle)
    {
        // The choice is persisted immediately on every toggle, not just when the dialog is
        // confirmed.
        PlayerPrefs.SetInt(str_keyName, toggle == true ? 1 : 0);

        // Change the behavior of the next click:
        btn_checkBox.onClick.RemoveAllListeners();
        if (toggle)
        {
            btn_checkBox.onClick.AddListener(() => { Checked(false); }); // Change to push => unpush
            img_checkBox.CrossFadeColor(col_selected, .35f, true, true);
        }
        else
        {
            btn_checkBox.onClick.AddListener(() => { Checked(true); }); // Change to unpush => push
            img_checkBox.CrossFadeColor(Color.white, .35f, true, true);
        }
    }

    /// <summary>
    /// Method for the flag PolicyAgreement (PlayerPrefs).
    /// </summary>
    public bool IsPolicyConfirmed()
    {
        if (PlayerPrefs.HasKey(str_keyName))
        {
            return PlayerPrefs.GetInt(str_keyName).Equals(1) == true ? true : false;
        }
        return false;
    }

    public void OpenPolicy()
    {
        // The variant is taken from the product name: any name containing "C6" counts as C6,
        // anything else as C3.
        string isC6 = Application.productName.Contains("C6") == true ? "C6" : "C3";
        string url = "https://www.sim-vendor.example/.rest/nodes/v1/dam/Static/sim/" + isC6 + "/versioning-file.json";

        // The reachability result decides the target: 0 opens the online page, 1 or 2 the bundled
        // PDF, and any other value opens nothing.
        StartCoroutine(Utils.TestNetworkReachability((int value) =>
        {
            Debug.Log("value: " + value);
            switch (value)
            {
                case 0:
                    // Load Online Policy page:
                    Application.OpenURL("https://www.sim-vendor.example/Privacy-and-cookie-policy.html");
                    break;
                case 1:
                case 2:
                    // Load local Policy file:
                    Application.OpenURL(Application.streamingAssetsPath + "/Privacy and cookie policy.pdf");
                    break;
                default:
                    Debug.LogWarning("value not recognized: " + value);
                    break;
            }
        },
        url));
        Debug.Log("OPEN POLICY");
    }
}
