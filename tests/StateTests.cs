using System;
using Xunit;
using java.io;
using data;
using main;

// Found and new state of the data classes, and their save and load.
public class StateTests {
	AppData app_ = TestData.NewApp();

	[Theory]
	[InlineData(1, true)]
	[InlineData(0, false)]
	public void NewGame_FindsOnlyInitFindRecords(int flag, bool found) {
		foreach(dynamic r in new object[]{ TestData.Job(flag: flag), TestData.Random(flag), TestData.Effect(flag), TestData.Training(flag: flag) }){
			r.state_ = 2;
			r.new_ = true;
			r.NewGame();
			Assert.Equal(found ? 1 : 0, (int)r.state_);
			Assert.Equal(found, (bool)r.new_);
		}
		TownData town = TestData.Town(flag: flag);
		town.state_ = 2;
		town.NewGame();
		Assert.Equal(found ? 1 : 0, town.state_);
		Assert.Equal(-1, town.stage_);
	}

	[Fact]
	public void NewGame_ClearsOtherRecords() {
		MapEventData ev = TestData.Map(0);
		ev.state_ = 2;
		ev.new_ = true;
		ev.NewGame();
		Assert.Equal(0, ev.state_);
		Assert.False(ev.new_);
		SpecialEffectData eff = TestData.Effect();
		eff.read_ = true;
		eff.NewGame();
		Assert.False(eff.read_);
		// Only resident talk 0 is known from the start.
		ResidentTalkData talk0 = TestData.Talk(0), talk1 = TestData.Talk(1);
		talk1.state_ = 1;
		talk0.NewGame();
		talk1.NewGame();
		Assert.Equal(1, talk0.state_);
		Assert.Equal(0, talk1.state_);
	}

	[Fact]
	public void ChangeState_OnlyFindingMarksNew() {
		foreach(dynamic r in new object[]{ TestData.Job(), TestData.Map(0), TestData.Random(), TestData.Effect(), TestData.Training() }){
			r.ChangeState(1);
			Assert.True((bool)r.new_);
			r.new_ = false;
			r.ChangeState(2);
			r.ChangeState(1);
			Assert.False((bool)r.new_);
			Assert.Equal(1, (int)r.state_);
		}
	}

	[Fact]
	public void CheckTerm_FindsAndRunsFindScript() {
		JobData job = TestData.Job(terms: "10,0,2", finds: "10,0,2");
		job.NewGame();
		app_.items_[0].stock_ = 1;
		Assert.False(job.CheckTerm());
		Assert.True(job.CheckNotFind());
		Assert.Equal(1, app_.items_[0].stock_);
		app_.items_[0].stock_ = 2;
		Assert.True(job.CheckTerm());
		Assert.False(job.CheckNotFind());
		Assert.True(job.new_);
		Assert.Equal(4, app_.items_[0].stock_);
	}

	[Fact]
	public void CheckTerm_TrainingAndTalk() {
		// An empty term is met; the training's exec script runs when found.
		TrainingData trn = TestData.Training(execs: "10,1,3");
		Assert.True(trn.CheckNotFind());
		Assert.True(trn.CheckTerm());
		Assert.False(trn.CheckNotFind());
		Assert.Equal(3, app_.items_[1].stock_);
		// Talk 1 needs character 1 in the party.
		ResidentTalkData talk = TestData.Talk(1, "37,1");
		Assert.False(talk.CheckTerm());
		Assert.True(talk.CheckNotFind());
		app_.members_.AddElement(app_.characters_[1]);
		Assert.True(talk.CheckTerm());
		Assert.False(talk.CheckNotFind());
	}

	BaseData[] Records() {
		BaseData[] r = { TestData.Job(), TestData.Lot(0), TestData.Map(0), TestData.Photo(), TestData.Random(), TestData.Talk(1), TestData.Effect(), TestData.Town("100000,0,0,3,NULL,NULL,NULL,NULL/100001,0,0,3,NULL,NULL,NULL,NULL"), TestData.Training() };
		foreach(BaseData d in r){
			d.NewGame();
		}
		return r;
	}

	[Fact]
	public void SaveAndLoad_EveryRecordInOneStream() {
		app_.save_.ints[12] = 3;
		BaseData[] src = Records();
		((JobData)src[0]).ChangeState(1);
		LotData lot = (LotData)src[1];
		lot.totalCount_ = 300;
		lot.pointCount_ = 7;
		lot.free_ = true;
		((MapEventData)src[2]).state_ = 2;
		((MapEventData)src[2]).new_ = true;
		((PhotoBonusData)src[3]).state_ = 2;
		((RandomEventData)src[4]).ChangeState(1);
		((ResidentTalkData)src[5]).state_ = 1;
		((ResidentTalkData)src[5]).count_ = 1000;
		((SpecialEffectData)src[6]).ChangeState(1);
		TownData town = (TownData)src[7];
		town.state_ = 1;
		town.arrivalNoticeMsg_ = true;
		town.growth_ = 12345;
		town.buyItemNum_ = new[]{2, 0};
		town.salesNum_ = new[]{3, 1};
		town.salesTotal_ = new[]{9, 4};
		((TrainingData)src[8]).ChangeState(1);

		byte[] bytes = TestData.Write(os => { foreach(BaseData d in src) d.Serialize(os); });
		ByteArrayInputStream s = new ByteArrayInputStream(bytes);
		BaseData[] dst = Records();
		foreach(BaseData d in dst){
			d.Deserialize(s);
		}
		Assert.Equal(-1, s.Read());

		foreach(int i in new[]{0, 2, 4, 6, 8}){
			dynamic a = src[i], b = dst[i];
			Assert.Equal((int)a.state_, (int)b.state_);
			Assert.Equal((bool)a.new_, (bool)b.new_);
		}
		LotData lot2 = (LotData)dst[1];
		Assert.Equal(new object[]{300, 7, true}, new object[]{lot2.totalCount_, lot2.pointCount_, lot2.free_});
		Assert.Equal(2, ((PhotoBonusData)dst[3]).state_);
		Assert.Equal(new[]{1, 1000}, new[]{((ResidentTalkData)dst[5]).state_, ((ResidentTalkData)dst[5]).count_});
		TownData town2 = (TownData)dst[7];
		Assert.Equal(new object[]{1, true, 12345}, new object[]{town2.state_, town2.arrivalNoticeMsg_, town2.growth_});
		Assert.Equal(town.buyItemNum_, town2.buyItemNum_);
		Assert.Equal(town.salesNum_, town2.salesNum_);
		Assert.Equal(town.salesTotal_, town2.salesTotal_);
	}

	[Theory]
	[InlineData(3, true, -1)]
	[InlineData(2, false, 1)]
	public void LotData_FreeDrawSavedFromVersion3(int version, bool free, int next) {
		app_.save_.ints[12] = version;
		LotData lot = TestData.Lot(0);
		lot.free_ = true;
		ByteArrayInputStream s = new ByteArrayInputStream(TestData.Write(lot.Serialize));
		LotData back = TestData.Lot(0);
		back.Deserialize(s);
		Assert.Equal(free, back.free_);
		// Before version 3 the free-draw byte is not read.
		Assert.Equal(next, s.Read());
	}

	[Fact]
	public void TownData_LoadsSaveOfLongerItemList() {
		TownData town = TestData.Town("100000,0,0,3,NULL,NULL,NULL,NULL/100001,0,0,3,NULL,NULL,NULL,NULL");
		town.NewGame();
		town.salesNum_ = new[]{5, 6};
		ByteArrayInputStream s = new ByteArrayInputStream(TestData.Write(town.Serialize));
		TownData shorter = TestData.Town();
		shorter.NewGame();
		shorter.Deserialize(s);
		Assert.Equal(new[]{5}, shorter.salesNum_);
		Assert.Equal(-1, s.Read());
	}

	[Fact]
	public void MapEventData_ChallengeRoundTrip() {
		MapEventData ev = TestData.Map(MapEventData.TYPE_CHECKPOINT, 1, "1,2/300,-4");
		byte[] bytes = TestData.Write(ev.SaveChallenge);
		MapEventData back = new MapEventData();
		back.LoadChallenge(new ByteArrayInputStream(bytes));
		Assert.Equal(bytes, TestData.Write(back.SaveChallenge));
		Assert.Equal("Cap", back.caption_);
		Assert.Equal(new[]{300, -4}, back.enemy_[1]);
		Assert.Equal(new[]{34, 500001}, back.battleScript_[0]);
		Assert.True(back.IsBattle());
	}

	[Fact]
	public void MapEventData_EmptyChallengeSkipsState() {
		MapEventData ev = new MapEventData{ id_ = 9, flag_ = 16, chalEmpty_ = true, state_ = 1 };
		MapEventData back = new MapEventData();
		back.LoadChallenge(new ByteArrayInputStream(TestData.Write(ev.SaveChallenge)));
		Assert.True(back.chalEmpty_);
		Assert.Equal(new[]{9, 16, -1}, new[]{back.id_, back.flag_, back.type_});

		// Its state is neither written nor read, so the next record stays in step.
		JobData job = TestData.Job();
		job.ChangeState(1);
		ByteArrayInputStream s = new ByteArrayInputStream(TestData.Write(os => { ev.Serialize(os); job.Serialize(os); }));
		JobData job2 = TestData.Job();
		back.Deserialize(s);
		job2.Deserialize(s);
		Assert.Equal(0, back.state_);
		Assert.Equal(1, job2.state_);
		Assert.Equal(-1, s.Read());
	}
}
