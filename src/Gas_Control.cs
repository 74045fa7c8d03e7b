/*
 * Moves a gas pickup left with the world while it bobs up and down. Once the player collects it
 * (GetGas, sent by the player script), it follows the player upward until its animation ends.
 */
using UnityEngine;

public class Gas_Control : MonoBehaviour {

    private float MySpeed;
    private float MyX;
    private float MyY;
    private float OriY;
    private bool ifGet;

	// Use this for initialization
	void Start () {
        // The level at spawn time adds to the scroll speed, so later pickups move faster.
        MySpeed = GlobalVar.NowLevel;
        MyX = transform.position.x;
        MyY = transform.position.y;
        OriY = MyY;
        animation["idle"].speed = 2f;
	}
	
    void GetGas(){
        animation.Play("get");
        ifGet = true;
    }

	// Update is called once per frame
	void Update () {
        if(GlobalVar.ifDead){
            MyX -= 6f * Time.deltaTime;
        }
        MyX -= (MySpeed+GlobalVar.Speed) * Time.deltaTime;
        MyY = OriY + Mathf.Sin(Time.time*4)*0.5f;
        if(!ifGet){
            transform.position = new Vector3(MyX,MyY,-0.4f);
        }else{
            transform.position = new Vector3(GlobalVar.RenmevelPos.x,transform.position.y+1f*Time.deltaTime,-0.4f);
            if(!animation.isPlaying){
                Destroy(gameObject);
            }
        }
        if(transform.position.x < -10){
            Destroy(gameObject);
        }
	}
}
