using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Method to handle the Checkbox UI for the 'Remember Me' message on the welcome scene.
/// </summary>
public class RememberMe : MonoBehaviour
{
    /// <summary>
    /// Based on button --> change color to show it is marked/unmarked.
    /// </summary>
    private Button btn_checkBox;
    [SerializeField]
    private Image img_checkBox;
    [SerializeField]
    private Color col_selected = Color.white;
    /// <summary>
    /// Static so the choice can be read through IsRememberMeActive without a reference to this
    /// component; it always reflects the most recent Checked call.
    /// </summary>
    private static bool isChecked = false;

    private void Awake()
    {
        if (!btn_checkBox)
        {
            btn_checkBox = GetComponent<Button>();
        }
        // The box starts checked only when stored credentials exist.
        JSONNode node = MANAGER_UserManagement.Instance.GetCredentials();
        if (node != null)
        {
            Checked(true);
        }
        else
        {
            Checked(false);
        }
    }

    /// <summary>
    /// Method to handle if checkbox is clicked.
    /// </summary>
    public void Checked(bool toggle)
    {
        btn_checkBox.onClick.RemoveAllListeners();
        JSONNode tempJsonNode = MANAGER_UserManagement.Instance.GetCredentials();

        // Both branches set the same listeners and colours; they differ only in that unchecking
        // while credentials exist deletes key.json.
        if (tempJsonNode == null)
        {
            // Change the behavior of the next click:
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
        else
        {
            // Change the behavior of the next click:
            if (toggle)
            {
                btn_checkBox.onClick.AddListener(() => { Checked(false); }); // Change to push => unpush
                img_checkBox.CrossFadeColor(col_selected, .35f, true, true);
            }
            else
            {
                btn_checkBox.onClick.AddListener(() => { Checked(true); }); // Change to unpush => push
                img_checkBox.CrossFadeColor(Color.white, .35f, true, true);
                // Delete key.json:
                string path = Path.Combine(Application.persistentDataPath, "key.json");
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
        isChecked = toggle;
    }

    public static bool IsRememberMeActive()
    {
        return isChecked;
    }
}
