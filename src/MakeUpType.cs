/// <summary>
/// The makeup category open in Lv2.
/// </summary>
public enum MakeUpType
{
    None,
    Brow,
    Liner,
    Shadow,
    Lash,
    Blusher,
    Lipstick,
}
