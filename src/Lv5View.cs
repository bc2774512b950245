/*
 * Sets up the level-5 scene and plays its opening. PreLoad must run before StartUp. It loads the
 * background sprite from streaming assets, preloads clothing, makeup and hair, hides three objects
 * and then enables clicks. Closing the guide slides the character's parent into place while a
 * looping roller sound plays, then opens the difficulty tip. The loop id field links the start of
 * that sound to its stop.
 */
using DG.Tweening;
using UnityEngine;



public class Lv5View : CommonViewManager
{
    public GameObject hide1Obj;
    public GameObject hide2Obj;
    public GameObject hide3Obj;
    Transform _bgSprTrans;

    string m_rollerLoopId;
    public  Lv5View()
    {
        
    }

    public override void PreLoad()
    {
        // BindController has to run first because _bgSprTrans stays null until it looks up the
        // background transform.
        BindController();
        _bgSprTrans.GetComponent<SpriteRenderer>().sprite = ResManager.Instance
            .GetAsset("CTW0022/Lv5/bg.png",ResManager.AssetPath.StreamingAssets)
            .sprite;
        PreLoadByCloth();
        PreLoadByMakeUp();
        PreLoadByHairUp();
        hide1Obj.SetActive(false);
        hide2Obj.SetActive(false);
        hide3Obj.SetActive(false);
        GameManager.Instance.canClick = true;
    }

    void OnDestroy()
    {
        ResManager.Instance.DisposeAsset("CTW0022/Lv5/bg.png",ResManager.AssetPath.StreamingAssets);
        ResManager.Instance.DisposeAll(false);
    }
    
    public override void StartUp()
    {
        var ui = Lv5Controller.Instance.ui;
        ui.Lv5Guid1(()=>
        {
            CloseGuidAndNext();
        });
    }


    public override void BindController()
    {
        _bgSprTrans = transform.Find("BgObj/BgSr");
    }

    
    void CloseGuidAndNext()
    {
        var ui = Lv5Controller.Instance.ui;
        ui.OverPlayCoatch();
        var trans = girlArm.transform.parent;
        // The loop starts only when no id is held, so a repeated call never stacks a second roller
        // sound; the completion callback clears the id so a later run can start it again.
        if (string.IsNullOrEmpty(m_rollerLoopId))
        {
            m_rollerLoopId = AudioManager.Instance.PlayMusic("LVAll/roller animation", 1, true,false,true);
        }
        girlArm.GetComponent<Animator>().Play("0022_action_run");
        // Killing tweens already running on the parent stops an unfinished move from fighting the
        // new one.
        trans.DOKill(false);
        trans.DOLocalMove(new Vector3(0, -3.38f, 0), 3f).OnComplete(()=>
        {
            if (!string.IsNullOrEmpty(m_rollerLoopId))
            {
                AudioManager.Instance.StopMusicByGUID(m_rollerLoopId);
                m_rollerLoopId = string.Empty;
            }
            girlArm.GetComponent<Animator>().Play("022_girl_breath");
            ui.TipWindowOpen(ui.difficultObj, null);
        });
    }


    void OnUp(SpriteLayerInputManager.TouchEvent evt)
    {
    }

    void OnDown(SpriteLayerInputManager.TouchEvent evt)
    {
    }


    void Update()
    {
    }
    
    
    void OnEnable()
    {
        Messenger.AddListener("LV_FINISH",PlayFinishPs);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LV_FINISH",PlayFinishPs);        
    }

    public void UnlockContents()
    {
    }
    
    public void UnlockLevels()
    {
    }
}
