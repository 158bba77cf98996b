/*
 * Clicking marks the tutorial as played and saves the game.
 */
using UnityEngine;

public class ForcePlayedTutorial : Entity 
{
    void OnClick()
    {
        DataManager.Instance.PlayedTutorial = true;
        DataManager.Instance.SaveGame();
    }
}
