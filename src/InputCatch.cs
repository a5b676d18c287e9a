using UnityEngine;
using UnityEngine.EventSystems;
using RENROTRO.Interfaces;
using TMPro;

/// <summary>Handles value changes of parameter controls by scrolling and clicking</summary>
public class InputCatch : MonoBehaviour, IScrollHandler, IPointerClickHandler
{
	/// <summary>
	/// Scrolling changes the value only while this is true.
	/// </summary>
	private bool _changeVal;
	public bool ChangeValid
	{
		get { return _changeVal; }
		set { _changeVal = value; }
	}

	/// <summary>
	/// The partner limit control; max and min each clamp against the other's current value.
	/// </summary>
	public InputCatch _myOppositeInputCatch;
	private ButtonRefHolder _myBR;

	//paramete logic of the scene
	private ParameterLogic _sceneParamLog;

	//from ui value changer


	private string valueTemp;

	private bool bIsFloat;

	private float fCurrentVal;
	private float fOriginalVal;

	//value range values
	private float fMin = -2000000;
	/// <summary>
	/// Wide defaults used when no range text parses.
	/// </summary>
	private float fMax = 20000000;
	private float fMaxPosPercent = 100;
	private float fMinDegree = 118;
	/// <summary>
	/// Turns the value range into a dial angle from 118 down to -118 degrees.
	/// </summary>
	private float fMaxDegree = -118;

	//additional stuff for min and max
	public RectTransform _myGreyBar;

	public ParamValType _myType;

	// we need to take the value with mouse wheel changing too
	private ParamControlButton _myParamButton;

	//check if we need to send the value to the backend
	bool valueChanged;

	/// <summary>
	/// Never assigned, so it stays 0; values at or below the range minimum give the full 118
	/// degrees.
	/// </summary>
	private float fMaxNegPercent;


	public enum ParamValType
	{
		Current,
		Max,
		Min
	}

	/// <summary>
	/// Finds the parameter button on this object or a parent, then reads value and range from the
	/// holder's texts. A text that doesn't parse leaves bIsFloat false and blocks all changes.
	/// </summary>
	void Awake()
	{
		_myParamButton = this.gameObject.GetComponent<ParamControlButton>();

		if (_myParamButton == null)
		{
            ParamControlButton[] myParents = this.gameObject.GetComponentsInParent<ParamControlButton>();

			if (myParents.Length > 0)
			{
				_myParamButton = myParents[0];
			}
		}

		// scene logic
		_sceneParamLog = VentilatorLogic.Instance.myPM;

		if (_myBR == null)
		{
			//get value range
			_myBR = this.gameObject.GetComponent<ButtonRefHolder>();

#region ---- value range ----
			// value range is optional, because we might want only the normal values
			if (_myBR != null)
			{
				if (_myBR.Value != null)
				{
					float parsedVal;
					bIsFloat = float.TryParse(_myBR.Value.text, out parsedVal);

					if (bIsFloat)
					{
						fCurrentVal = parsedVal;
						fOriginalVal = fCurrentVal;
					}

				}
				else
				{
					float parsedVal;
					bIsFloat = float.TryParse(_myBR.altValue.text, out parsedVal);

					if (bIsFloat)
					{
						fCurrentVal = parsedVal;
						fOriginalVal = fCurrentVal;
					}

				}

				if (_myBR.minValue != null)
				{
					float parsedMin;
					if (float.TryParse(_myBR.minValue.text, out parsedMin))
					{
						fMin = parsedMin;
					}
				}
				else
				{
					float parsedMin;
					if (float.TryParse(_myBR.altMinValue.text, out parsedMin))
					{
						fMin = parsedMin;
					}
				}

				if (_myBR.maxValue != null)
				{
					float parsedMax;
					if (float.TryParse(_myBR.maxValue.text, out parsedMax))
					{
						fMax = parsedMax;
					}
				}
				else
				{
					float parsedMax;
					if (float.TryParse(_myBR.altMaxValue.text, out parsedMax))
					{
						fMax = parsedMax;
					}
				}

				if (_myBR.tri != null)
				{
					MoveTri(fCurrentVal);
				}
			}
			else
			{
				// Limit controls sit under the holder; the object name containing "top" or
				// "bottom" decides whether this is the max or min. Each allows 50 beyond its
				// start, e.g. a max of 30 can go up to 80.
				ButtonRefHolder[] myParents = this.gameObject.GetComponentsInParent<ButtonRefHolder>();
				if (myParents.Length > 0)
				{
					//this assumes the name is top/bottom to establish which range is being used
					// this WILL BREAK if the prefab is changed
					_myBR = myParents[0];
				}

				if (_myBR != null)
				{
					if (this.gameObject.name.ToLower().Contains("top"))
					{
						string fromString = (_myBR.maxValue ? _myBR.maxValue.text : _myBR.altMaxValue.text);
						float val;
						if (float.TryParse(fromString, out val))
						{
							fCurrentVal = val;
							bIsFloat = true;
							_myType = ParamValType.Max;
							fMax = fCurrentVal + 50;
						}
					}
					else if (this.gameObject.name.ToLower().Contains("bottom"))
					{

						string fromString = (_myBR.minValue ? _myBR.minValue.text : _myBR.altMinValue.text);
						float val;
						if (float.TryParse(fromString, out val))
						{
							fCurrentVal = val;
							bIsFloat = true;
							_myType = ParamValType.Min;
							fMin = fCurrentVal - 50;
						}
					}
				}
			}
#endregion
		}
	}


	/// <summary>
	/// Writes to Value only, and needs _myBR to be set.
	/// </summary>
	public void SetToOriginalValue()
	{
		fCurrentVal = fOriginalVal;
		_myBR.Value.text = fCurrentVal.ToString();
	}


	// for param control button, we need to take the value change upon click
	public void OnPointerClick(PointerEventData eventData)
	{

		// Sends the value only on click after a change, so scrolling alone never reaches the
		// backend.
		if (valueChanged && _sceneParamLog != null)
		{
			_sceneParamLog.CatchValueChange(_myBR.unity_ID, fCurrentVal);
			valueChanged = false;
		}
	}


	public void OnScroll(PointerEventData eventData)
	{
		if (_changeVal)
		{
			// Normalized, so each scroll step moves the value by exactly 1, up or down.
			ChangeValues(eventData.scrollDelta.normalized.y);
		}
	}



	/// <summary>
	/// Clamps to the range; for a limit pair, max can't go below the partner min, and min can't go
	/// above the partner max.
	/// </summary>
	public void ChangeValues(float valDelta)
	{
		if (_myBR != null && bIsFloat)
		{
			fCurrentVal += valDelta;

			if (valDelta != 0)
			{
				valueChanged = true;
			}

			//use other value as new min/max if there is another value
			//check for the current logic of minimum value 

			// if val changer is max
			if (_myType == ParamValType.Max && _myOppositeInputCatch != null)
			{
				fMin = _myOppositeInputCatch.fCurrentVal;
			}

			if (fCurrentVal <= fMin)
			{
				fCurrentVal = fMin;
			}

			// if the valuechanger is min
			if (_myType == ParamValType.Min && _myOppositeInputCatch != null)
			{
				fMax = _myOppositeInputCatch.fCurrentVal;
			}

			if (fCurrentVal >= fMax)
			{
				fCurrentVal = fMax;
			}

			// original triangle stuff
			if (_myBR.tri != null)
			{
				MoveTri(fCurrentVal);
			}

			if (_myParamButton != null)
			{
				// The button is told on every step, the backend only on click.
				_myParamButton.TakeValueFromControl(fCurrentVal, this.gameObject.name);
			}



			//handle all the setting 
			//normal param value
			if (_myType == ParamValType.Current)
			{
				if (_myBR.Value)
				{
					_myBR.Value.text = fCurrentVal.ToString();
				}
				else
				{
					_myBR.altValue.text = fCurrentVal.ToString();
				}


			}
			else if (_myType == ParamValType.Max)
			{
				if (_myBR.maxValue)
				{
					_myBR.maxValue.text = fCurrentVal.ToString();
				}
				else
				{
					_myBR.altMaxValue.text = fCurrentVal.ToString();
				}

				MoveMaxBar(fCurrentVal);

			}
			else if (_myType == ParamValType.Min)
			{
				if (_myBR.minValue)
				{
					_myBR.minValue.text = fCurrentVal.ToString();
				}
				else
				{
					_myBR.altMinValue.text = fCurrentVal.ToString();
				}

				MoveMinBar(fCurrentVal);

			}

		}
	}


	//Move bar top part
	void MoveMaxBar(float currentMax)
	{
		//calculate maximum value of min -> max
		float maxOffset = fMax - _myOppositeInputCatch.fMin;

		//percentage of max
		float percentMove = ((fMax - currentMax) / maxOffset) * 100;

		float currentBarY = percentMove;

		if (_myGreyBar != null)
		{
			//move size by y value
			_myGreyBar.sizeDelta = new Vector2(_myGreyBar.sizeDelta.x, currentBarY);
		}

	}


	/// <summary>
	/// Bar height grows from the min control's own floor; with fMin 0, partner fMax 80 and current
	/// 20, the bar is 25.
	/// </summary>
	void MoveMinBar(float currentMin)
	{
		//calculate difference from the 'actual' minimum possible to opopsite Max value
		float minOffset = _myOppositeInputCatch.fMax - fMin;

		//percentage of how much it has changed
		float percentMove = ((currentMin - fMin) / minOffset) * 100;

		float currentBarY = percentMove;

		if (_myGreyBar != null)
		{
			_myGreyBar.sizeDelta = new Vector2(_myGreyBar.sizeDelta.x, currentBarY);
		}
	}


	//rotate the triangle
	void MoveTri(float currentVal)
	{
		float degreeStepper = CalcTriCurrentVal(currentVal);

		Debug.LogError("Input catch was used. Do not depricate! This is to test if it is still used in dynamic objects.");

		_myBR.tri.transform.rotation = Quaternion.Euler(new Vector3(0, 0, degreeStepper));
	}

	//calculate the degree stepper for triangle rotation
	float CalcTriCurrentVal(float currentVal)
	{
		// Maps the percentage to an angle, 2.36 degrees per percent from the 50% center. At 75%,
		// (75-50) times -2.36 gives -59 degrees.
		float maxOffset = fMax - fMin;

		Debug.LogError("Input catch was used. Do not depricate! This is to test if it is still used in dynamic objects.");

		float percentMove = ((currentVal - fMin) / maxOffset) * 100;

		float degreeStepper = 0;

		if (percentMove <= fMaxNegPercent)
		{
			degreeStepper = fMinDegree;
		}
		else if (percentMove >= fMaxPosPercent)
		{
			degreeStepper = fMaxDegree;
		}
		else if (Mathf.Approximately(percentMove, 50f))
		{
			degreeStepper = 0;
		}
		else if (percentMove > 50)
		{
			degreeStepper = (percentMove - 50) * -2.36f;
		}
		else
		{
			degreeStepper = Mathf.Abs(percentMove - 50) * 2.36f;
		}

		return degreeStepper;
	}

}
