/// <summary>
/// The steps of the hair salon, one a tool; a step is the index of its tool in
/// Lv4View.useToolsTransList (0 shampoo … 8 dye). None is no step.
/// </summary>
public enum HairStep
{
    Shampoo = 0,
    Sprinkler = 1,
    Blower = 2,
    Comb = 3,
    HairCurler = 4,
    Rebonding = 5,
    HeadStyle = 6,
    HighLights = 7,
    HairDye = 8,
    None = -1,
}
