/*
 * Builds the main menu: a canvas with MainMenuManager and three save-slot texts, and a child with
 * an Animator and SceneTransitions wired to Wwise ambience bank, events and switch. A separate
 * AudioManager gets its SFX bank and a test event.
 */
using TMPro;
using UnityEngine;

namespace Example.Scenes
{
    public static class Menu
    {
        public static void Build()
        {
            var canvas = Kit.Obj("MenuCanvas", 0f, 0f);
            var menu = Kit.Add<MainMenuManager>(canvas);
            menu.saveGameText = new TextMeshProUGUI[3];
            // Slot i is placed at y = i, so the texts sit at 0, 1 and 2 under the canvas.
            for (int i = 0; i < 3; i++)
                menu.saveGameText[i] = Kit.Add<TextMeshProUGUI>(Kit.Obj("Slot" + (i + 1) + "Text", 0f, i, canvas.transform));

            var transitions = Kit.Obj("SceneTransitions", 0f, 0f, canvas.transform);
            Kit.Animator(transitions);
            var st = Kit.Add<SceneTransitions>(transitions);
            st.atmoBank = new AK.Wwise.Bank("Ambience");
            st.atmoEvent = new AK.Wwise.Event("Play_MenuAmbience");
            st.atmoEventSwitch = new AK.Wwise.Event("Play_AmbienceSwitch");
            st.atmoSwitch = new AK.Wwise.Switch("Menu");

            var audio = Kit.Add<AudioManager>(Kit.Obj("AudioManager", 0f, 0f));
            audio.sfxBank = new AK.Wwise.Bank("SFX");
            audio.testPlay = new AK.Wwise.Event("Play_Test");
        }
    }
}
