/*
 * Moves an enemy left at the level number plus the global speed, and 6 units per second faster
 * after death. It picks one of two texture sets and destroys itself past x = -10.
 */
using UnityEngine;

public class DevilControl : MonoBehaviour {
	private float MySpeed;
	public Texture[] HeadTexture;
	public Texture[] BodyTexture;
	
	public GameObject HeadModel;
	public GameObject BodyModel;
	private float MyX;
	private float MyY;
	private float OriY;
	
	private int MyColor;
	
	// Use this for initialization
	void Start () {
		
		MySpeed = GlobalVar.NowLevel;
		
		// The upper bound is exclusive. At level 2 the roll is 0 to 7, so the colour-1 variant,
		// which also bobs vertically, comes up 2 times in 8.
		if(Random.Range(0, 10-Mathf.FloorToInt(GlobalVar.NowLevel))<=1){
			MyColor=1;
		}else{
			MyColor=0;
		}
		HeadModel.renderer.material.SetTexture("_MainTex",HeadTexture[MyColor]);
		BodyModel.renderer.material.SetTexture("_MainTex",BodyTexture[MyColor]);
		
		MyX = transform.position.x;
		MyY = transform.position.y;
		OriY=MyY;
	}
	
	void Update () {
		if (GlobalVar.ifDead) {
			MyX -= 6 * Time.deltaTime;
		}
		
		MyX -= (MySpeed + GlobalVar.Speed) * Time.deltaTime;
		
		if (MyColor == 1) {
			MyY = OriY + Mathf.Sin (Time.time * 4.0f) * 0.5f;
		}
		
		transform.position = new Vector3 (MyX, MyY, 0);

		if (transform.position.x < -10f) {
			Destroy(gameObject);
		}
	}
}
