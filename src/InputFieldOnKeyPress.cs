using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class InputFieldOnKeyPress : MonoBehaviour
{
	[SerializeField] private UnityEvent ToExecute = null;
	[SerializeField] private KeyCode key_toPress = KeyCode.Space;

	private void Update()
	{
        if (Input.GetKeyDown(key_toPress))
        {
            // GET CURRENT GAMEOBJECT SELECTION
            if (EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.Equals(this.gameObject))
            {
                ToExecute.Invoke();
            }
        }
	}

	public void SelectNext()
	{
		// IF CURRENT SELECTED IS INPUTFIELD, GO TO NEXT SELECTION
		Selectable thisSelectible = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();

		// IF NAVIGATION IS SET TO EXPLICIT
		if (thisSelectible.navigation.mode.Equals(Navigation.Mode.Explicit))
		{
			// Throws if no selectable lies below, even with explicit navigation set.
			EventSystem.current.SetSelectedGameObject(thisSelectible.FindSelectableOnDown().gameObject);
		}
	}
}
