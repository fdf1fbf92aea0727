/*
 * Main menu for numbered save slots. It labels each slot by whether its save file exists. It
 * starts play in a slot by storing the slot's index for SaveGameManager and loading a scene. It
 * can also delete a slot's file.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using TMPro;

public class MainMenuManager : MonoBehaviour
{
    public TextMeshProUGUI[] saveGameText;

    void Update()
    {
        for (int i = 0; i < saveGameText.Length; i++)
        {
            // File names are 1-based: label index 0 checks SaveGame1.sav.
            if(File.Exists(Application.persistentDataPath + "/SaveGame" + (i + 1) + ".sav"))
            {
                saveGameText[i].text = "Game exists";
            }
            else
            {
                saveGameText[i].text = "New Game";
            }
        }
    }

    public void OnPlayWorld(int saveWorldIndex)
    {
        SaveGameManager.saveGameIndex = saveWorldIndex;
        SceneManager.LoadScene(8);
    }

    public void OnClearWorld(int clearWorldIndex)
    {
        if(File.Exists(Application.persistentDataPath + "/SaveGame" + clearWorldIndex + ".sav"))
        {
            File.Delete(Application.persistentDataPath + "/SaveGame" + clearWorldIndex + ".sav");
        }
    }

}
