using UnityEngine;

public class BG_shift : MonoBehaviour {

	private float offsetX;
	public float Rate=1;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		offsetX += (GlobalVar.Speed*Rate*0.5f) * Time.deltaTime;
		// Wraps back once a full texture width has scrolled.
		if (offsetX > 1) {
			offsetX = 0;
		}
		renderer.material.SetTextureOffset ("_MainTex", new Vector2(offsetX,0));
	}
}
