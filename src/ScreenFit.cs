/*
 * Scales x by the screen aspect over 3:2; for example, 16:9 gives about 1.19.
 */
using UnityEngine;

public class ScreenFit : MonoBehaviour {
	
	private float Aspect = 1f;

	// Use this for initialization
	void Start () {
		Aspect = (float)Screen.width/Screen.height/1.5f;

		transform.localScale = new Vector3(Aspect,1,1);
	}
}
