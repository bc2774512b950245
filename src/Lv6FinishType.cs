/// <summary>
/// The phase of the Lv6 finish: None, Part1 (the judges vote), Part2 (done).
/// </summary>
public enum Lv6FinishType
{
    None,
    Part1,
    Part2,
}
