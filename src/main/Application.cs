using System;
using System.Collections.Generic;
using System.Threading;
using kairo.unity.ui;
using form;

namespace main{
	/// <summary>
	/// The program: it creates the shared data and the forms, starts the boot, and runs one
	/// frame at a time for the host, which gives it the keys held and prints what it draws.
	/// </summary>
	public class Application:IApplication{
		// The type of the touch event a drag gives.
		public const int TOUCH_DRAG = 1;

		AppData apdat_;
		FormManager formMan_;
		Thread frameThread_;
		Queue<Action> uiActions_ = new Queue<Action>();

		public Application(){
			IApplication.SetCurrentApp(this);
			apdat_ = new AppData();
			apdat_.frmTitle_ = new TitleForm();
			apdat_.frmField_ = new FieldForm();
			apdat_.frmBattle_ = new BattleForm();
			formMan_ = FormManager.GetInstance();
			formMan_.ChangeCurrentForm(new BootForm());
		}
		/// <summary>
		/// Runs one frame with the given keys held and returns the text drawn in it.
		/// </summary>
		public string Frame(int keys){
			frameThread_ = Thread.CurrentThread;
			Canvas.GetInstance().SetKeypadState(keys);
			while(true){
				Action action;
				lock(uiActions_){
					if(uiActions_.Count == 0){
						break;
					}
					action = uiActions_.Dequeue();
				}
				action();
			}
			formMan_.Update();
			surface.GameView.ClearTouches();
			Graphics g = new Graphics();
			formMan_.Draw(g);
			return g.GetText();
		}
		/// <summary>
		/// A drag from (x, y) by (dx, dy): the front form gets it on the topmost touch area drawn
		/// there, with the move packed as the value (dx in the low 16 bits, dy in the high).
		/// </summary>
		public void Touch(int x, int y, int dx, int dy){
			surface.GameView.Touch[] touches = surface.GameView.GetTouches();
			for(int i = touches.Length - 1;i >= 0;i --){
				if(touches[i].Contains(x, y)){
					formMan_.GetForm(0).OnTouchEvent(new kairo.unity.surface.TouchEvent(TOUCH_DRAG, touches[i].id, (dx & 0xffff) | (dy << 16)));
					return;
				}
			}
		}
		public bool IsRunning(){
			return formMan_.GetFormsNum() > 0;
		}
		/// <summary>
		/// Runs action on the frame thread; with wait, returns once it has run.
		/// </summary>
		public void RunOnUiThread(Action action, bool wait){
			if(Thread.CurrentThread == frameThread_){
				action();
				return;
			}
			ManualResetEventSlim done = new ManualResetEventSlim(false);
			lock(uiActions_){
				uiActions_.Enqueue(() => { try{ action(); }finally{ done.Set(); } });
			}
			if(wait){
				done.Wait();
			}
		}
	}
}
