/*
 * An NPC that talks through DialogManager and gives or takes quests. OnInteract checks the quest
 * list first: a fulfilled quest plays its turn-in dialog and is dropped, and a started quest plays
 * its start dialog. Otherwise the NPC plays the first unread HighPriority dialog, or else the
 * front entry of unreadDialog. It also moves to whichever teleport point has the player nearby,
 * and fades its interact prompt in or out.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using AK.Wwise;

public class TalkingNPC : NPC
{

    [Header("NPC Stats")]
    public string npcName;
    private DialogManager dialogManager;
    private QuestManager questManager;
    private int currentDialog;
    public Dialog[] dialogStates;
    /// <summary>
    /// Pending dialogs. A read entry is removed only while others remain, so the last one stays and
    /// is repeated with newMessage false, which plays only its ending lines.
    /// </summary>
    public List<Dialog> unreadDialog;
    
    /// <summary>
    /// Decides whether the next dialog plays its opening lines; AddDialog and a turned-in quest set
    /// it back to true.
    /// </summary>
    private bool newMessage = true;
    [Header("Teleport")]
    public Transform[] npcPositions;
    public float teleportationRange;
    public LayerMask whatIsPlayer;

    [Header("Interact")]
    public TextMeshProUGUI interactText;
    private bool playerInNear;

    [Header("Quest")]
    public List<Quest> questList;

    [Header("Audio")]
    public AK.Wwise.Event speakSound;

    public virtual void Start()
    {
        dialogManager = FindObjectOfType<DialogManager>();
        questManager = FindObjectOfType<QuestManager>();
        // currentDialog starts at 0, so the first state becomes the first pending dialog; an empty
        // dialogStates array throws here.
        if(dialogStates[currentDialog] != null)
        {
            unreadDialog.Add(dialogStates[currentDialog]);
        }
    }

    void Update()
    {
        Teleport();
        if (playerInNear)
        {
            // Fades in at a constant 4 alpha per second, which reaches full in a quarter second.
            // Fading out moves a share of 8 times deltaTime of the remaining alpha each frame, so
            // it slows as it nears zero.
            interactText.color = new Color(interactText.color.r, interactText.color.g, interactText.color.b, Mathf.MoveTowards(interactText.color.a, 1, 4 * Time.deltaTime));
        }
        else
        {
            interactText.color = new Color(interactText.color.r, interactText.color.g, interactText.color.b, Mathf.Lerp(interactText.color.a, 0, 8 * Time.deltaTime));
        }
    }

    public override void OnInteract()
    {
        foreach(var quest in questList)
        {
            if (quest != null)
            {
                if (quest.questFullfilled)
                {
                    dialogManager.GetDialog(npcName, quest.fullfillQuestDialog, true, speakSound, quest, false);
                    // The list is changed inside the foreach; this works only because the method
                    // returns right after, and carrying on with the loop would throw.
                    questList.Remove(quest);
                    if(unreadDialog.Count > 0 && unreadDialog[0].alreadyRead)
                    {
                        unreadDialog.Remove(unreadDialog[0]);
                    }
                    unreadDialog.Add(quest.dialogAfterQuestFullFilled);
                    newMessage = true;
                    return;
                }
                else if(quest.questStarted)
                {
                    // A started quest replays its dialog when it was never read, when nothing is
                    // pending, or when the front pending entry is already read. Otherwise the
                    // pending dialog is shown first.
                    if(!quest.alreadyReadDialog || unreadDialog.Count < 1 || unreadDialog[0].alreadyRead)
                    {
                        // A quest that is already fulfillable is not passed on, so closing the
                        // dialog does not add it to QuestManager a second time.
                        if(quest.canFullfillQuest)
                        {
                            dialogManager.GetDialog(npcName, quest.getQuestDialog, !quest.alreadyReadDialog, speakSound);
                        }
                        else
                        {
                            dialogManager.GetDialog(npcName, quest.getQuestDialog, !quest.alreadyReadDialog, speakSound, quest);
                        }
                        quest.canFullfillQuest = true;
                        quest.alreadyReadDialog = true;
                        return;
                    }
                }
            }
        }

        if (unreadDialog.Count > 0)
        {
            foreach (var dialog in unreadDialog)
            {
                if(dialog.dialogType == Dialog.DialogType.HighPriority)
                {
                    if(!dialog.alreadyRead)
                    {
                        dialogManager.GetDialog(npcName, dialog, newMessage, speakSound);
                        dialog.alreadyRead = true;

                        if(unreadDialog.Count > 1)
                        {
                            unreadDialog.Remove(dialog);
                            print("remove: " + dialog.dialog[0]);
                        }
                        else
                        {
                            newMessage = false;
                        }
                        return;
                    }
                }
            }

            dialogManager.GetDialog(npcName, unreadDialog[0], newMessage, speakSound);
            unreadDialog[0].alreadyRead = true;

            if (unreadDialog.Count > 1)
            {
                unreadDialog.Remove(unreadDialog[0]);
            }
            else
            {
                newMessage = false;
            }
            return;
        }
    }

    public override void InNear()
    {
        playerInNear = true;
    }

    public override void NotInNear()
    {
        playerInNear = false;
    }

    public void AddDialog(int dialogIndex)
    {
        // dialogIndex is 1-based, so AddDialog(1) adds dialogStates[0].
        dialogIndex--;
        // Every NoneStackable entry is dropped first, so only the other types pile up. Looping
        // over ToArray() allows removal from the list inside the loop.
        foreach (var dialog in unreadDialog.ToArray())
        {
            if(dialog.dialogType == Dialog.DialogType.NoneStackable)
            {
                unreadDialog.Remove(dialog);
            }
        }
        unreadDialog.Add(dialogStates[dialogIndex]);
        newMessage = true;
    }
    
    void Teleport()
    {
        // The first point with the player inside its circle wins; if there is none, the NPC stays
        // where it is.
        foreach (var position in npcPositions)
        {
            if (Physics2D.OverlapCircle(position.position, teleportationRange, whatIsPlayer))
            {
                transform.position = position.position;
                transform.rotation = position.rotation;
                return;
            }
        }
    }

    void OnDrawGizmos()
    {
        if(npcPositions.Length == 0)
        {
            return;
        }

        foreach (var position in npcPositions)
        {
            Gizmos.DrawWireSphere(position.position, teleportationRange);
        }
    }
}
