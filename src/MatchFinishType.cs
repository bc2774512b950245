/// <summary>
/// The phase of the Lv7 finish button.
/// </summary>
public enum MatchFinishType
{
    Part1,
    Part2,
    Part3,
}
