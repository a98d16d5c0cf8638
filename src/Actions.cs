using System;

/// <summary>
/// The game's events. Each field always holds a delegate, so they are raised without a null check
/// and joined with += and -=.
/// </summary>
public static class Actions
{
    public static Action OnGameOver = delegate { };
    public static Action OnDoorChoose = delegate { };
    public static Action OnPowerEnd = delegate { };
    public static Action OnGravity = delegate { };
    public static Action OnGravityExit = delegate { };
    public static Action OnColliderEnter = delegate { };
    public static Action OnPickup = delegate { };
    public static Action OnPowerDebuff = delegate { };
    public static Action OnTimer = delegate { };
}
