/*
 * Controls the player character. On the title screen it loops along the TitlePath waypoints; after
 * GetInPos it slides to the start spot. Once the round starts, taps push it up against gravity,
 * spending gas when there is any, while it springs back toward x = -1.5. Touching an Enemy trigger
 * or dropping below -3.2 kills it, after which it tumbles and falls off screen for GameControl's
 * game-over check. It writes the world scroll speed and its own position into GlobalVar, and steps
 * face textures through short expression sequences every fifth frame.
 */
using UnityEngine;

public class Renmevel_Control : MonoBehaviour {
    
    /// <summary>
    /// Receives the gauge refill and UI effects on gas pickup and on tap.
    /// </summary>
    public GameControl GameScript;
    private float SpeedX = 0;
    private float SpeedY = 0;
    private float MyZ = -2;
    
    /// <summary>
    /// Face textures; the Exp_ arrays hold indexes into this array, one per expression step.
    /// </summary>
    public Texture[] FaceExp;
    
    private int EXP_SequenceID = 0;
    public GameObject FaceModel;
    
    /// <summary>
    /// Sequence lengths set how long each expression lasts: at 30 fps, one step every 5 frames is
    /// 1/6 second, so the 20-step fly sequence takes about 3.3 seconds.
    /// </summary>
    private int[] Exp_idle = new int[1];
    private int[] Exp_charge = new int[9];
    private int[] Exp_die = new int[9];
    private int[] Exp_fall = new int[1];
    private int[] Exp_fly = new int[20];
    
    //idle:2 charge:3 die:4 fall:5 fly:6

    private bool inPos = false;

    public ParticleSystem[] Fire;
    public ParticleSystem[] Fire_ring;
    public ParticleSystem[] Smoke;
    public ParticleSystem Boom;
    public ParticleSystem Par_Speed;
    public ParticleSystem Par_Gas;
    
    public Transform[] TitlePath;

    /// <summary>
    /// NowExp is the expression being played; LastExp is where a non-looping expression returns
    /// when it ends.
    /// </summary>
    private string NowExp = "fly";
    private string LastExp = "idle";
    
    private int EXP_Length = 1;
    private bool EXP_ifLoop = true;

    /// <summary>
    /// Jet flame emission rate; it is reset to 30 on each tap and lowered by 1 per frame
    /// afterwards, down to 1.
    /// </summary>
    private int FireNum = 30; 

    /// <summary>
    /// Blend factor for the slide to the start spot; ifGetInPos switches the title loop over to
    /// that slide.
    /// </summary>
    private float inPosMT = 0;
    private bool ifGetInPos = false;
    /// <summary>
    /// Current title waypoint; starting at 4 requires TitlePath to have at least five entries.
    /// </summary>
    private int NowPath = 4;

    /// <summary>
    /// Seconds until the next tap can spend gas.
    /// </summary>
    private float GasCooldown = 0;
    private bool ifCharge = false;
    private float ChargeCooldown = 0;

    private float GasTakeCooldown = 0;

	// Use this for initialization
	void Start () {

        animation["fly"].speed = 2;

        Exp_charge[0] = 3;
        Exp_charge[1] = 3;
        Exp_charge[2] = 3;
        Exp_charge[3] = 3;
        Exp_charge[4] = 3;
        Exp_charge[5] = 3;
        Exp_charge[6] = 3;
        Exp_charge[7] = 3;
        Exp_charge[8] = 3;
        
        Exp_idle[0] = 2;

        Exp_die[0] = 3;
        Exp_die[1] = 3;
        Exp_die[2] = 3;
        Exp_die[3] = 3;
        Exp_die[4] = 4;
        Exp_die[5] = 4;
        Exp_die[6] = 4;
        Exp_die[7] = 4;
        Exp_die[8] = 4;

        Exp_fall[0] = 5;

        Exp_fly[0] = 0;
        Exp_fly[1] = 0;
        Exp_fly[2] = 0;
        Exp_fly[3] = 0;
        Exp_fly[4] = 0;
        Exp_fly[5] = 0;
        Exp_fly[6] = 6;
        Exp_fly[7] = 6;
        Exp_fly[8] = 6;
        Exp_fly[9] = 6;
        Exp_fly[10] = 0;
        Exp_fly[11] = 0;
        Exp_fly[12] = 0;
        Exp_fly[13] = 0;
        Exp_fly[14] = 0;
        Exp_fly[15] = 0;
        Exp_fly[16] = 6;
        Exp_fly[17] = 6;
        Exp_fly[18] = 6;
        Exp_fly[19] = 6;  
	}
    
    /// <summary>
    /// GameControl calls this through SendMessage at each new round; it restores flight, flame and
    /// expression state.
    /// </summary>
    void Reset(){
        Smoke[0].emissionRate = 2;
        Smoke[1].emissionRate = 2;
        MyZ = -2;
        SpeedX = 0;
        SpeedY = 0;
        GlobalVar.ifDead = false;

        NowExp = "fly";
        LastExp = "idle";
        EXP_SequenceID = 0;
        EXP_Length = 1;
        EXP_ifLoop = true;

        FireNum = 30; 

        inPos = false;
        ifCharge = false;
        ChargeCooldown = 0;
        GasTakeCooldown = 0;
    }

    /// <summary>
    /// Starts TarName from its first step. With LastName null, the current expression becomes the
    /// return target; otherwise LastName does. The new length and loop flag are picked up on the
    /// next expression tick.
    /// </summary>
    void SwitchEXP(string TarName,string LastName){
        if(LastName == null){
            LastExp = NowExp;
        }else{
            LastExp = LastName;
        }
        EXP_SequenceID = 0;
        NowExp = TarName;
    }

    void OnTriggerEnter(Collider trigger){
        // Hits count only after the player has reached the start spot and while it is alive, so
        // nothing can kill it during the fly-in.
        if(trigger.gameObject.tag == "Enemy" && inPos && !GlobalVar.ifDead){
            SoundControl.PlaySound("crash");
            SoundControl.PlaySound("die");
            Boom.Play();
            SpeedX = 0;
            SpeedY = 0;
            animation.Play("die");
            for(int i = 0; i < Fire.Length; i++){
                Fire[i].emissionRate = 0;
            }
            Smoke[0].Play();
            Smoke[1].Play();
            Smoke[0].emissionRate = 30;
            Smoke[1].emissionRate = 30;
            GlobalVar.ifDead = true;
            
            SwitchEXP("die","fall");
        }
        if(trigger.gameObject.tag == "Gas" && inPos && !GlobalVar.ifDead){
            
            SoundControl.PlaySound("gas");
            SoundControl.PlaySound("getscore");


            // Disabling the collider keeps the pickup from triggering again while it plays its
            // collect animation.
            trigger.collider.enabled = false;
            trigger.gameObject.SendMessage("GetGas");
            Par_Gas.Play();

            SwitchEXP("fly",null);
            // The gauge refill starts two below the old gas. For example, 5 gas sets GasCheckNum
            // to 3 and raises gas to 15; a pickup at 11 or more fills to the 21 cap.
            GameScript.GasCheckNum = Mathf.Max(1,GlobalVar.MyGas-2);
            GlobalVar.MyGas += 10;

            if(GlobalVar.MyGas > 21){
                  GlobalVar.MyGas = 21;
            }
            GameScript.Par_UIGas.Play();
            GlobalVar.MyScore += 100;
            GameScript.UIscore.animation.Play();

        }
    }

	// Update is called once per frame
	void Update () {
        
        // Published every frame so collected pickups can follow the player.
        GlobalVar.RenmevelPos = transform.position;

        // Expression tick: advance the step, then either wrap a looping expression or return to
        // LastExp, and apply the texture for the current expression.
        if(Time.frameCount % 5 == 0){
            if(EXP_SequenceID < EXP_Length-1){
                EXP_SequenceID++;
            }else{
                if(EXP_ifLoop){
                    EXP_SequenceID = 0;
                }else{
                    EXP_SequenceID = 0;
                    NowExp = LastExp;
                }
            }
            switch(NowExp){
                case "idle":
                    EXP_Length = Exp_idle.Length;
                    EXP_ifLoop = true;
                    FaceModel.renderer.materials[0].SetTexture("_MainTex", FaceExp[Exp_idle[EXP_SequenceID]]);
                    break;
                case "charge":
                    EXP_Length = Exp_charge.Length;
                    EXP_ifLoop = false;
                    FaceModel.renderer.materials[0].SetTexture("_MainTex", FaceExp[Exp_charge[EXP_SequenceID]]);
                    break;
                case "die":
                    EXP_Length = Exp_die.Length;
                    EXP_ifLoop = false;
                    FaceModel.renderer.materials[0].SetTexture("_MainTex", FaceExp[Exp_die[EXP_SequenceID]]);
                    break;
                case "fall":
                    EXP_Length = Exp_fall.Length;
                    EXP_ifLoop = true;
                    FaceModel.renderer.materials[0].SetTexture("_MainTex", FaceExp[Exp_fall[EXP_SequenceID]]);
                    break;
                case "fly":
                    EXP_Length = Exp_fly.Length;
                    EXP_ifLoop = false;
                    FaceModel.renderer.materials[0].SetTexture("_MainTex", FaceExp[Exp_fly[EXP_SequenceID]]);
                    break;
            }
        }

        if(GlobalVar.ifGameStart){
            
            if(GasCooldown > 0){
                GasCooldown -= Time.deltaTime;
            }
            
            
            if(!GlobalVar.ifDead){
                // World scroll follows horizontal speed; for example, a base of 3.2 plus SpeedX 1
                // after a tap gives 4.4.
                GlobalVar.Speed = GlobalVar.BaseSpeed + SpeedX*1.2f;
                for(int i = 0; i < Fire.Length; i ++){
                    Fire[i].emissionRate = FireNum;
                }
                // Above 2.5 the vertical speed is forced to -1, which acts as a soft ceiling.
                if(transform.position.y > 2.5f){
                    SpeedY = -1;
                }
                // Fly-in: pushes right at 3 units per second until x reaches -1.5, then marks the
                // player as in position.
                if(!inPos){
                    SoundControl.PlaySound("jet",true);
                    if(transform.position.x < -1.5f){
                        SpeedX = 3;
                        if(!animation.IsPlaying("fly")){
                            animation.Play("fly");
                        }
                    }else{
                        inPos = true;
                    }
                }
                if(inPos){
                    
                    // Springs toward x = -1.5 with a 0.1 dead zone, under a gravity of 6 units per
                    // second squared.
                    if(Mathf.Abs((-1.5f)-transform.position.x)>0.1f){
                        SpeedX += ((-1.5f)-transform.position.x) * 3 * Time.deltaTime;
                    }
                    SpeedY -= 6 * Time.deltaTime;

                    if(FireNum > 1){
                        FireNum --;
                    }

                }
                // Depth eases from -2 to 0 at 1 unit per second.
                if(MyZ < 0){
                    MyZ += Time.deltaTime;
                }else{
                    MyZ = 0;
                }
                transform.position = new Vector3(transform.position.x+SpeedX*Time.deltaTime,transform.position.y+SpeedY*Time.deltaTime,MyZ);

                // Touching the bottom at -3.2 kills the player the same way an enemy hit does.
                if(transform.position.y < -3.2f){
                    SoundControl.PlaySound("hit");
                    SoundControl.PlaySound("die");
                    SpeedX = 0;
                    SpeedY = 0;
                    animation.Play("die");

                    for(int i = 0; i < Fire.Length; i ++){
                        Fire[i].emissionRate = 0;
                    }

                    Smoke[0].Play();
                    Smoke[1].Play();
                    Smoke[0].emissionRate = 30;
                    Smoke[1].emissionRate = 30;

                    SwitchEXP("die","fall");
                    GlobalVar.ifDead = true;
                }

                // A tap always plays the charge animation, which becomes double_charge when one is
                // already playing; the gas and the impulse apply only once the cooldown has run
                // out.
                if(Input.GetMouseButtonDown(0)){
                    if(NowExp != "fly"){
                        SwitchEXP("charge","idle");
                    }
                    if(GasCooldown <= 0){
                        SoundControl.PlaySound("jump");
                        ifCharge = true;
                        // With gas, the tap replaces the velocity with a fixed jump of 4 up.
                        // Without gas it only adds 2 to the current vertical speed, which is just
                        // a weak hop while falling.
                        if(GlobalVar.MyGas > 0){
                            GlobalVar.MyGas -= 1;
                            FireNum = 30; 
                            Fire_ring[0].Play();
                            Fire_ring[1].Play();
                            Par_Speed.Play();
                            SpeedX = 1f;
                            SpeedY = 4f;
                            SoundControl.PlaySound("charge",true);
                        }else{
                            
                            SoundControl.PlaySound("nogas",true);
                            SpeedX = 0.3f;
                            SpeedY += 2;
                            Smoke[0].emissionRate = 30;
                            Smoke[1].emissionRate = 30;
                            Smoke[0].Play();
                            Smoke[1].Play();
                        }
                        
                        // A 0.26-second gap between gas-spending taps caps them at under four per
                        // second.
                        GasCooldown = 0.26f;
                        GameScript.UIgasFrame.animation.Play();

                    }
                    if (animation.IsPlaying ("charge") || animation.IsPlaying ("double_charge")) {
                        animation.CrossFade ("double_charge", 0.2f);
                    } else {
                        animation.CrossFade ("charge", 0.2f);
                    }
                }
                if(GasCooldown <= 0 && animation.IsPlaying ("double_charge")){
                    animation.CrossFade ("idle", 0.4f);
                }
                if(!animation.isPlaying){
                    animation.CrossFade ("idle", 0.4f);
                }
            }else{

                // While dead, the body drifts toward x = 0 and the world scroll slows by 6 per
                // second.
                if(transform.position.x < 0){
                    SpeedX += 1 * Time.deltaTime;
                }else{
                    SpeedX -= 1 * Time.deltaTime;
                }

                transform.position = new Vector3(transform.position.x+SpeedX*Time.deltaTime,transform.position.y+SpeedY*Time.deltaTime,0);

                if(GlobalVar.Speed > 0){
                    GlobalVar.Speed -= 6*Time.deltaTime;
                }
                // During the die animation, vertical speed is pulled back toward y = 0 from either
                // side, so the body hovers there. After that, the fall animation pulls it down at
                // 7 until GameControl sees it below -6.
                if(animation.IsPlaying("die")){
                    if(transform.position.y > 0){
                        SpeedY -= 12 * Time.deltaTime;
                    }else{
                        SpeedY += 10 * Time.deltaTime;
                    }
                }else{
                    if(!animation.isPlaying){
                        animation.Play("fall");
                    }
                }
                if(!Smoke[0].isPlaying){
                    Smoke[0].Play();
                    Smoke[1].Play();
                }
                if(animation.IsPlaying("fall")){
                    SpeedY -= 7 * Time.deltaTime;
                }
            }
        }else{
            // Title screen: slow scroll and an endless loop through TitlePath at 4 units per
            // second, wrapping to the first point after the last.
            GlobalVar.Speed = 1;
            if(!ifGetInPos){
                if(Vector3.Distance(transform.position,TitlePath[NowPath].position)>0.1f){
                    
                    if(NowPath == 0 || NowPath == 1 || NowPath == 2 || NowPath == 5){
                        SoundControl.PlaySound("jet",true);
                    }
                    transform.position = Vector3.MoveTowards(transform.position,TitlePath[NowPath].position,4*Time.deltaTime);
                }else if(NowPath < (TitlePath.Length-1)){
                    NowPath ++;
                }else{
                    NowPath = 0;
                }
                    NowExp = "fly";
                if(!animation.IsPlaying("fly")){
                    animation.Play("fly");
                }
                
            }else{
                if(inPosMT < 1){
                    inPosMT += Time.deltaTime;
                }
                // Keeps y and slides x toward the last waypoint's x, with the blend rising to 1
                // over about one second.
                transform.position = Vector3.Slerp(transform.position,new Vector3(TitlePath[TitlePath.Length-1].position.x,transform.position.y,0),inPosMT);
            }
            
        }
        
	}

    /// <summary>
    /// GameControl sends this when the start button is pressed; it switches the title loop over to
    /// the slide.
    /// </summary>
    void GetInPos(){
        inPosMT = 0;
        ifGetInPos = true;
    }
}
