/*
 * Makes a button scroll a ScrollRect by a fixed step. The chosen direction sets the axis and sign,
 * disY or disX gives the step in normalized units, and the move is tweened over 0.4 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScrollButtonController : MonoBehaviour
{
    public ScrollRect scrollRect;
    public Direction direction;
    public float disY;
    public float disX;
    public enum Direction
    {
        UpBtn,
        DownBtn,
        RightBtn,
        LeftBtn,
    }
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }
    void OnClickBtn()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common",1);
        // Nothing moves when no ScrollRect is set or it is disabled, but the click sound plays
        // either way.
        if (scrollRect&&scrollRect.enabled)
        {
            // 1 is the top of a vertical view, so Down lowers the position and Up raises it.
            if(direction==Direction.DownBtn)
            {
                // Only the current position is checked, not the target. At 0.3 with disY 0.25 the
                // view moves to 0.05, and a further click starts a tween to -0.2.
                if (scrollRect.verticalNormalizedPosition > 0f)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition - disY, 0.4f);
                }
            }
            else if(direction==Direction.UpBtn)
            {
                if (scrollRect.verticalNormalizedPosition < 1f)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition + disY, 0.4f);
                }
            }
            else if(direction==Direction.RightBtn)
            {
                // Horizontal position runs from 0 at the left to 1 at the right, so Right adds
                // disX and Left subtracts it.
                if (scrollRect.horizontalNormalizedPosition < 1f) 
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition + disX, 0.4f);
                }
            }
            else if (direction == Direction.LeftBtn)
            {
                if (scrollRect.horizontalNormalizedPosition > 0f)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition - disX, 0.4f);
                }
            }
        }
    }
}
