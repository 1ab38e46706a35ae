using System;
using java.util;
using data;
using game;
using kairo.unity.surface;
using kairo.unity.ui;

namespace game.field{
	/// <summary>
	/// The command box under the field: message lines fed through its own step queue (a line,
	/// a clear, a wait for the confirm key, a wait of frames, a mode, the visibility, a card).
	/// Mode 2 is the command mode, offering the move cards, 6 the skill mode, offering skills_;
	/// left and right move the cursor over what the mode offers.
	/// </summary>
	public class CommandBox{
		public const int SCR_MESSAGE = 0;
		public const int SCR_CLEAR = 1;
		public const int SCR_PUSH = 2;
		public const int SCR_WAIT = 3;
		public const int SCR_MODE = 4;
		public const int SCR_VISIBLE = 5;
		public const int SCR_CARD = 6;
		public const int LINE_MAX = 3;
		public const int WAIT_DEFAULT = 20;
		public const int MODE_COMMAND = 2;
		public const int MODE_SKILL = 6;

		public int mode_;
		public SkillData skill_;
		public Vector lines_ = new Vector();
		// The hand: one card of each move distance.
		public Card[] cards_ = new Card[]{new Card(1), new Card(2), new Card(3)};
		public SkillData[] skills_ = new SkillData[0];
		public int cursor_;
		Vector script_ = new Vector();
		bool active_ = true;
		bool visible_;

		void Add(int id, int v, object o){
			script_.AddElement(new object[]{new int[]{id, v, 0}, o});
		}
		public void AddScriptMessage(string text, int anchor){
			Add(SCR_MESSAGE, anchor, text);
		}
		public void AddScriptClearMessage(){
			Add(SCR_CLEAR, 0, null);
		}
		public void AddScriptMessagePush(){
			Add(SCR_PUSH, 0, null);
		}
		public void AddScriptMessageWait(){
			Add(SCR_WAIT, WAIT_DEFAULT, null);
		}
		public void AddScriptMessageWait(int frames){
			Add(SCR_WAIT, frames, null);
		}
		public void AddScriptMode(int mode){
			Add(SCR_MODE, mode, null);
		}
		public void AddScriptVisible(bool visible){
			Add(SCR_VISIBLE, visible ? 1 : 0, null);
		}
		public void AddScriptCardUse(Card card){
			Add(SCR_CARD, 0, card);
		}
		public bool IsEmptyScript(){
			return script_.Size() == 0;
		}
		public int GetFirstScriptId(){
			return script_.Size() == 0 ? -1 : ((int[])((object[])script_.FirstElement())[0])[0];
		}
		public void SetMode(int mode, bool init){
			mode_ = mode;
			if(init){
				skill_ = null;
				cursor_ = 0;
			}
		}
		public void SetActive(bool active){
			active_ = active;
		}
		public bool IsActive(){
			return active_;
		}
		public void SetVisible(bool visible){
			visible_ = visible;
		}
		public bool IsVisible(){
			return visible_;
		}
		/// <summary>
		/// Runs the queue from its head; push is passed when the confirm key went down this frame.
		/// </summary>
		public void Update(bool push){
			while(script_.Size() > 0){
				object[] s = (object[])script_.FirstElement();
				int[] sp = (int[])s[0];
				switch(sp[0]){
				case SCR_MESSAGE:
					lines_.AddElement((string)s[1]);
					while(lines_.Size() > LINE_MAX){
						lines_.RemoveElementAt(0);
					}
					break;
				case SCR_CLEAR: lines_.RemoveAllElements(); break;
				case SCR_PUSH:
					if(!push){
						return;
					}
					push = false;
					break;
				case SCR_WAIT:
					if(sp[2]++ < sp[1]){
						return;
					}
					break;
				case SCR_MODE: SetMode(sp[1], true); break;
				case SCR_VISIBLE: visible_ = sp[1] == 1; break;
				}
				script_.RemoveElementAt(0);
			}
		}
		/// <summary>
		/// Left and right move the cursor over the cards (mode 2) or skills (mode 6); the confirm
		/// key returns the one under it, else null.
		/// </summary>
		public object Select(Canvas canvas){
			object[] offer = GetOffer();
			if(offer.Length == 0){
				return null;
			}
			if(canvas.CheckKeyPulse(Canvas.KEY_LEFT)){
				cursor_ = (cursor_ + offer.Length - 1) % offer.Length;
			}
			if(canvas.CheckKeyPulse(Canvas.KEY_RIGHT)){
				cursor_ = (cursor_ + 1) % offer.Length;
			}
			if(canvas.CheckKeyPulse(Canvas.KEY_SELECT)){
				return offer[cursor_ % offer.Length];
			}
			return null;
		}
		object[] GetOffer(){
			if(mode_ == MODE_COMMAND){
				return cards_;
			}
			if(mode_ == MODE_SKILL){
				return skills_;
			}
			return new object[0];
		}
		public void Draw(Graphics g, int x, int y){
			if(!visible_){
				return;
			}
			object[] offer = GetOffer();
			string row = mode_ == MODE_COMMAND ? "移动卡" : "技能";
			for(int i = 0;i < offer.Length;i ++){
				string name = offer[i] is Card ? "" + ((Card)offer[i]).value_ : ((SkillData)offer[i]).name_;
				row += i == cursor_ ? " [" + name + "]" : " " + name;
			}
			if(offer.Length > 0){
				g.DrawString(row, x + 8, y + 4 + LINE_MAX * 14, 20);
			}
			for(int i = 0;i < lines_.Size();i ++){
				g.DrawString((string)lines_.ElementAt(i), x + 8, y + 4 + i * 14, 20);
			}
		}
		/// <summary>
		/// No touch area of the box holds a value; int.MinValue hands the touch on.
		/// </summary>
		public int GetTouchValue(int type, int index){
			return int.MinValue;
		}
		public bool SetTouchValue(int type, int value){
			return false;
		}
		public bool OnTouchEvent(TouchEvent e){
			return true;
		}
	}
}
