/*
 * Starts the scene's ambient Wwise sound at Start, but only when the bank, the event and the
 * switch are all assigned. It loads the bank, sets the switch and posts the event on this object.
 * It also loads scenes by build index, fires the "On" trigger on its own Animator and quits the
 * application.
 */
using AK.Wwise;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransitions : MonoBehaviour
{
    public Bank atmoBank;
    public AK.Wwise.Event atmoEvent;
    public AK.Wwise.Event atmoEventSwitch;
    public Switch atmoSwitch;

    Animator blackScreen;

    private void Start()
    {
        blackScreen = GetComponent<Animator>();
        if(atmoBank != null && atmoEvent != null && atmoSwitch != null)
        {
            atmoBank.Load();
            atmoSwitch.SetValue(gameObject);
            atmoEvent.Post(gameObject);
            
        }
    }

    public void SwitchScene(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
    }

    public void ActivateBlackScreen()
    {
        blackScreen.SetTrigger("On");
    }

    public void ExitGame()
    {
        Application.Quit();
        atmoEvent.Stop(gameObject);
    }
}
