using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	[Collection("Game")]
	public class EconomyTests : IDisposable
	{
		private readonly string m_persistent;

		public EconomyTests()
		{
			m_persistent = ProfileWorld.Start();
			PlayerData.CreateDefault();
			ProfileWorld.LoadTables();
			ProfileWorld.LoadLanguage("Simplified Chinese");
		}

		public void Dispose()
		{
			ProfileWorld.Finish(m_persistent);
		}

		private static StoreItem StoreItemOfType(string type)
		{
			XDocument store = FileManager.m_instance.GetFile("Game/Store");
			foreach (XElement item in XMLHelper.GetElements("store/tab/item", store))
			{
				if (XMLHelper.GetAttributeString(item, "type", string.Empty) == type)
				{
					StoreItem storeItem = new StoreItem(type, item);
					storeItem.Refresh();
					return storeItem;
				}
			}
			throw new InvalidOperationException("no store item " + type);
		}

		private static Promotion MakePromotion(string id, int priority, string conditions)
		{
			Promotion promotion = new GameObject("Promotion" + id).AddComponent<Promotion>();
			promotion.Init(XElement.Parse(
				"<promotion id='" + id + "' type='LINK' segment_id='all' start_date='2014-01-01' end_date='2099-01-01' priority='" + priority +
				"' button_text_id='PROMOTION_BUTTON_LINK' image='http://promotions.example/" + id + ".png' link='http://example.com/" + id + "'>" +
				"<conditions>" + conditions + "</conditions></promotion>"));
			return promotion;
		}

		private static PromotionsManager StartGameManager()
		{
			PromotionsManager promotions = new GameObject("PromotionsManager").AddComponent<PromotionsManager>();
			new GameObject("GameManager").AddComponent<GameManager>();
			Assert.Same(promotions, GameManager.instance.m_promotionsManager);
			return promotions;
		}

		// ---- jobs ----

		[Fact]
		public void BattleAndLevelRewards()
		{
			Assert.Equal(100, ScoreManager.GetGoldBonusForBattle(0));
			Assert.Equal(1, ScoreManager.GetCrystalsBonusForBattle(0));
			Assert.Equal(150, ScoreManager.GetGoldBonusForBattle(15));
			Assert.Equal(600, ScoreManager.GetGoldBonusForBattle(99));
			Assert.Equal(5, ScoreManager.GetCrystalsBonusForBattle(99));

			Assert.Equal(100, ScoreManager.GetGoldBonusForLevel(1));
			Assert.Equal(1, ScoreManager.GetCrystalsBonusForLevel(1));
			Assert.Equal(300, ScoreManager.GetGoldBonusForLevel(10));
			Assert.Equal(363, ScoreManager.GetGoldBonusForLevel(12));
		}

		[Fact]
		public void GoldMultiplierOfABattle()
		{
			Assert.Equal(1f, ScoreManager.GetGoldMultiplierForBattle(1));
			Assert.Equal(1.2f, ScoreManager.GetGoldMultiplierForBattle(25), 3);
			Assert.Equal(2f, ScoreManager.GetGoldMultiplierForBattle(100), 3);
		}

		[Fact]
		public void PricesAndTransactionsSpendOnlyWhatIsAffordable()
		{
			PriceTag lightning = PriceData.GetPrice("fill_lightning", 0);
			Assert.Equal(CurrencyType.GOLD, lightning.m_currency);
			Assert.Equal(300, lightning.m_cost);

			PlayerData.m_currencyGold = 150;
			Assert.False(PlayerData.DoTransaction(lightning));
			Assert.Equal(150, PlayerData.m_currencyGold);

			PlayerData.m_currencyGold = 500;
			Assert.True(PlayerData.DoTransaction(lightning));
			Assert.Equal(200, PlayerData.m_currencyGold);

			// crystals are spent and the profile saved at once
			PriceTag crystals = PriceData.GetPrice("fill_lightning", 1);
			PlayerData.m_currencyCrystals = 5;
			Assert.True(PlayerData.DoTransaction(crystals));
			Assert.Equal(2, PlayerData.m_currencyCrystals);
			ProfileWorld.FreshProcess();
			Assert.True(PlayerData.Load());
			Assert.Equal(2, PlayerData.m_currencyCrystals);
		}

		[Fact]
		public void BuyingAnUpgradeSpendsGoldAndRaisesItsLevelUpToTheTop()
		{
			StoreItem wall = StoreItemOfType("WALL");

			PlayerData.m_currencyGold = 150;
			Assert.Equal(PurchaseState.GOLD_NOTENOUGH, wall.Buy());
			Assert.Equal(150, PlayerData.m_currencyGold);
			Assert.Equal(0, PlayerData.m_wallHealthLevel);

			PlayerData.m_currencyGold = 10000;
			Assert.Equal(PurchaseState.CANBUY, wall.Buy());
			Assert.Equal(9800, PlayerData.m_currencyGold);
			Assert.Equal(1, PlayerData.m_wallHealthLevel);

			Assert.Equal(PurchaseState.CANBUY, wall.Buy());
			Assert.Equal(PurchaseState.CANBUY, wall.Buy());
			Assert.Equal(PurchaseState.CANBUY, wall.Buy());
			Assert.Equal(4, PlayerData.m_wallHealthLevel);
			Assert.Equal(10000 - 200 - 500 - 1000 - 2000, PlayerData.m_currencyGold);

			Assert.Equal(PurchaseState.MAXLEVEL, wall.Buy());
			Assert.Equal(4, PlayerData.m_wallHealthLevel);
			Assert.Equal(6300, PlayerData.m_currencyGold);
			Assert.True(wall.GetVisualLevelProperties().m_maxed);
		}

		[Fact]
		public void BuyingACrystalUpgradeSpendsCrystals()
		{
			StoreItem luck = StoreItemOfType("LUCK");

			PlayerData.m_currencyGold = 10000;
			PlayerData.m_currencyCrystals = 4;
			Assert.Equal(PurchaseState.CRYSTAL_NOTENOUGH, luck.Buy());
			Assert.Equal(4, PlayerData.m_currencyCrystals);
			Assert.Equal(0, PlayerData.m_luckLevel);

			PlayerData.m_currencyCrystals = 20;
			string reported = null;
			EventManager.StoreItemTransactionCompleteEventHandler onComplete = delegate(string type, string price, string currency, string balance, bool receipt, string level)
			{
				reported = type + "," + price + "," + currency + "," + balance + "," + level;
			};
			EventManager.OnStoreItemTransactionComplete += onComplete;
			try
			{
				Assert.Equal(PurchaseState.CANBUY, luck.Buy());
			}
			finally
			{
				EventManager.OnStoreItemTransactionComplete -= onComplete;
			}
			Assert.Equal("LUCK,5,CRYSTALS,20,1", reported);   // the crystal balance before the purchase
			Assert.Equal(15, PlayerData.m_currencyCrystals);
			Assert.Equal(10000, PlayerData.m_currencyGold);
			Assert.Equal(1, PlayerData.m_luckLevel);
		}

		[Fact]
		public void BuyingAPackStartsARealMoneyTransaction()
		{
			List<string> started = new List<string>();
			EventManager.StoreGoldStartingTransactionEventHandler onGold = delegate(string id) { started.Add("gold:" + id); };
			EventManager.StoreCrystalsStartingTransactionEventHandler onCrystals = delegate(string id) { started.Add("crystals:" + id); };
			EventManager.OnStoreGoldStartingTransaction += onGold;
			EventManager.OnStoreCrystalsStartingTransaction += onCrystals;
			try
			{
				Assert.Equal(PurchaseState.CANBUY, StoreItemOfType("GOLD_PACK").Buy());
				Assert.Equal(PurchaseState.CANBUY, StoreItemOfType("CRYSTAL_PACK").Buy());
			}
			finally
			{
				EventManager.OnStoreGoldStartingTransaction -= onGold;
				EventManager.OnStoreCrystalsStartingTransaction -= onCrystals;
			}

			Assert.Equal(new List<string> { "gold:com.jalrerix.Romans.goldpack1", "crystals:com.jalrerix.Romans.crystalpack1" }, started);
			// nothing is given or taken until the store answers
			Assert.Equal(150, PlayerData.m_currencyGold);
			Assert.Equal(0, PlayerData.m_currencyCrystals);
		}

		[Fact]
		public void StaminaABattleCosts()
		{
			Assert.Equal(1, TiLiManager.TiLiXiaoHaoFromBattle(1));
			Assert.Equal(2, TiLiManager.TiLiXiaoHaoFromBattle(21));
			Assert.Equal(3, TiLiManager.TiLiXiaoHaoFromBattle(100));
			for (int battle = 1; battle <= PlayerData.BATTLES_SIZE; battle++)
			{
				Assert.True(TiLiManager.TiLiXiaoHaoFromBattle(battle) > 0);
			}
		}

		[Fact]
		public void AConditionThatHoldsActivatesItsPromotionAndTheScreenShowsIt()
		{
			PromotionsManager promotions = StartGameManager();
			new GameObject("MenuManager").AddComponent<MenuManager>();
			GameObject screenObject = new GameObject("ScreenPromotion");
			screenObject.AddComponent<UIPanel>();
			GameObject image = new GameObject("PromotionImage");
			image.transform.parent = screenObject.transform;
			image.AddComponent<UITexture>().material = new Material(Shader.Find("Unlit/Transparent Colored"));
			GameObject label = new GameObject("PromotionButtonText");
			label.transform.parent = screenObject.transform;
			UILabel buttonLabel = label.AddComponent<UILabel>();
			ScreenPromotion screen = screenObject.AddComponent<ScreenPromotion>();

			PlayerData.m_currentSession = 5;
			Promotion promotion = MakePromotion("p1", 1, "<condition type='min_session_count' id='c1' min='3'/>");

			Assert.Same(promotion, promotions.GetPromotion());

			screen.Show();
			Assert.Equal("访问", buttonLabel.text);
			promotion.PerformAction();
			Assert.Equal("http://example.com/p1", Application.lastOpenedURL);
		}

		[Fact]
		public void UserReportRowForAWonBattle()
		{
			UserReport report = new GameObject("UserReport").AddComponent<UserReport>();
			BattleManager battle = new GameObject("BattleManager").AddComponent<BattleManager>();

			// battle 5 won for the first time: the profile has moved on to battle 6
			PlayerData.m_currentBattle = 6;
			battle.m_currentBattle = 5;
			battle.m_isLost = false;
			battle.m_battleIncremented = true;
			battle.m_dayGoldGain = 40;
			battle.m_battleXp = 120;
			PlayerData.m_wallHealthLevel = 2;
			EventManager.RaiseOnBattleOver(battle);

			report.SendEmail();
			string url = Application.lastOpenedURL;
			string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
			string[] row = body.Split('\n')[1].Split(',');

			Assert.Equal("True", row[0]);
			Assert.Equal("5", row[1]);
			Assert.Equal("240", row[2]);     // 40 in battle + 100 for battle 5 + 100 for reaching level 2
			Assert.Equal("2", row[3]);       // 1 for battle 5 + 1 for level 2
			Assert.Equal("120", row[4]);
			Assert.Equal("250", row[5]);     // XP of level 3
			Assert.Equal("2", row[6]);
			Assert.Equal("2", row[7]);
		}

		// ---- rules the jobs rest on ----

		[Fact]
		public void PromotionsWaitForTheirConditionAndTheHighestPriorityComesFirst()
		{
			PromotionsManager promotions = StartGameManager();
			PlayerData.m_currentSession = 5;

			Promotion later = MakePromotion("later", 5, "<condition type='min_session_count' id='c1' min='10'/>");
			Assert.Null(promotions.GetPromotion());

			Promotion low = MakePromotion("low", 1, "<condition type='player_level_range' id='c2' level_range='1-3'/>");
			Assert.Same(low, promotions.GetPromotion());

			// a new session: the waiting promotion's condition holds now, and it outranks the other
			PlayerData.m_currentSession = 10;
			EventManager.RaiseOnSessionTimeout();
			Assert.Same(later, promotions.GetPromotion());
		}

		[Fact]
		public void RepliedBattlesAndLostBattlesGiveNoBattleBonusInTheReport()
		{
			UserReport report = new GameObject("UserReport").AddComponent<UserReport>();
			BattleManager battle = new GameObject("BattleManager").AddComponent<BattleManager>();
			PlayerData.m_currentBattle = 6;

			battle.m_currentBattle = 3;
			battle.m_isLost = false;
			battle.m_battleIncremented = false;
			battle.m_dayGoldGain = 30;
			EventManager.RaiseOnBattleOver(battle);

			battle.m_currentBattle = 6;
			battle.m_isLost = true;
			battle.m_dayGoldGain = 20;
			EventManager.RaiseOnBattleOver(battle);

			report.SendEmail();
			string url = Application.lastOpenedURL;
			string[] rows = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6)).Split('\n');
			Assert.StartsWith("False,6,20,0,", rows[2]);
		}

		[Fact]
		public void StoreDataHasItemsForEveryTabAndKnownTypes()
		{
			XDocument store = FileManager.m_instance.GetFile("Game/Store");
			List<string> tabs = new List<string>();
			foreach (XElement tab in XMLHelper.GetElements("store/tab", store))
			{
				tabs.Add(XMLHelper.GetAttributeString(tab, "name", string.Empty));
				Assert.NotEmpty(XMLHelper.GetElements("item", tab));
				foreach (XElement item in XMLHelper.GetElements("item", tab))
				{
					StoreItemType type;
					Assert.True(Enum.TryParse(XMLHelper.GetAttributeString(item, "type", string.Empty), out type));
					StoreItem storeItem = new StoreItem(type.ToString(), item);
					Assert.Equal(type, storeItem.type);
				}
			}
			Assert.Equal(new List<string> { "upgrades", "purchase_crystals", "purchase_gold" }, tabs);
		}

		[Fact]
		public void FireBurnUpgradeRaisesTheFireBurnLevel()
		{
			PlayerData.m_currencyGold = 10000;
			Assert.Equal(PurchaseState.CANBUY, StoreItemOfType("ELEMENTAL_FIRE_BURN_TIME").Buy());
			Assert.Equal(1, PlayerData.m_fireBurnDurationLevel);
			Assert.Equal(0, PlayerData.m_ballistaArrowRadiusLevel);
		}

		[Fact]
		public void UnknownPricesAndTiersAreNotAffordable()
		{
			Assert.Null(PriceData.GetPrice("no_such_price", 0));
			Assert.Null(PriceData.GetPrice("fill_lightning", 5));
			PlayerData.m_currencyGold = 100000;
			Assert.False(PlayerData.DoTransaction(PriceData.GetPrice("no_such_price", 0)));
			Assert.Equal(100000, PlayerData.m_currencyGold);
			Assert.Equal(0, ScoreManager.GetGoldForEnemyTier("no_such_tier"));
			Assert.Equal(40, ScoreManager.GetGoldForEnemyTier("5"));
		}
	}
}
