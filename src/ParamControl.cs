using UnityEngine;
using UnityEngine.UI;
using RENROTRO.Interfaces;
using UnityEngine.EventSystems;


/// <summary>
/// This class handles click events on a button for adjusting parameters
/// </summary>
public class ParamControl : MonoBehaviour, IPointerClickHandler
{
	//button on top left bottom whatever
	private Button myButton;

	//panel master holding all stuff
	public ButtonRefHolder myBRef;

	//panel that needs to be adjusted for the mode toggles
	public Text myLabel;

	//alternative for odd ball thinks like labels
	public Text myAltLabel;

	//what type of text does this thing handle?
	public ParamControlledType _myParamControlType;


	/// <summary>
	/// Both calls to StartEdit and EndEdit go through this; without a ventilator in Start, clicks
	/// here do nothing.
	/// </summary>
	private DummyParamSingletonsModeManager _sceneDM;




	public enum ParamControlledType
	{
		Current,
		Max,
		Min
	}

	public void Start()
	{
		if (VentilatorLogic.Instance != null)
		{
			_sceneDM = VentilatorLogic.Instance.SingletonsModeManager;
			myButton = this.gameObject.GetComponent<Button>();
		}
	}


	public void BecameHotControl()
	{
		if (_sceneDM != null)
		{
			_sceneDM.StartEdit(myBRef, this, myBRef.bIsVirtual);
		}
	}


	/// <summary>
	/// The last argument is true only when this control is the hot one.
	/// </summary>
	public void EndHotControl()
	{
		if (GlobalVariables.hotParamControl == this)
		{
			if (_sceneDM != null)
			{
				_sceneDM.EndEdit(myBRef, this, myBRef.bIsVirtual, true);
			}
		}
		else
		{
			if (_sceneDM != null)
			{
				_sceneDM.EndEdit(myBRef, this, myBRef.bIsVirtual, false);
			}
		}

	}


	//click event
	public void OnPointerClick(PointerEventData eventData)
	{
		// A non-interactable button never becomes the clicked control; a missing Button still
		// counts, with an error logged.
		if (myButton != null)
		{
			if (myButton.interactable)
			{
				GlobalVariables.clickedParamControl = this;
			}
		}
		else
		{
			// when it is nul, it is probably the transverse layer
			Debug.LogError("Param Control clicked where Button was null ", this.gameObject);
			GlobalVariables.clickedParamControl = this;
		}
		

	}
	/// <summary>
	/// Clears the hot control so an edit is not left open on a hidden control.
	/// </summary>
	private void OnDisable()
	{
		if (GlobalVariables.hotParamControl == this)
		{
			GlobalVariables.hotParamControl = null;
			if (_sceneDM != null)
			{
				_sceneDM.EndEdit(myBRef, this, myBRef.bIsVirtual, false);
			}
		}
	}


	/// <summary>
	/// Uses myAltLabel when myLabel is not set.
	/// </summary>
	public void SetLabelText(string displayText)
	{
		if (myLabel)
		{
			myLabel.text = displayText;
		}
		else
		{
			myAltLabel.text = displayText;
		}
	}

	public bool CheckVirtualMode()
	{
		return myBRef.bIsVirtual;
	}

}
