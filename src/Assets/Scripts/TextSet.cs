using UnityEngine;
using UnityEngine.UI;
public class TextSet : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Forces built-in Arial at size 50 when the object starts.
        GetComponent<Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        GetComponent<Text>().fontSize = 50;

    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
