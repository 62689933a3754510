/*
 * Animates a victory banner as a chain of timed states, each handing off to the next when m_timer
 * reaches its entry in STATE_DURATION. Show hides the rays and sprite and shrinks the sprite's
 * parent to 0.001, and the next Update starts TEXT_SCALE_UP. The text parent grows to 2 over 0.5 s
 * and settles to 0.8 over 0.25 s. The ray sprite then fades to 0.6 alpha over 0.25 s while
 * spinning, and keeps spinning in RAYS_SPIN until Hide. About one second passes from Show to the
 * steady spin.
 */
using UnityEngine;

public class BattleEndVictoryOsf : Osf
{
    private enum State { INITIAL, TEXT_SCALE_UP, TEXT_SCALE_DOWN, RAYS_FADE_IN, RAYS_SPIN, DONE };
    private State m_state;

    private float m_timer;

    /// <summary>
    /// Scale bounds for the banner's parent: it overshoots to TEXT_MAX_SCALE before easing back to
    /// TEXT_MIN_SCALE.
    /// </summary>
    private const float TEXT_MAX_SCALE = 2f;
    private const float TEXT_MIN_SCALE = 0.8f;
    /// <summary>
    /// Degrees about z added to the ray sprite on every Update call, so the spin is counted per
    /// frame rather than per second.
    /// </summary>
    private const float ROTATION_SPEED = 1f;

    //State durations
    static readonly float[] STATE_DURATION = { 0f, 0.5f, 0.25f, 0.25f, 1.5f, 0f };

    private UISprite m_VictorySprite;
    private UISprite m_beamOne;

    public void Awake()
    {
        m_VictorySprite = UnityEx.FindChild(transform, "VictorySprite").GetComponent<UISprite>();
        m_beamOne = UnityEx.FindChild(transform, "BeamOne").GetComponent<UISprite>();
    }

    public void Update()
    {
        m_timer += Time.deltaTime;

        switch (m_state)
        { 
            case State.INITIAL:
                SetState(State.TEXT_SCALE_UP);
                break;
            case State.TEXT_SCALE_UP:
                // Scale goes on the sprite's parent, not the sprite itself, so anything else under
                // that parent scales with it.
                m_VictorySprite.transform.parent.localScale = Vector3.one * Easing.Apply(0, TEXT_MAX_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.IN_OUT_CUBIC);

                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.TEXT_SCALE_DOWN);
                }
                break;
            case State.TEXT_SCALE_DOWN:
                m_VictorySprite.transform.parent.localScale = Vector3.one * Easing.Apply(TEXT_MAX_SCALE, TEXT_MIN_SCALE, m_timer, STATE_DURATION[(int)m_state], EasingType.IN_OUT_CUBIC);

                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.RAYS_FADE_IN);
                }
                break;
            case State.RAYS_FADE_IN:
                //change alpha of the sprite
                m_beamOne.alpha = Easing.Apply(0, 0.6f, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_beamOne.transform.Rotate(new Vector3(0, 0, ROTATION_SPEED));                    

                if (m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.RAYS_SPIN);
                }
                break;
            case State.RAYS_SPIN:
                //spin the ray sprite                 
                m_beamOne.transform.Rotate(new Vector3(0, 0, ROTATION_SPEED));               
                break;
            case State.DONE:
                break;
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0;

        switch (m_state)
        {
            case State.INITIAL:
                m_beamOne.alpha = 0;
                m_VictorySprite.alpha = 0;
                // A near-zero rather than zero scale; TEXT_SCALE_UP then drives it from 0 on its
                // first frame.
                m_VictorySprite.transform.parent.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                break;
            case State.TEXT_SCALE_UP:
                m_VictorySprite.alpha = 1;
                break;
            case State.TEXT_SCALE_DOWN:
                m_VictorySprite.alpha = 1;
                break;
            case State.RAYS_FADE_IN:
                break;
            case State.RAYS_SPIN:
                // Snaps the rays to the fade's end value so the spin phase starts from exactly
                // 0.6.
                m_beamOne.alpha = 0.6f;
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
