/*
 * Turns a click into a short squash-and-stretch of the button's scale, then sends a message to
 * another object. A click plays the optional sound and starts a wobble, and any click during a
 * running wobble is ignored. Once the wobble runs out, the original scale is restored and
 * "BtAction" with BtNum is sent to target, once per click.
 */
using UnityEngine;

public class BtClick : MonoBehaviour {
	public GameObject target;
	public int BtNum;
	private float MyScaleX;
	private float MyScaleY;
	private float OriX;
	private float OriY;
	private float OriZ;
	
	private float Wobble;
	private float MyTime;
	private float WobbleDecay =1.5f;
	
	public Transform objTrans;
	
	private bool ifClicked=false;
	private bool SentMsg=false;
	
	public string btSound=string.Empty;
	
	void Awake(){
		if (objTrans == null) {
			objTrans = transform;
		}
		MyScaleX = objTrans.localScale.x;
		MyScaleY = objTrans.localScale.y;
		OriZ = objTrans.localScale.z;
		OriX = MyScaleX;
		OriY = MyScaleY;
	}
	
	void OnClick(){
		if (Wobble <= 0) {
			if (btSound!=string.Empty) {
				SoundControl.PlaySound(btSound, false);
			}
			
			Wobble = 1.0f;
			MyTime = 0;
			WobbleDecay = 2.5f;
			SentMsg = false;
			ifClicked = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// WobbleDecay starts at 2.5 and drops by one per second until it is at most 0.5, so the
		// wobble fades out faster at first.
		if (Wobble > 0) {
			Wobble -= WobbleDecay * Time.deltaTime;
			if (WobbleDecay > 0.5f) {
				WobbleDecay -= Time.deltaTime;
			}
			MyTime += Time.deltaTime * 6.0f;
			// X and Y move in opposite directions. At sin 1 and Wobble 1, X becomes 0.35 of OriX
			// and Y becomes 0.65 of OriY.
			MyScaleX = OriX - Mathf.Sin(MyTime) * Wobble * (0.5f + Mathf.Sin(MyTime) * 0.15f) * OriX;
			MyScaleY = OriY - Mathf.Sin(MyTime) * Wobble * (0.5f - Mathf.Sin(MyTime) * 0.15f) * OriY;
			objTrans.localScale = new Vector3(MyScaleX, MyScaleY, OriZ);
		} else {
			if (!SentMsg) {
				objTrans.localScale = new Vector3 (OriX, OriY, OriZ);

				// Before any click, this branch only resets the scale.
				if (ifClicked) {
					SendMsg();
					SentMsg=true;
				}
			}
		}
	}
	
	void SendMsg() {
		target.SendMessage ("BtAction", BtNum);
	}
}
