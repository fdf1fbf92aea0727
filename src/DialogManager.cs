/*
 * Runs one conversation at a time. GetDialog fills a queue with an NPC's lines, stops the player
 * from moving and types the first line one letter per frame. LateUpdate then moves to the next
 * line on a controller button once typing has finished. After the last line it closes the box,
 * lets the player move again, and either adds or completes the quest attached to the conversation.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using AK.Wwise;

public class DialogManager : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI dialogTextBox;
    public GameObject textBox;
    private Queue<string> currentNPCDialog = new Queue<string>();
    private string currentNPCName;
    private bool inConversation;
    private Player player;
    private Quest currentQuest;
    private bool questAdd;
    private QuestManager questManager;
    private AK.Wwise.Event npcSound;
    private bool canTypeText;

    void Start()
    {
        player = FindObjectOfType<Player>();
        questManager = FindObjectOfType<QuestManager>();
    }

    public void GetDialog(string npcName, Dialog npcDialog, bool newMessage, AK.Wwise.Event sound, Quest quest = null, bool questAdd = true)
    {
        // A request that arrives during a conversation is dropped, not queued.
        if(inConversation)
        {
            return;
        }
        inConversation = true;
        textBox.SetActive(true);
        player.canMove = false;

        currentNPCName = npcName;
        currentNPCDialog.Clear();
        nameText.text = npcName;
        npcSound = sound;
        currentQuest = quest;
        this.questAdd = questAdd;
        // With newMessage false only the ending lines play; TalkingNPC passes false for a dialog
        // it has already shown.
        if(newMessage)
        {
            foreach(string text in npcDialog.dialog)
            {
                currentNPCDialog.Enqueue(text);
            }
        }
        foreach(string text in npcDialog.dialogEnding)
        {
            currentNPCDialog.Enqueue(text);
        }
        canTypeText = false;
        // There must be at least one line in total, because Dequeue on an empty queue throws.
        StartCoroutine(TypeSentance(currentNPCDialog.Dequeue()));
        npcSound.Post(gameObject);
    }

    void LateUpdate()
    {
        if(inConversation)
        {
            if(Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown(KeyCode.JoystickButton2))
            {
                // Presses are ignored while a line is still being typed, so a press can neither
                // skip ahead nor start a second typing coroutine.
                if(canTypeText)
                {
                    if(currentNPCDialog.Count > 0)
                    {
                        canTypeText = false;
                        StartCoroutine(TypeSentance(currentNPCDialog.Dequeue()));
                        npcSound.Post(gameObject);
                    }
                    else
                    {
                        textBox.SetActive(false);
                        inConversation = false;
                        player.canMove = true;
                        if(currentQuest != null)
                        {
                            // When true, the quest is handed to the player; when false, it is
                            // turned in and its reward runs through CompleteQuest.
                            if(questAdd)
                            {
                                questManager.AddQuest(currentQuest);
                            }
                            else
                            {
                                questManager.CompleteQuest(currentQuest);
                            }
                        }
                    }
                }
            }
        }
    }

    IEnumerator TypeSentance(string sentence)
    {
        dialogTextBox.text = "";
        foreach(char letter in sentence.ToCharArray())
        {
            dialogTextBox.text += letter;
            // Types one character per rendered frame, so the typing speed follows the frame rate.
            yield return new WaitForEndOfFrame();
        }
        // From this point a button press may advance to the next line.
        canTypeText = true;
    }
}
