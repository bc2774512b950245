/// <summary>
/// Whether a Lv7 dance move brings the girl near.
/// </summary>
public enum MatchMoveType
{
    None,
    Near,
}
