/*
 * Holds one static C# event per game signal, each with its own delegate type, so a sender calls a
 * static Raise method and every subscribed handler runs synchronously, in the order it was added,
 * before that call returns. Because the events are static, a handler stays referenced and keeps
 * being called until it removes itself with -=, so an object that subscribes has to unsubscribe
 * before it is destroyed. The null check in each Raise method is required because an event with no
 * subscribers is a null delegate, and invoking it would throw NullReferenceException. An exception
 * thrown by one handler skips the handlers after it and propagates to the code that raised the
 * event.
 */
using UnityEngine;

// The game's event hub: every system raises and listens to the game's events here, so that
// screens, weapons, enemies and managers need no references to each other.
// Each event has its delegate type, the static event, and, where the game raises it, a Raise
// method that calls the subscribers (if there are any).
public static class EventManager
{
	#region Start-up and session

	/// <summary>
	/// Carries the online flag, two timings and the transfer error text. transferTime and
	/// filesLoadingTime are both float, so swapping them at a raise site still compiles and
	/// silently hands listeners the wrong values.
	/// </summary>
	public delegate void FileManagerReadyEventHandler(bool online, float transferTime, float filesLoadingTime, string transferError);
	public static event FileManagerReadyEventHandler OnFileManagerReady;

	public static void RaiseOnFileManagerReady(bool online, float transferTime, float filesLoadingTime, string transferError)
	{
		if (OnFileManagerReady != null)
		{
			OnFileManagerReady(online, transferTime, filesLoadingTime, transferError);
		}
	}

	public delegate void MandatoryUpdateEventHandler();
	public static event MandatoryUpdateEventHandler OnMandatoryUpdate;

	/// <summary>
	/// The event carries no arguments, so a listener has to read any state it needs from its own
	/// references when the event fires.
	/// </summary>
	public delegate void GameLoadedEventHandler();
	public static event GameLoadedEventHandler OnGameLoaded;

	public static void RaiseOnGameLoaded()
	{
		if (OnGameLoaded != null)
		{
			OnGameLoaded();
		}
	}

	public delegate void SessionTimeoutEventHandler();
	public static event SessionTimeoutEventHandler OnSessionTimeout;

	public static void RaiseOnSessionTimeout()
	{
		if (OnSessionTimeout != null)
		{
			OnSessionTimeout();
		}
	}

	/// <summary>
	/// Handlers run one after another on the raiser's call stack, so a handler that resets its own
	/// data may see other listeners' data already reset or not yet reset, depending on subscription
	/// order.
	/// </summary>
	public delegate void ResetProfileEventHandler();
	public static event ResetProfileEventHandler OnResetProfile;

	public static void RaiseOnResetProfile()
	{
		if (OnResetProfile != null)
		{
			OnResetProfile();
		}
	}

	/// <summary>
	/// The message is forwarded as given. With no subscribers it is dropped, because nothing here
	/// stores it.
	/// </summary>
	public delegate void DebugLogEventHandler(string message);
	public static event DebugLogEventHandler OnDebugLog;

	public static void RaiseOnDebugLog(string message)
	{
		if (OnDebugLog != null)
		{
			OnDebugLog(message);
		}
	}

	/// <summary>
	/// This event and the three Displayed events after it reach only the handlers subscribed at the
	/// moment of the call, so a listener that subscribes after a screen has been shown never hears
	/// of that display.
	/// </summary>
	public delegate void FirstGameMenuDisplayedEventHandler();
	public static event FirstGameMenuDisplayedEventHandler OnFirstGameMenuDisplayed;

	public static void RaiseOnFirstGameMenuDisplayed()
	{
		if (OnFirstGameMenuDisplayed != null)
		{
			OnFirstGameMenuDisplayed();
		}
	}

	public delegate void StoryScreenDisplayedEventHandler();
	public static event StoryScreenDisplayedEventHandler OnStoryScreenDisplayed;

	public static void RaiseOnStoryScreenDisplayed()
	{
		if (OnStoryScreenDisplayed != null)
		{
			OnStoryScreenDisplayed();
		}
	}

	public delegate void AgeGatingDateDisplayedEventHandler();
	public static event AgeGatingDateDisplayedEventHandler OnAgeGatingDateDisplayed;

	public static void RaiseOnAgeGatingDateDisplayed()
	{
		if (OnAgeGatingDateDisplayed != null)
		{
			OnAgeGatingDateDisplayed();
		}
	}

	public delegate void AgeGatingInformationDisplayedEventHandler();
	public static event AgeGatingInformationDisplayedEventHandler OnAgeGatingInformationDisplayed;

	public static void RaiseOnAgeGatingInformationDisplayed()
	{
		if (OnAgeGatingInformationDisplayed != null)
		{
			OnAgeGatingInformationDisplayed();
		}
	}

	#endregion

	#region Menus

	/// <summary>
	/// The shown, hidden and button events pass the MenuScreen object itself, so a handler can
	/// compare it by reference against the screen it watches. The button is identified only by its
	/// string, which must match exactly what handlers compare against.
	/// </summary>
	public delegate void UIMenuShownEventHandler(MenuScreen screen);
	public static event UIMenuShownEventHandler OnUIMenuShown;

	public static void RaiseOnUIMenuShown(MenuScreen screen)
	{
		if (OnUIMenuShown != null)
		{
			OnUIMenuShown(screen);
		}
	}

	public delegate void UIMenuHiddenEventHandler(MenuScreen screen);
	public static event UIMenuHiddenEventHandler OnUIMenuHidden;

	public static void RaiseOnUIMenuHidden(MenuScreen screen)
	{
		if (OnUIMenuHidden != null)
		{
			OnUIMenuHidden(screen);
		}
	}

	public delegate void UIMenuButtonEventHandler(MenuScreen screen, string button);
	public static event UIMenuButtonEventHandler OnUIMenuButton;

	public static void RaiseOnUIMenuButton(MenuScreen screen, string button)
	{
		if (OnUIMenuButton != null)
		{
			OnUIMenuButton(screen, button);
		}
	}

	public delegate void UIMenuMainMenuButtonMoreGamesEventHandler();
	public static event UIMenuMainMenuButtonMoreGamesEventHandler OnUIMenuMainMenuButtonMoreGames;

	public static void RaiseOnUIMenuMainMenuButtonMoreGames()
	{
		if (OnUIMenuMainMenuButtonMoreGames != null)
		{
			OnUIMenuMainMenuButtonMoreGames();
		}
	}

	/// <summary>
	/// on is the new music setting given by the raiser. The event does not store it, so a listener
	/// that needs the current setting later must keep its own copy. The same applies to the sound
	/// event below.
	/// </summary>
	public delegate void UIMenuScreenOptionsButtonMusicEventHandler(bool on);
	public static event UIMenuScreenOptionsButtonMusicEventHandler OnUIMenuScreenOptionsButtonMusic;

	public static void RaiseOnUIMenuScreenOptionsButtonMusic(bool on)
	{
		if (OnUIMenuScreenOptionsButtonMusic != null)
		{
			OnUIMenuScreenOptionsButtonMusic(on);
		}
	}

	public delegate void UIMenuScreenOptionsButtonSoundEventHandler(bool on);
	public static event UIMenuScreenOptionsButtonSoundEventHandler OnUIMenuScreenOptionsButtonSound;

	public static void RaiseOnUIMenuScreenOptionsButtonSound(bool on)
	{
		if (OnUIMenuScreenOptionsButtonSound != null)
		{
			OnUIMenuScreenOptionsButtonSound(on);
		}
	}

	/// <summary>
	/// screenName is forwarded as is, and nothing here checks it against known screens.
	/// </summary>
	public delegate void OpenedStoreEventHandler(string screenName);
	public static event OpenedStoreEventHandler OnOpenedStore;

	public static void RaiseOnOpenedStore(string screenName)
	{
		if (OnOpenedStore != null)
		{
			OnOpenedStore(screenName);
		}
	}

	/// <summary>
	/// One event covers both directions: paused is true when pausing and false when resuming, so
	/// handlers must act on the value and not just toggle their own state.
	/// </summary>
	public delegate void GamePausedEventHandler(bool paused);
	public static event GamePausedEventHandler OnGamePaused;

	public static void RaiseOnGamePaused(bool paused)
	{
		if (OnGamePaused != null)
		{
			OnGamePaused(paused);
		}
	}

	public delegate void SendTiLiEventHandler(string text, int value);
	public static event SendTiLiEventHandler OnSendTiLi;

	public static void RaiseOnSendTiLi(string text, int value)
	{
		if (OnSendTiLi != null)
		{
			OnSendTiLi(text, value);
		}
	}

	/// <summary>
	/// The GameObject reference is passed through. A handler that keeps it must allow for the
	/// object being destroyed later, after which Unity compares it equal to null.
	/// </summary>
	public delegate void SendGameObjectEventHandler(GameObject obj);
	public static event SendGameObjectEventHandler OnSendGameObject;

	public static void RaiseOnSendGameObject(GameObject obj)
	{
		if (OnSendGameObject != null)
		{
			OnSendGameObject(obj);
		}
	}

	public delegate void ShowBuySuccessOsfEventHandler();
	public static event ShowBuySuccessOsfEventHandler OnShowBuySuccessOsf;

	public static void RaiseOnShowBuySuccessOsf()
	{
		if (OnShowBuySuccessOsf != null)
		{
			OnShowBuySuccessOsf();
		}
	}

	public delegate void ShowShouChongEventHandler();
	public static event ShowShouChongEventHandler OnShowShouChong;

	public static void RaiseOnShowShouChong()
	{
		if (OnShowShouChong != null)
		{
			OnShowShouChong();
		}
	}

	/// <summary>
	/// show is forwarded unchanged, and the same event serves both true and false, so handlers have
	/// to branch on it. The same applies to each bool event from here to OnEarthUnlocked.
	/// </summary>
	public delegate void ShowFillLightningEventHandler(bool show);
	public static event ShowFillLightningEventHandler OnFillLightning;

	public static void RaiseOnFillLightning(bool show)
	{
		if (OnFillLightning != null)
		{
			OnFillLightning(show);
		}
	}

	public delegate void ShowReviveEventHandler(bool show);
	public static event ShowReviveEventHandler OnRevive;

	public static void RaiseOnRevive(bool show)
	{
		if (OnRevive != null)
		{
			OnRevive(show);
		}
	}

	public delegate void ShowLightningUnlimitedEventHandler();
	public static event ShowLightningUnlimitedEventHandler OnLightningUnlimited;

	public static void RaiseOnLightningUnlimited()
	{
		if (OnLightningUnlimited != null)
		{
			OnLightningUnlimited();
		}
	}

	public delegate void ShowManaUnlimitedEventHandler();
	public static event ShowManaUnlimitedEventHandler OnManaUnlimited;

	public static void RaiseOnManaUnlimited()
	{
		if (OnManaUnlimited != null)
		{
			OnManaUnlimited();
		}
	}

	public delegate void ShowFireUnlockedEventHandler(bool show);
	public static event ShowFireUnlockedEventHandler OnFireUnlocked;

	public static void RaiseOnFireUnlocked(bool show)
	{
		if (OnFireUnlocked != null)
		{
			OnFireUnlocked(show);
		}
	}

	public delegate void ShowEarthUnlockedEventHandler(bool show);
	public static event ShowEarthUnlockedEventHandler OnEarthUnlocked;

	public static void RaiseOnEarthUnlocked(bool show)
	{
		if (OnEarthUnlocked != null)
		{
			OnEarthUnlocked(show);
		}
	}

	public delegate void ShowChongNengEventHandler(bool isChongNeng);
	public static event ShowChongNengEventHandler OnChongNeng;

	public static void RaiseOnChongNeng(bool isChongNeng)
	{
		if (OnChongNeng != null)
		{
			OnChongNeng(isChongNeng);
		}
	}

	/// <summary>
	/// The show, hide and signal OSF events all take a string id, so a show and its later hide
	/// refer to the same element for handlers only if the raiser passes an identical string.
	/// </summary>
	public delegate void GUIShowOSFEventHandler(string id);
	public static event GUIShowOSFEventHandler OnGUIShowOSF;

	public static void RaiseOnGUIShowOSF(string id)
	{
		if (OnGUIShowOSF != null)
		{
			OnGUIShowOSF(id);
		}
	}

	public delegate void GUIHideOSFEventHandler(string id);
	public static event GUIHideOSFEventHandler OnGUIHideOSF;

	public static void RaiseOnGUIHideOSF(string id)
	{
		if (OnGUIHideOSF != null)
		{
			OnGUIHideOSF(id);
		}
	}

	public delegate void GUISignalOSFEventHandler(string id);
	public static event GUISignalOSFEventHandler OnGUISignalOSF;

	public static void RaiseOnGUISignalOSF(string id)
	{
		if (OnGUISignalOSF != null)
		{
			OnGUISignalOSF(id);
		}
	}

	#endregion

	#region Battle

	/// <summary>
	/// Each battle event from here on passes the BattleManager, so handlers can read the battle
	/// directly from the argument and need no stored reference to it.
	/// </summary>
	public delegate void LevelLoadedEventHandler(BattleManager battle);
	public static event LevelLoadedEventHandler OnLevelLoaded;

	public static void RaiseOnLevelLoaded(BattleManager battle)
	{
		if (OnLevelLoaded != null)
		{
			OnLevelLoaded(battle);
		}
	}

	public delegate void BattleStartedEventHandler(BattleManager battle);
	public static event BattleStartedEventHandler OnBattleStarted;

	public static void RaiseOnBattleStarted(BattleManager battle)
	{
		if (OnBattleStarted != null)
		{
			OnBattleStarted(battle);
		}
	}

	public delegate void LevelDayStartEventHandler(BattleManager battle);
	public static event LevelDayStartEventHandler OnLevelDayStart;

	public static void RaiseOnLevelDayStart(BattleManager battle)
	{
		if (OnLevelDayStart != null)
		{
			OnLevelDayStart(battle);
		}
	}

	/// <summary>
	/// OnBattleOver and OnBattleWon are independent: raising one does not raise the other, so a
	/// handler of OnBattleOver alone is not told whether the battle was won.
	/// </summary>
	public delegate void BattleOverEventHandler(BattleManager battle);
	public static event BattleOverEventHandler OnBattleOver;

	public static void RaiseOnBattleOver(BattleManager battle)
	{
		if (OnBattleOver != null)
		{
			OnBattleOver(battle);
		}
	}

	public delegate void BattleWonEventHandler(BattleManager battle);
	public static event BattleWonEventHandler OnBattleWon;

	public static void RaiseOnBattleWon(BattleManager battle)
	{
		if (OnBattleWon != null)
		{
			OnBattleWon(battle);
		}
	}

	public delegate void LevelGameOverEventHandler(BattleManager battle);
	public static event LevelGameOverEventHandler OnLevelGameOver;

	/// <summary>
	/// Unlike OnBattleOver, this event carries the battle index, whether the battle was won and
	/// whether the player leveled up. A handler that needs those outcomes gets them from here.
	/// </summary>
	public delegate void BattleOverStatsUpdatedEventHandler(BattleManager battle, int battleIndex, bool won, bool leveledUp);
	public static event BattleOverStatsUpdatedEventHandler OnBattleOverStatsUpdated;

	public static void RaiseOnBattleOverStatsUpdated(BattleManager battle, int battleIndex, bool won, bool leveledUp)
	{
		if (OnBattleOverStatsUpdated != null)
		{
			OnBattleOverStatsUpdated(battle, battleIndex, won, leveledUp);
		}
	}

	public delegate void GameAbortedEventHandler();
	public static event GameAbortedEventHandler OnGameAborted;

	public delegate void DifficultyChangeEventHandler();
	public static event DifficultyChangeEventHandler OnDifficultyChange;

	public static void RaiseOnDifficultyChange()
	{
		if (OnDifficultyChange != null)
		{
			OnDifficultyChange();
		}
	}

	/// <summary>
	/// A wave is identified only by its string, so handlers can pair a start with its end only by
	/// comparing the two strings.
	/// </summary>
	public delegate void WaveStartedEventHandler(string wave);
	public static event WaveStartedEventHandler OnWaveStarted;

	public static void RaiseOnWaveStarted(string wave)
	{
		if (OnWaveStarted != null)
		{
			OnWaveStarted(wave);
		}
	}

	public delegate void WaveEndedEventHandler(string wave);
	public static event WaveEndedEventHandler OnWaveEnded;

	public static void RaiseOnWaveEnded(string wave)
	{
		if (OnWaveEnded != null)
		{
			OnWaveEnded(wave);
		}
	}

	/// <summary>
	/// The raiser supplies both the streak count and its gold bonus. Raising this does not raise
	/// OnAddGold, so the bonus reaches gold handlers only if OnAddGold is raised as well.
	/// </summary>
	public delegate void LevelManagerKillstreakEventHandler(int killstreak, int goldBonus);
	public static event LevelManagerKillstreakEventHandler OnLevelManagerKillstreak;

	public static void RaiseOnLevelManagerKillstreak(int killstreak, int goldBonus)
	{
		if (OnLevelManagerKillstreak != null)
		{
			OnLevelManagerKillstreak(killstreak, goldBonus);
		}
	}

	public delegate void LevelManagerTogglePickupsEventHandler(bool enabled);
	public static event LevelManagerTogglePickupsEventHandler OnLevelManagerTogglePickups;

	public static void RaiseOnLevelManagerTogglePickups(bool enabled)
	{
		if (OnLevelManagerTogglePickups != null)
		{
			OnLevelManagerTogglePickups(enabled);
		}
	}

	/// <summary>
	/// gold is passed without any range check, so a zero or negative value reaches the handlers
	/// unchanged.
	/// </summary>
	public delegate void AddGoldEventHandler(int gold);
	public static event AddGoldEventHandler OnAddGold;

	public static void RaiseOnAddGold(int gold)
	{
		if (OnAddGold != null)
		{
			OnAddGold(gold);
		}
	}

	public delegate void KillAllEnemiesEventHandler();
	public static event KillAllEnemiesEventHandler OnKillAllEnemies;

	#endregion

	#region Enemies

	public delegate void EnemySpawnEventHandler(EnemyEntity enemy);
	public static event EnemySpawnEventHandler OnEnemySpawn;

	public static void RaiseOnEnemySpawn(EnemyEntity enemy)
	{
		if (OnEnemySpawn != null)
		{
			OnEnemySpawn(enemy);
		}
	}

	public delegate void EnemyTookDamageEventHandler(EnemyEntity enemy);
	public static event EnemyTookDamageEventHandler OnEnemyTookDamage;

	public static void RaiseOnEnemyTookDamage(EnemyEntity enemy)
	{
		if (OnEnemyTookDamage != null)
		{
			OnEnemyTookDamage(enemy);
		}
	}

	/// <summary>
	/// Raising OnEnemyTookCriticalDamage does not also raise OnEnemyTookDamage: each Raise method
	/// invokes only its own event.
	/// </summary>
	public delegate void EnemyTookCriticalDamageEventHandler(EnemyEntity enemy);
	public static event EnemyTookCriticalDamageEventHandler OnEnemyTookCriticalDamage;

	public static void RaiseOnEnemyTookCriticalDamage(EnemyEntity enemy)
	{
		if (OnEnemyTookCriticalDamage != null)
		{
			OnEnemyTookCriticalDamage(enemy);
		}
	}

	/// <summary>
	/// Handlers run inside the call that raises this, so they see the EnemyEntity as it is before
	/// anything the raiser does after RaiseOnEnemyDie returns.
	/// </summary>
	public delegate void EnemyDieEventHandler(EnemyEntity enemy);
	public static event EnemyDieEventHandler OnEnemyDie;

	public static void RaiseOnEnemyDie(EnemyEntity enemy)
	{
		if (OnEnemyDie != null)
		{
			OnEnemyDie(enemy);
		}
	}

	public delegate void EnemyPickupEventHandler(string pickup);
	public static event EnemyPickupEventHandler OnEnemyPickup;

	public static void RaiseOnEnemyPickup(string pickup)
	{
		if (OnEnemyPickup != null)
		{
			OnEnemyPickup(pickup);
		}
	}

	/// <summary>
	/// BaseBuffEmitter raises this with its enemy's position, its radius and its prototype buff.
	/// Every subscribed enemy receives the same BaseBuff object, so each one has to take its own
	/// copy through BaseBuff.Clone and not keep or change the shared instance. If enemies shared
	/// it, one m_stateStartTime and one effect would serve them all, and one refresh would restart
	/// every enemy's timer.
	/// </summary>
	public delegate void EnemyBuffEventHandler(Vector3 point, float radius, BaseBuff buff);
	public static event EnemyBuffEventHandler OnEnemyBuff;

	public static void RaiseOnEnemyBuff(Vector3 point, float radius, BaseBuff buff)
	{
		if (OnEnemyBuff != null)
		{
			OnEnemyBuff(point, radius, buff);
		}
	}

	#endregion

	#region Player

	/// <summary>
	/// BehaviourReachWall raises this with the enemy's m_damage when an enemy that dies on the wall
	/// bursts on it. The damage is an int, so it arrives in whole numbers.
	/// </summary>
	public delegate void PlayerTakeDamageEventHandler(int damage);
	public static event PlayerTakeDamageEventHandler OnPlayerTakeDamage;

	public static void RaiseOnPlayerTakeDamage(int damage)
	{
		if (OnPlayerTakeDamage != null)
		{
			OnPlayerTakeDamage(damage);
		}
	}

	/// <summary>
	/// This is separate from OnPlayerTakeDamage: that event carries an amount, while this one
	/// passes the PlayerWall, and raising either one does not raise the other.
	/// </summary>
	public delegate void PlayerTookDamageEventHandler(PlayerWall wall);
	public static event PlayerTookDamageEventHandler OnPlayerTookDamage;

	public static void RaiseOnPlayerTookDamage(PlayerWall wall)
	{
		if (OnPlayerTookDamage != null)
		{
			OnPlayerTookDamage(wall);
		}
	}

	public delegate void PlayerDiedEventHandler();
	public static event PlayerDiedEventHandler OnPlayerDied;

	public static void RaiseOnPlayerDied()
	{
		if (OnPlayerDied != null)
		{
			OnPlayerDied();
		}
	}

	public delegate void PlayerLevelUpEventHandler();
	public static event PlayerLevelUpEventHandler OnPlayerLevelUp;

	public static void RaiseOnPlayerLevelUp()
	{
		if (OnPlayerLevelUp != null)
		{
			OnPlayerLevelUp();
		}
	}

	/// <summary>
	/// OnPlayerManaValue and OnNotEnoughMana each carry one float and use separate delegates, so a
	/// handler of one is never called for the other.
	/// </summary>
	public delegate void PlayerManaValueEventHandler(float mana);
	public static event PlayerManaValueEventHandler OnPlayerManaValue;

	public static void RaiseOnPlayerManaValue(float mana)
	{
		if (OnPlayerManaValue != null)
		{
			OnPlayerManaValue(mana);
		}
	}

	public delegate void NotEnoughManaEventHandler(float mana);
	public static event NotEnoughManaEventHandler OnNotEnoughMana;

	public static void RaiseOnNotEnoughMana(float mana)
	{
		if (OnNotEnoughMana != null)
		{
			OnNotEnoughMana(mana);
		}
	}

	/// <summary>
	/// The projectile is identified only by this int. Handlers receive the number and no object.
	/// </summary>
	public delegate void PlayerProjectileFiredEventHandler(int projectile);
	public static event PlayerProjectileFiredEventHandler OnPlayerProjectileFired;

	public static void RaiseOnPlayerProjectileFired(int projectile)
	{
		if (OnPlayerProjectileFired != null)
		{
			OnPlayerProjectileFired(projectile);
		}
	}

	/// <summary>
	/// A hit is described by a point, a radius and a damage with its DamageType, with no target, so
	/// each listener has to work out for itself whether the hit covers it. Radius and damage are
	/// both float, so swapping them still compiles.
	/// </summary>
	public delegate void PlayerProjectileHitEventHandler(Vector3 point, float radius, float damage, DamageType type);
	public static event PlayerProjectileHitEventHandler OnPlayerProjectileHit;

	public static void RaiseOnPlayerProjectileHit(Vector3 point, float radius, float damage, DamageType type)
	{
		if (OnPlayerProjectileHit != null)
		{
			OnPlayerProjectileHit(point, radius, damage, type);
		}
	}

	public delegate void PlayerBallistaReloadEventHandler();
	public static event PlayerBallistaReloadEventHandler OnPlayerBallistaReload;

	public static void RaiseOnPlayerBallistaReload()
	{
		if (OnPlayerBallistaReload != null)
		{
			OnPlayerBallistaReload();
		}
	}

	/// <summary>
	/// Carries an ammo value together with the GROUND_POWER_TYPE passed by the raiser.
	/// </summary>
	public delegate void PlayerElementalFiredEventHandler(float ammo, GROUND_POWER_TYPE type);
	public static event PlayerElementalFiredEventHandler OnPlayerElementalFired;

	public static void RaiseOnPlayerElementalFired(float ammo, GROUND_POWER_TYPE type)
	{
		if (OnPlayerElementalFired != null)
		{
			OnPlayerElementalFired(ammo, type);
		}
	}

	public delegate void ElementalChangedEventHandler();
	public static event ElementalChangedEventHandler OnElementalChanged;

	public static void RaiseOnElementalChanged()
	{
		if (OnElementalChanged != null)
		{
			OnElementalChanged();
		}
	}

	/// <summary>
	/// ammo and time are two floats in that order, so a swapped raise site still compiles and
	/// handlers get the values crossed.
	/// </summary>
	public delegate void LightningUsedEventHandler(float ammo, float time);
	public static event LightningUsedEventHandler OnLightningUsed;

	public static void RaiseOnLightningUsed(float ammo, float time)
	{
		if (OnLightningUsed != null)
		{
			OnLightningUsed(ammo, time);
		}
	}

	/// <summary>
	/// OnLightningBarFull carries a value while OnLightningFilled carries none. They are separate
	/// events, and neither raises the other.
	/// </summary>
	public delegate void LightningBarFullEventHandler(float value);
	public static event LightningBarFullEventHandler OnLightningBarFull;

	public static void RaiseOnLightningBarFull(float value)
	{
		if (OnLightningBarFull != null)
		{
			OnLightningBarFull(value);
		}
	}

	public delegate void LightningFilledEventHandler();
	public static event LightningFilledEventHandler OnLightningFilled;

	public static void RaiseOnLightningFilled()
	{
		if (OnLightningFilled != null)
		{
			OnLightningFilled();
		}
	}

	public delegate void PlayerUpgradeWallEventHandler();
	public static event PlayerUpgradeWallEventHandler OnPlayerUpgradeWall;

	public delegate void PlayerUpgradeBallistaEventHandler(PLAYER_BALLISTA_PARTS part);
	public static event PlayerUpgradeBallistaEventHandler OnPlayerUpgradeBallista;

	public delegate void PlayerStatUpgradeSuccessEventHandler(UpgradeStat stat);
	public static event PlayerStatUpgradeSuccessEventHandler OnPlayerStatUpgradeSuccess;

	public delegate void PlayerElementalUpgradeSuccessEventHandler();
	public static event PlayerElementalUpgradeSuccessEventHandler OnPlayerElementalUpgradeSuccess;

	/// <summary>
	/// This event takes no arguments, unlike the UpgradeStat delegate above it, so a handler learns
	/// nothing of which elemental upgrade succeeded.
	/// </summary>
	public static void RaiseOnPlayerElementalUpgradeSuccess()
	{
		if (OnPlayerElementalUpgradeSuccess != null)
		{
			OnPlayerElementalUpgradeSuccess();
		}
	}

	#endregion

	#region Tutorial

	/// <summary>
	/// The shown and hidden events both take a TutorialMessage, so a handler can match a hide to
	/// its earlier show by reference when the raiser passes the same object.
	/// </summary>
	public delegate void TutorialMessageShownEventHandler(TutorialMessage message);
	public static event TutorialMessageShownEventHandler OnTutorialMessageShown;

	public static void RaiseOnTutorialMessageShown(TutorialMessage message)
	{
		if (OnTutorialMessageShown != null)
		{
			OnTutorialMessageShown(message);
		}
	}

	public delegate void TutorialMessageHiddenEventHandler(TutorialMessage message);
	public static event TutorialMessageHiddenEventHandler OnTutorialMessageHidden;

	public static void RaiseOnTutorialMessageHidden(TutorialMessage message)
	{
		if (OnTutorialMessageHidden != null)
		{
			OnTutorialMessageHidden(message);
		}
	}

	public delegate void TutorialOkPressedEventHandler();
	public static event TutorialOkPressedEventHandler OnTutorialOkPressed;

	public static void RaiseOnTutorialOkPressed()
	{
		if (OnTutorialOkPressed != null)
		{
			OnTutorialOkPressed();
		}
	}

	public delegate void TutorialRefillManaEventHandler();
	public static event TutorialRefillManaEventHandler OnTutorialRefillMana;

	public static void RaiseOnTutorialRefillMana()
	{
		if (OnTutorialRefillMana != null)
		{
			OnTutorialRefillMana();
		}
	}

	public delegate void TutorialRefillLightningEventHandler();
	public static event TutorialRefillLightningEventHandler OnTutorialRefillLightning;

	public delegate void ResetTutorialTriggersEventHandler();
	public static event ResetTutorialTriggersEventHandler OnResetTutorialTriggers;

	public delegate void DisableTutorialsEventHandler();
	public static event DisableTutorialsEventHandler OnDisableTutorials;

	#endregion

	#region Input

	/// <summary>
	/// The three vector events carry points in whatever space the raiser computed, and the
	/// delegates put no constraint on it. OnInputTwoVector passes start then end, and because both
	/// are Vector3, swapping them still compiles.
	/// </summary>
	public delegate void InputOneVectorEventHandler(Vector3 point);
	public static event InputOneVectorEventHandler OnInputOneVector;

	public static void RaiseOnInputOneVector(Vector3 point)
	{
		if (OnInputOneVector != null)
		{
			OnInputOneVector(point);
		}
	}

	public delegate void InputTwoVectorEventHandler(Vector3 start, Vector3 end);
	public static event InputTwoVectorEventHandler OnInputTwoVector;

	public static void RaiseOnInputTwoVector(Vector3 start, Vector3 end)
	{
		if (OnInputTwoVector != null)
		{
			OnInputTwoVector(start, end);
		}
	}

	public delegate void InputThreeVectorEventHandler(Vector3 point);
	public static event InputThreeVectorEventHandler OnInputThreeVector;

	public static void RaiseOnInputThreeVector(Vector3 point)
	{
		if (OnInputThreeVector != null)
		{
			OnInputThreeVector(point);
		}
	}

	public delegate void InputVoidEventHandler();
	public static event InputVoidEventHandler OnInputVoid;

	public static void RaiseOnInputVoid()
	{
		if (OnInputVoid != null)
		{
			OnInputVoid();
		}
	}

	#endregion

	#region Store

	/// <summary>
	/// result and message arrive together, and handlers get the message even when result is false.
	/// </summary>
	public delegate void StoreRefreshCompleteEventHandler(bool result, string message);
	public static event StoreRefreshCompleteEventHandler OnStoreRefreshComplete;

	public static void RaiseOnStoreRefreshComplete(bool result, string message)
	{
		if (OnStoreRefreshComplete != null)
		{
			OnStoreRefreshComplete(result, message);
		}
	}

	/// <summary>
	/// Gold, crystals and coin doubler each have their own starting event, each carrying only a
	/// product id, so a gold handler never hears a crystal or coin doubler start.
	/// </summary>
	public delegate void StoreGoldStartingTransactionEventHandler(string id);
	public static event StoreGoldStartingTransactionEventHandler OnStoreGoldStartingTransaction;

	public static void RaiseOnStoreGoldStartingTransaction(string id)
	{
		if (OnStoreGoldStartingTransaction != null)
		{
			OnStoreGoldStartingTransaction(id);
		}
	}

	public delegate void StoreCrystalsStartingTransactionEventHandler(string id);
	public static event StoreCrystalsStartingTransactionEventHandler OnStoreCrystalsStartingTransaction;

	public static void RaiseOnStoreCrystalsStartingTransaction(string id)
	{
		if (OnStoreCrystalsStartingTransaction != null)
		{
			OnStoreCrystalsStartingTransaction(id);
		}
	}

	public delegate void StoreCoinDoublerStartingTransactionEventHandler(string id);
	public static event StoreCoinDoublerStartingTransactionEventHandler OnStoreCoinDoublerStartingTransaction;

	public static void RaiseOnStoreCoinDoublerStartingTransaction(string id)
	{
		if (OnStoreCoinDoublerStartingTransaction != null)
		{
			OnStoreCoinDoublerStartingTransaction(id);
		}
	}

	/// <summary>
	/// Seven arguments in a fixed order, five of them strings, so a misordered string argument
	/// still compiles. price is a float here but a string in the cancelled delegate below, so
	/// moving a price from one to the other needs a conversion.
	/// </summary>
	public delegate void StoreGoldTransactionCompleteEventHandler(string id, string title, float price, string currency, bool success, string message, string source);
	public static event StoreGoldTransactionCompleteEventHandler OnStoreGoldTransactionComplete;

	public static void RaiseOnStoreGoldTransactionComplete(string id, string title, float price, string currency, bool success, string message, string source)
	{
		if (OnStoreGoldTransactionComplete != null)
		{
			OnStoreGoldTransactionComplete(id, title, price, currency, success, message, source);
		}
	}

	public delegate void StoreGoldTransactionCancelledEventHandler(string id, string title, string price, string currency);
	public static event StoreGoldTransactionCancelledEventHandler OnStoreGoldTransactionCancelled;

	public delegate void StoreCrystalsTransactionCompleteEventHandler(string id, string title, float price, string currency, bool success, string message, string source);
	public static event StoreCrystalsTransactionCompleteEventHandler OnStoreCrystalsTransactionComplete;

	public static void RaiseOnStoreCrystalsTransactionComplete(string id, string title, float price, string currency, bool success, string message, string source)
	{
		if (OnStoreCrystalsTransactionComplete != null)
		{
			OnStoreCrystalsTransactionComplete(id, title, price, currency, success, message, source);
		}
	}

	/// <summary>
	/// Every value except receipt is a string, price and level included, so handlers must parse
	/// them themselves, and a misordered call still compiles.
	/// </summary>
	public delegate void StoreItemTransactionCompleteEventHandler(string type, string price, string currency, string balance, bool receipt, string level);
	public static event StoreItemTransactionCompleteEventHandler OnStoreItemTransactionComplete;

	public static void RaiseOnStoreItemTransactionComplete(string type, string price, string currency, string balance, bool receipt, string level)
	{
		if (OnStoreItemTransactionComplete != null)
		{
			OnStoreItemTransactionComplete(type, price, currency, balance, receipt, level);
		}
	}

	#endregion

	#region Debug

	/// <summary>
	/// This event is raised on its own, and nothing in this class reads or sets
	/// Console.m_god_state, so the flag and this event are kept separately.
	/// </summary>
	public delegate void DebugGodModeEventHandler();
	public static event DebugGodModeEventHandler OnDebugGodMode;

	public static void RaiseOnDebugGodMode()
	{
		if (OnDebugGodMode != null)
		{
			OnDebugGodMode();
		}
	}

	public delegate void DebugRefillManaEventHandler();
	public static event DebugRefillManaEventHandler OnDebugRefillMana;

	public delegate void DebugUnlimitedManaEventHandler();
	public static event DebugUnlimitedManaEventHandler OnDebugUnlimitedMana;

	public delegate void DebugToggleGridEventHandler(bool show);
	public static event DebugToggleGridEventHandler OnDebugToggleGrid;

	public delegate void DebugForceEndDayEventHandler();
	public static event DebugForceEndDayEventHandler OnDebugForceEndDay;

	public delegate void DebugUpgradeWallEventHandler();
	public static event DebugUpgradeWallEventHandler OnDebugUpgradeWall;

	public delegate void DebugUpgradeBallistaEventHandler(PLAYER_BALLISTA_PARTS part);
	public static event DebugUpgradeBallistaEventHandler OnDebugUpgradeBallistaEventHandler;

	public delegate void DebugChangeGroundWeaponEventHandler(GROUND_POWER_TYPE current);
	public static event DebugChangeGroundWeaponEventHandler OnDebugChangeGroundWeapon;

	/// <summary>
	/// The delegate has the same shape as the one for OnDebugChangeGroundWeapon, so one method
	/// taking a GROUND_POWER_TYPE can subscribe to either event, but the two delegate types cannot
	/// be converted to each other.
	/// </summary>
	public delegate void DebugChangeGroundWeaponSuccessEventHandler(GROUND_POWER_TYPE type);
	public static event DebugChangeGroundWeaponSuccessEventHandler OnDebugChangeGroundWeaponSuccess;

	public static void RaiseOnDebugChangeGroundWeaponSuccess(GROUND_POWER_TYPE type)
	{
		if (OnDebugChangeGroundWeaponSuccess != null)
		{
			OnDebugChangeGroundWeaponSuccess(type);
		}
	}

	#endregion
}
