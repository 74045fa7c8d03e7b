using UnityEngine;

public class ScreenFit : MonoBehaviour {
	
	private float Aspet = 1f;

	// Use this for initialization
	void Start () {
		Aspet = (float)Screen.width*1f/(float)Screen.height*1f/1.5f;

		transform.localScale = new Vector3(Aspet,1,1);
	}
}
