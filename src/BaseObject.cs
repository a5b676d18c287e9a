/*
 * Empty serializable base; its JSON constructor reads nothing from input.
 */
using System;
using SimpleJSON;

[System.Serializable]
public class BaseObject {
    public BaseObject() {
    }

    public BaseObject(JSONNode input) {
    }
}
