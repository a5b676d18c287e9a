using UnityEngine;

public class CircleTurn : MonoBehaviour {

    public float speed;

    /// <summary>
    /// Cheesy rotation animation script for things that don't take up much overhead.
    /// </summary>
    void Start () {

    }

    private void OnGUI()
    {
        // OnGUI can run several times per frame, so the turn rate depends on the number of GUI
        // events as well as on speed.
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
    }
}
