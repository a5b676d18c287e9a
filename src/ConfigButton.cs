using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// This is how you enter the config screen from any screen
/// </summary>
public class ConfigButton : MonoBehaviour {

	/// <summary>
	/// The ventilator singleton is destroyed before the config scene loads, at build index 1.
	/// </summary>
	public void LoadScene()
	{
		Destroy(VentilatorLogic.Instance);

		SceneManager.LoadScene(1);
	}
}
