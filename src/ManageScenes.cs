/*
 * Streams the level as additive scenes. Start loads the current scene and its neighbours.
 * SwitchScene unloads neighbours that are no longer needed, loads new ones, records the new set
 * and switches the ambience to the level's atmosphere.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using AK.Wwise;

public class ManageScenes : MonoBehaviour
{
    [SerializeField] private int currentScene = 0;
    [SerializeField] private int[] currentNearbyScenes;

    [SerializeField] private Bank atmo;
    [SerializeField] private AK.Wwise.Event atmoEvent;
    [SerializeField] private AK.Wwise.Event updateEvent;
    [SerializeField] private Switch currentAtmo;

    void Awake()
    {
        atmo.Load();
        // The switch is set before the event is posted, so the ambience starts with it.
        currentAtmo.SetValue(gameObject);
        atmoEvent.Post(gameObject);
    }

    void Start()
    {
        SceneManager.LoadScene(currentScene, LoadSceneMode.Additive);
        foreach (var scene in currentNearbyScenes)
        {
            SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        }
    }

    void PrintScenes(string header, int[] scenes)
    {
        Debug.Log("==== " + header + " ====");
        foreach (var scene in scenes)
        {
            Debug.Log(scene + ": " + SceneManager.GetSceneByBuildIndex(scene).name);
        }
    }

    public void SwitchScene(int newScene, int[] nearbyScenes, Level currentLevel)
    {
        // Entering the scene that is already current changes nothing.
        if (newScene == currentScene)
        {
            return;
        }

	    // This loop variable hides the currentScene field; it stands for each old neighbour.
	    foreach (var currentScene in currentNearbyScenes)
	    {
		    // Example: old neighbours {2,3}, new scene 4 with neighbours {3,5}. Scene 2 is
		    // unloaded and 3 is kept; the next loop then loads 5.
		    if(!nearbyScenes.Contains(currentScene) && currentScene != newScene)
		    {
			    print("unload " + currentScene);
			    SceneManager.UnloadSceneAsync(currentScene);
		    }
	    }

	    foreach (var newTempScene in nearbyScenes)
	    {
		    // Already-loaded scenes are skipped so a scene shared by both sets is not loaded
		    // twice; one left out of the last set still reports loaded while it unloads, so it
		    // is loaded again.
		    if (!SceneManager.GetSceneByBuildIndex(newTempScene).isLoaded || (newTempScene != currentScene && !currentNearbyScenes.Contains(newTempScene)))
		    {
			    print("load " + newTempScene);
			    SceneManager.LoadSceneAsync(newTempScene, LoadSceneMode.Additive);
		    }
	    }

        // These are stored only after both loops, because the loops compare against the old set.
        currentScene = newScene;
        currentNearbyScenes = nearbyScenes;

        currentLevel.levelAtmo.SetValue(gameObject);
        updateEvent.Post(gameObject);
        atmoEvent.Post(gameObject);
        print(currentLevel.levelAtmo);
    }
}
