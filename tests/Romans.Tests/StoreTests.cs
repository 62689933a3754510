/*
 * Drives the game from its first scene through simulated clicks and timed waits, then asserts on
 * the static PlayerData fields, on labels and sprites found by name, and on the current screen.
 * Each test starts from a fresh profile folder through StartToMainMenu, so the starting gold,
 * crystals, level and m_CurrentTiLi are the new-profile values. The helpers find map battles,
 * armory entries and message boxes. DataItems reads the same Game/Store XML the armory is built
 * from, so expected counts follow the data instead of fixed numbers. xUnit does not run tests of
 * the same "Game" collection in parallel, which matters because all of them share PlayerData,
 * Time.timeScale and the billing handler.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	// The screens between battles: the map, entering a battle, the armory, the in-battle purchase dialog and the end of
	// a battle, each from the game's first scene through its own code; then the store and billing rules they rest on.
	// The billing service (PlatformStore) answers every purchase unpaid; a paid answer only comes from a test's own call.
	[Collection("Game")]
	public class StoreTests
	{
		// ---- helpers ----

		private static void StartToMainMenu()
		{
			// Resetting the engine host first means one test's scene, screens and state cannot
			// leak into the next.
			EngineHost.Reset();
			// A new profile folder each time gives every test an unsaved profile, which the
			// assertions against starting values depend on.
			Assert.True(GameHost.StartToMenu(GameHost.NewProfileFolder()), "no menu screen after the splash");
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
		}

		private static void OpenMap()
		{
			Assert.True(GameHost.Click("ButtonPlay"));
			// RunUntil returns false if the map screen has not become current within 3f, which
			// fails the test instead of hanging it.
			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreenName() == "ScreenMap"; }, 3f));
			// the map's fade in
			GameHost.Wait(0.6f);
		}

		private static void OpenArmoryFromMainMenu()
		{
			Assert.True(GameHost.Click("ButtonArmory"));
			Assert.Equal("ScreenArmory", GameHost.CurrentScreenName());
		}

		private static ScreenArmory Armory()
		{
			// The cast assumes the screen registered under this name is a ScreenArmory; any other
			// type throws InvalidCastException.
			return (ScreenArmory)MenuManager.instance.GetScreen("ScreenArmory");
		}

		// the text of the named label under root (active or not)
		private static string Text(Transform root, string name)
		{
			Transform t = UnityEx.FindChild(root, name, true);
			Assert.True(t != null, root.name + " has no " + name);
			// Throws if the found child has no UILabel, since GetComponent then returns null.
			return t.GetComponent<UILabel>().text;
		}

		private static string Sprite(Transform root, string name)
		{
			Transform t = UnityEx.FindChild(root, name, true);
			Assert.True(t != null, root.name + " has no " + name);
			return t.GetComponent<UISprite>().spriteName;
		}

		// the battle object on the map that holds the button of battle n
		private static Transform MapBattle(int battle)
		{
			GameObject button = GameHost.Find("Button" + battle);
			Assert.True(button != null, "no visible battle " + battle);
			// The parent is returned, not the button, because the battle's Sprite, BestScore and
			// Glow children hang beside the button under that parent.
			return button.transform.parent;
		}

		// the armory entry whose buy button (or item) is named buttonName
		private static StoreItemVisual ArmoryItem(string buttonName)
		{
			// Passing true includes inactive entries, so a maxed item whose buy button is hidden
			// can still be found and inspected.
			foreach (StoreItemVisual item in Armory().GetComponentsInChildren<StoreItemVisual>(true))
			{
				if (item.GetButtonName() == buttonName)
				{
					return item;
				}
			}
			// Throwing rather than returning null makes a wrong button name fail at the lookup,
			// not at some later null dereference.
			throw new InvalidOperationException("no armory item " + buttonName);
		}

		private static List<StoreItemVisual> VisibleArmoryItems()
		{
			// Unlike ArmoryItem, this call leaves out inactive entries, so the count matches only
			// the tab currently shown.
			return new List<StoreItemVisual>(Armory().GetComponentsInChildren<StoreItemVisual>());
		}

		private static List<XElement> DataItems(string tabName)
		{
			List<XElement> items = new List<XElement>();
			// Items from every tab carrying the given name are concatenated. An unknown tab name
			// yields an empty list, not an error.
			foreach (XElement tab in XMLHelper.GetElements("store/tab", FileManager.m_instance.GetFile("Game/Store")))
			{
				if (XMLHelper.GetAttributeString(tab, "name", "") == tabName)
				{
					items.AddRange(XMLHelper.GetElements("item", tab));
				}
			}
			return items;
		}

		private static void AssertArmoryMessage(string text)
		{
			GameObject message = GameHost.Find("ArmoryMessage");
			Assert.True(message != null, "no message shown");
			// Text looks up the label even when it is inactive, so only the message object itself
			// has to be findable.
			Assert.Equal(text, Text(message.transform, "ArmoryMessageText"));
		}

		// enters battle 1 from the map and waits for the battle screen
		private static BattleManager EnterFirstBattle()
		{
			OpenMap();
			Assert.True(GameHost.Click("Button1"));
			// Entering a battle is given up to 4f, and the half-second wait afterwards lets the
			// battle scene settle before its BattleManager is looked up.
			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreenName() == "ScreenGame"; }, 4f));
			GameHost.Wait(0.5f);
			BattleManager battle = UnityEngine.Object.FindObjectOfType(typeof(BattleManager)) as BattleManager;
			Assert.NotNull(battle);
			return battle;
		}

		// a billing service of the test's own that takes the purchases and leaves the answer to the test
		private static List<string> TakePurchasesUnanswered()
		{
			List<string> asked = new List<string>();
			// Replaces the call handler for all Java calls. Only "MainBuy" is recorded, and since
			// nothing is answered, the purchase stays pending until the test calls OnBuyResult
			// itself.
			AndroidJavaObject.CallHandler = delegate(string method, object[] args)
			{
				if (method == "MainBuy")
				{
					// The first argument is the product id, so the returned list holds the ids
					// asked for, in order.
					asked.Add((string)args[0]);
				}
			};
			return asked;
		}

		// ---- jobs ----

		[Fact]
		public void Map_ShowsBattlesLockedCurrentWon_TopBar()
		{
			StartToMainMenu();
			// With m_currentBattle at 3, battles 1 and 2 show as won, 3 as current and 4 as
			// locked.
			PlayerData.m_currentBattle = 3;
			PlayerData.m_battlesHistory[0].bestScore = 1234;
			PlayerData.m_battlesHistory[1].bestScore = 2500;
			PlayerData.m_currencyGold = 4321;
			PlayerData.m_currencyCrystals = 17;
			OpenMap();

			Assert.Equal("battle_won", Sprite(MapBattle(1), "Sprite"));
			// Best scores are shown with thousands separators: 1234 becomes "1,234".
			Assert.Equal("1,234", Text(MapBattle(1), "BestScore"));
			Assert.Equal("2,500", Text(MapBattle(2), "BestScore"));
			Assert.Equal("battle_current", Sprite(MapBattle(3), "Sprite"));
			Assert.True(UnityEx.FindChild(MapBattle(3), "Glow").gameObject.activeInHierarchy);
			Assert.Equal("battle_locked", Sprite(MapBattle(4), "Sprite"));
			Assert.False(UnityEx.FindChild(MapBattle(4), "BestScore", true).gameObject.activeInHierarchy);
			// battles of the next region are not on the map yet
			Assert.Null(GameHost.Find("Button11"));

			Transform topBar = GameHost.Find("TopBar").transform;
			// The level and battle labels carry text before the number, so only the ending is
			// compared.
			Assert.EndsWith(" 1", Text(topBar, "TopBarLevelLabel"));
			// A new profile has 0 XP, shown against the XP needed for level 2.
			Assert.Equal("0/" + ExperienceManager.GetXpForLevel(2), Text(topBar, "TopBarXPLabel"));
			Assert.EndsWith(" 3", Text(topBar, "TopBarBattleNumLabel"));
			Assert.Equal("4,321", Text(topBar, "TopBarGoldLabel"));
			Assert.Equal("17", Text(topBar, "TopBarCrystalsLabel"));
			// A new profile starts with 12 of 12, the number the other tests subtract from or
			// refill to.
			Assert.Equal("12/12", Text(topBar, "TopBarTiLiLabel"));
		}

		[Fact]
		public void Map_BackHomeAndStoreShortcuts()
		{
			StartToMainMenu();
			OpenMap();
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());

			OpenMap();
			Assert.True(GameHost.Click("ButtonHome"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());

			OpenMap();
			Assert.True(GameHost.Click("TopBarGoldButton"));
			Assert.Equal("ScreenArmory", GameHost.CurrentScreenName());
			Assert.NotNull(GameHost.Find("BuyGold1"));
			// back from the armory is the map
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenMap", GameHost.CurrentScreenName());

			// Each return to the map waits out its fade before the next click.
			GameHost.Wait(0.6f);
			Assert.True(GameHost.Click("TopBarCrystalsButton"));
			Assert.NotNull(GameHost.Find("BuyCrystals1"));
			Assert.True(GameHost.Click("ButtonBack"));

			GameHost.Wait(0.6f);
			Assert.True(GameHost.Click("ButtonArmory"));
			Assert.NotNull(GameHost.Find("Buy_WALL"));
		}

		[Fact]
		public void Map_EnterBattle_SpendsStamina_OpensBattle()
		{
			StartToMainMenu();
			int cost = TiLiManager.TiLiXiaoHaoFromBattle(1);
			BattleManager battle = EnterFirstBattle();
			// Starting from the full 12, entering battle 1 takes exactly its cost: with a cost of
			// 1, 11 remain.
			Assert.Equal(12 - cost, PlayerData.m_CurrentTiLi);
			Assert.Equal(1, battle.m_currentBattle);
		}

		[Fact]
		public void Map_TooLittleStamina_PopupSpendsNothing_BuyAnswersUnpaid()
		{
			StartToMainMenu();
			PlayerData.m_CurrentTiLi = 0;
			OpenMap();
			Assert.True(GameHost.Click("Button1"));
			Assert.NotNull(GameHost.Find("TiLiBuZu"));
			Assert.Equal(0, PlayerData.m_CurrentTiLi);
			// Two seconds later the map is still current, so the refused entry did not start the
			// battle with a delay.
			GameHost.Wait(2f);
			Assert.Equal("ScreenMap", GameHost.CurrentScreenName());

			// the popup's buy button: the billing answers unpaid, nothing changes
			Assert.True(GameHost.Click("QueDingButton"));
			// The popup closes even though the unpaid answer grants nothing.
			Assert.Null(GameHost.Find("TiLiBuZu"));
			Assert.Equal(0, PlayerData.m_CurrentTiLi);
			Assert.Equal("ScreenMap", GameHost.CurrentScreenName());
		}

		[Fact]
		public void Armory_EachTabListsItsItems_PriceLevelState()
		{
			StartToMainMenu();
			OpenArmoryFromMainMenu();

			// The armory opens on the upgrades tab, so its visible entries must equal that tab's
			// items in the data.
			Assert.Equal(DataItems("upgrades").Count, VisibleArmoryItems().Count);
			StoreItemVisual wall = ArmoryItem("Buy_WALL");
			// Trim allows for padding around the price text.
			Assert.Equal("200", Text(wall.transform, "ItemPriceLabel").Trim());
			Assert.Equal("Romans_HUD_gold", Sprite(wall.transform, "ItemCurrencyImage"));
			Assert.Equal("upgrade_level2", Sprite(wall.transform, "ItemLevel1"));
			Assert.NotNull(GameHost.Find("Buy_WALL"));
			// LUCK is priced in crystals, which is why a later test can buy it with crystals
			// alone.
			Assert.Equal("crystal_small", Sprite(ArmoryItem("Buy_LUCK").transform, "ItemCurrencyImage"));

			Assert.True(GameHost.Click("TabCrystals"));
			Assert.Equal(DataItems("purchase_crystals").Count, VisibleArmoryItems().Count);
			Assert.Null(GameHost.Find("Buy_WALL"));
			Assert.NotNull(GameHost.Find("BuyCrystals1"));

			Assert.True(GameHost.Click("TabGold"));
			Assert.Equal(DataItems("purchase_gold").Count, VisibleArmoryItems().Count);
			// The first gold pack is priced in real money, shown as a bare "6" with no trimming.
			Assert.Equal("6", Text(ArmoryItem("BuyGold1").transform, "ItemPriceLabel"));

			// back to the main menu it came from
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
		}

		[Fact]
		public void Armory_BuyUpgrades_SpendsGoldAndCrystals_RaisesLevel_MaxedAtTop()
		{
			StartToMainMenu();
			PlayerData.m_currencyGold = 10000;
			PlayerData.m_currencyCrystals = 5;
			OpenArmoryFromMainMenu();

			Assert.True(GameHost.Click("Buy_WALL"));
			Assert.Equal(1, PlayerData.m_wallHealthLevel);
			// One wall level at 200 gold: 10000 - 200 = 9800, and the top bar shows the new amount
			// at once.
			Assert.Equal(9800, PlayerData.m_currencyGold);
			Assert.Equal("spell_level", Sprite(ArmoryItem("Buy_WALL").transform, "ItemLevel1"));
			Assert.Equal("9,800", Text(GameHost.Find("TopBar").transform, "TopBarGoldLabel"));

			Assert.True(GameHost.Click("Buy_WALL"));
			Assert.True(GameHost.Click("Buy_WALL"));
			Assert.True(GameHost.Click("Buy_WALL"));
			Assert.Equal(4, PlayerData.m_wallHealthLevel);
			// The four wall levels cost 200, 500, 1000 and 2000, leaving 10000 - 3700 = 6300 gold.
			Assert.Equal(10000 - 200 - 500 - 1000 - 2000, PlayerData.m_currencyGold);
			Assert.True(ArmoryItem("Buy_WALL").CheckIfMAXED());
			// Once maxed, the buy button is no longer active, so Find misses it, while ArmoryItem,
			// which includes inactive entries, still finds the entry showing the MAX label.
			Assert.Null(GameHost.Find("Buy_WALL"));
			Assert.Equal(StringManager.Instance.GetString("BUTTON_MAX"), Text(ArmoryItem("Buy_WALL").transform, "ItemDisabledButtonLabel"));

			Assert.True(GameHost.Click("Buy_LUCK"));
			Assert.Equal(1, PlayerData.m_luckLevel);
			// The 5 crystals buy exactly one LUCK level and leave 0.
			Assert.Equal(0, PlayerData.m_currencyCrystals);

			// saved
			Assert.True(PlayerData.Load());
			Assert.Equal(4, PlayerData.m_wallHealthLevel);
			Assert.Equal(1, PlayerData.m_luckLevel);
		}

		[Fact]
		public void Armory_NotEnoughGoldOrCrystals_SpendsNothing_SaysSo()
		{
			StartToMainMenu();
			PlayerData.m_currencyGold = 100;
			PlayerData.m_currencyCrystals = 2;
			OpenArmoryFromMainMenu();

			Assert.True(GameHost.Click("Buy_WALL"));
			// A refused purchase changes neither the level nor the currency, and it opens the
			// message with the armory's own text.
			Assert.Equal(0, PlayerData.m_wallHealthLevel);
			Assert.Equal(100, PlayerData.m_currencyGold);
			AssertArmoryMessage(Armory().m_notEnoughGoldText);
			Assert.True(GameHost.Click("ArmoryMessageButtonClose"));
			// Closing the message removes it, so the next refusal's message is a fresh one.
			Assert.Null(GameHost.Find("ArmoryMessage"));

			Assert.True(GameHost.Click("Buy_LUCK"));
			Assert.Equal(0, PlayerData.m_luckLevel);
			Assert.Equal(2, PlayerData.m_currencyCrystals);
			AssertArmoryMessage(Armory().m_notEnoughCrystalsText);
		}

		[Fact]
		public void Armory_RealMoneyPack_AnswersUnpaid_GrantsNothing()
		{
			StartToMainMenu();
			int gold = PlayerData.m_currencyGold;
			OpenArmoryFromMainMenu();
			Assert.True(GameHost.Click("TabGold"));

			Assert.True(GameHost.Click("BuyGold1"));
			Assert.Equal(gold, PlayerData.m_currencyGold);
			Assert.Equal(0, PlayerData.m_realMoneyPurchasesCount);
			AssertArmoryMessage(StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TEXT"));
			// After the unpaid answer the store is back in READY rather than left PURCHASING, so
			// later purchases are not blocked.
			Assert.Equal(StoreManagerBase.State.READY, StoreManagerBase.instance.state);

			Assert.True(GameHost.Click("ArmoryMessageButtonClose"));
			Assert.True(GameHost.Click("TabCrystals"));
			Assert.True(GameHost.Click("BuyCoinDoubler"));
			// The coin doubler is another real-money item, and with the unpaid answer it stays
			// off.
			Assert.False(PlayerData.m_coinDoublerEnabled);
		}

		[Fact]
		public void PurchaseDialog_ListsGoldPacks_Selects_BuysUnpaid_Closes()
		{
			StartToMainMenu();
			int gold = PlayerData.m_currencyGold;
			EnterFirstBattle();
			Assert.True(GameHost.Click("StoreButton"));
			GameObject dialog = GameHost.Find("CrystalsPurchaseMessage");
			Assert.True(dialog != null, "the purchase dialog is not shown");
			// The purchase dialog pauses the battle with a timeScale of 0, and closing it restores
			// 1.
			Assert.Equal(0f, Time.timeScale);

			StoreItemVisual[] packs = dialog.GetComponentsInChildren<StoreItemVisual>();
			Assert.Equal(DataItems("purchase_gold").Count, packs.Length);
			// the first is selected; a tap on the second's background selects it
			Assert.StartsWith("6 ", Text(dialog.transform, "CrystalsCurrencyLabel"));
			// The background is not a button found by name, so it is clicked directly through
			// UICamera. Selecting the second pack changes the currency label from 6 to 30 and
			// gives it the pressed sprite.
			UICamera.Click(UnityEx.FindChild(packs[1].transform, "ItemBackgroundImage").gameObject);
			Assert.StartsWith("30 ", Text(dialog.transform, "CrystalsCurrencyLabel"));
			Assert.Equal("store_desplaybox_onpress", Sprite(packs[1].transform, "ItemBackgroundImage"));

			Assert.True(GameHost.Click("CrystalsBuyButton"));
			Assert.Equal(gold, PlayerData.m_currencyGold);
			// The failure text is shown inside the dialog, whose own close button dismisses it
			// without closing the dialog.
			Assert.Equal(StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TEXT"), Text(dialog.transform, "StoreMessageDescription"));
			Assert.True(GameHost.Click("StoreMessageButtonClose"));

			Assert.True(GameHost.Click("CrystalsPurchaseButtonClose"));
			Assert.Null(GameHost.Find("CrystalsPurchaseMessage"));
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void GameOver_AfterWonBattle_AddsXpLevelsGoldCrystals_Saves_ContinueToArmory()
		{
			StartToMainMenu();
			int gold = PlayerData.m_currencyGold;
			int crystals = PlayerData.m_currencyCrystals;
			BattleManager battle = EnterFirstBattle();

			// the battle is won with this much XP and score (as its kills would have given);
			// from here on only the end of the battle and the screens after it are looked at
			EngineHost.LastException = null;
			battle.m_battleXp = 250;
			battle.m_battleScore = 1234;
			// Jumping straight to the winning end state skips the fight, so m_battleXp and
			// m_battleScore are the only inputs to the results.
			battle.SetState(BattleManager.BattleState.IDLE_BEFORE_END_WIN);
			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreenName() == "ScreenGameOver"; }, 10f));

			int level = ExperienceManager.GetLevelForXp(250);
			Assert.True(level > 1);
			Assert.Equal(level, PlayerData.m_playerLevel);
			Assert.Equal(250, PlayerData.m_playerTotalXp);
			// Winning battle 1 advances the current battle to 2.
			Assert.Equal(2, PlayerData.m_currentBattle);
			int crystalBonus = ScoreManager.GetCrystalsBonusForBattle(0);
			int goldBonus = ScoreManager.GetGoldBonusForBattle(0);
			// The loop adds the bonus of every level passed: for a level of 3 it adds the bonuses
			// for levels 1 and 2 to the battle bonus.
			for (int i = 1; i < level; i++)
			{
				crystalBonus += ScoreManager.GetCrystalsBonusForLevel(i);
				goldBonus += ScoreManager.GetGoldBonusForLevel(i);
			}
			Assert.Equal(crystals + crystalBonus, PlayerData.m_currencyCrystals);
			// battle 1 tops the gold up to at least 500
			Assert.True(PlayerData.m_currencyGold >= Math.Max(gold + goldBonus, 500), "gold " + PlayerData.m_currencyGold);

			int savedGold = PlayerData.m_currencyGold;
			Assert.True(PlayerData.Load());
			Assert.Equal(level, PlayerData.m_playerLevel);
			// The rewards are saved before the animation ends, since reloading keeps the level and
			// gold.
			Assert.Equal(savedGold, PlayerData.m_currencyGold);

			// the animation runs to its end: stamina refilled by the level-ups
			GameHost.Wait(12f);
			// The refill reaches level + 11 only after the animation. At level 3 that is 14, more
			// than the starting 12.
			Assert.Equal(level + 11, PlayerData.m_CurrentTiLi);
			Assert.Equal("1,234", Text(GameHost.Find("ScreenGameOver").transform, "ScoreResultLabel"));

			Assert.True(GameHost.Click("ButtonContinue"));
			Assert.Equal("ScreenArmory", GameHost.CurrentScreenName());
			Assert.NotNull(GameHost.Find("Buy_WALL"));
			// The concatenation with "" turns a null exception into an empty message.
			Assert.True(EngineHost.LastException == null, "" + EngineHost.LastException);
		}

		[Fact]
		public void GameOver_GiftPackButtons_AnswerUnpaid()
		{
			StartToMainMenu();
			BattleManager battle = EnterFirstBattle();
			// winning battle 3 offers the earth gift pack
			PlayerData.m_currentBattle = 3;
			// The player data and the running battle are both set to 3, so the win counts as
			// battle 3 wherever the game reads the number.
			battle.m_currentBattle = 3;
			battle.SetState(BattleManager.BattleState.IDLE_BEFORE_END_WIN);
			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreenName() == "ScreenGameOver"; }, 10f));
			Assert.NotNull(GameHost.Find("TuLiBaoTiShi"));

			Assert.True(GameHost.Click("MaiTuLiBaoButton"));
			Assert.False(PlayerData.m_earthUnlocked);
			// After the unpaid answer the gift popup stays open, so the second pack's button can
			// still be clicked.
			Assert.NotNull(GameHost.Find("TuLiBaoTiShi"));
			Assert.True(GameHost.Click("MaiHuoLiBaoButton"));
			Assert.False(PlayerData.m_fireUnlocked);

			Assert.True(GameHost.Click("CloseTuLiBao"));
			Assert.Null(GameHost.Find("TuLiBaoTiShi"));
		}

		// ---- the rules they rest on ----

		[Fact]
		public void Billing_PaidAnswer_OnlyFromTheTest_RefillsStaminaOnTheMap()
		{
			StartToMainMenu();
			PlayerData.m_CurrentTiLi = 0;
			OpenMap();
			Assert.True(GameHost.Click("TopBarTiLiButton"));
			// The top-bar button asks PlatformStore, which answers unpaid, so m_CurrentTiLi is
			// still 0.
			Assert.Equal(0, PlayerData.m_CurrentTiLi);

			// The answer is the product id and the result joined by a comma, the same form the
			// billing service would send.
			Purchase.Instance.OnBuyResult(Purchase.PRODUCT_TI_LI + "," + Purchase.PAID);
			// The refill sets the value to level + 11: at level 1 that is 12, matching the "12/12"
			// label.
			Assert.Equal(PlayerData.m_playerLevel + 11, PlayerData.m_CurrentTiLi);
			Assert.Equal("12/12", Text(GameHost.Find("TopBar").transform, "TopBarTiLiLabel"));
			Assert.NotNull(GameHost.Find("BuySuccessOsf(Clone)"));
			GameHost.Wait(2.5f);
			// The success notice is a spawned clone that removes itself within 2.5 seconds.
			Assert.Null(GameHost.Find("BuySuccessOsf(Clone)"));
		}

		[Fact]
		public void Store_ProductsFromCatalogue_PaidPackGivesReward_UnaskedAnswerIgnored()
		{
			StartToMainMenu();
			StoreManagerBase store = GameManager.instance.m_storeManager;
			Assert.Same(StoreManagerBase.instance, store);
			StoreProduct product = store.GetProduct("com.jalrerix.Romans.goldpack2");
			// These values come from the store catalogue; an unknown id gives null rather than
			// throwing.
			Assert.Equal(30f, product.price);
			Assert.Equal(RealMoneyStoreRewardType.GOLD, product.rewardType);
			Assert.Equal(6000, product.rewardAmount);
			Assert.Null(store.GetProduct("com.jalrerix.Romans.nothing"));

			// an answer nobody asked for gives nothing
			int gold = PlayerData.m_currencyGold;
			// With no purchase pending, a paid answer for a real product is ignored and grants no
			// gold.
			Purchase.Instance.OnBuyResult("com.jalrerix.Romans.goldpack2," + Purchase.PAID);
			Assert.Equal(gold, PlayerData.m_currencyGold);

			List<string> asked = TakePurchasesUnanswered();
			// A nullable bool tells "event never raised" (null) apart from a raised failure
			// (false).
			bool? success = null;
			EventManager.StoreGoldTransactionCompleteEventHandler complete = delegate(string id, string title, float price, string currency, bool ok, string message, string source) { success = ok; };
			EventManager.OnStoreGoldTransactionComplete += complete;
			try
			{
				store.source = "Test";
				store.Purchase("com.jalrerix.Romans.goldpack2");
				// Exactly one "MainBuy" call is expected, for the requested id, and the store then
				// waits in PURCHASING.
				Assert.Equal(new string[] { "com.jalrerix.Romans.goldpack2" }, asked.ToArray());
				Assert.Equal(StoreManagerBase.State.PURCHASING, store.state);
				Purchase.Instance.OnBuyResult("com.jalrerix.Romans.goldpack2," + Purchase.PAID);
			}
			finally
			{
				EventManager.OnStoreGoldTransactionComplete -= complete;
				// In the finally block, reinstalling PlatformStore restores the unpaid answers for
				// later tests even if an assertion above fails.
				PlatformStore.Install();
			}
			Assert.True(success.HasValue && success.Value);
			// The paid answer grants the catalogue's 6000 gold and counts one real-money purchase.
			Assert.Equal(gold + 6000, PlayerData.m_currencyGold);
			Assert.Equal(1, PlayerData.m_realMoneyPurchasesCount);
			Assert.Equal(StoreManagerBase.State.READY, store.state);
		}

		[Fact]
		public void Armory_CountsUnlockedAndAvailableItems_BuysRealMoneyItemById()
		{
			StartToMainMenu();
			ScreenArmory armory = Armory();
			PlayerData.m_playerLevel = 1;
			PlayerData.m_currencyGold = 0;
			PlayerData.m_currencyCrystals = 0;
			// The count at level 1 is kept only as a baseline, so the test does not depend on its
			// exact value.
			int unlockedAtOne = armory.CheckUnlockedItems(ScreenArmory.Tabs.ALL);
			// With no gold and no crystals, nothing is affordable.
			Assert.Equal(0, armory.CheckAvailableItems(ScreenArmory.Tabs.ALL));

			PlayerData.m_playerLevel = 10;
			// Raising the level to 10 must unlock more items than level 1 did.
			Assert.True(armory.CheckUnlockedItems(ScreenArmory.Tabs.ALL) > unlockedAtOne);
			PlayerData.m_currencyGold = 250;
			// the upgrades costing 250 gold or less at their first level
			int affordable = 0;
			foreach (XElement item in DataItems("upgrades"))
			{
				XElement level = XMLHelper.GetElement("level", item);
				if (XMLHelper.GetAttributeString(level, "currency_type", "") == "GOLD" && XMLHelper.GetAttributeInt(level, "price", 0) <= 250)
				{
					affordable++;
				}
			}
			Assert.Equal(affordable, armory.CheckAvailableItems(ScreenArmory.Tabs.UPGRADES));

			// a promotion's offer: the armory opens on the item's tab and buys it (unpaid here)
			MenuManager.instance.SetScreen("ScreenArmory", string.Empty, true);
			armory.BuyRealMoneyItem("com.jalrerix.Romans.goldpack3");
			// BuyGold3 being found shows that the armory switched to the tab holding that pack.
			Assert.NotNull(GameHost.Find("BuyGold3"));
			AssertArmoryMessage(StringManager.Instance.GetString("STORE_MESSAGE_TRANSACTION_FAILED_TEXT"));
			// The unpaid answer leaves the 250 gold set above untouched.
			Assert.Equal(250, PlayerData.m_currencyGold);
		}
	}
}
