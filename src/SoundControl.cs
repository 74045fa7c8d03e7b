/*
 * Plays short clips by name and keeps one background music object active. Awake copies the
 * inspector clips and prefab into statics so the static PlaySound and SwitchBGM work without an
 * instance, which means Awake must run before PlaySound. Update advances the shared replay timer
 * and applies the chosen BGM.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour
{

    public GameObject AudioMan;
    public AudioClip[] Taps;

    public AudioSource[] BGMs;

    static GameObject MyAudioMan;
    static AudioClip[] MyTaps = null;
    static string CurrentName;
    static float SinceLastPlay;
    static string nowBGM;

    // Use this for initialization
    void Awake()
    {

        MyTaps = new AudioClip[Taps.Length];
        for (int i = 0; i < Taps.Length; i++)
            MyTaps[i] = Taps[i];

        MyAudioMan = AudioMan;
    }

    // Update is called once per frame
    void Update()
    {

        // The timer stops growing once it passes 20 seconds.
        if (SinceLastPlay < 20f)
            SinceLastPlay += Time.deltaTime;

        // Runs every 20th frame, so a switch shows within 20 frames; a name matching no BGM object
        // deactivates them all.
        if (Time.frameCount % 20 == 0)
        {
            for (int i = 0; i < BGMs.Length; i++)
            {
                if (nowBGM == BGMs[i].gameObject.name)
                {
                    BGMs[i].gameObject.SetActive(true);
                }
                else {
                    BGMs[i].gameObject.SetActive(false);
                }
            }
        }

    }

    static public void SwitchBGM(string BGMname)
    {
        nowBGM = BGMname;
    }

    static public void PlaySound(string SoundName, bool NoOverLay = false)
    {

        for (int i = 0; i < MyTaps.Length; i++)
        {
            // With duplicate names, only the first match plays: it sets CurrentName and zeroes
            // SinceLastPlay, so later matches fail the check.
            if (MyTaps[i].name == SoundName)
            {
                float value = 0.2f;

                if (NoOverLay == true)
                    value = MyTaps[i].length;

                // A different name always plays; the same name plays again only after SinceLastPlay
                // exceeds the gap, e.g. 0.2 seconds, or the full clip length when NoOverLay is
                // set.
                if (SoundName != CurrentName || SinceLastPlay > value)
                {
                    // Each play spawns a new copy of the prefab.
                    GameObject s = Instantiate(MyAudioMan) as GameObject;
                    s.GetComponent<AudioSource>().clip = MyTaps[i];
                    s.GetComponent<AudioSource>().Play();
                    CurrentName = SoundName;
                    SinceLastPlay = 0;
                }

            }

        }

    }

}
