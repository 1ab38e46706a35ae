using System;
using kairo.unity.ui;

namespace form{
	/// <summary>
	/// The title: it shows the game's title and waits for the confirm key.
	/// </summary>
	public class TitleForm:MyFormBase{
		public TitleForm():base(1){}

		/// <summary>
		/// The confirm key starts a new game and opens the first quest's field.
		/// </summary>
		public override bool Update(){
			if(canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
				apdat_.NewGameField();
				formMan_.ChangeCurrentForm(apdat_.frmField_);
			}
			return true;
		}

		public override void Draw(Graphics g){
			base.Draw(g);
			g.DrawString("空之飞行队", 120, 100, 2);
			g.DrawString("按确定键开始", 120, 160, 2);
		}
	}
}
