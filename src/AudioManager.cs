/*
 * Loads a sound bank on Awake, then posts a test event from this object each time the left mouse
 * button is pressed.
 */
using UnityEngine;
using AK.Wwise;

public class AudioManager : MonoBehaviour
{
    public AK.Wwise.Event testPlay;
    public Bank sfxBank;

    void Awake()
    {
        sfxBank.Load();
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Mouse0))
        {
            testPlay.Post(gameObject);
        }
    }
}
