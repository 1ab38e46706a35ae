/*
 * Checks that the game keeps its tables across a save and a restart, using the program as booted
 * and run frame by frame. The class fixture boots once on a fresh save folder. Each test then
 * takes the shared AppData singleton and resets it with NewGame, so every test begins from the
 * new-game state. The save files in that folder are still shared. Tests play through the title
 * form by sending keys to BootTests.app_.Frame, then read back the current form and the restored
 * tables.
 */
using System;
using System.IO;
using Xunit;
using kairo.unity.io;
using kairo.unity.ui;
using form;
using data;
using game;
using main;

/// <summary>
/// Boots the program once for the class, on its own save folder.
/// </summary>
public class BootedGame:TempDirs{
	/// <summary>
	/// xunit makes this once for all of SaveTests and disposes it after them, and the disposal
	/// deletes the save folder that NewDir made for it.
	/// </summary>
	public BootedGame(){
		BootTests.Boot(TestData.NewDir());
	}
}

public class SaveTests:IClassFixture<BootedGame>{
	AppData apdat_;

	/// <summary>
	/// xunit builds a new SaveTests for each test, so this NewGame undoes whatever an earlier test
	/// changed in the singleton.
	/// </summary>
	public SaveTests(BootedGame game){
		apdat_ = AppData.GetInstance();
		apdat_.NewGame();
	}

	[Fact]
	public void NewGameStartsEveryTableInItsNewGameState(){
		// Record 0 of each table starts found and new while record 1 starts unfound, so the flags
		// come from the loaded tables and are not the same for every record.
		Assert.Equal(JobData.STATE_FINDED, apdat_.jobData_[0].state_);
		Assert.True(apdat_.jobData_[0].new_);
		Assert.Equal(JobData.STATE_UNFINDED, apdat_.jobData_[1].state_);
		Assert.True(apdat_.trainingData_[0].new_);
		Assert.Equal(RandomEventData.STATE_FINDED, apdat_.randomEventData_[0].state_);
		Assert.True(apdat_.randomEventData_[0].new_);
		Assert.Equal(SpecialEffectData.STATE_FINDED, apdat_.specialEffectData_[0].state_);
		Assert.True(apdat_.townData_[0].state_ == TownData.STATE_FINDED);
		Assert.Equal(ResidentTalkData.STATE_FINDED, apdat_.residentTalkData_[0].state_);
		Assert.Equal(PhotoBonusData.STATE_FINDED, apdat_.photoBonusData_[0].state_);
		Assert.Equal(PhotoBonusData.STATE_UNFINDED, apdat_.photoBonusData_[1].state_);
		Assert.True(apdat_.lotData_[0].free_);
		Assert.False(apdat_.lotData_[1].free_);
		Assert.Equal(0, apdat_.lotData_[0].totalCount_);
		Assert.Equal(3, apdat_.myGroup_.units_.Length);
		// Party unit 0 holds the very first owned airplane object, not an equal copy.
		Assert.Same(apdat_.airplanes_.ElementAt(0), apdat_.myGroup_.units_[0].fighter_.airplane_);
	}

	[Fact]
	public void ContinueBringsBackWhatWasSaved(){
		apdat_.jobData_[1].ChangeState(JobData.STATE_FINDED);
		apdat_.townData_[1].growth_ = 150;
		// UpdateSaleItems can change salesNum_, so the expected sales are cloned only after it
		// runs; a reference taken instead would follow later changes.
		apdat_.townData_[0].UpdateSaleItems();
		apdat_.lotData_[1].totalCount_ = 4;
		apdat_.lotData_[0].free_ = false;
		apdat_.mapEventData_[1].ChangeState(MapEventData.STATE_FINISH);
		Fighter f = apdat_.myGroup_.units_[1].fighter_;
		// Lowers status 1 by 12 so the restored value differs from a freshly made fighter's.
		f.status_[1] -= 12;
		f.airplane_.durability_ = 1;
		int fuel = f.status_[1];
		int[] sales = (int[])apdat_.townData_[0].salesNum_.Clone();
		apdat_.SaveGame();

		// A new start on the same saves: a fresh AppData that has run no NewGame, and the title's
		// confirm continues.
		BootTests.Boot(Environment.GetEnvironmentVariable("GAME_SAVE_DIR"));
		// Boot leaves a new instance, so the old reference would point at the pre-restart object.
		apdat_ = AppData.GetInstance();
		// Select on the title continues; the following empty frame lets the form change happen
		// before it is checked.
		BootTests.app_.Frame(Canvas.KEY_SELECT);
		BootTests.app_.Frame(0);
		Assert.IsType<FieldForm>(FormManager.GetInstance().GetForm(0));
		Assert.Equal(JobData.STATE_FINDED, apdat_.jobData_[1].state_);
		Assert.True(apdat_.jobData_[1].new_);
		Assert.Equal(150, apdat_.townData_[1].growth_);
		Assert.Equal(sales, apdat_.townData_[0].salesNum_);
		Assert.Equal(4, apdat_.lotData_[1].totalCount_);
		Assert.False(apdat_.lotData_[0].free_);
		Assert.Equal(MapEventData.STATE_FINISH, apdat_.mapEventData_[1].state_);
		Fighter g = apdat_.myGroup_.units_[1].fighter_;
		Assert.Equal(fuel, g.status_[1]);
		Assert.Equal(1, g.airplane_.durability_);
		// The party's airplane is the owned one the reference names, resolved at EndDeserialize.
		Assert.Same(apdat_.airplanes_.ElementAt(1), g.airplane_);
		Assert.Same(apdat_.characters_[1], g.pilot_);
		// ints[12] holds the version the save was written with; StateTests shows LotData reading
		// its free-draw byte according to this slot.
		Assert.Equal(AppData.SAVE_VERSION, (int)apdat_.save_.ints[12]);
	}

	[Fact]
	public void TitleCancelStartsANewGameOverTheSave(){
		Fighter f = apdat_.myGroup_.units_[0].fighter_;
		f.status_[1] -= 12;
		apdat_.SaveGame();
		FormManager.GetInstance().ChangeCurrentForm(apdat_.frmTitle_);
		// Soft key 1 on the title starts a new game even though a save exists.
		BootTests.app_.Frame(Canvas.KEY_SOFT1);
		BootTests.app_.Frame(0);
		Assert.IsType<FieldForm>(FormManager.GetInstance().GetForm(0));
		Fighter g = apdat_.myGroup_.units_[0].fighter_;
		// Status 1 is back at the airplane data's base value, not the lowered value that was
		// saved, so the save was not loaded.
		Assert.Equal(g.airplane_.GetData().status_[1], g.status_[1]);
	}

	[Fact]
	public void MetTermAtTheFieldsEndFindsTheRecord(){
		JobData job = apdat_.jobData_[1];
		// With item 4 at its new-game stock, job 1's term is not met and the field's end leaves it
		// unfound.
		apdat_.EndField();
		Assert.Equal(JobData.STATE_UNFINDED, job.state_);
		apdat_.GetItem(apdat_.itemData_[4], 0).stock_ = 100;
		// After item 4's stock is raised to 100, the same end of field finds the job and marks it
		// new.
		apdat_.EndField();
		Assert.Equal(JobData.STATE_FINDED, job.state_);
		Assert.True(job.new_);
		Assert.Equal(5, apdat_.GetItem(apdat_.itemData_[0], 0).stock_);
	}

	[Fact]
	public void DamagedSaveIsNotContinued(){
		// Three bytes in the game record are not a readable save, so HasGameSave turns it down and
		// the drawn title leaves out that entry's text.
		RecordStore.WriteRecord(0, AppData.RECORD_GAME, new byte[]{1, 2, 3});
		Assert.False(apdat_.HasGameSave());
		FormManager.GetInstance().ChangeCurrentForm(apdat_.frmTitle_);
		Graphics g = new Graphics();
		FormManager.GetInstance().Draw(g);
		Assert.DoesNotContain("继续游戏", g.GetText());
		apdat_.SaveGame();
		byte[] save = RecordStore.ReadRecord(0, AppData.RECORD_GAME);
		// A real save cut to half its length also fails LoadGame, and NewGame still brings back a
		// playable state with a field.
		Array.Resize(ref save, save.Length / 2);
		RecordStore.WriteRecord(0, AppData.RECORD_GAME, save);
		Assert.False(apdat_.LoadGame());
		apdat_.NewGame();
		Assert.Equal(JobData.STATE_FINDED, apdat_.jobData_[0].state_);
		Assert.NotNull(apdat_.field_);
	}
}
