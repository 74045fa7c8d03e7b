/*
 * Runs the game's screens and round loop. Start loads the saved mail and reward state, BtAction
 * routes UI buttons into coroutines that animate panels and then call Reset, and Update scores the
 * round, spawns enemies and gas pickups, animates the gas gauge and plays the game-over sequence.
 * It shares state with the player and pickup scripts through GlobalVar's static fields, and drives
 * the player object by SendMessage ("Reset", "GetInPos"). Reaching best-score tiers grants a
 * reward tier that is saved. Once the player submits an address, Update mails that tier in the
 * background with a limited number of retries.
 */
using UnityEngine;
using System.Collections;
using System.Net.Mail;

public class GameControl : MonoBehaviour {
    
    /// <summary>
    /// When set in the Inspector, Start deletes the whole save file before loading, so every saved
    /// value keeps its GlobalVar value.
    /// </summary>
    public bool ifResetData = false;
    
    public GameObject UIreward;
    public GameObject UIblack;
    public GameObject UIHints;
    public GameObject UItitle;
    public GameObject UIbattle;
    public GameObject Devils;
    public GameObject UImLogo;
    public GameObject UIwatermakr;
    public UILabel UImyCode;
    public UILabel RewardLevel;
    public UILabel DiscountCode;
    public ParticleSystem Par_UIGas;
    public UISprite[] UIgas;
    public UISprite UIgasFrame;
    public UILabel UIscore;
    public UILabel GameOverScore;
    public UILabel GameOverBest;
    public UILabel LabelEmail;
    public Transform[] Points;
    public GameObject Renmevel;
    public GameObject Gas;
    public GameObject UI_gameover;
    public GameObject UI_Hint_detail;
    public GameObject UI_TopHint;
	public UIInput EmailInput;
    
    /// <summary>
    /// Guards button 3 so the battle start sequence runs once; nothing in this class clears it, so
    /// later rounds go through button 1 instead.
    /// </summary>
    private bool ifStarting = false;
    /// <summary>
    /// True while the low-gas warning look is applied, so the sound and sprite swaps happen only on
    /// the frame the state changes.
    /// </summary>
    private bool ifWarning = false;
    
    /// <summary>
    /// Counters that climb toward the real score and best on the game-over screen; they are zeroed
    /// at each death.
    /// </summary>
    private float ShownScore;
    private float ShownBest;
    
    /// <summary>
    /// SendingMail blocks a new send while one is in flight; SendMailRetry counts failures, and
    /// Update stops trying once it passes 3.
    /// </summary>
    private bool SendingMail = false;
    private int SendMailRetry = 0;
    
    /// <summary>
    /// Absolute Time.time deadlines for the next enemy and the next gas spawn; Reset sets them 7
    /// and 10 seconds ahead.
    /// </summary>
    private float SpawnTime = 5;
    private float GasTime = 10;
    
    /// <summary>
    /// Half-step cursor for the gauge refill animation: the player script sets it two below the
    /// current gas on pickup, and Update raises it by 0.5 per frame until it reaches
    /// GlobalVar.MyGas, lighting one sprite per whole step.
    /// </summary>
    public float GasCheckNum= 21;
    
    /// <summary>
    /// Set by the mail completion callback so the cleared send flag is written to the save file
    /// from Update instead of inside the callback.
    /// </summary>
    private bool ifSaveMail = false;
    public int startScore;

    void Awake(){
        // A fixed 30 fps makes per-frame steps, such as the gauge refill and the score count-up,
        // take a predictable time.
        Application.targetFrameRate = 30;
    }

	// Use this for initialization
	void Start () {
		if(ifResetData){
			ES2.Delete("system.mhm");
		}
		GlobalVar.MyScore = startScore;
		// The title appears after a one-second black screen; see StartGame.
		StartCoroutine("StartGame");
        SoundControl.SwitchBGM("title");
       
        // Each saved value is loaded only if its tag exists, so a new install keeps the GlobalVar
        // defaults: placeholder address, no reward, nothing to send.
        if(ES2.Exists("system.mhm?tag=ifSendMail")){
            GlobalVar.ifSendMail = ES2.Load<int>("system.mhm?tag=ifSendMail");
        }
		
        if(ES2.Exists("system.mhm?tag=MailAddress")){
			GlobalVar.MailAddress = ES2.Load<string>("system.mhm?tag=MailAddress");
            EmailInput.defaultText = GlobalVar.MailAddress;
			LabelEmail.text = GlobalVar.MailAddress;
		}

        if(ES2.Exists("system.mhm?tag=GotCode")){
            GlobalVar.GotCode = ES2.Load<int>("system.mhm?tag=GotCode");
        }

        Debug.Log("UserEmailAddress:"+GlobalVar.MailAddress+"      SendMail:"+GlobalVar.ifSendMail.ToString());
	}
	
    IEnumerator StartGame(){
        UIblack.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        SoundControl.PlaySound("menuopen");
        UItitle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Puts a new round in its start state; StartBattle and ResetBattle call it after their panel
    /// animations. It also sends Reset to the player object, which restores the player's own flight
    /// and expression state.
    /// </summary>
    void Reset(){
        UI_gameover.SetActive(false);
        Renmevel.transform.position = new Vector3(-6.7f,2,0);
        Renmevel.SendMessage("Reset");
        GlobalVar.Speed = 5;
        GlobalVar.BaseSpeed = 3.2f;
        GlobalVar.ifDead = false;
        GlobalVar.NowLevel = 0;
        UIreward.SetActive(false);

        // The first enemy comes 7 seconds and the first gas pickup 10 seconds into the round.
        SpawnTime = Time.time+7f;
        GasTime = Time.time+10;

        GlobalVar.MyScore = startScore;
        GlobalVar.MyGas = 21;

        // Relights the gauge for a full tank; UIgas needs at least 21 entries.
        for(int i = 0; i < Mathf.FloorToInt(GlobalVar.MyGas); i ++){
            UIgas[i].gameObject.SetActive(true);
        }

        // Deactivating and then reactivating restarts the battle UI's components through OnDisable
        // and OnEnable.
        UIbattle.gameObject.SetActive(false);
        UIbattle.gameObject.SetActive(true);
        SoundControl.SwitchBGM("main");
    }

    /// <summary>
    /// Routes UI button presses by ID: 1 restarts after game over, 3 starts the first round, 4
    /// closes the reward panel and saves the address, 5 and 11 to 16 open external pages, 17
    /// toggles the hint details, and 2 does nothing.
    /// </summary>
    public void BtAction(int ThisNum){
        switch(ThisNum){
            case 1:
                Debug.Log("Reset!");
                // Restart is allowed only from the game-over screen and not while the reward panel
                // is open, so a pending reward must be closed with button 4 first.
                if(UI_gameover.activeSelf && !UIreward.gameObject.activeSelf){
                    StartCoroutine("ResetBattle");
                }
                break;
            case 2:
                
                break;
            case 3:
                if(!ifStarting){
                    ifStarting = true;
                    StartCoroutine("StartBattle");
                }
                break;
            case 4:
				
				// The address is kept only if it is non-empty, is not the placeholder and contains
				// an @; otherwise the panel still closes without saving.
				if(LabelEmail.text != string.Empty && LabelEmail.text !="Enter Here" && LabelEmail.text.Contains("@")){
					GlobalVar.MailAddress = LabelEmail.text;
                    ES2.Save(GlobalVar.MailAddress,"system.mhm?tag=MailAddress");
                    // Copying the earned tier into ifSendMail arms the send check in Update; for
                    // example, GotCode 2 makes Update mail a type-2 request on a later frame.
                    GlobalVar.ifSendMail = GlobalVar.GotCode;
                    ES2.Save(GlobalVar.ifSendMail,"system.mhm?tag=ifSendMail");
                    Debug.Log("Email Saved");
				}
				
                UIreward.animation.Play("pop_down_1_0");
                UIreward.gameObject.SetActive(false);
                break;
            case 5:
                Application.OpenURL("http://store.example/");
                
                break;
            case 11:
                Application.OpenURL("http://www.artist.example");
                
                break;
            case 12:
                Application.OpenURL("https://www.facebook.com/pages/Sample-Artist-Fan-Page/0000000000");
                
                break;
            case 13:
                Application.OpenURL("https://www.twitter.com/sampleartist");
                
                break;
            case 14:
                Application.OpenURL("http://instagram.com/sampleartist");
                
                break;
            case 15:
                Application.OpenURL("http://www.youtube.com/user/sampleartistmusic");
                
                break;
            case 16:
                Application.OpenURL("https://soundcloud.com/sampleartist ");
                
                break;
            case 17: 
                UI_Hint_detail.gameObject.SetActive(!UI_Hint_detail.gameObject.activeSelf);
                break;
            
        }
    }

    /// <summary>
    /// Plays the game-over outro, then waits 0.4 seconds so it can finish before Reset hides the
    /// panel.
    /// </summary>
    IEnumerator ResetBattle(){
        UImLogo.animation.Play("logo_out");
        UIreward.gameObject.SetActive(false);
        SoundControl.PlaySound("menuclose");
        UI_gameover.animation.Play("gameover_out");
        yield return new WaitForSeconds(0.4f);

        Reset();

    }

    /// <summary>
    /// First-round start: the player flies to its start spot while the title animates away, and
    /// Reset runs after 1.2 seconds. Setting ifGameStart then lets the player and Update round
    /// logic run. The controls hint appears 0.7 seconds later and stays for 4 seconds, unless a tap
    /// in Update hides it first.
    /// </summary>
    IEnumerator StartBattle(){
        UIwatermakr.animation.Play();
        UImLogo.animation.Play("logo_out");
        Renmevel.SendMessage("GetInPos");
        SoundControl.PlaySound("menuclose");
        UI_Hint_detail.gameObject.SetActive(false);
        UItitle.animation.Play("title_off");
        yield return new WaitForSeconds(1.2f);
        UItitle.gameObject.SetActive(false);
        UI_TopHint.gameObject.SetActive(false);
        Reset();

        GlobalVar.ifGameStart = true;
        yield return new WaitForSeconds(0.7f);
        UIHints.gameObject.SetActive(true);
        SoundControl.PlaySound("hint");
        yield return new WaitForSeconds(4f);
        UIHints.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Completion callback registered in SendMail. A cancel or an error counts a retry; success
    /// clears the pending tier to 0 so Update stops sending, and flags it for saving. SendingMail
    /// is cleared in every case so Update can decide on the next attempt.
    /// </summary>
    void SendCompleted(object sender,System.ComponentModel.AsyncCompletedEventArgs e,MailMessage message){
        if (e.Cancelled)
        {
            SendMailRetry++;
            Debug.Log("Cancelled !!");
        }
        else if (e.Error != null)//if send error exception occur
        {
            SendMailRetry++;
            Debug.Log("Error !!");
            Debug.Log(e.Error.Message);
        }
        else
        {
            Debug.Log("send success ");
            GlobalVar.ifSendMail = 0;
            SendMailRetry = 0;
            ifSaveMail = true;
        }
        SendingMail = false;
    }
    
    /// <summary>
    /// Builds a message whose subject and body carry the pending tier and the player's address,
    /// configures the shared mailer instance and starts an asynchronous send. SendingMail stays
    /// true until SendCompleted runs; if the mailer refuses the settings or throws, the attempt
    /// counts as a failure at once.
    /// </summary>
    void SendMail(){
        Debug.Log("=========Sending Mail==============");

        SendingMail = true;
        string TempDiscountCode = "DiscountCode&Type:"+GlobalVar.ifSendMail.ToString()+"&Email:"+GlobalVar.MailAddress;
        // clear all select email address
        EzSmtpMailer.SmtpMailer.Instance.ClearTo();
        // set sender information
        EzSmtpMailer.SmtpMailer.Instance.
            From("discount-sender@mail.example", "DiscountCode", System.Text.Encoding.UTF8)
            //setup sender's username/password(maybe the same with email addrees)
            .SmtpAccount("discount-sender@mail.example", "SMTP_PASSWORD")
            //setup smtp host(provide by your service provider ex:gmail...etc)
            .Host("smtp.gmx.com")
            //setup smtp port(defualt:25),must be match with smtp host setting
            .PortNo(25)
            .EnableSsl(true)//if your smtp host need SSL
            .CopmleteCallBack(SendCompleted);

        EzSmtpMailer.SmtpMailer.Instance.
            AddTo("info@store.example")//add one receiver
            .Subject(TempDiscountCode)//set email Subject line
            .Body(TempDiscountCode)//set email body
            .IsBodyHtml(false)//if body type is html,or normal text
                ;

        try
        {
            //async call send mail,if send complete,Completed event will call automatic
            if (!EzSmtpMailer.SmtpMailer.Instance.SendMailAsync())
            {
                Debug.Log("setting parameter error");
                SendMailRetry++;
                SendingMail = false;
            }
            else{
                Debug.Log("Sending....");
            }
        }
        catch (System.Exception ex)
        {
            //send mail exception occur
            Debug.Log("send Error\n"+ex.Message);
            Debug.Log(ex.Message);
            SendMailRetry++;
            SendingMail = false;
         }
        
        
    }
    /// <summary>
    /// Each frame quits on Escape, persists mail state, starts a pending send, then runs either the
    /// live round or the game-over sequence.
    /// </summary>
    void Update(){
        
        if(Input.GetKey(KeyCode.Escape) ){
            Application.Quit();
        }
        //Save Mail data
        if(ifSaveMail){
            ES2.Save(GlobalVar.ifSendMail,"system.mhm?tag=ifSendMail");
            ifSaveMail = false;
        }

		//if got send Code ,and now dont send .and try dont over 3 times
        if(GlobalVar.ifSendMail > 0 && !SendingMail && SendMailRetry <= 3 && GlobalVar.MailAddress != "Enter Here" && GlobalVar.MailAddress != null && Time.time > 3f ){
            
            // Sends only when a tier is pending, no send is in flight, there have been at most 3
            // earlier failures and a real address is set, and not in the first 3 seconds of play.
            // With retries counted 0 to 3, a send is tried at most four times while this object
            // lives.
            SendMail();
        }
        
        if(GlobalVar.ifGameStart){
            if(!GlobalVar.ifDead){
                // Refill animation: for example, gas 12 plus a pickup becomes 21 with GasCheckNum
                // 10; the steps 10.5, 11, ... 21 light UIgas[9] up to UIgas[20], taking 22 frames.
                if(GasCheckNum < GlobalVar.MyGas){
                    GasCheckNum += 0.5f;
                    UIgas[Mathf.FloorToInt(GasCheckNum)-1].gameObject.SetActive(true);
                }
                // Score grows by 3 points per second of survival; the label pads it to at least
                // three digits.
                GlobalVar.MyScore+= Time.deltaTime*3;
                UIscore.text = Mathf.FloorToInt(GlobalVar.MyScore).ToString("000");
                // Hides every gauge sprite at or above the current gas, so each tap that spends
                // gas removes one.
                for(int i = Mathf.FloorToInt(GlobalVar.MyGas); i < UIgas.Length; i ++){
                    UIgas[i].gameObject.SetActive(false);
                }
                // Below 9 gas the gauge switches to its warning look. The sound plays only on the
                // frame gas crosses that line, and the normal sprites return once gas is 9 or
                // more.
                if(GlobalVar.MyGas < 9){
                    
                    if(!ifWarning){
                        SoundControl.PlaySound("warning");
                        for(int i = 0; i < Mathf.FloorToInt(GlobalVar.MyGas); i ++){
                            UIgas[i].spriteName = "ui16";
                        }
                        UIgasFrame.GetComponent<TweenColor>().enabled = true;
                        
                    }
                    ifWarning = true;
                }else{
                    if(ifWarning){
                        for(int i = 0; i < Mathf.FloorToInt(GlobalVar.MyGas); i ++){
                            UIgas[i].spriteName = "ui17";
                        }
                        UIgasFrame.GetComponent<TweenColor>().enabled = false;
                        UIgasFrame.color = Color.white;
                    }
                    ifWarning = false;
                }
                if(Input.GetMouseButtonDown(0)){
                    UIHints.gameObject.SetActive(false);
                }
                // Difficulty rises by 1 every 20 seconds; it shortens the enemy interval and
                // speeds up gas pickups spawned later.
                GlobalVar.NowLevel += Time.deltaTime*0.05f;

                if(Time.time > SpawnTime){
                    Instantiate(Devils,Points[Random.Range(0,Points.Length)].position,Devils.transform.rotation);
                    // The enemy interval is 5 seconds minus the level, never under 1; for example,
                    // after 60 seconds the level is 3 and enemies come every 2 seconds.
                    SpawnTime = Time.time+Mathf.Max(1,5-GlobalVar.NowLevel);
                }

                if(Time.time > GasTime){
                    Instantiate(Gas,Points[Random.Range(0,Points.Length)].position,Gas.transform.rotation);
                    // The next pickup comes 2 to 10 seconds later.
                    GasTime = Time.time+6+Random.Range(-4f,4f);
                }
            }else{
                UIHints.gameObject.SetActive(false);
                // Runs once per death: the player must have fallen below -6 while the game-over
                // panel is not yet shown, and showing the panel at the end of this block stops it
                // from running again.
                if(Renmevel.transform.position.y < -6f && !UI_gameover.activeSelf){

                    ShownScore = 0;
                    ShownBest = 0;

                    if(ES2.Exists("system.mhm?tag=bestScore")){
                        GlobalVar.BestScore = ES2.Load<float>("system.mhm?tag=bestScore");
                    }
                    // The best score is reloaded from the save and overwritten only when this
                    // round beats it.
                    if(GlobalVar.MyScore > GlobalVar.BestScore){
                        GlobalVar.BestScore = GlobalVar.MyScore;
                        ES2.Save(GlobalVar.BestScore,"system.mhm?tag=bestScore");
                    }
					
					GameOverScore.text = Mathf.FloorToInt(ShownScore).ToString("00000");
                    GameOverBest.text = Mathf.FloorToInt(ShownBest).ToString("00000");

                    SoundControl.SwitchBGM("lose");

                    UImLogo.animation.Play("logo_in");

                    UI_gameover.SetActive(true);
                    
                    SoundControl.PlaySound("gameover");
                    UIbattle.animation.Play("battle_out");
				}
				
				
				// Waits until the game-over panel's animation has finished before the rewards and
				// the count-up run.
				if(UI_gameover.activeSelf && !UI_gameover.animation.isPlaying){
					if(!UIreward.gameObject.activeSelf){
                        // Reward tiers come from the best score: 500 gives 1, 1000 gives 2, 5000
                        // gives 3. A tier opens the panel only when it beats the stored GotCode,
                        // so each tier shows once per save, and going from 0 to a best of 1200
                        // grants tier 2 directly. The highest tier is tested first, so a best of
                        // 5000 with GotCode already at 3 shows nothing.
                        if(GlobalVar.BestScore >= 5000){
                            if(GlobalVar.GotCode < 3){
                                GlobalVar.GotCode = 3;

                                ES2.Save(GlobalVar.GotCode,"system.mhm?tag=GotCode");
                                SoundControl.SwitchBGM("win");
                                SoundControl.PlaySound("tap");
                                UIreward.gameObject.SetActive(true);
                                RewardLevel.text = "15%";
                            }
                        }else if(GlobalVar.BestScore >= 1000){
                            if(GlobalVar.GotCode < 2){
                                GlobalVar.GotCode = 2;

                                ES2.Save(GlobalVar.GotCode,"system.mhm?tag=GotCode");
                                SoundControl.SwitchBGM("win");
                                SoundControl.PlaySound("tap");
                                UIreward.gameObject.SetActive(true);
                                RewardLevel.text = "10%";
                            }
                        }else if(GlobalVar.BestScore >= 500){
                            if(GlobalVar.GotCode < 1){
                                GlobalVar.GotCode = 1;

                                ES2.Save(GlobalVar.GotCode,"system.mhm?tag=GotCode");
                                SoundControl.SwitchBGM("win");
                                SoundControl.PlaySound("tap");
                                UIreward.gameObject.SetActive(true);
                                RewardLevel.text = "5%";
                            }
                        }
						
						
					}
					
					// The count-up eases in: each frame adds 3% of the remaining gap, at least 1.
					// For example, a score of 1000 starts with steps of 30, then 29.1, and ends
					// with steps of 1.
					if(ShownScore < GlobalVar.MyScore){
						ShownScore += Mathf.Max(1,(GlobalVar.MyScore-ShownScore)*0.03f);
					}
					GameOverScore.text = Mathf.FloorToInt(ShownScore).ToString("00000");

					if(ShownBest < GlobalVar.BestScore){
						ShownBest += Mathf.Max(1,(GlobalVar.BestScore-ShownBest)*0.03f);
					}
					GameOverBest.text = Mathf.FloorToInt(ShownBest).ToString("00000");
					
				}
			}
		}

	}
}
