using System;
using kairo.unity.ui;
using game;
using game.field;
using main;

namespace form{
	/// <summary>
	/// The battle the field hands over to. Only the hand-over is here: it takes the two groups and
	/// the card, and its confirm key gives the field back with the groups as they came.
	/// </summary>
	public class BattleForm:MyFormBase{
		public const int ID = 4;

		public FieldGroup[] groups_;
		public Card card_;
		public Viewport[] commandView_ = new Viewport[]{new Viewport(), new Viewport(), new Viewport()};

		public BattleForm():base(ID){}

		public bool SpecialButtonEnable{
			get{ return false; }
		}
		public override bool Update(){
			if(canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
				formMan_.ChangeCurrentForm(apdat_.frmField_, true);
			}
			return true;
		}
		public override void Draw(Graphics g){
			g.DrawString("战斗", 120, 100, 17);
			for(int i = 0;i < groups_.Length;i ++){
				foreach(FieldUnit u in groups_[i].units_){
					if(u != null){
						g.DrawString(u.GetNameP() + " HP " + u.fighter_.GetStatus(0), 120, 130 + i * 60, 17);
					}
				}
			}
		}
	}
}
