/*
 * Tracks active quests and shows a banner for each quest event. AddQuest, UpdateQuest and
 * CompleteQuest all fill the same UI fields with a title, a state label, a description and an
 * icon. Each then raises the animator's "On" flag and clears it again after 4 seconds.
 */
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuestManager : MonoBehaviour
{
    [HideInInspector] public List<Quest> activeQuests;
    public QuestUI questUI;
    public GameObject questInfo;
    
    void Awake()
    {
        questInfo.SetActive(true);
    }

    public void AddQuest(Quest newQuest)
    {
        questUI.questName.text = newQuest.title;
        questUI.questState.text = "New Quest";
        questUI.questDescription.text = newQuest.addDescription;
        questUI.questImage.sprite = newQuest.questIcon;
        activeQuests.Add(newQuest);

        questUI.questAnimator.SetBool("On", true);
        // The banner stays up for 4 seconds and is then hidden by resetting the "On" flag; an
        // earlier banner's timer is stopped, so it does not hide this one early.
        StopAllCoroutines();
        StartCoroutine(TurnOffGameObject(4, questUI.questAnimator));
    }

    public void UpdateQuest(Quest newQuest)
    {
        // The update banner shows only once, and only for a quest that is ready to turn in. This
        // call sets questFullfilled, which TalkingNPC then checks before playing the turn-in
        // dialog.
        if(!newQuest.canFullfillQuest)
        {
            return;
        }
        if(newQuest.questFullfilled)
        {
            return;
        }
        newQuest.questFullfilled = true;
        questUI.questName.text = newQuest.title;
        questUI.questState.text = "Update Quest";
        questUI.questDescription.text = newQuest.updateDescription;
        questUI.questImage.sprite = newQuest.questIcon;

        questUI.questAnimator.SetBool("On", true);
        StopAllCoroutines();
        StartCoroutine(TurnOffGameObject(4, questUI.questAnimator));
    }

    public void CompleteQuest(Quest newQuest)
    {
        // There is no guard here, unlike UpdateQuest, so each call invokes the reward again.
        newQuest.questReward.Invoke();
        questUI.questName.text = newQuest.title;
        questUI.questState.text = "Completed Quest";
        questUI.questDescription.text = newQuest.completedDescription;
        questUI.questImage.sprite = newQuest.questIcon;

        questUI.questAnimator.SetBool("On", true);
        StopAllCoroutines();
        StartCoroutine(TurnOffGameObject(4, questUI.questAnimator));
    }

    /// <summary>
    /// This only clears the animator flag; hiding the banner is left to the animator.
    /// </summary>
    IEnumerator TurnOffGameObject(float timeToTurnOff, Animator questAnimator)
    {
        yield return new WaitForSeconds(timeToTurnOff);
        questAnimator.SetBool("On", false);
    }

    /// <summary>
    /// References to the banner's UI elements, assigned in the Inspector.
    /// </summary>
    [System.Serializable]
    public struct QuestUI
    {
        public TextMeshProUGUI questName;
        public TextMeshProUGUI questDescription;
        public TextMeshProUGUI questState;
        public Image questImage;
        public Image questImageFrame;
        public Animator questAnimator;
    }
}
