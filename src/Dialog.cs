/*
 * Serializable data for one conversation: its stacking type, its opening lines, its ending lines
 * and whether it has been read.
 */
using UnityEngine;

[System.Serializable]
public class Dialog
{
    public enum DialogType
    {
        NoneStackable,
        Stackable,
        HighPriority,
        Quest
    }

    public DialogType dialogType;
    [TextArea(3, 3)] public string[] dialog;
    [TextArea(3, 3)] public string[] dialogEnding;
    [HideInInspector] public bool alreadyRead;
}
