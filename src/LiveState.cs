/// <summary>
/// Values are compared against TELMEVELPlayerData.liveState cast to int, so their order matters.
/// </summary>
public enum LiveState
{
    Normal,         // Normal
    OnPlane,        // OnPlane
    OnParachute,    // OnParachute
    OnVehicle,      // OnVehicle
    DBNO,           // DBNO
    Dead,           // Dead
    Disconnected    // Disconnected
}
