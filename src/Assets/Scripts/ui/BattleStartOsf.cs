/*
 * Shows a battle-start banner that fades in, holds and fades out on its own. Awake blanks both
 * labels, and Show(BattleManager) stores the manager and enters FADE_IN, which writes the battle
 * number text. Update then steps through FADE_IN (0.5 s), SHOWING (1 s) and FADE_OUT (0.5 s)
 * before calling Hide, about 2 s in all. Only the BattleManager overload starts the sequence; the
 * inherited parameterless Show just activates the object and leaves the state where it was.
 */
using UnityEngine;

public class BattleStartOsf : Osf
{
    private enum State { INITIAL, FADE_IN, SHOWING, FADE_OUT, DONE };
    private State m_state;

    private float m_timer;

    //State durations
    static readonly float[] STATE_DURATION = { 0f, 0.5f, 1f, 0.5f, 0f };

    private UILabel m_battleIndexFront;
    private UISprite m_battleStartFront;
    /// <summary>
    /// Set only by Show(BattleManager) and read in SetState(FADE_IN), so it must be assigned before
    /// that transition.
    /// </summary>
    private BattleManager m_battleManager;

    public void Awake()
    {
        m_battleIndexFront = UnityEx.FindChild(transform, "BattleIndexFrontLabel").GetComponent<UILabel>();
        m_battleStartFront = UnityEx.FindChild(transform, "BattleStartFrontLabel").GetComponent<UISprite>();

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
            // Waits here until Show moves the state on; Awake leaves it in INITIAL.
            case State.INITIAL:
                break;
            case State.FADE_IN:
                m_battleIndexFront.alpha = Easing.Apply(0, 1, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_battleStartFront.alpha = Easing.Apply(0, 1, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);

                // STATE_DURATION is indexed by (int)State, so the array order must match the enum.
                if(m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.SHOWING);
                }                                
                break;
            case State.SHOWING:
                if(m_timer >= STATE_DURATION[(int)m_state])
                {
                    SetState(State.FADE_OUT);
                }
                break;
            case State.FADE_OUT:
                m_battleIndexFront.alpha = Easing.Apply(1, 0, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);
                m_battleStartFront.alpha = Easing.Apply(1, 0, m_timer, STATE_DURATION[(int)m_state], EasingType.LINEAR);

                if(m_timer >= STATE_DURATION[(int)m_state])
                {
                    // Hide deactivates the object and sets DONE, so Update stops advancing after
                    // this frame.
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
                m_battleIndexFront.alpha = 0;
                m_battleStartFront.alpha = 0;
                break;
            case State.FADE_IN:
                // Joins the string looked up for "BATTLE" and m_currentBattle with a space, so
                // battle 3 ends in " 3", then passes the label to I18NManager.
                m_battleIndexFront.text = string.Format("{0} {1}", StringManager.Instance.GetString("BATTLE"), m_battleManager.m_currentBattle.ToString());
                I18NManager.instance.LocalizeLabel(m_battleIndexFront);
                break;
            case State.SHOWING:
                break;
            case State.FADE_OUT:
                break;
            case State.DONE:
                m_battleIndexFront.alpha = 0;
                m_battleStartFront.alpha = 0;
                break;
        }        
    }

    public override void Show(BattleManager battle)
    {
        // Stored first because SetState(FADE_IN) below reads m_currentBattle from it.
        m_battleManager = battle;
        base.Show();

        SetState(State.FADE_IN);
    }

    public override void Hide()
    {
        base.Hide();

        SetState(State.DONE);
    }
}
