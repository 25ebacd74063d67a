/// <summary>
/// Byte-backed and positional: None is 0, NextTurnClicked is 4.
/// </summary>
public enum MultiplayerStatus : byte
{
    None,
    BattlePrepLoading,     // Client --> Server
    GameInitialized,       // Server <--> Client
    StartDayClicked,       // Server <-- Client
    NextTurnClicked        // Server <-- Client
}
