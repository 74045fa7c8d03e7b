/*
 * Static fields shared by the player, pickup and game scripts: scroll speed, round flags, gas,
 * level, player position, scores, and saved mail and reward state.
 */
using UnityEngine;

public class GlobalVar : MonoBehaviour {
	
	public static float Speed = 5;
    public static float BaseSpeed = 3.2f;
	public static bool ifDead = false;
    public static bool ifGameStart = false;
    public static float MyGas = 21;
    public static float NowLevel = 0;
	public static Vector3 RenmevelPos;
    public static float MyScore = 0;
    
    public static float BestScore = 0;
	public static string MailAddress = "Enter Here" ;
    public static int ifSendMail = 0;
    public static int GotCode = 0;
}
