/*
 * Fills an Image from a progress value between 0 and 1, in the editor as well as at runtime.
 * SetProgressValue starts a linear rise from the current value to a target over a set time,
 * FixedUpdate advances it, and Update copies it to the bar.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
    public Image bar;

    private bool m_isPlayBar;
    private float m_curTime;
    private float m_targetTime;
    private float m_rate;
    private float m_startValue;
    
    [Range(0, 1)]
    [SerializeField]
    float m_progress;
    /// <summary>
    /// The setter pushes a change to the bar at once; FixedUpdate writes the field directly and
    /// relies on Update.
    /// </summary>
    public float progress
    {
        get
        {
            return m_progress;
        }
        set
        {
            if (m_progress != value)
            {
                m_progress = value;
                UpdateProgress();
            }
        }
    }
    void Start()
    {
        if (bar)
        {
            bar.type = Image.Type.Filled;
        }
    }

    void Update()
    {
        UpdateProgress();
    }

    void UpdateProgress()
    {
        if (bar)
        {
            bar.fillAmount = progress;
        }
    }

    public void SetProgressValue(float time, float target)
    {
        m_startValue = m_progress;
        // Progress only rises: a target below the current value is ignored, and any running
        // animation carries on unchanged.
        if (m_startValue > target)
        {
            return;
        }
        // Example: from 0.2 to 0.8 over 2 s gives a rate of 0.3 per second, so time must be above
        // zero.
        m_rate = (target - m_startValue) / time;
        m_curTime = 0;
        m_targetTime = time;
        m_isPlayBar = true;
    }
    void FixedUpdate()
    {
        if (m_isPlayBar)
        {
            // The last step stops at the target time, so the bar ends on the target value.
            m_curTime = Mathf.Min(m_curTime + Time.deltaTime, m_targetTime);
            m_progress = m_curTime * m_rate + m_startValue;
            if (m_curTime >= m_targetTime)
            {
                m_isPlayBar = false;
            }

        }
    }

}
