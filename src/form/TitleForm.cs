using System;
using kairo.unity.ui;

namespace form{
	/// <summary>
	/// The title: with a game save, the confirm key continues it and the cancel key starts a new
	/// game; without one, the confirm key starts a new game. Either opens the first quest's field.
	/// </summary>
	public class TitleForm:MyFormBase{
		bool continue_;
		bool loadFailed_;

		public TitleForm():base(1){}

		public override bool Init(){
			continue_ = apdat_.HasGameSave();
			loadFailed_ = false;
			return true;
		}
		public override bool Update(){
			if(canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
				if(!continue_){
					apdat_.NewGame();
				}else if(!apdat_.LoadGame()){
					// The failure is shown, and the next confirm starts a new game.
					loadFailed_ = true;
					continue_ = false;
					return true;
				}
				formMan_.ChangeCurrentForm(apdat_.frmField_);
			}else if(continue_ && canvas_.CheckKeyPulse(Canvas.KEY_SOFT1)){
				apdat_.NewGame();
				formMan_.ChangeCurrentForm(apdat_.frmField_);
			}
			return true;
		}

		public override void Draw(Graphics g){
			base.Draw(g);
			if(loadFailed_){
				g.DrawString("读取失败。", 120, 130, 2);
			}
			if(continue_){
				g.DrawString("按确定键继续游戏", 120, 160, 2);
				g.DrawString("按取消键开始新游戏", 120, 180, 2);
			}else{
				g.DrawString("按确定键开始", 120, 160, 2);
			}
		}
	}
}
