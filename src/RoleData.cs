/// <summary>
/// The player's character, as the profile shows it.
/// </summary>
public class RoleData
{
    public int fans;
}
