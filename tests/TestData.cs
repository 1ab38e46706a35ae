using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using java.io;
using data;
using game;
using main;

// AppData and the data classes' apdat_ are process-wide singletons.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A test class that makes folders: xunit disposes it after each test, which deletes them.
/// </summary>
public class TempDirs : IDisposable {
	public void Dispose() {
		TestData.DeleteDirs();
	}
}

static class TestData {
	static readonly List<string> dirs_ = new List<string>();

	/// <summary>
	/// A new empty folder in the system's temp folder, deleted when its test ends.
	/// </summary>
	public static string NewDir() {
		string dir = Path.Combine(Path.GetTempPath(), "game" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		dirs_.Add(dir);
		return dir;
	}
	public static void DeleteDirs() {
		foreach(string dir in dirs_) {
			Directory.Delete(dir, true);
		}
		dirs_.Clear();
	}

	/// <summary>
	/// A fresh AppData with small tables: items 0 "Fuel" and 1 "Bolt" (one instance each),
	/// characters 0 "Ken" and 1 "Aki", one of each other record, planes with slots {2,1}.
	/// </summary>
	public static AppData NewApp() {
		AppData a = new AppData();
		Attach(a);
		a.itemData_ = new ItemData[]{ new ItemData{ id_ = 0, name_ = "Fuel" }, new ItemData{ id_ = 1, name_ = "Bolt" } };
		a.items_ = new Item[]{ new Item(a.itemData_[0]){ id_ = 0 }, new Item(a.itemData_[1]){ id_ = 1 } };
		a.itemIndexTable_ = new int[][]{ new int[]{0}, new int[]{1} };
		a.characters_ = new Character[]{ new Character(0){ name_ = "Ken" }, new Character(1){ name_ = "Aki" } };
		a.partsData_ = new PartsData[]{ new PartsData("0\tGun\t20\t\t\tex\t0") };
		a.airplaneData_ = new AirplaneData[]{ new AirplaneData("0\tZero\tA6M\t2,1\t100,50,3\t80\tex\t0"), new AirplaneData("1\tHawk\tP40\t2,1\t90,40,2\t70\tex\t0") };
		a.skillData_ = new SkillData[]{ new SkillData("0\tDash\tc\t0\t-1\t-1\tu\tup\te\tep\tel\t0") };
		a.technologyData_ = new TechnologyData[]{ new TechnologyData(0, "Radar\t0") };
		a.floorData_ = new FloorData[]{ new FloorData("0\tDock\tex\t0") };
		a.areaData_ = new AreaData[]{ new AreaData("0\tCoast\t0\t0\tex\t0") };
		a.stageData_ = new StageData[]{ new StageData(0, "Stage1\t1\t\t0") };
		a.jobData_ = new JobData[0]; a.lotData_ = new LotData[0]; a.mapEventData_ = new MapEventData[0];
		a.photoBonusData_ = new PhotoBonusData[0]; a.randomEventData_ = new RandomEventData[0];
		a.residentTalkData_ = new ResidentTalkData[0]; a.specialEffectData_ = new SpecialEffectData[0];
		a.townData_ = new TownData[0]; a.trainingData_ = new TrainingData[0]; a.wappenData_ = new WappenData[0];
		a.creatureData_ = new CreatureData[0]; a.partsCategoryData_ = new PartsCategoryData[0];
		a.reinforceGroupData_ = new ReinforceGroupData[0];
		// A field's end saves the game: the saves go to a folder of the test's own.
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", NewDir());
		kairo.unity.io.RecordStore.CreateRecordStore();
		return a;
	}

	/// <summary>
	/// Points every data class's cached AppData at a (null: the next one they are made with).
	/// </summary>
	public static void Attach(AppData a) {
		JobData.apdat_ = a;
		LotData.apdat_ = a;
		MapEventData.apdat_ = a;
		PartsCategoryData.apdat_ = a;
		PhotoBonusData.apdat_ = a;
		RandomEventData.apdat_ = a;
		ReinforceGroupData.apdat_ = a;
		ResidentTalkData.apdat_ = a;
		SpecialEffectData.apdat_ = a;
		TownData.apdat_ = a;
		WappenData.apdat_ = a;
		typeof(TrainingData).GetField("apdat_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, a);
		typeof(StatusBox).GetField("apdat_", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).SetValue(null, a);
	}

	/// <summary>
	/// A table row: the columns joined by tabs.
	/// </summary>
	public static string Row(params object[] cols) {
		return string.Join("\t", cols);
	}

	// Rows in each class's Load column order, with the columns a test varies as arguments.
	public static JobData Job(int grade = 2, string merc = "0,1,0", string terms = "", string finds = "", int flag = 0) {
		return new JobData(3, Row("Pilot", 1, grade, 0, "1,2", "0,1", "10,20", "1,2", "1,1/2,5", 100, "3", 4, 1, merc, 2, terms, finds, "Flies", flag));
	}
	public static LotData Lot(int id, int type = 0, int flag = 0) {
		return new LotData(Row(id, "Lot", type, 1, 30, "Draw", flag));
	}
	public static MapEventData Map(int type, int chara = -1, string enemy = "") {
		return new MapEventData(Row(7, type, 1, chara, 3, "Cap", 2, 1, 2, enemy, 0, 1, 5, "10,0,1", "", "10,1,2", "", "34,500001", "", "", 16));
	}
	public static PhotoBonusData Photo() {
		return new PhotoBonusData(Row(5, 150, 1, 2, "10,0,1", 4));
	}
	public static RandomEventData Random(int flag = 0) {
		return new RandomEventData(Row(11, "Leak", 2, 3, 40, 1, 5, "Hit", "Ouch", flag));
	}
	public static ResidentTalkData Talk(int id, string terms = "") {
		return new ResidentTalkData(Row(id, 1, 0, 3, terms, "Hi|Bye", 2));
	}
	public static SpecialEffectData Effect(int flag = 0) {
		return new SpecialEffectData(Row(8, "Ace", 2, 1, "1,2/3;4", "", "1,2/3;4:5", 6, 7, 9, "Ex", flag));
	}
	public static TownData Town(string items = "100000,0,0,3,NULL,NULL,NULL,NULL", int flag = 0) {
		return new TownData(Row(4, 0, "Port", 1, 2, items, 10, "", flag));
	}
	public static TrainingData Training(string effect = "3,9", string terms = "", string execs = "", int flag = 0) {
		return new TrainingData(6, Row("Run", effect, 0, 50, 20, "", 1, terms, execs, "Ex", flag));
	}
	public static WappenData Wappen(int id) {
		return new WappenData(Row(id, "Gold", "gold.png", 1, 5, 6, 7, 10, 0, "Costs <0> medals, makes <1>", "Gives <2> exp", 0));
	}

	public static byte[] Write(Action<OutputStream> write) {
		ByteArrayOutputStream os = new ByteArrayOutputStream();
		write(os);
		return os.ToByteArray();
	}
}
