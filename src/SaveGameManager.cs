/*
 * Loads and saves one JSON save slot, chosen by the static saveGameIndex that the main menu sets
 * before loading the game scene. The file holds a single integer under "TestVar", which is shown
 * on screen every frame.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Linq;
using TMPro;

public class SaveGameManager : MonoBehaviour
{
    public static int saveGameIndex;
    private string saveFilePath;
    private int testVar;
    public TextMeshProUGUI testVarText;
    void Start()
    {
        saveFilePath = Application.persistentDataPath + "/SaveGame" + saveGameIndex + ".sav";
        LoadGame();
    }

    void Update()
    {
        testVarText.text = testVar.ToString();
    }

    public void SaveGame()
    {
        JObject jsonData = new JObject
        {
            ["TestVar"] = testVar,
        };
        File.WriteAllText(saveFilePath, jsonData.ToString());
    }

    public void LoadGame()
    {
        // Without a file the value stays 0, so a new slot starts empty.
        if(File.Exists(saveFilePath))
        {
            string jsonData = File.ReadAllText(saveFilePath);
            JObject saveData = JObject.Parse(jsonData);
            testVar = (int)saveData["TestVar"];
        }
    }

    public void TestVar(int x)
    {
        testVar += x;
    }

    public void GoToMainMenu()
    {
        SceneManager.LoadScene(9);
        // Saves after the scene load is requested; LoadScene completes on a later frame, so this
        // object still exists to write the file.
        SaveGame();
    }

}
