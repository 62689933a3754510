/*
 * Plays a defeat overlay. Show resets to INITIAL, and the next Update moves to FADE_IN, which
 * raises the vignette and result label alpha together over half a second. SHOWING then holds them
 * fully visible until Hide deactivates the object and parks the state at DONE. Update and SetState
 * share m_timer, which SetState zeroes on every transition.
 */
using UnityEngine;


public class BattleEndDefeatOsf : Osf
{
    private enum State { INITIAL, FADE_IN, SHOWING, DONE };
    private State m_state;

    private float m_timer;

    //State durations
    static readonly float[] STATE_DURATION = { 0f, 0.5f, 0f, 0f };

    private UISprite m_textLabel;
    private UISprite m_overlay;

    public void Awake()
    {
        m_textLabel = UnityEx.FindChild(transform, "ResultLabel").GetComponent<UISprite>();
        m_overlay = UnityEx.FindChild(transform, "Vignette").GetComponent<UISprite>();
    }

    public void Update()
    {
        m_timer += Time.deltaTime;

        switch (m_state)
        {
            case State.INITIAL:
                SetState(State.FADE_IN);
                break;
            case State.FADE_IN:
                m_overlay.alpha = Easing.Apply(0, 1, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_textLabel.alpha = Easing.Apply(0, 1, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);

                // STATE_DURATION is indexed by (int)State, so its entries must stay in enum order;
                // FADE_IN is the only state whose length is checked here.
                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.SHOWING);
                }
                break;
            case State.SHOWING:
                break;
            case State.DONE:
                break;
        }

    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0;
        
        switch (m_state) {
            case State.INITIAL:
                m_overlay.alpha = 0;
                m_textLabel.alpha = 0;
                break;
            case State.FADE_IN:
                break;
            case State.SHOWING:
                // Pins both alphas at exactly 1, whatever value the last fade frame computed with
                // a timer that ran past the duration.
                m_overlay.alpha = 1;
                m_textLabel.alpha = 1;
                break;
            case State.DONE:
                break;
        }        
    }

    public override void Show()
    {
        base.Show();
                
        SetState(State.INITIAL);
    }

    public override void Hide()
    {
        base.Hide();

        SetState(State.DONE);
    }
}
