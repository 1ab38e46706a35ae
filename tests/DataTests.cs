/*
 * Checks that rows built by TestData load into the data classes column by column, and that each
 * class's getters return the expected values for the chosen cases. Every test builds its own data
 * objects through TestData. Some calls change or read AppData tables, so the tests check app_'s
 * item, area, stage and airplane entries afterwards. The WappenData test marks a purchase in the
 * MyBilling singleton and sets its state back to 0 at the end, so later tests still see the item
 * as unpaid.
 */
using System;
using Xunit;
using data;
using game;
using main;
using system.billing;

// The 12 data classes: each loads a table row and its rules give the right results.
public class DataTests : TempDirs {
	/// <summary>
	/// xUnit makes a new DataTests instance for each test, so each test gets a fresh AppData from
	/// TestData.NewApp.
	/// </summary>
	AppData app_ = TestData.NewApp();

	[Fact]
	public void RowsLoadColumnByColumn() {
		PhotoBonusData photo = TestData.Photo();
		// The photo row's columns map in order to id, point ratio, item, item count and flag, and
		// its script column is parsed into int arrays, the first being {10, 0, 1}.
		Assert.Equal(new[]{5, 150, 1, 2, 4}, new[]{photo.id_, photo.pointRatio_, photo.item_, photo.itemNum_, photo.flag_});
		Assert.Equal(new[]{10, 0, 1}, photo.script_[0]);
		RandomEventData rnd = TestData.Random(8);
		Assert.Equal(new[]{"Hit", "Ouch"}, rnd.comments_);
		Assert.Equal(new[]{40, 5, 8}, new[]{rnd.value_, rnd.statusBoxEffect_, rnd.flag_});
		// ReinforceGroupData is built straight from a raw row: id 2, a name, parent 0 and flag 1.
		ReinforceGroupData group = new ReinforceGroupData(TestData.Row(2, "Armor", 0, 1));
		Assert.Equal(new[]{2, 0, 1}, new[]{group.id_, group.parent_, group.flag_});
		ResidentTalkData talk = TestData.Talk(1);
		Assert.Equal(new[]{"Hi", "Bye"}, talk.text_);
		Assert.Equal(2, talk.flag_);
		SpecialEffectData eff = TestData.Effect(8);
		// potentTerms_ is a nested jagged array: entry [0] holds term lists while entry [1] is
		// empty, and potence_ goes one level deeper.
		Assert.Equal(new[]{3}, eff.potentTerms_[0][0][1]);
		Assert.Equal(new[]{4}, eff.potentTerms_[0][1][0]);
		Assert.Empty(eff.potentTerms_[1]);
		Assert.Equal(5, eff.potence_[1][0][0][0]);
		Assert.Equal(new[]{6, 7, 9, 8}, new[]{eff.enchantSkill_, eff.airplaneSpeck_, eff.partsSpeck_, eff.flag_});
	}

	[Theory]
	[InlineData("0,1,0", 1)]
	[InlineData("0,0,0", -1)]
	public void JobData_MercenaryTypeIsFirstPositiveEntry(string merc, int type) {
		// The mercenary column is a comma list, and GetMercenaryType returns the index of its
		// first positive entry: "0,1,0" gives 1, and "0,0,0" has none and gives -1.
		JobData job = TestData.Job(merc: merc, flag: 1);
		Assert.Equal(new[]{2, 5}, job.learnSkills_[1]);
		Assert.Equal(1, job.flag_);
		Assert.Equal(type, job.GetMercenaryType());
	}

	[Theory]
	[InlineData(1, "初期职业。")]
	[InlineData(2, "")]
	public void JobData_TermTextNamesInitialJobs(int grade, string text) {
		// Grade 1 gives the initial-job text, and grade 2 gives the empty string.
		Assert.Equal(text, TestData.Job(grade: grade).GetJobChangeTermText());
	}

	[Theory]
	[InlineData(0, 0, 1, 7, 6, 5, true)]
	[InlineData(1, 1, 0, 2, 14, 3, false)]
	[InlineData(2, 0, 0, 2, -1, 5, false)]
	public void LotData_CostByIdMaxByTypeFreeByFlag(int id, int type, int flag, int points, int cost, int max, bool free) {
		// The cases pair id with cost, type with maximum and flag with free_: id 0 costs 6 at 7
		// points, id 1 costs 14 at 2 points, and id 2 gives -1; type 0 allows 5 and type 1 allows
		// 3.
		LotData lot = TestData.Lot(id, type, flag);
		lot.totalCount_ = 9;
		// NewGame clears the count set to 9 above and sets free_ from the row's flag.
		lot.NewGame();
		Assert.Equal(0, lot.totalCount_);
		Assert.Equal(free, lot.free_);
		lot.pointCount_ = points;
		Assert.Equal(cost, lot.GetPointCost());
		Assert.Equal(max, lot.GetMaxCount());
	}

	[Theory]
	[InlineData(MapEventData.TYPE_CHARA, 1, "Aki的挑战")]
	[InlineData(MapEventData.TYPE_CASKET, -1, "挑战解除宝箱的锁")]
	[InlineData(MapEventData.TYPE_BATTLE, -1, "的挑战")]
	public void MapEventData_CaptionFillsCharacterName(int type, int chara, string caption) {
		// The character type puts character 1's name, Aki, before the fixed suffix. The battle
		// type with chara -1 has no name, so its caption starts with the suffix. The casket has
		// its own text.
		Assert.Equal(caption, TestData.Map(type, chara).GetCaption());
	}

	[Theory]
	[InlineData(MapEventData.TYPE_BATTLE, "", true)]
	[InlineData(MapEventData.TYPE_CHECKPOINT, "1,2", true)]
	[InlineData(MapEventData.TYPE_CHECKPOINT, "", false)]
	[InlineData(MapEventData.TYPE_CHARA, "1,2", false)]
	public void MapEventData_BattleOrCheckpointWithEnemies(int type, string enemy, bool battle) {
		// TestData.Map gives flag 16 whatever the type. A battle counts as a battle even with no
		// enemies, but a checkpoint counts only when its enemy list is not empty, and a character
		// event never counts here.
		MapEventData ev = TestData.Map(type, 0, enemy);
		Assert.Equal(16, ev.flag_);
		Assert.Equal(battle, ev.IsBattle());
	}

	[Theory]
	[InlineData(3, 1, 1)]
	[InlineData(2, 2, 0)]
	public void PartsCategoryData_ArmsFlagChoosesIcon(int flag, int bg, int typeA) {
		// The last column is the flag: 3 gives icon background 1 and type A 1, and 2 gives 2 and
		// 0. The column "5,6" becomes specks_.
		PartsCategoryData cat = new PartsCategoryData(TestData.Row(20, "Gun", "Machine gun", 3, 1, 2, 200, "5,6", 0, flag));
		Assert.Equal(new[]{5, 6}, cat.specks_);
		Assert.Equal(bg, cat.GetIconBg());
		Assert.Equal(typeA, cat.GetTypeA());
	}

	[Fact]
	public void TownData_NullCellsTakeDefaults() {
		// Rows are split on "/" and cells on ",". A NULL in column 2 becomes 0 and in column 3
		// becomes 1. Columns 4 and 5 copy columns 2 and 3, and columns 6 and 7 default to 100, as
		// row 1's 2,3 → 2,3 and 50,NULL → 50,100 show.
		TownData town = TestData.Town("100000,1,NULL,NULL,NULL,NULL,NULL,NULL/100001,0,2,3,NULL,NULL,50,NULL");
		Assert.Equal(new[]{100000, 1, 0, 1, 0, 1, 100, 100}, town.items_[0]);
		Assert.Equal(new[]{100001, 0, 2, 3, 2, 3, 50, 100}, town.items_[1]);
	}

	// Item 0 grows from 2 at growth level 1 to 10 at level 5; item 1 stays at 4.
	const string GROWING = "100000,0,1,2,5,10,NULL,NULL/100001,0,1,4,NULL,NULL,NULL,NULL";

	[Theory]
	[InlineData(0, 50, 0)]
	[InlineData(0, 300, 6)]
	[InlineData(0, 900, 10)]
	[InlineData(1, 900, 4)]
	public void TownData_ItemMaxFollowsGrowth(int index, int growth, int max) {
		// Growth 50 is below level 1 and gives 0, 300 gives 6 on the way to the top, and 900
		// reaches 10. Item 1 stays at its single value of 4.
		TownData town = TestData.Town(GROWING);
		town.growth_ = growth;
		Assert.Equal(max, town.GetItemMax(index));
	}

	[Theory]
	[InlineData(0, 1)]
	[InlineData(2, 100)]
	[InlineData(6, 300)]
	[InlineData(20, 500)]
	public void TownData_ItemCountGivesTownGrowth(int num, int growth) {
		// Item counts 0, 2, 6 and 20 map to town growth 1, 100, 300 and 500.
		Assert.Equal(growth, TestData.Town(GROWING).GetItemTownGrowth(0, num));
	}

	[Fact]
	public void TownData_UpdateSaleItemsRestocks() {
		// An unlimited item not yet supplied stays empty and unflagged.
		TownData early = TestData.Town("100000,1,5,3,NULL,NULL,NULL,NULL");
		// Column 2 is 5 for this row, and at the starting growth nothing is stocked, so the item
		// stays at 0.
		early.NewGame();
		early.UpdateSaleItems();
		Assert.Equal(0, early.salesNum_[0]);
		Assert.False(app_.itemData_[0].isCollectRandomQuest_);

		// Unlimited item data 0 and item instance 1 (type 10), then a limited item.
		TownData town = TestData.Town("100000,1,0,3,NULL,NULL,NULL,NULL/1000001,1,0,2,NULL,NULL,NULL,NULL/100001,0,0,4,NULL,NULL,NULL,NULL");
		town.NewGame();
		town.UpdateSaleItems();
		// A first update fills every item to its amount and adds the same amount to salesTotal_.
		Assert.Equal(new[]{3, 2, 4}, town.salesNum_);
		Assert.Equal(new[]{3, 2, 4}, town.salesTotal_);
		Assert.True(app_.itemData_[0].isCollectRandomQuest_);
		Assert.True(app_.itemData_[1].isCollectRandomQuest_);

		// After sales the unlimited one refills, the limited one does not.
		town.salesNum_[0] = 1;
		town.salesNum_[2] = 1;
		town.UpdateSaleItems();
		// Item 0 is refilled from 1 to 3, adding 2 to its total (3 → 5). Limited item 2 stays at 1
		// with its total still 4.
		Assert.Equal(new[]{3, 2, 1}, town.salesNum_);
		Assert.Equal(new[]{5, 2, 4}, town.salesTotal_);

		town.salesNum_[0] = 0;
		town.salesTotal_[0] = 98;
		town.UpdateSaleItems();
		// A refill of 3 on a total of 98 would make 101, but the total stops at 99.
		Assert.Equal(99, town.salesTotal_[0]);
	}

	[Fact]
	public void TownData_FieldAndStageLookUpTables() {
		TownData town = TestData.Town();
		town.NewGame();
		// GetField indexes areaData_ by field_ and gives null for -1. GetStage gives null after
		// NewGame until stage_ is set, then indexes stageData_.
		Assert.Same(app_.areaData_[0], town.GetField());
		Assert.Null(town.GetStage());
		town.stage_ = 0;
		Assert.Same(app_.stageData_[0], town.GetStage());
		town.field_ = -1;
		Assert.Null(town.GetField());
	}

	[Fact]
	public void TownData_RenderFrameEasesWithGrowth() {
		TownData town = TestData.Town();
		town.growth_ = 5000;
		// A growth of 5000 gives render frame 1.
		Assert.Equal(1, town.GetRenderFrame());
	}

	[Theory]
	[InlineData(0, 2)]
	[InlineData(1, 1)]
	[InlineData(2, 0)]
	[InlineData(3, -1)]
	[InlineData(4, 5)]
	[InlineData(5, 6)]
	[InlineData(6, 7)]
	public void TrainingData_EffectFrameByStrength(int effId, int frame) {
		// The seven effects have strengths 6, 4, 1, 0, -1, -4 and -6. Positive strengths take
		// frames 2, 1 and 0, negative strengths take frames 5, 6 and 7, and strength 0 gives null.
		// Every non-null result pairs 19 with the frame.
		TrainingData trn = TestData.Training("6,9/4,9/1,9/0,9/-1,9/-4,9/-6,9");
		int[] seb = trn.GetEffectSebFrame(effId);
		Assert.Equal(frame == -1 ? null : new[]{19, frame}, seb);
	}

	[Fact]
	public void TrainingData_EffectFrameByStatus() {
		TrainingData trn = TestData.Training("0,9/-4,9");
		Assert.Equal("Run", trn.execText_);
		// Argument 1 reaches the -4 effect and returns the same {19, 6} as strength -4 above.
		// Arguments 0 (strength 0) and 9 give null.
		Assert.Equal(new[]{19, 6}, trn.GetEffectSebFrameStatus(1));
		Assert.Null(trn.GetEffectSebFrameStatus(0));
		Assert.Null(trn.GetEffectSebFrameStatus(9));
	}

	[Fact]
	public void WappenData_ExplainsPlaneAndPurchase() {
		WappenData gold = TestData.Wappen(WappenData.ID_GOLD_WAPPEN);
		WappenData platinum = TestData.Wappen(WappenData.ID_PLATINUM_WAPPEN);
		Assert.Equal(new[]{"Costs 5 medals, makes 6", "Gives 7 exp"}, gold.explains_);

		// 552 gives plane data 1 (type 5) before an item; 553 a plane of data 0 (type 2).
		app_.eventData_ = new EventData[554];
		app_.eventData_[552] = new EventData(TestData.Row(552, "Gold", -1, "", "10,0,1/34,500001/34,100001", 0));
		app_.eventData_[553] = new EventData(TestData.Row(553, "Platinum", -1, "", "34,200000", 0));
		// NewGame reads each wappen's event script to find the airplane it grants.
		gold.NewGame();
		platinum.NewGame();
		Assert.Same(app_.airplaneData_[1], gold.plane_);
		Assert.Same(app_.airplaneData_[0], platinum.plane_);

		Assert.False(gold.HasGet());
		Assert.False(platinum.HasGet());
		// Buying billing item 21 makes only the platinum wappen's HasGet true, so each wappen
		// checks its own billing item.
		MyBilling.GetInstance().MarkBoughtForTest(21);
		Assert.True(platinum.HasGet());
		Assert.False(gold.HasGet());
		// Billing is a process-wide singleton: unpaid again for the other tests.
		MyBilling.GetInstance().GetItem(21).state_ = 0;
	}
}
