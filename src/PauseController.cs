/*
 * Flips GameStateManager between Paused and Running on each Escape press, and any state other than
 * Paused becomes Paused.
 */
using UnityEngine;

public class PauseController : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameState change = GameStateManager.Instance.CurrentGameState == GameState.Paused ? GameState.Running : GameState.Paused;
            GameStateManager.Instance.SetState(change);
        }
    }
}
