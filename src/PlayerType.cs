/// <summary>
/// Who drives a car: the local player, the computer, or another client (a remote copy).
/// </summary>
public enum PlayerType
{
    Player,
    Ai,
    Enemy
}
