/*
 * Holds a tag name, a UnityEngine.Object value and an untyped list of children; its only
 * constructor is private.
 */
using UnityEngine;
using System.Collections;

class XMLTag{

    public string Name;
    public Object Value;
    public System.Collections.ArrayList Children = new System.Collections.ArrayList();


    XMLTag(string aName, Object aValue)
    {
        Name = aName;
        Value = aValue;
    }


}
