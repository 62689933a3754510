/*
 * Shows a "+N" gold pickup label for 1.7 s. Show activates the object, fills the text and enters
 * SHOWING, and Update calls Hide once the timer reaches that time, with no fading.
 */
using UnityEngine;

public class PickUpGoldTextOsf : Osf
{
    private enum State { INITIAL, SHOWING, DONE };
    private State m_state;

    private float m_timer;

    //State durations
    static readonly float[] STATE_DURATION = { 0f, 1.7f, 0f };    

    private UILabel m_label;

    public void Awake()
    {
        m_label = UnityEx.FindChild(transform, "Label").GetComponent<UILabel>();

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
            case State.INITIAL:
                break;                        
            case State.SHOWING:
                if(m_timer >= STATE_DURATION[(int)m_state])
                {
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

        switch (m_state)
        {
            case State.INITIAL:                                
                break;           
            case State.SHOWING:                
                break;
            case State.DONE:                
                break;
        }        
    }

    public override void Show()
    {
        base.Show();

        // N is the pickup_gold property's modifier at the player's pickup gold level, truncated by
        // the int cast, so 12.7 shows as "+12".
        m_label.text = string.Format("+{0}", (int)PropertiesManager.m_permanent.GetProperty("pickup_gold").GetModifier(PlayerData.m_pickupGoldLevel));

        // Entering SHOWING zeroes m_timer, so calling Show again while visible restarts the 1.7 s
        // countdown.
        SetState(State.SHOWING);
    }

    public override void Hide()
    {
        base.Hide();

        SetState(State.DONE);
    }
}
