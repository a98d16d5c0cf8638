/// <summary>
/// The states GameStateManager holds; a new manager is Running.
/// </summary>
public enum GameState
{
    Running,
    Paused
}
