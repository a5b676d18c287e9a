/*
 * Fades the info box canvas group in to full opacity over 0.35 seconds on hover, and back out to
 * zero over 0.15 seconds when the hover ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginInfoButton : MonoBehaviour
{
	[SerializeField] private CanvasGroup cgr_infoBox = null;
	[SerializeField] private Text txt_infoContent = null;

	[SerializeField] private string str_translationID = string.Empty;

	public void OnHover()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_infoBox, 0.35f, 1f, true, true, true);
	}

	public void OnHoverStop()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_infoBox, 0.15f, 0f, false, false, true);
	}
}
