/*
 * Keeps the startup preferences in PlayerPrefs. Awake fills any missing unit and language codes
 * with defaults and shows the stored high-graphics choice in a dropdown, while the public setters
 * overwrite single keys. ConfirmCodesForNextScene repeats the default fill and then loads the
 * scene at build index 2.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SetStartupCodes : MonoBehaviour
{
    [SerializeField]
    private Dropdown dd_allowHighQuality;

    void Awake()
    {
        ConfirmCodes();

        if (PlayerPrefs.HasKey("AllowHighGraphics"))
        {
            // The stored int is used directly as the dropdown index; index 0 corresponds to the
            // "No" caption.
            dd_allowHighQuality.value = PlayerPrefs.GetInt("AllowHighGraphics");
        }
        else
        {
            dd_allowHighQuality.value = 0;
        }

        // The caption is set directly from the stored value, which reads as 0 when the key is
        // missing, giving "No".
        dd_allowHighQuality.captionText.text = PlayerPrefs.GetInt("AllowHighGraphics").Equals(0) ? "No" : "Yes";
        Debug.Log("AllowHighGraphics: " + PlayerPrefs.GetInt("AllowHighGraphics"));
    }

    public void SetAllowGraphics(int value)
    {
        Debug.Log("SET TO: " + value);
        // PerformanceSetter reads this same key in its Start, so the new choice takes effect there
        // on the next start.
        PlayerPrefs.SetInt("AllowHighGraphics", value);
    }

    public void SetDefaults()
    {
        // Unlike ConfirmCodes, these overwrite existing values; the language code is left
        // untouched.
        PlayerPrefs.SetString("cmCode", "cm");
        PlayerPrefs.SetString("TICode", "TI");
        PlayerPrefs.SetString("pressure", "cmH2O");
        PlayerPrefs.SetString("CO2", "mmHg");
    }

    public void SetDefaultLang()
    {
        Debug.Log("Setting Default Lang Code enGB.");
        PlayerPrefs.SetString("langCode", "enGB");
    }

    void ConfirmCodes()
    {
        // Only missing keys are written, so earlier choices survive each call.
        if (!PlayerPrefs.HasKey("langCode")) { Debug.Log("Setting lang back to DEFAULT!"); PlayerPrefs.SetString("langCode", "enGB"); }
        if (!PlayerPrefs.HasKey("cmCode")) { PlayerPrefs.SetString("cmCode", "cm"); Debug.Log("Setting cmCode!"); }
        if (!PlayerPrefs.HasKey("TICode")) { PlayerPrefs.SetString("TICode", "TI"); Debug.Log("Setting TICode!"); }
        if (!PlayerPrefs.HasKey("pressure")) { PlayerPrefs.SetString("pressure", "cmH2O"); Debug.Log("Setting pressure!"); }
        if (!PlayerPrefs.HasKey("CO2")) { PlayerPrefs.SetString("CO2", "mmHg"); Debug.Log("Setting CO2!"); }
    }

    public void SetLanguageCodeWithText(Text langText)
    {
        SetLang(langText.text);
    }

    public void SetLang(string langCode)
    {
        PlayerPrefs.SetString("langCode", langCode);
        Debug.Log("Set Lang " + PlayerPrefs.GetString("langCode"));
    }

    public void SetBreathTimingString(string TI)
    {
        PlayerPrefs.SetString("TICode", TI);
        Debug.Log("Setting Breath Timing to: " + TI);
    }

    public void SetHeightCode(string heightCode)
    {
        PlayerPrefs.SetString("cmCode", heightCode);
    }

    public void SetPressureCode(string pressureCode)
    {
        PlayerPrefs.SetString("pressure", pressureCode);
    }

    public void SetCO2Code(string CO2Code)
    {
        PlayerPrefs.SetString("CO2", CO2Code);
    }

    public void ConfirmCodesForNextScene()
    {
        ConfirmCodes();

        Debug.Log("3-LOADING SCENE 2");
        SceneManager.LoadScene(2);
    }
}
