/*
 * Runs the level-3 dress-up scene: it loads the background, preloads the makeup, cloth and hair
 * parts, and plays an intro in which the character rolls into place while a looping track plays.
 * It then shows the first selection. Each item click takes the suffix after "_" in the clicked
 * object's name and builds asset paths from it. Those textures are swapped onto parts of girlArm,
 * the chosen path is stored on MainRole.Instance, and a particle effect plays. The reset handlers
 * load the "_13" assets instead. A shared sound counter spaces out the random voice clips.
 */
using DG.Tweening;
using MiniTooltip;
using UnityEngine;
using UnityEngine.UI;

public class Lv3View : CommonViewManager
{
    private Transform _girlTrans;
    public ParticleSystem clothPs;
    public ParticleSystem shoesePs;
    public ParticleSystem dressPs;
    public ParticleSystem neckLacePs;
    public ParticleSystem sodingPs;
    private Transform _bgSprTrans;
    /// <summary>
    /// Exists only to carry the name "item_13", so OnResetShoesClick can reuse OnShoesClick with
    /// index "13".
    /// </summary>
    private GameObject _defaultShoesObj = null;
    /// <summary>
    /// Handle returned by PlayMusic for the looping roller track. Null or empty means no track is
    /// running, which lets StartUp start at most one copy and stop it when the move ends.
    /// </summary>
    public string m_Id2 = null;

    public override void PreLoad()
    {
        _defaultShoesObj = new GameObject();
        _defaultShoesObj.name = "item_13";
        // Must run before the next line, which reads _bgSprTrans; BindController is what assigns
        // it.
        BindController ();
        _bgSprTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance.GetAsset("CTW0022/Lv3/dressroom.png", ResManager.AssetPath.StreamingAssets).sprite;
        ResetSoundCount();

        PreLoadByMakeUp();
        PreLoadByCloth();
        PreLoadByHairUp();
        // Clicks are enabled only after every preload step has run.
        GameManager.Instance.canClick = true;
    }

    void OnDestroy()
    {
        // Releases what ResManager loaded once this view is destroyed.
        ResManager.Instance.DisposeAll(false);
    }

    public override void BindController()
    {
        _bgSprTrans = transform.Find("BgObj/bgSpr");
        _girlTrans = transform.Find("CaracterObj");
    }

    public override void StartUp()
    {
        // The character starts moving only after the first guide finishes and calls back.
        Lv3Controller.Instance.ui.Lv3Guid1(() =>
        {
            Lv3Controller.Instance.ui.OverPlayCoatch();
            if ( string.IsNullOrEmpty(m_Id2) ){
                m_Id2 = AudioManager.Instance.PlayMusic("LVAll/roller animation", 1f, true, false, true);
            }
            girlArm.GetComponent<Animator>().Play("0022_action_run");
            // Kills any running tween on the character first, so the 3-second move to its spot has
            // no competing tween.
            _girlTrans.DOKill();
            _girlTrans.DOLocalMove(new Vector3(0.06f, -3.66f, 0f), 3f).OnComplete(() =>
            {
                // Stops the roller track only if a handle is held, then empties the handle so a
                // later StartUp can start it again.
                if ( !string.IsNullOrEmpty(m_Id2) ){
                    AudioManager.Instance.StopMusicByGUID(m_Id2);
                    m_Id2 = string.Empty;
                }
                girlArm.GetComponent<Animator>().Play("022_girl_breath");
                AudioManager.Instance.PlaySoundEffect("Tools/fly", 1f, 0f, true);
                // The first selection appears only after the character has arrived.
                Lv3Controller.Instance.ui.ShowFirSelect();
            });
        });
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so PlayFinishPs is called only while this view is
        // enabled.
        Messenger.AddListener("LV_FINISH", PlayFinishPs);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LV_FINISH", PlayFinishPs);
    }


    public void OnClothClick(GameObject ob)
    {
        RandomPlaySound();
        RandomPlayAnimatorByGirl();
        Lv3Controller.Instance.ui.StarJudge();
        // Keeps the text after the first "_"; "item_5" gives "5". A name with no "_" gives IndexOf
        // -1, so the whole name is used.
        var index = ob.name.Substring(ob.name.IndexOf("_") + 1);
        // The path is written to MainRole.Instance inside the completion callback, so it is
        // recorded only when that callback runs; the particle effect plays there too.
        LoadTexture2DReplaceCloth("CTW0022/Lv3/cloth/cloth_" + index + ".png", girlArm, "cloth", () =>
        {
            MainRole.Instance.clothPath = "CTW0022/Lv3/cloth/cloth_" + index + ".png";
            clothPs.Play();

        });
        LoadT2DReplaceFrame("CTW0022/Lv3/cloth/back_cloth_" + index + ".png", girlArm, "back_cloth", () =>
        {
            MainRole.Instance.bClothPath = "CTW0022/Lv3/cloth/back_cloth_" + index + ".png";

        });

    }

    public void OnResetClothClick()
    {
        // Unlike OnClothClick, this plays no sound, animation or star check; it loads the "_13"
        // textures and clears the recorded paths to empty.
        LoadTexture2DReplaceCloth("CTW0022/Lv3/cloth/cloth_13.png", girlArm, "cloth", () =>
        {
            MainRole.Instance.clothPath = string.Empty;
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/cloth/back_cloth_13.png", girlArm, "back_cloth", () =>
        {
            MainRole.Instance.bClothPath = string.Empty;

        });
    }

    public void OnDressClick(GameObject ob)
    {
        RandomPlaySound();
        Lv3Controller.Instance.ui.StarJudge();
        // Picks four parts (front hip, back hip, left and right leg) by the same index, but does
        // not call RandomPlayAnimatorByGirl as the cloth and shoe handlers do.
        var index = ob.name.Substring(ob.name.IndexOf("_") + 1);
        LoadTexture2DReplaceCloth("CTW0022/Lv3/jeans/hip_" + index + ".png", girlArm, "hip", () =>
        {
            MainRole.Instance.assPath = "CTW0022/Lv3/jeans/hip_" + index + ".png";
            dressPs.Play();
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv3/back_jeans/b_hip_" + index + ".png", girlArm, "back_hip", () =>
        {
            MainRole.Instance.bAssPath = "CTW0022/Lv3/back_jeans/b_hip_" + index + ".png";
        });

        LoadT2DReplaceFrame("CTW0022/Lv3/jeans/jeans_l_" + index + ".png", girlArm, "jeans_l", () =>
        {
            MainRole.Instance.lHipPath = "CTW0022/Lv3/jeans/jeans_l_" + index + ".png";
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv3/jeans/jeans_r_" + index + ".png", girlArm, "jeans_r", () =>
        {
            MainRole.Instance.rHipPath = "CTW0022/Lv3/jeans/jeans_r_" + index + ".png";

        });
        
    }

    public void OnResetDressClick()
    {
        LoadTexture2DReplaceCloth("CTW0022/Lv3/jeans/hip_13.png", girlArm, "hip", () =>
        {
            MainRole.Instance.assPath = string.Empty;
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv3/back_jeans/b_hip_13.png", girlArm, "back_hip", () =>
        {
            MainRole.Instance.bAssPath = string.Empty;
        });

        LoadT2DReplaceFrame("CTW0022/Lv3/jeans/jeans_l_13.png", girlArm, "jeans_l", () =>
        {
            MainRole.Instance.lHipPath = string.Empty;
        });
        LoadTexture2DReplaceCloth("CTW0022/Lv3/jeans/jeans_r_13.png", girlArm, "jeans_r", () =>
        {
            MainRole.Instance.rHipPath = string.Empty;
        });
    }

    public void OnShoesClick(GameObject ob)
    {
        RandomPlaySound();
        RandomPlayAnimatorByGirl();
        Lv3Controller.Instance.ui.StarJudge();
        var index = ob.name.Substring(ob.name.IndexOf("_") + 1);

        // Each texture below goes to one or more named parts. Pairs such as shoe_r_c and shoe_l_c
        // share one file, so both callbacks write the same MainRole field with the same path.
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/rollshoe_zl_" + index + ".png", girlArm, "rollshoe_l", () =>
        {
            MainRole.Instance.shoesState2Path = "CTW0022/Lv3/shoes/rollshoe_zl_" + index + ".png";
        });

        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/rollshoe_zr_" + index + ".png", girlArm, "rollshoe_r", () =>
        {
            MainRole.Instance.shoesState3Path = "CTW0022/Lv3/shoes/rollshoe_zr_" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/rollshoe_" + index + ".png", girlArm, "shoe_r_c", () =>
        {
            MainRole.Instance.shoesState1Path = "CTW0022/Lv3/shoes/rollshoe_" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/rollshoe_" + index + ".png", girlArm, "shoe_l_c", () =>
        {
            MainRole.Instance.shoesState1Path = "CTW0022/Lv3/shoes/rollshoe_" + index + ".png";
        });
        //roll
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_q" + index + ".png", girlArm, "roll_l_q", () =>
        {
            MainRole.Instance.rollState3Path = "CTW0022/Lv3/shoes/roll_q" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_q" + index + ".png", girlArm, "roll_r_q", () =>
        {
            MainRole.Instance.rollState3Path = "CTW0022/Lv3/shoes/roll_q" + index + ".png";
        });

        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_h" + index + ".png", girlArm, "roll_l_h", () =>
        {
            MainRole.Instance.rollState1Path = "CTW0022/Lv3/shoes/roll_h" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_h" + index + ".png", girlArm, "roll_r_h", () =>
        {
            MainRole.Instance.rollState1Path = "CTW0022/Lv3/shoes/roll_h" + index + ".png";
        });

        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_l_h" + index + ".png", girlArm, "roll1_l_q", () =>
        {
            MainRole.Instance.rollState2Path = "CTW0022/Lv3/shoes/roll_l_h" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_l_h" + index + ".png", girlArm, "roll1_r_q", () =>
        {
            MainRole.Instance.rollState2Path = "CTW0022/Lv3/shoes/roll_l_h" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_l_h" + index + ".png", girlArm, "roll1_r_q2", () =>
        {
            MainRole.Instance.rollState2Path = "CTW0022/Lv3/shoes/roll_l_h" + index + ".png";
        });

        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_r_h" + index + ".png", girlArm, "roll1_r_h", () =>
        {
            MainRole.Instance.rollState4Path = "CTW0022/Lv3/shoes/roll_r_h" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/roll_r_h" + index + ".png", girlArm, "roll1_l_h", () =>
        {
            MainRole.Instance.rollState4Path = "CTW0022/Lv3/shoes/roll_r_h" + index + ".png";
        });

        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/back_rollshoe_" + index + ".png", girlArm, "back_rollshoer_04", () =>
        {
            MainRole.Instance.shoesState4Path = "CTW0022/Lv3/shoes/back_rollshoe_" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/shoes/back_rollshoel_" + index + ".png", girlArm, "back_rollshoel_04", () =>
        {
            MainRole.Instance.shoesState5Path = "CTW0022/Lv3/shoes/back_rollshoel_" + index + ".png";

        });
        
    }

    public void OnResetShoesClick()
    {
        // Runs the full click path with index "13". Unlike the other resets, this plays sound,
        // animation and the star check, and records the "_13" paths instead of empty strings.
        OnShoesClick(_defaultShoesObj);
    }

    public void OnEaringClick(GameObject ob)
    {
        RandomPlaySound();
        RandomPlayAnimatorByGirl();
        Lv3Controller.Instance.ui.StarJudge();
        var index = ob.name.Substring(ob.name.IndexOf("_") + 1);
        // One earring file is loaded onto both the "xxl" and "xxr" parts.
        LoadT2DReplaceFrame("CTW0022/Lv3/earring/earring_" + index + ".png", girlArm, "xxl", () =>
        {
            MainRole.Instance.earingPath = "CTW0022/Lv3/earring/earring_" + index + ".png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/earring/earring_" + index + ".png", girlArm, "xxr", () =>
        {
            MainRole.Instance.earingPath = "CTW0022/Lv3/earring/earring_" + index + ".png";
        });
    }
    public void OnResetEaringClick()
    {
        LoadT2DReplaceFrame("CTW0022/Lv3/earring/earring_13.png", girlArm, "xxl", () =>
        {
            MainRole.Instance.earingPath = string.Empty;
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/earring/earring_13.png", girlArm, "xxr", () =>
        {
            MainRole.Instance.earingPath = string.Empty;
        });
    }

    public void OnHeadClick(GameObject ob)
    {
        RandomPlaySound();
        RandomPlayAnimatorByGirl();
        Lv3Controller.Instance.ui.StarJudge();
        var index = ob.name.Substring(ob.name.IndexOf("_") + 1);
        LoadT2DReplaceFrame("CTW0022/Lv3/headwear/headwear_" + index + ".png", girlArm, "headwear_04", () =>
        {
            MainRole.Instance.headPath = "CTW0022/Lv3/headwear/headwear_" + index + ".png";
            sodingPs.Play();

        });
        LoadT2DReplaceFrame("CTW0022/Lv3/headwear/headwear_c_" + index + ".png", girlArm, "headwear_c_04", () =>
        {
            MainRole.Instance.bHeadPath = "CTW0022/Lv3/headwear/headwear_c_" + index + ".png";

        });
    }

    public void OnResetHeadClick()
    {
        // Loads the "_13" headwear and records those paths, where the other resets store empty
        // strings.
        LoadT2DReplaceFrame("CTW0022/Lv3/headwear/headwear_13.png", girlArm, "headwear_04", () =>
        {
            MainRole.Instance.headPath = "CTW0022/Lv3/headwear/headwear_13.png";
        });
        LoadT2DReplaceFrame("CTW0022/Lv3/headwear/headwear_c_13.png", girlArm, "headwear_c_04", () =>
        {
            MainRole.Instance.bHeadPath = "CTW0022/Lv3/headwear/headwear_c_13.png";
        });
    }

    public void RandomPlaySound()
    {
        // Plays a clip only when the counter reaches 3, then sets it to 0. The increment below
        // makes it 1, so after that a clip plays on every third call.
        if (m_soundCount >= 3)
        {
            // The integer overload excludes the maximum, so the value is 1 to 5.
            var value = UnityEngine.Random.Range(1, 6);
            AudioManager.Instance.PlaySoundEffect("Com/" + value, 1f, 0f, true);
            m_soundCount = 0;
        }
        m_soundCount++;
    }

}
