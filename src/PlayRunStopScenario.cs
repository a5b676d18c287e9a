/*
 * Maps an integer from a UI control to the scenario player: 0 runs, 1 pauses, 2 stops, and any
 * other value does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayRunStopScenario : MonoBehaviour {

    public DummyScenarioImplementor myDummy;

    public void ChangeToPlaySwapOrRun(int index)
    {
        switch (index)
        {
            case 0:
                myDummy.PlayerRun();
                break;
            case 1:
                myDummy.PlayerPause();
                break;
            case 2:
                myDummy.PlayerStop();
                break;
            default:
                break;
        }

    }

}
