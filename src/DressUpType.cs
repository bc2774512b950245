/// <summary>
/// The dress-up category open in Lv3.
/// </summary>
public enum DressUpType
{
    None,
    Cloth,
    Dress,
    Shoes,
    Earing,
    Head,
}
