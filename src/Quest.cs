/*
 * Data and progress flags for one quest: its banner texts and icon, the three dialogs an NPC plays
 * around it, and a reward event that QuestManager invokes on completion.
 */
using UnityEngine;
using UnityEngine.Events;

public class Quest : MonoBehaviour
{
    public string title;
    public Sprite questIcon;
    [TextArea(2, 2)] public string addDescription;
    [TextArea(2, 2)] public string updateDescription;
    [TextArea(2, 2)] public string completedDescription;
    public Dialog getQuestDialog;
    public Dialog fullfillQuestDialog;
    public Dialog dialogAfterQuestFullFilled;
    [HideInInspector] public bool alreadyReadDialog;
    /// <summary>
    /// TalkingNPC sets this once the start dialog has been shown, and QuestManager.UpdateQuest
    /// requires it.
    /// </summary>
    [HideInInspector] public bool canFullfillQuest;
    [HideInInspector] public bool questFullfilled;
    [HideInInspector] public bool questStarted;
    public UnityEvent questReward;

    public void StartQuest()
    {
        questStarted = true;
        print("StartQuest");
    }
}
