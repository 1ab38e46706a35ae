using System;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using main;

namespace form{
	/// <summary>
	/// A small form over the current one: a notice or a question, closed with the confirm key
	/// (yes) or the cancel key (no).
	/// </summary>
	public class SubForm:MyFormBase{
		public const int ID_NOTICE = 178;

		public int id_;
		public object object_;
		public object data_;
		public Character chara_;
		public int arg1_;
		public string text_;
		public int price_;
		public int tag_;
		public bool yes_;

		public SubForm():this(0){}
		public SubForm(int id):base(0){
			id_ = id;
			if(id == ID_NOTICE){
				text_ = "提示\n本游戏的存档保存在本机。\n按确定键继续。";
			}
		}
		/// <summary>
		/// A yes/no question paid in medals; yes_ holds the answer once it closes.
		/// </summary>
		public static SubForm MakeMedalDialogYesNo(string msg, int price, int tag){
			SubForm form = new SubForm(tag);
			form.text_ = msg + "\n(青空币 " + price + ")";
			form.price_ = price;
			form.tag_ = tag;
			return form;
		}
		/// <summary>
		/// The boot's method-load steps; the sub-forms need nothing loaded ahead.
		/// </summary>
		public static void MethodLoad(int step){
		}
		public override bool Update(){
			base.Update();
			if(canvas_.CheckKeyPulse(Canvas.KEY_SELECT)){
				yes_ = true;
				if(id_ == ID_NOTICE){
					// The notice shows once: the system save records that it was read.
					apdat_.sysSave_.ints[24] = 1;
					apdat_.SaveSystem();
				}
				return false;
			}
			if(canvas_.CheckKeyPulse(Canvas.KEY_SOFT1)){
				yes_ = false;
				return false;
			}
			return true;
		}
		public override void Draw(Graphics g){
			base.Draw(g);
			if(text_ != null){
				foreach(string line in StringUtil.Split(text_, "\n")){
					g.DrawString(line, 120, 100, 2);
				}
			}
		}
	}
}
