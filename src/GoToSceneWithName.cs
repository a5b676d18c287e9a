/*
 * Loads the named scene through SceneManager, replacing the currently loaded scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToSceneWithName : MonoBehaviour
{

    public void LoadScene(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        SceneManager.LoadScene(sceneName);
    }
}
