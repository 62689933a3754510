/*
 * Flashes a final-wave banner made of a front and a back label that fade together. Awake sets both
 * alphas to 0 and Show enters FADE_IN. Update then advances through FADE_IN (0.5 s), SHOWING (1 s)
 * and FADE_OUT (0.5 s) before calling Hide, which deactivates the object and parks the state at
 * DONE. Transitions reset the shared m_timer, and the fade-out leaves both labels near 0 alpha for
 * the next Show.
 */
using UnityEngine;

public class FinalWaveOsf : Osf
{
    private enum State { INITIAL, FADE_IN, SHOWING, FADE_OUT, DONE };
    private State m_state;

    private float m_timer;

    //State durations
    static readonly float[] STATE_DURATION = { 0f, 0.5f, 1f, 0.5f, 0f };

    private UILabel m_labelFront;
    private UILabel m_labelBack;

    public void Awake()
    {
        m_labelFront = UnityEx.FindChild(transform, "FrontLabel").GetComponent<UILabel>();
        m_labelBack = UnityEx.FindChild(transform, "BackLabel").GetComponent<UILabel>();

        SetState(State.INITIAL);
    }

    public void Start()
    {
    }

    public void OnEnable()
    {
        
    }

    public void OnDisable()
    {
        
    }

    public void Update()
    {
        m_timer += Time.deltaTime;
        
        switch(m_state)
        {
            // Idle until Show; Awake leaves the overlay here with both labels invisible.
            case State.INITIAL:
                break;
            case State.FADE_IN:
                m_labelFront.alpha = Easing.Apply(0, 1, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_labelBack.alpha = Easing.Apply(0, 1, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);

                // STATE_DURATION is indexed by (int)State; INITIAL and DONE have zero length and
                // are never timed.
                if(m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.SHOWING);
                }                                
                break;
            case State.SHOWING:
                // No alpha work here: the labels keep the value the fade-in reached while the
                // timer counts out the hold.
                if(m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.FADE_OUT);
                }
                break;
            case State.FADE_OUT:
                m_labelFront.alpha = Easing.Apply(1, 0, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_labelBack.alpha = Easing.Apply(1, 0, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);

                if(m_timer >= STATE_DURATION[(int)m_state])
                {
                    // Ends the sequence from inside Update; after Hide the object is inactive and
                    // Unity no longer calls Update on it.
                    Hide();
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

        switch(m_state)
        {
            case State.INITIAL:
                m_labelBack.alpha = 0;
                m_labelFront.alpha = 0;
                break;
            case State.FADE_IN:
                break;
            case State.SHOWING:
                break;
            case State.FADE_OUT:
                break;
            case State.DONE:
                break;
        }        
    }

    public override void Show()
    {
        base.Show();

        SetState(State.FADE_IN);
    }

    public override void Hide()
    {
        base.Hide();
        SetState(State.DONE);
    }
}
