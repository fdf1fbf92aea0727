/*
 * Holds groups of reward objects and one event for each achievement. Each public reward method
 * switches on every object in its array and then invokes its event. TimeReward first reads the
 * elapsed time from the PlayerManager found at Start. It gives nothing when the run took longer
 * than the limit.
 */
using UnityEngine;
using UnityEngine.Events;

public class RewardManager : MonoBehaviour
{
    [Space]
    public GameObject[] herbRewards;
    //Events
    public UnityEvent herbReward;

    [Space()]
    public GameObject[] lostRingRewards;
    //Events
    public UnityEvent ringReward;

    [Space()]
    public GameObject[] unknownMapRewards;
    //Events
    public UnityEvent mapReward;

    [Space()]
    public GameObject[] collectedAllAnimalsRewards;
    //Events
    public UnityEvent allAnimalsReward;

    [Space()]
    public GameObject[] collectedAllHeartsRewards;
    //Events
    public UnityEvent allHeartsReward;

    [Space()]
    public GameObject[] diedRewards;
    //Events
    public UnityEvent diedReward;

    [Space()]
    public GameObject[] timeRewards;
    //Events
    public UnityEvent timeReward;

    [Space()]
    public GameObject[] ikarusRewards;
    //Events
    public UnityEvent ikarusReward;

    /// <summary>
    /// Time limit in minutes for TimeReward; a run that takes exactly this long still qualifies.
    /// </summary>
    public float timeInMinutes;

    PlayerManager playerManager;

    public void MedicalHerbReward()
    {
        // The objects are switched on before the event fires, so listeners already see the rewards
        // as active.
        foreach(GameObject gameObj in herbRewards)
        {
            gameObj.SetActive(true);
        }
        herbReward.Invoke();
    }

    public void LostRingReward()
    {
        foreach (GameObject gameObj in lostRingRewards)
        {
            gameObj.SetActive(true);
        }
        ringReward.Invoke();
    }

    public void UnknownMapReward()
    {
        foreach (GameObject gameObj in unknownMapRewards)
        {
            gameObj.SetActive(true);
        }
        mapReward.Invoke();
    }

    public void CollectedAllAnimalsReward()
    {
        foreach (GameObject gameObj in collectedAllAnimalsRewards)
        {
            gameObj.SetActive(true);
        }
        allAnimalsReward.Invoke();
    }

    public void CollectedAllHeartsReward()
    {
        foreach (GameObject gameObj in collectedAllHeartsRewards)
        {
            gameObj.SetActive(true);
        }
        allHeartsReward.Invoke();
    }

    public void DieReward()
    {
        foreach (GameObject gameObj in diedRewards)
        {
            gameObj.SetActive(true);
        }
        diedReward.Invoke();
    }

    /// <summary>
    /// TimeReward needs this lookup, so it must not be called before Start has run.
    /// </summary>
    private void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
    }


    public void TimeReward()
    {
        // The time is divided by 60, so it is treated as seconds. For example, 750 gives 12.5
        // minutes, which fails a limit of 12 but passes a limit of 12.5.
        var minutes = playerManager.time / 60d;
        if(minutes > timeInMinutes)
        {
            return;
        }

        foreach (GameObject gameObj in timeRewards)
        {
            gameObj.SetActive(true);
        }
        timeReward.Invoke();
    }

    public void IkarusReward()
    {
        foreach(GameObject gameObj in ikarusRewards)
        {
            gameObj.SetActive(true);
        }
        ikarusReward.Invoke();
        print("IKARUS");
    }
}
