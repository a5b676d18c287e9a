/*
 * Rotates this object about Z to point at a percentage on a dial, from 118° at 0 % through 0° at
 * 50 % to -118° at 100 %. Start hides its Image unless ApplicationManager reports C6, where it
 * stretches the Y scale slightly.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriView : MonoBehaviour {

	float fMaxNegPercent = 0.0f;
	float fMaxPosPercent = 100.0f;
	float fMinDegree = 118.0f;
	float fMaxDegree = -118.0f;
	public TriView() {
	}

	public void Start(){
        if (!(ApplicationManager.Instance.isC6)) { // deactivate Tri View image for C5
            GetComponent<Image>().enabled = false;
        } else {
            // move Tris in C6 up against the bar
            this.transform.localScale = new Vector3(this.transform.localScale.x, this.transform.localScale.y + 0.025f, this.transform.localScale.z);
        }
	}

	public void MoveTriWithPercent(float percent){
		float percentVAl;
		percentVAl = TriValWithPercent (percent);
		this.gameObject.transform.localEulerAngles = new Vector3(0, 0, percentVAl);
	}


	/// <summary>
	/// Linear at 2.36° per percent on either side of 50, e.g. 75 % gives (75-50)*-2.36 = -59°;
	/// values at or past the ends are clamped.
	/// </summary>
	private float TriValWithPercent(float AdjustedPercentCurrentVal){
		float fValForTri = 0.0f;
		if (AdjustedPercentCurrentVal <= fMaxNegPercent) {
			fValForTri = fMinDegree;
		} else if (AdjustedPercentCurrentVal >= fMaxPosPercent) {
			fValForTri = fMaxDegree;
		} else if (Mathf.Approximately (AdjustedPercentCurrentVal, (50.0f))) {
			fValForTri = 0.0f;
		} else if (AdjustedPercentCurrentVal > 50.0f) {
			fValForTri = (AdjustedPercentCurrentVal - 50.0f) * -2.36f;
		} else {
			fValForTri = Mathf.Abs (AdjustedPercentCurrentVal - 50.0f) * 2.36f;
		}

		return fValForTri;
	}
}
