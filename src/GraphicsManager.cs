/*
 * Holds inspector references to a LayoutManager and three objects; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsManager : MonoBehaviour
{
	public LayoutManager layoutManager;
	public GameObject gLung;
	public GameObject gCheckSettings;
	public GameObject gASV;

	void Start()
	{
	}

	void Update()
	{
	}
}
