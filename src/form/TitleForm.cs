using System;
using kairo.unity.ui;

namespace form{
	/// <summary>
	/// The title: it shows the game's title and waits for the confirm key.
	/// </summary>
	public class TitleForm:MyFormBase{
		public TitleForm():base(1){}

		public override void Draw(Graphics g){
			base.Draw(g);
			g.DrawString("空之飞行队", 120, 100, 2);
			g.DrawString("按确定键开始", 120, 160, 2);
		}
	}
}
