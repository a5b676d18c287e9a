/*
 * Serializable pair of a string key and a list of float lists; the constructor stores both given
 * references.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class TrendKeyValuePair
{
	public string key = string.Empty;
    public List<List<float>> value = new List<List<float>>();
    public TrendKeyValuePair(string key, List<List<float>> value)
    {
        this.key = key;
        this.value = value;
    }
}
