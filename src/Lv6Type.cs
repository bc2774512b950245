/// <summary>
/// The skate part open in Lv6.
/// </summary>
public enum Lv6Type
{
    None,
    Chartlit,
    Decoration,
    Shoelace,
    Shoes,
    Wheels,
}
