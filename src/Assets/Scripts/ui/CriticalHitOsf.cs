/*
 * Pops a critical-hit label. Show enters SCALING, where the label's scale eases from 35 to 70 over
 * 0.4 s; FADE_OUT then takes its alpha from 1 to 0 over 0.2 s and calls Hide. Hide first resets
 * scale and alpha in DONE, then deactivates, so the next Show starts from full opacity. A
 * battle-over event hides it early while it is enabled.
 */
using UnityEngine;

public class CriticalHitOsf : Osf
{
    private enum State { INITIAL, SCALING, FADE_OUT, DONE };
    private State m_state;

    private float m_timer;

    //State durations
    static readonly float[] STATE_DURATION = { 0f, 0.4f, 0.2f, 0f };

    private const float LABEL_MIN_SIZE = 35f;
    private const float LABEL_MAX_SIZE = 70f;

    private UILabel m_labelFront;

    public void Awake()
    {
        m_labelFront = UnityEx.FindChild(transform, "Label").GetComponent<UILabel>();

        SetState(State.INITIAL);
    }

    public void Start()
    {
    }

    /// <summary>
    /// Subscription follows activation, so OnBattleOver only reaches this overlay while it is
    /// visible, and it is removed when Hide deactivates it.
    /// </summary>
    public void OnEnable()
    {
        EventManager.OnBattleOver += OnBattleOver;
    }

    public void OnDisable()
    {
        EventManager.OnBattleOver -= OnBattleOver;
    }

    public void Update()
    {
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.INITIAL:
                break;
            case State.SCALING:
                // On the frame the timer passes the duration, the state switches without writing a
                // final scale, so the label keeps the previous frame's eased value.
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.FADE_OUT);
                }
                else
                {
                    m_labelFront.transform.localScale = Vector3.one *  Easing.Apply(LABEL_MIN_SIZE, LABEL_MAX_SIZE, m_timer, STATE_DURATION[(int)m_state], EasingType.OUT_CUBIC);
                }
                break;
            case State.FADE_OUT:
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    Hide();
                }
                else
                {
                    m_labelFront.alpha = Easing.Apply(1, 0, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                }
                break;
            case State.DONE:
                break;
        }

    }

    private void SetState(State state)
    {
        m_timer = 0;
        m_state = state;

        switch (m_state)
        {
            case State.INITIAL:
                break;
            case State.SCALING:                
                break;
            case State.FADE_OUT:                
                break;
            case State.DONE:
                // Restores the values SCALING and FADE_OUT change, since neither sets alpha back
                // to 1 on entry.
                m_labelFront.transform.localScale = Vector3.one * LABEL_MIN_SIZE;
                m_labelFront.alpha = 1;
                break;
        }
    }

    public override void Show()
    {
        base.Show();

        SetState(State.SCALING);
    }

    public override void Hide()
    {
        SetState(State.DONE);

        base.Hide();
    }

    #region Event handler
    public void OnBattleOver(BattleManager battle)
    {
        this.Hide();
    }
    #endregion // Event handler
}
