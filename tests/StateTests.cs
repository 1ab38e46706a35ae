/*
 * Checks the found and new flags of the data records and the byte layouts their saves use. Each
 * test gets its own small AppData from TestData.NewApp, and the data classes read it through their
 * static apdat_. Records are built from tab-joined rows, and scripts are given as numeric strings.
 * Round trips go through Serialize, SaveChallenge, Deserialize and LoadChallenge, then check what
 * is left in the stream. Whatever is left tells whether reader and writer agree on the layout.
 */
using System;
using Xunit;
using java.io;
using data;
using main;

// Found and new state of the data classes, and the save layouts that depend on data.
public class StateTests : TempDirs {
	/// <summary>
	/// xunit makes a new instance for each test, so each test gets a fresh AppData, and TempDirs
	/// removes its save folder afterwards.
	/// </summary>
	AppData app_ = TestData.NewApp();

	[Theory]
	[InlineData(1, true)]
	[InlineData(0, false)]
	public void NewGame_FindsOnlyInitFindRecords(int flag, bool found) {
		// The four classes share the same NewGame rule, so they are driven through dynamic: flag 1
		// gives state 1 and new, and flag 0 gives state 0 and not new, even when they start at
		// state 2.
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
		// Besides resetting state, NewGame sets the town's stage_ to -1.
		Assert.Equal(-1, town.stage_);
	}

	[Fact]
	public void NewGame_ClearsOtherRecords() {
		// A map event is reset to state 0 and not new, with no init-find flag to look at.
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
			// Finding a fresh record marks it new. Once new_ has been cleared, going to 2 and then
			// back to 1 leaves it cleared, while state still ends at 1.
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
		// Term and find script are the same numbers. With item 0's stock at 1 the term fails and
		// nothing runs; at 2 the term is met and the find script raises the stock to 4.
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

	[Theory]
	[InlineData(3, true, -1)]
	[InlineData(2, false, 1)]
	public void LotData_FreeDrawSavedFromVersion3(int version, bool free, int next) {
		// The version in ints[12] decides what Deserialize reads. At version 3 the free flag is
		// read back and the stream then ends. At version 2 the flag stays false and a byte, 1
		// here, is left unread.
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
		// Two sale items are saved and loaded into a town with one. The first count, 5, is kept,
		// and the stream still ends, so the extra count is read past rather than left behind.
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
		// This is a checkpoint event with character 1 and two enemy rows. Saving what was loaded
		// gives the same bytes again, and the battle script comes from its row column.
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
		// A record marked chalEmpty_ brings back only its id and flag, and type_ stays -1.
		MapEventData ev = new MapEventData{ id_ = 9, flag_ = 16, chalEmpty_ = true, state_ = 1 };
		MapEventData back = new MapEventData();
		back.LoadChallenge(new ByteArrayInputStream(TestData.Write(ev.SaveChallenge)));
		Assert.True(back.chalEmpty_);
		Assert.Equal(new[]{9, 16, -1}, new[]{back.id_, back.flag_, back.type_});

		// Its state is neither written nor read, so the next record stays in step.
		JobData job = TestData.Job();
		job.ChangeState(1);
		// A job is written after the empty event in the same stream, so any stray byte would shift
		// the job's read.
		ByteArrayInputStream s = new ByteArrayInputStream(TestData.Write(os => { ev.Serialize(os); job.Serialize(os); }));
		JobData job2 = TestData.Job();
		back.Deserialize(s);
		job2.Deserialize(s);
		Assert.Equal(0, back.state_);
		Assert.Equal(1, job2.state_);
		Assert.Equal(-1, s.Read());
	}
}
