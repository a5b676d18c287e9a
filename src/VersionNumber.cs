/*
 * Shows a version number read from version.json in the streaming assets folder. The file holds two
 * major.minor.patch triples, and b_isSimNumber chooses which one is shown. Only the sim triple,
 * prefixed with "Version", is also kept for CurSimNumber. WriteVersionNumber replaces an existing
 * file with fixed numbers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Text;

public class VersionNumber : MonoBehaviour
{
    [SerializeField]
    private bool b_isSimNumber;

    [SerializeField]
    private Text txt_versionNumber;

    /// <summary>
    /// Serializable lets JsonUtility map the six fields to and from JSON keys of the same names.
    /// </summary>
    [Serializable]
    public class VersionNumberClass
    {
        public int major_sim;
        public int minor_sim;
        public int patch_sim;

        public int major_machine;
        public int minor_machine;
        public int patch_machine;

        public VersionNumberClass() { }

        public VersionNumberClass(int major_sim, int minor_sim, int patch_sim, int major_machine, int minor_machine, int patch_machine)
        {
            this.major_sim = major_sim;
            this.minor_sim = minor_sim;
            this.patch_sim = patch_sim;

            this.major_machine = major_machine;
            this.minor_machine = minor_machine;
            this.patch_machine = patch_machine;
        }
    }

    private string str_curSimNumber = string.Empty;
    public string CurSimNumber { get { return str_curSimNumber; } }

    private void Start()
    {
        ReadVersionNumber();
    }

    public void WriteVersionNumber()
    {
        VersionNumberClass vNC = new VersionNumberClass(0, 9, 0, 1, 1, 1);

        string path = Path.Combine(Application.streamingAssetsPath, "version.json");

        // An absent file is not created; the write happens only when the file already exists.
        if (File.Exists(path))
        {
            string s_VNC = JsonUtility.ToJson(vNC);
            File.WriteAllText(path, s_VNC, Encoding.UTF8);
        }
    }

    public void ReadVersionNumber()
    {
        VersionNumberClass vNC = new VersionNumberClass(0, 0, 0, 0, 0, 0);

        string path = Path.Combine(Application.streamingAssetsPath, "version.json");

        // Without the file, the text is left unchanged and CurSimNumber stays empty.
        if (File.Exists(path))
        {
            string s_VNC = File.ReadAllText(path, Encoding.UTF8);

            vNC = JsonUtility.FromJson<VersionNumberClass>(s_VNC);
            if (b_isSimNumber)
            {
                txt_versionNumber.text = "Version " + vNC.major_sim + "." + vNC.minor_sim + "." + vNC.patch_sim;
                str_curSimNumber = vNC.major_sim.ToString() + "." + vNC.minor_sim.ToString() + "." + vNC.patch_sim.ToString();
            }
            else
            {
                // The machine triple is shown without the "Version" prefix and is not stored.
                txt_versionNumber.text = vNC.major_machine + "." + vNC.minor_machine + "." + vNC.patch_machine;
            }
        }
    }
}
