// The start: does the Unity player's part for the project's scripts. It builds the objects the first scenes
// hold for the managers (with their serialized references set as the scene would), runs the player loop and
// prints once a second of the run what the main screen shows. Usage: Start [C6|C3] [mode] [seconds]
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static int Main(string[] args)
    {
        string model = args.Length > 0 ? args[0].ToUpperInvariant() : "C6";
        string mode = args.Length > 1 ? args[1] : "PCV+";
        float seconds = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 30f;
        if (model != "C6" && model != "C3")
        {
            Console.Error.WriteLine("usage: Start [C6|C3] [mode, e.g. \"(S)CMV\", PCV+, SPONT, ASV] [seconds]");
            return 2;
        }
        UnityPlayer.StreamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        UnityPlayer.RegisterScene("Startup", BuildStartup);
        UnityPlayer.RegisterScene(model, () => BuildMain(model == "C6"));
        SceneManager.LoadScene("Startup");
        // The splash lasts 3 s; then the first screen's choice of ventilator loads its scene.
        UnityPlayer.Run(3f);
        Make<GoToSceneWithName>("Menu", null).LoadScene(model);
        UnityPlayer.Frame();

        // The mode picked on the first screen, then the standby screen's start button.
        VentilatorLogic vent = VentilatorLogic.Instance;
        if (!VentBackend.UnityID.ModesHash.ContainsKey(mode))
        {
            Console.Error.WriteLine("unknown mode " + mode + "; modes: " + string.Join(", ", VentBackend.UnityID.MODE_NAMES));
            return 2;
        }
        vent.parameterLogic.SetActiveVentilationMode(mode);
        vent.SetModeRunning();
        for (int s = 1; s <= seconds; s++)
        {
            UnityPlayer.Run(1f);
            MonitorLogic m = vent.monitorLogic;
            Console.WriteLine("{0,4} s (model {1,6:0.0} s, speed {9})  {2,-8} {3,-8} Ppeak {4} PEEP {5} VTE {6} ExpMinVol {7} fTotal {8}{10}",
                s, Time.time, vent.RunModeActive, vent.activeModeName, Show(m, "MDL_O_PMAX"), Show(m, "PEEP"), Show(m, "VTE"),
                Show(m, "MDL_O_V_EXP_MIN"), Show(m, "MDL_O_F_TOTAL"), Time.timeScale, trialExpiredMenu.alpha > 0 ? "  [trial expired menu shown]" : "");
            if (UnityPlayer.QuitRequested) break;
        }
        return 0;
    }

    static CanvasGroup trialExpiredMenu;

    static string Show(MonitorLogic m, string id)
    {
        MonitoredParameter p = m.GetMonitoredParam(id);
        return p.GetCurrentValueString() + " " + p.Unit;
    }

    // Scene 0: the user manager (kept across scenes), the splash and the expiry check.
    static void BuildStartup()
    {
        Make<MANAGER_UserManagement>("UserManagement", null);
        CanvasGroup splash = Make<CanvasGroup>("Splash", null);
        ExpiryMenu expiry = Make<ExpiryMenu>("ExpiryMenu", e => Set(e, "txt_date", Make<Text>("Date", null)));
        Make<Startup>("Startup", st => { Set(st, "ref_expiryMenu", expiry); Set(st, "cgr_splashScreen", splash); });
    }

    // The ventilator's scene: the application manager with its trial and login menus, and the simulation.
    static void BuildMain(bool isC6)
    {
        Make<GUITranslationTable>("GUITranslationTable", null);
        Make<ApplicationManager>("_appManager", a =>
        {
            a.isC6 = isC6;
            a.keys = Resources.Load<TextAsset>("GUITranslation/keys");
            a.enDefault = Resources.Load<TextAsset>("GUITranslation/enDefault");
            a.LanguagesNonMachine = new System.Collections.Generic.List<TextAsset>();
            Set(a, "go_trialCanvas", new GameObject("TrialCanvas"));
            Set(a, "txt_trialVersion", Make<Text>("TrialText", null));
            Set(a, "cgr_trialExpiredMenu", trialExpiredMenu = Make<CanvasGroup>("TrialExpiredMenu", null));
            Set(a, "cgr_miniLoginMenu", Make<CanvasGroup>("MiniLoginMenu", null));
            Set(a, "go_loginLoading", new GameObject("LoginLoading"));
            Set(a, "btn_login", Make<Button>("Login", null));
            Set(a, "if_credentials", Make<InputField>("Credentials", null));
            Set(a, "if_password", Make<InputField>("Password", null));
        });
        Make<VentilatorLogic>("VentilatorLogic", null);
    }

    static T Make<T>(string name, Action<T> serialize) where T : Component => UnityPlayer.SceneObject(name, serialize);

    static void Set(object target, string field, object value) => UnityPlayer.SetField(target, field, value);
}
