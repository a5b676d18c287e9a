/*
 * Holds two serialized lists of translation and button reference holders; Start does nothing and
 * sceneLangScript is never assigned here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Valve.Newtonsoft.Json;
using Valve.Newtonsoft.Json.Linq;
using TMPro;

public class LangFixTest : MonoBehaviour {
    private LangScript sceneLangScript;

    public List<TranslateRefHolder> trs =new List<TranslateRefHolder>();

    public List<ButtonRefHolder> brs= new List<ButtonRefHolder>();
	// Use this for initialization
	void Start () {
	
	}
}
