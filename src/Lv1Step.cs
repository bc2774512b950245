/// <summary>
/// The steps of the face spa, one a tool; a step is the index of its tool in Lv1View.m_usetoolList.
/// None is no step: it locks nothing.
/// </summary>
public enum Lv1Step
{
    MildyWash = 0,
    Sprinkler = 1,
    SteamMachine = 2,
    Tweezers = 3,
    Apn = 4,
    Cream = 5,
    None = -1,
}
