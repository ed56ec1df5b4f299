/// <summary>
/// The kind of match a game mode definition starts; Game.Start tells them apart.
/// </summary>
public enum GameMode
{
    Tutorial,
    QuickGame,
    Graveyard,
    Season,
}
