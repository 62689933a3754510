/*
 * Waits for a level to finish loading, then switches the menu to ScreenPrepare, passing the loaded
 * level's object name as the screen parameter. The handler is subscribed in OnEnable and removed
 * in OnDisable, so only an enabled loading screen reacts to the event.
 */
using UnityEngine;

public class ScreenLoading : MenuScreen
{
    //--------------------------------------------------
    // C'tor
    //--------------------------------------------------

    public ScreenLoading()
    {

    }

    //----------------------------------------------------------------
    // OnEnable
    //----------------------------------------------------------------
    public override void OnEnable()
    {
        base.OnEnable();

        //------------------------------------------
        // Register for level loading events
        //------------------------------------------
        EventManager.OnLevelLoaded += HandleLevelLoaded;
    }

    //----------------------------------------------------------------
    // OnDisable
    //----------------------------------------------------------------
    public override void OnDisable()
    {
        // Removing the handler pairs with the subscription in OnEnable; without it the event would
        // keep a reference to this screen and change screens after it is disabled.
        base.OnDisable();

        //---------------------------------------------------
        // Unregister for level loading events
        //---------------------------------------------------
        EventManager.OnLevelLoaded -= HandleLevelLoaded;
    }

    //----------------------------------------------------------------
    // HandleLevelLoaded
    //----------------------------------------------------------------
    private void HandleLevelLoaded(BattleManager level)
    {
        // Set the screen to the prepare screen ready for the battle to start
        m_menuManager.SetScreen("ScreenPrepare", level.name, true);
    }
}
