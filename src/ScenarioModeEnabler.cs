using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RENROTRO.Interfaces;

// part of the scenario mode hotkey
// uses the user manager to check if the current user is expert, then activates || deactivates a reference button

public class ScenarioModeEnabler : MonoBehaviour 
{
	[SerializeField] private Button btn_myButton;
	[SerializeField] private float f_cooldown;
	private float f_cooldownTimer;
	[SerializeField] private List<KeyCode> list_secretKeys = new List<KeyCode>();
	
	void Start()
	{
		if (!btn_myButton)
			btn_myButton = GetComponent<Button>();

		// An empty list would match at once, because zero keys down equals a count of zero.
		if (list_secretKeys.Count < 1) // safety guard just in case it is empty in the editor
		{
			list_secretKeys.Add(KeyCode.LeftControl);
			list_secretKeys.Add(KeyCode.LeftShift);
			list_secretKeys.Add(KeyCode.H);
		}
	}
	
	void Update()
	{
		int keysAreDown = 0;
		foreach (KeyCode thisKey in list_secretKeys)
		{
			if (Input.GetKey(thisKey))
				++keysAreDown;
		}
		// All keys must be held, the cooldown must be over, and the current user must be Expert.
		if (keysAreDown.Equals(list_secretKeys.Count)
			&& f_cooldownTimer <= 0.0f
			&& MANAGER_UserManagement.Instance
			&& MANAGER_UserManagement.Instance.CurrentUser != null
			&& MANAGER_UserManagement.Instance.CurrentUser.AccessLevel.Equals(Object_User.UserAccessLevel.Expert))
		{
			ActivateScenarioButton();
		}
	}
	private void ActivateScenarioButton()
	{
		// coroutine so we don't lag heavily (timer)
		f_cooldownTimer += f_cooldown;
		StartCoroutine(TimerCoroutine());

		// set button active and clickable
		btn_myButton.gameObject.SetActive(!btn_myButton.gameObject.activeInHierarchy);
		btn_myButton.interactable = !btn_myButton.interactable;
	}

	IEnumerator TimerCoroutine()
	{
		while (f_cooldownTimer > 0.0f)
		{
			// Unscaled, so a paused timescale does not freeze the cooldown.
			f_cooldownTimer -= Time.unscaledDeltaTime;

			yield return null; // yield this routine and come back to it next frame		 
		}

		yield return null;
	}



}
