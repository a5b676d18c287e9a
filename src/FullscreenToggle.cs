/*
 * Swaps between an enter-fullscreen and an exit-fullscreen button and flips the window mode when
 * either is clicked. Awake seeds a shared flag from the current screen state, FullScreenToggle
 * flips the flag and calls Setup, and Setup shows the matching button and wires its click back to
 * FullScreenToggle. Scene changes to build index 1 or 2 rerun Setup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FullscreenToggle : MonoBehaviour
{
	[SerializeField] private GameObject go_fullscreenEnter = null;
	[SerializeField] private GameObject go_fullscreenExit = null;

	/// <summary>
	/// Static, so the state survives scene loads and is shared by every instance.
	/// </summary>
	private static bool b_isFullscreen = false;

	private void Awake()
	{
		SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

		// SET FIRST TIME ISFULLSCREEN BOOL
		b_isFullscreen = Screen.fullScreen;
	}

	private void OnDestroy()
	{
		SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
	}

	public void FullScreenToggle()
	{
		if (b_isFullscreen)
		{
			Screen.fullScreen = false;
			b_isFullscreen = false;
		}
		else
		{
			// Entering fullscreen also forces a 1920x1200 resolution.
			Screen.SetResolution(1920, 1200, true);
			b_isFullscreen = true;
		}

		Setup();
	}

	private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
	{
		if (arg1.buildIndex.Equals(2) || arg1.buildIndex.Equals(1))
		{
			Setup();
		}
	}

	private void Setup()
	{
		// ASSIGN BUTTONS TO GAMEOBJECTS
		if (go_fullscreenEnter == false)
		{
			// References to buttons destroyed by a scene change compare as false, so the buttons
			// are looked up again by tag.
			go_fullscreenEnter = GameObject.FindGameObjectWithTag("Enter");
		}

		if (go_fullscreenExit == false)
		{
			go_fullscreenExit = GameObject.FindGameObjectWithTag("Exit");
		}

		// CHECK FULLSCREEN BOOL
		if (b_isFullscreen)
		{
			go_fullscreenEnter.SetActive(false);
			go_fullscreenExit.SetActive(true);

			Button btn_exitFullscreen = go_fullscreenExit.GetComponent<Button>();
			// Clearing listeners first keeps repeated Setup calls from stacking several toggles on
			// one click, which would flip the state more than once.
			btn_exitFullscreen.onClick.RemoveAllListeners();
			btn_exitFullscreen.onClick.AddListener(() =>
			{
				FullScreenToggle();
			});
		}
		else
		{
			go_fullscreenExit.SetActive(false);
			go_fullscreenEnter.SetActive(true);

			Button btn_enterFullscreen = go_fullscreenEnter.GetComponent<Button>();
			btn_enterFullscreen.onClick.RemoveAllListeners();
			btn_enterFullscreen.onClick.AddListener(() =>
			{
				FullScreenToggle();
			});
		}
	}
}
