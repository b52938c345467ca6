using UnityEngine;

/// <summary>
/// Base of the compass mini-games that a CompassFaceMG runs while its face plays: StartGame opens
/// the level file that the riddle's mini-game phase names, IsFinish tells when every level is won.
/// </summary>
public abstract class CompassMG : MonoBehaviour
{
    public abstract void Pause(bool bPause);

    public abstract void SetEnable(bool bEnable);

    public abstract void Reset();

    public abstract bool IsFinish();

    public abstract void StartGame(int id, string doc);

    public abstract void EndGame();
}
