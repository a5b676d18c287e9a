/*
 * Debug camera control: right-drag or WASD pans the camera's local position, Space eases it back
 * to the start, and each frame position and parent rotation glide toward their targets.
 */
using UnityEngine;

public class Debug_MoveCamera : MonoBehaviour {
	Vector3 startPos;
	Vector3 startRot;
	Vector3 targetPos;
	Vector3 targetRot;
	Vector3 currentPos;
	Vector3 currentRot;
	void Start () {
		startPos = transform.localPosition;
		startRot = transform.parent.eulerAngles;
		targetPos = startPos;
		targetRot = startRot;
		currentPos = startPos;
		currentRot = startRot;
	}

	void Update () {
		if (Input.GetMouseButton(1))
		{
			var offset = new Vector3(-Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y"), 0) * 0.2f;
			targetPos += offset;
			currentPos += offset;
		}

		if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.A))
		{
			var offset = new Vector3(-Input.GetAxis("Horizontal"), -Input.GetAxis("Vertical"), 0) * 0.2f;
			targetPos += offset;
			currentPos += offset;
		}

		if (Input.GetKeyDown(KeyCode.Space))
		{
			targetPos = startPos;
			targetRot = startRot;
		}

		// Each frame closes deltaTime*4 of the gap, about 6.7% at 60 fps; panning moves target and
		// current together, so only a reset is eased.
		currentPos += (targetPos - currentPos) * Time.deltaTime * 4;
		currentRot += (targetRot - currentRot) * Time.deltaTime * 4;

		transform.localPosition = currentPos;
		transform.parent.eulerAngles = currentRot;
	}
}
