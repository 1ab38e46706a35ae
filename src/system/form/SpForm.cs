using System;
using kairo.unity.ui;
using form;

namespace system.form{
	/// <summary>
	/// Shows an exception over the current form until the confirm key.
	/// </summary>
	public class SpForm:MyFormBase{
		Exception e_;

		public SpForm(Exception e):base(0){
			e_ = e;
		}
		public static bool Show(Exception e){
			FormManager.GetInstance().PushForm(new SpForm(e));
			return true;
		}
		public override bool Update(){
			return !canvas_.CheckKeyPulse(Canvas.KEY_SELECT);
		}
		public override void Draw(Graphics g){
			g.DrawString("" + e_, 0, 0, 0);
		}
	}
}
