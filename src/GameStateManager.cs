/*
 * Holds one lazily created shared instance that records the current GameState and raises
 * OnGameStateChanged only when SetState receives a value different from the current one.
 */
using UnityEngine;


public class GameStateManager
{

    private static GameStateManager instance = null;

    public static GameStateManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameStateManager();
            }
            return instance;
        }
    }

    public GameState CurrentGameState { get; private set; }

    public event GameStateChangeHandler OnGameStateChanged;

    public delegate void GameStateChangeHandler(GameState newGameState);

    GameStateManager() { }

    public void SetState(GameState newGameState)
    {
        // Setting the same state twice does nothing, so listeners are not notified again for a
        // repeated state.
        if (newGameState == CurrentGameState)
            return;
        CurrentGameState = newGameState;

        // Execute if change listeners exist.
        if (OnGameStateChanged != null)
            OnGameStateChanged(newGameState);
    }
}
