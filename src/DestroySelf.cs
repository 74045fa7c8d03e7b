/*
 * Destroys its GameObject AfterTime seconds after Start, or, if AfterPlayed is set, once its
 * AudioSource stops playing and half a second has passed.
 */
using UnityEngine;
using System.Collections;

public class DestroySelf : MonoBehaviour {

	public float AfterTime=0.5f;
	public bool AfterPlayed=false;
	private float Age;
	// Use this for initialization
	void Start () {
		if(!AfterPlayed)StartCoroutine ("DestroyMe");

	}
	
	// Update is called once per frame
	void Update () {
		if(AfterPlayed){
			Age+=Time.deltaTime;
			if( !gameObject.GetComponent<AudioSource>().isPlaying && Age>0.5f){
			Destroy (gameObject);
			}
		}
	}
	
	IEnumerator DestroyMe(){
		yield return new WaitForSeconds (AfterTime);
		Destroy (gameObject);	
	}
}
