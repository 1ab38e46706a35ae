using System;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.io;
using form;
using main;

public class BootTests:TempDirs{
	/// <summary>
	/// The Application of the latest Boot, kept so that a test can go on sending frames to it once
	/// the title has been reached.
	/// </summary>
	internal static Application app_;

	/// <summary>
	/// Starts the program on saveDir and runs its frames, confirming the notice or the lineup,
	/// until the title is in front or no form is left; returns everything drawn and printed.
	/// </summary>
	internal static string Boot(string saveDir, string res = null){
		// Passing null for res removes GAME_RES, so a boot that follows the broken-resource test
		// does not inherit that test's folder.
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
		Environment.SetEnvironmentVariable("GAME_RES", res);
		TextWriter stdout = Console.Out;
		StringWriter printed = new StringWriter();
		// Dialog.Show and InterstitialAd.Show write to Console.Out, so swapping it here is what
		// lets the asserts see "[advert]" and the dialog text; finally restores the real writer
		// even when a frame throws.
		Console.SetOut(printed);
		try{
			TestData.Attach(null);
			Application app = app_ = new Application();
			StringBuilder screens = new StringBuilder();
			int keys = 0;
			// The 600-frame bound stops a boot that hangs from looping forever; the loop also ends
			// once the program stops or a TitleForm is at index 0.
			for(int i = 0;i < 600 && app.IsRunning() && !(FormManager.GetInstance().GetForm(0) is TitleForm);i ++){
				string text = app.Frame(keys);
				screens.Append(text).Append('\n');
				// The keys for the next frame come from this frame's text. Canvas pulses a key
				// only as it goes from up to down, so holding confirm over several prompt frames
				// gives one pulse unless a repeat interval is set.
				keys = text.Contains("按确定键继续") || text.Contains("LINEUP") ? Canvas.KEY_SELECT : 0;
				// The pause gives threads that run beside the frames, such as BootForm's loader
				// that polls the canvas, time to make progress.
				Thread.Sleep(20);
			}
			return screens + printed.ToString();
		}finally{
			Console.SetOut(stdout);
		}
	}
	static SecureProperty SavedSystem(){
		// Loads what was stored under ReadRecord(0, 1) instead of the in-memory save, so the
		// asserts check what a later boot would read.
		SecureProperty sp = new SecureProperty(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
		sp.Load(RecordStore.ReadRecord(0, 1));
		return sp;
	}

	[Fact]
	public void FirstBootShowsTheNoticeOnceThenTheTitle(){
		string dir = TestData.NewDir();
		string shown = Boot(dir);
		Assert.Contains("应用启动中", shown);
		Assert.Contains("按确定键继续", shown);
		Assert.DoesNotContain("[advert]", shown);
		Assert.IsType<TitleForm>(FormManager.GetInstance().GetForm(0));
		Assert.Equal(1, (int)SavedSystem().ints[24]);
		Assert.NotNull(AppData.GetInstance().eventData_[552]);
		// Booting the same directory again must not bring the notice back, so its seen state has
		// to persist across boots.
		Assert.DoesNotContain("按确定键继续", Boot(dir));
	}

	[Fact]
	public void TitleConfirmStartsANewGameOnTheField(){
		Boot(TestData.NewDir());
		// One confirm press on the title is enough: the field form is in front straight after this
		// frame.
		app_.Frame(Canvas.KEY_SELECT);
		Assert.IsType<FieldForm>(FormManager.GetInstance().GetForm(0));
		string shown = "";
		for(int i = 0;i < 100;i ++){
			shown += app_.Frame(0);
		}
		AppData apdat = AppData.GetInstance();
		Assert.Contains(apdat.questData_[0].name_, shown);
		// The shipped pilots, each on a shipped airplane with a full tank.
		game.field.FieldUnit[] units = apdat.myGroup_.units_;
		Assert.Equal(3, units.Length);
		foreach(game.field.FieldUnit u in units){
			Assert.Equal(-1, u.fighter_.pilot_.talk_);
			Assert.Equal(u.fighter_.airplane_.GetData().status_[1], u.fighter_.status_[1]);
			Assert.Contains(u.fighter_.pilot_.omit_, shown);
		}
		// With billing unpaid, no badge's reward plane is handed out.
		foreach(data.WappenData w in apdat.wappenData_){
			Assert.NotNull(w.plane_);
			Assert.All(units, u => Assert.NotSame(w.plane_, u.fighter_.airplane_.GetData()));
		}
	}

	[Fact]
	public void LaterBootCountsDownAndShowsTheAdvert(){
		string dir = TestData.NewDir();
		Boot(dir);
		// The count is taken after the first boot; the second boot must lower it by exactly one.
		int count = SavedSystem().ints[5];
		string shown = Boot(dir);
		Assert.Contains("[advert]", shown);
		Assert.IsType<TitleForm>(FormManager.GetInstance().GetForm(0));
		Assert.Equal(count - 1, (int)SavedSystem().ints[5]);
		Assert.Equal(1, (int)SavedSystem().ints[20]);
		// Once an advert has been shown, a later boot shows the lineup one time in three.
		for(int i = 0;i < 30 && !shown.Contains("LINEUP");i ++){
			// The loop stops at the first boot that shows the lineup, so the asserts below look at
			// that boot's output alone; 30 boots bound the wait.
			shown = Boot(dir);
		}
		Assert.Contains("LINEUP", shown);
		Assert.DoesNotContain("[advert]", shown);
		Assert.IsType<TitleForm>(FormManager.GetInstance().GetForm(0));
	}

	[Fact]
	public void BrokenResourceShowsTheErrorAndEnds(){
		string res = TestData.NewDir();
		// The shipped resources are copied so that the damage below touches only a private copy.
		CopyDir(Path.Combine(AppContext.BaseDirectory, "res"), res);
		// Overwriting one record file with unrelated text makes loading fail; the asserts expect
		// the read-failure message and the code (239) in the printed dialog.
		File.WriteAllText(Path.Combine(res, "record", "1", "13"), "nothing");
		string shown = Boot(TestData.NewDir(), res);
		Assert.Contains("读取失败。", shown);
		Assert.Contains("(239)", shown);
		// No form is left, so the program ended instead of reaching the title.
		Assert.Equal(0, FormManager.GetInstance().GetFormsNum());
	}
	/// <summary>
	/// Directories are created before any file is copied so that each File.Copy finds its target
	/// folder; a target path is the source path with from replaced by to.
	/// </summary>
	static void CopyDir(string from, string to){
		foreach(string d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)){
			Directory.CreateDirectory(d.Replace(from, to));
		}
		foreach(string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories)){
			File.Copy(f, f.Replace(from, to));
		}
	}

	[Fact]
	public void ScoreFromTheServiceIsStored(){
		Boot(TestData.NewDir());
		// A new BootForm is made only to call UpdateScoreFromNetwork; the boot before it has
		// already set up AppData and started the service.
		BootForm boot = new BootForm();
		AppData apdat = AppData.GetInstance();
		// Nothing held gives ",", read as "0,0": no score.
		apdat.sysSave_.lngs[0] = (SecureLong)7L;
		boot.UpdateScoreFromNetwork();
		Assert.Equal(0L, (long)apdat.sysSave_.lngs[0]);
		// "5," gets a 0 at the end, and the last field decides.
		KairoService.GetInstance().RegistScore(0, 5);
		apdat.sysSave_.lngs[1] = (SecureLong)7L;
		boot.UpdateScoreFromNetwork();
		Assert.Equal(0L, (long)apdat.sysSave_.lngs[1]);
		Assert.Equal("[以前分数]", SecureString.ToString(apdat.sysSave_.strs[0]));
		KairoService.GetInstance().RegistScore(1, 10);
		boot.UpdateScoreFromNetwork();
		// Reading the stored record shows that the update also writes the new score to storage.
		Assert.Equal(10L, (long)SavedSystem().lngs[0]);
	}

	[Fact]
	public void CounterReachesTheServiceTheBootStarted(){
		Boot(TestData.NewDir());
		// The service keeps its totals across tests, so the check is on the difference and not on
		// an absolute count.
		int before = KairoService.GetInstance().GetCounter("item");
		Counter.CountUp(Counter.Type.Item, 2);
		Assert.Equal(before + 2, KairoService.GetInstance().GetCounter("item"));
	}
}
