using System;
using kairo.unity.form;
using kairo.unity.ui;
using main;

namespace form{
	/// <summary>
	/// The game's form base: the shared objects every form uses and the form stack calls.
	/// </summary>
	public class MyFormBase:FormBase{
		public AppData apdat_;
		public Canvas canvas_;
		public surface.GameView view_;
		public FormManager formMan_;
		public SubForm dialog_;

		public MyFormBase(int id):base(id){
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			view_ = surface.GameView.GetInstance();
			formMan_ = FormManager.GetInstance();
		}
		/// <summary>
		/// Pushes form over this one; safe from any thread, it comes in on the next frame.
		/// </summary>
		public void Push(FormBase form){
			formMan_.PushForm(form);
		}
		/// <summary>
		/// True while this form is the front one.
		/// </summary>
		public bool Active(){
			return formMan_.GetForm(0) == this;
		}
		/// <summary>
		/// The soft keys' labels; the boot's are empty, so nothing draws them.
		/// </summary>
		public void SetSoftLabel(string l, string r, string center, string def){
		}
	}
}
