/// <summary>
/// The player's character. Plain C# singleton, so it outlives scene loads. The map fills role.fans
/// and rank from what the competition saved (MapUi.SetRoleInfo).
/// </summary>
public class MainRole
{
    public static readonly MainRole Instance = new MainRole();

    public RoleData role = new RoleData();

    public int rank;
}
