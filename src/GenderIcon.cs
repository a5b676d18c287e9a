/*
 * Highlights this icon when the selected gender index equals the icon's own index, either by tint
 * and scale or by a sprite swap. Start subscribes to the shared gender change event and syncs at
 * once from the current gender, and OnDestroy unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenderIcon : MonoBehaviour
{
	[SerializeField] private int i_myGender = 0;
	[SerializeField] private Image img_Icon = null;
	[SerializeField]
	private Sprite spr_off = null;
	[SerializeField]
	private Sprite spr_on = null;
	[SerializeField] private bool b_SwitchColorAndSize = false;

	[SerializeField]
	private Color col_default = Color.white;
	[SerializeField]
	private Color col_selected = Color.white;

	[SerializeField] private Vector3 v3_origSize = Vector3.zero;
	[SerializeField] private Vector3 v3_scaledUp = Vector3.zero;

	/// <summary>
	/// Lets OnDestroy unsubscribe only after Start has subscribed.
	/// </summary>
	private bool b_hasSubscribed = false;

	private void Start()
	{
		// SUBSCRIBE TO RECEIVE ACTION ON BUTTON CLICKED
		if (b_hasSubscribed == false)
		{
			GetSetGender.OnGenderChange += UpdateGender;
			b_hasSubscribed = true;
			UpdateGender(GetSetGender.i_curGender);
		}
	}

	private void UpdateGender(int gender)
	{
		SwitchStatus(i_myGender.Equals(gender));
	}

	private void OnDestroy()
	{
		// UNSUBSCRIBE
		if (b_hasSubscribed)
		{
			GetSetGender.OnGenderChange -= UpdateGender;
		}
	}

	public void SwitchStatus(bool on)
	{
		// With the flag set, only the color and scale change; otherwise only the sprite changes.
		if (b_SwitchColorAndSize)
		{
			if (on)
			{
				img_Icon.color = col_selected;
				transform.localScale = v3_scaledUp;
			}
			else
			{
				img_Icon.color = col_default;
				transform.localScale = v3_origSize;
				
			}
		}
		else
		{
			img_Icon.sprite = (on) ? spr_on : spr_off;
		}
	}
}
