using UnityEngine;

/// <summary>
/// The player's character. Plain C# singleton, so it outlives scene loads. The map fills role.fans
/// and rank from what the competition saved (MapUi.SetRoleInfo).
/// </summary>
public class MainRole
{
    public static readonly MainRole Instance = new MainRole();

    public RoleData role = new RoleData();

    public int rank;

    // The makeup painted in Lv2.
    public Texture browTex, eyeLineTex, eyeShadowTex, eyeLashTex, blusherTex, lipstickDTex, lipstickUTex;

    // The clothes and skates chosen in Lv3: paths under the streaming assets.
    public string clothPath, bClothPath, assPath, bAssPath, lHipPath, rHipPath, earingPath, headPath, bHeadPath;
    public string shoesState1Path, shoesState2Path, shoesState3Path, shoesState4Path, shoesState5Path;
    public string rollState1Path, rollState2Path, rollState3Path, rollState4Path;

    // The hairstyle and hair colour chosen in Lv4. Hue 0 and saturation 1 leave the hair as drawn.
    public string headStyleFront, headStyleFrontD, headStyle1Path, headStyle1DPath, headStyle2Path, headStyle2DPath, headStyle3Path;
    public string headColorFrontPath, headColorPath1, headColorPath2, headColorPath3;
    public float headH, headS = 1f, headColorH, headColorS = 1f;
}
