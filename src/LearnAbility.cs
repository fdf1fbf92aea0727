/*
 * NPC that teaches the player an animal form when talked to. Start sets the animal's animator to a
 * slowed, sitting pose. OnInteract takes the chosen animal component from the player object and
 * adds it to PlayerManager.animals. It then shows the animal UI and carries on with the base
 * talking behaviour.
 */
using UnityEngine;

public class LearnAbility : TalkingNPC
{
    [Header("Learn Ability")]
    public AnimalToLearn abilityToLearn;


    public enum AnimalToLearn
    {
        Fox,
        Mole,
        Squirrel,
        Fish,
        Owl
    }

    PlayerManager playerManager;

    public Animator animalAnimator;
    public GameObject animalUI;

    public override void Start()
    {
        base.Start();
        playerManager = FindObjectOfType<PlayerManager>();

        animalAnimator.SetBool("Stationary", true);
        animalAnimator.SetBool("Sitting", true);
        animalAnimator.SetBool("NearPlayer", true);
        // The idle plays at a fifth of normal speed, except for the owl, which gets 0.6.
        animalAnimator.speed = 0.2f;
        if(abilityToLearn == AnimalToLearn.Owl)
        animalAnimator.speed = 0.6f;

    }

    public override void OnInteract()
    {
        // Each case fetches the matching component already on the player object and adds it only
        // when it is not yet in the list. Talking again therefore adds no duplicates. Owl maps to
        // the Bird component.
        switch (abilityToLearn)
        {
            case AnimalToLearn.Fox:
                Fox fox = playerManager.gameObject.GetComponent<Fox>();
                if (!playerManager.animals.Contains(fox))
                {
                    playerManager.animals.Add(fox);
                    print("AddFox");
                }
                break;

            case AnimalToLearn.Mole:
                Mole mole = playerManager.gameObject.GetComponent<Mole>();
                if (!playerManager.animals.Contains(mole))
                {
                    playerManager.animals.Add(mole);
                }
                break;

            case AnimalToLearn.Squirrel:
                Squirrel squirrel = playerManager.gameObject.GetComponent<Squirrel>();
                if (!playerManager.animals.Contains(squirrel))
                {
                    playerManager.animals.Add(squirrel);
                }
                break;

            case AnimalToLearn.Fish:
                Fish fish = playerManager.gameObject.GetComponent<Fish>();
                if (!playerManager.animals.Contains(fish))
                {
                    playerManager.animals.Add(fish);
                }
                break;

            case AnimalToLearn.Owl:
                Bird bird = playerManager.gameObject.GetComponent<Bird>();
                if (!playerManager.animals.Contains(bird))
                {
                    playerManager.animals.Add(bird);
                }
                break;
        }

        // The UI is shown and the base interaction runs for every enum value, even when the animal
        // was already known.
        animalUI.SetActive(true);

        base.OnInteract();
    }
}
