/*
 * Tests the game's battle and level rewards, prices and spending, stamina costs, promotion choice
 * and the user report row by calling into its static state directly. Each test instance gets its
 * own new profile folder, and its constructor starts the game up to the first menu screen. Dispose
 * hands the folder to ProfileWorld.Finish, which resets the statics and deletes the folder.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one at a time, which these tests need because PlayerData,
	/// GameManager.instance and the engine host are static and shared.
	/// </summary>
	[Collection("Game")]
	public class EconomyTests : IDisposable
	{
		/// <summary>
		/// The game reads and writes user.bin in this folder; Dispose deletes it.
		/// </summary>
		private readonly string m_persistent;

		/// <summary>
		/// The assertion here fails the test before its body runs if startup never reaches a menu
		/// within 15 s, because the tests below need GameManager.instance and MenuManager.instance.
		/// </summary>
		public EconomyTests()
		{
			m_persistent = GameHost.NewProfileFolder();
			Assert.True(GameHost.StartToMenu(m_persistent));
		}

		public void Dispose()
		{
			ProfileWorld.Finish(m_persistent);
		}

		/// <summary>
		/// Builds the promotion element from the id, priority and condition elements and fixes
		/// every other attribute, so a test controls only the priority and when the promotion
		/// applies.
		/// </summary>
		private static Promotion MakePromotion(string id, int priority, string conditions)
		{
			Promotion promotion = new GameObject("Promotion" + id).AddComponent<Promotion>();
			promotion.Init(XElement.Parse(
				"<promotion id='" + id + "' type='LINK' segment_id='all' start_date='2014-01-01' end_date='2099-01-01' priority='" + priority +
				"' button_text_id='PROMOTION_BUTTON_LINK' image='http://promotions.example/" + id + ".png' link='http://example.com/" + id + "'>" +
				"<conditions>" + conditions + "</conditions></promotion>"));
			return promotion;
		}

		// ---- jobs ----

		[Fact]
		public void BattleAndLevelRewards()
		{
			// These are the values the user report test adds up: battle 5 and level 2 each give
			// 100 gold and 1 crystal.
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
		public void PricesAndTransactionsSpendOnlyWhatIsAffordable()
		{
			// Tier 0 of fill_lightning costs 300 gold, so 150 gold is refused and left untouched,
			// while 500 gold is reduced by exactly 300 to 200.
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
			// Tier 1 costs 3 crystals (5 down to 2). Reading the value back after FreshProcess and
			// Load shows that DoTransaction wrote the profile.
			PlayerData.m_currencyCrystals = 5;
			Assert.True(PlayerData.DoTransaction(crystals));
			Assert.Equal(2, PlayerData.m_currencyCrystals);
			ProfileWorld.FreshProcess();
			Assert.True(PlayerData.Load());
			Assert.Equal(2, PlayerData.m_currencyCrystals);
		}

		[Fact]
		public void StaminaABattleCosts()
		{
			// The cost rises in steps, with battles 1, 21 and 100 costing 1, 2 and 3. The loop
			// checks that every battle up to BATTLES_SIZE costs at least 1.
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
			PromotionsManager promotions = GameManager.instance.m_promotionsManager;
			// Session 5 meets both minimums (1 and 3), so both promotions apply and GetPromotion
			// has to pick p1 by its priority of 1 over 0.
			PlayerData.m_currentSession = 5;
			MakePromotion("low", 0, "<condition type='min_session_count' id='c0' min='1'/>");
			Promotion promotion = MakePromotion("p1", 1, "<condition type='min_session_count' id='c1' min='3'/>");

			// the highest priority first
			Assert.Same(promotion, promotions.GetPromotion());

			// The Accept click opens the promotion's link, and the test reads it back from
			// Application.lastOpenedURL.
			MenuManager.instance.SetScreen("ScreenPromotion");
			Assert.Equal("访问", GameHost.Find("PromotionButtonText").GetComponent<UILabel>().text);
			Assert.True(GameHost.Click("PromotionButtonAccept"));
			Assert.Equal("http://example.com/p1", Application.lastOpenedURL);
		}

		[Fact]
		public void UserReportRowForAWonBattle()
		{
			// battle 5 won for the first time, with 40 gold and 120 XP earned in it
			PlayerData.m_currentBattle = 5;
			PlayerData.m_wallHealthLevel = 2;
			GameManager.instance.EnterGameScene(5);
			BattleManager battle = UnityEngine.Object.FindObjectOfType(typeof(BattleManager)) as BattleManager;
			// The gold and XP are written only after the battle reaches IDLE_BEFORE_START. Forcing
			// the win state then runs the end-of-battle steps until IDLE.
			Assert.True(GameHost.RunUntil(delegate() { return battle.State == BattleManager.BattleState.IDLE_BEFORE_START; }, 2f));
			battle.m_dayGoldGain = 40;
			battle.m_battleXp = 120;
			battle.SetState(BattleManager.BattleState.IDLE_BEFORE_END_WIN);
			Assert.True(GameHost.RunUntil(delegate() { return battle.State == BattleManager.BattleState.IDLE; }, 5f));

			GameManager.instance.GetComponentInChildren<UserReport>().SendEmail();
			string url = Application.lastOpenedURL;
			string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
			string[] row = body.Split('\n')[1].Split(',');

			Assert.Equal("True", row[0]);
			// The 120 XP earned in the battle passes the 100 XP that level 2 needs.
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
		public void UnknownPricesAndTiersAreNotAffordable()
		{
			// An unknown id and an out-of-range tier both give null. DoTransaction on null returns
			// false and spends nothing.
			Assert.Null(PriceData.GetPrice("no_such_price", 0));
			Assert.Null(PriceData.GetPrice("fill_lightning", 5));
			PlayerData.m_currencyGold = 100000;
			Assert.False(PlayerData.DoTransaction(PriceData.GetPrice("no_such_price", 0)));
			Assert.Equal(100000, PlayerData.m_currencyGold);
		}
	}
}
