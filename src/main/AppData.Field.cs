using System;
using System.Collections.Generic;
using System.Linq;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using game.field;

namespace main{
	/// <summary>
	/// AppData's field members: the field and its forms, the party's group, sound requests, the
	/// events run, and the drawing helpers with the depth-sorted object lists.
	/// </summary>
	public partial class AppData{
		public const int FUKIDASHI_HELP = 0;
		public const int FUKIDASHI_GOAL = 1;
		public const int FUKIDASHI_SB_AURA = 2;
		public const int ZSORT_LIST_NUM = 4;
		public const int PARTY_MAX = 4;
		public const int RECOVERY_COST = 10;
		public const int PICK_MEDAL_COST = 5;
		public static int[][] DIRECT1 = new int[][]{new int[]{0, -1}, new int[]{1, 0}, new int[]{0, 1}, new int[]{-1, 0}};

		public form.FieldForm frmField_;
		public form.BattleForm frmBattle_;
		public Field field_;
		public FieldGroup myGroup_;
		public OtherTeam challengeContact_;
		public Image imgOffScreen_;
		public Vector objects_ = new Vector();
		public List<int> doneEvents_ = new List<int>();
		public int medal_;
		public float auraGauge_;
		// The graphics of the frame being drawn, for pieces that draw without one passed.
		public Graphics g_;
		List<int[]>[] zsort_ = new List<int[]>[ZSORT_LIST_NUM];

		/// <summary>
		/// A new game's party: the shipped pilots (characters that are not residents) in order,
		/// each on the next shipped airplane that no badge not bought grants, at most PARTY_MAX;
		/// then the first quest's field.
		/// </summary>
		public void NewGameField(){
			Vector planes = new Vector();
			foreach(AirplaneData ad in airplaneData_){
				if(ad != null && !IsUnpaidReward(ad)){
					planes.AddElement(ad);
				}
			}
			Vector units = new Vector();
			foreach(Character c in characters_){
				if(c == null || c.talk_ != -1 || units.Size() >= PARTY_MAX || units.Size() >= planes.Size()){
					continue;
				}
				Airplane plane = new Airplane((AirplaneData)planes.ElementAt(units.Size()));
				airplanes_.AddElement(plane);
				members_.AddElement(c);
				units.AddElement(MakeUnit(units.Size(), c, plane));
			}
			FieldUnit[] list = new FieldUnit[units.Size()];
			for(int i = 0;i < list.Length;i ++){
				list[i] = (FieldUnit)units.ElementAt(i);
			}
			myGroup_ = new FieldGroup(list);
			MakeFirstField();
		}
		bool IsUnpaidReward(AirplaneData ad){
			foreach(WappenData w in wappenData_){
				if(w != null && w.plane_ == ad && !w.HasGet()){
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A pilot on an airplane, with the airplane's status and a full tank.
		/// </summary>
		FieldUnit MakeUnit(int id, Character pilot, Airplane plane){
			int[] status = plane.GetData().status_;
			return new FieldUnit(new Fighter(id, pilot, plane, status[0], status[1], status[2]));
		}
		void MakeFirstField(){
			foreach(QuestData q in questData_){
				if(q != null){
					MakeField(q);
					break;
				}
			}
		}
		/// <summary>
		/// The field of a quest's stage becomes the current field.
		/// </summary>
		public Field MakeField(QuestData quest){
			field_ = new Field(stageData_[quest.stage_], new Quest(quest));
			return field_;
		}
		// Sound is the engine's: nothing plays here.
		public void PlaySe(int id){
		}
		public void PlayBgm(int id){
		}
		public static long GetTimeMillis(){
			return java.lang.JSystem.CurrentTimeMillis();
		}
		public bool CheckAlreadyEvent(int id){
			return doneEvents_.Contains(id);
		}
		public void ExecEvent(int id){
			ExecEvent(id, "");
		}
		/// <summary>
		/// Runs an event and records it for CheckAlreadyEvent: its message, filled from the tab-separated args, goes to the
		/// field's messages, and its exec script runs.
		/// </summary>
		public void ExecEvent(int id, string args){
			if(!doneEvents_.Contains(id)){
				doneEvents_.Add(id);
			}
			EventData ed = eventData_ != null && id < eventData_.Length ? eventData_[id] : null;
			if(ed == null){
				return;
			}
			if(frmField_ != null && ed.msg_ != -1){
				frmField_.AddScriptMessage(StringUtil.Replace(eventMsgs_[ed.msg_], args));
			}
			ExecuteScript(ed.execsScript_, true, ed.name_, null);
		}
		public void DelEnchant(Fighter f, int skillId){
			for(int i = f.enchants_.Size() - 1;i >= 0;i --){
				Fighter.Enchant e = (Fighter.Enchant)f.enchants_.ElementAt(i);
				if(e.skillId_ == skillId){
					f.DelEnchant(e);
				}
			}
		}
		public void DelEnchant(Fighter f, Fighter.Enchant e){
			f.DelEnchant(e);
		}
		public void AddStockParts(Parts parts){
			parts_.AddElement(parts);
		}
		public void AddAuraGauge(float add){
			auraGauge_ = Math.Max(0, Math.Min(auraGauge_ + add, 1));
		}
		/// <summary>
		/// A random item of the stage's drops; the count is num.
		/// </summary>
		public DataPack MakeRandomItem(int kind, int num, int attribute, bool rare, StageData stage){
			Vector drops = stage.fieldDropItems_;
			DataPack d = new DataPack((DataPack)drops.ElementAt(Util.Random(drops.Size())));
			d.opt_ = new int[]{num, 0, 0, 0, 1};
			return d;
		}
		public int GetPickMedalCost(StageData stage, int terms){
			return PICK_MEDAL_COST * Math.Max(terms, 1);
		}
		public int GetRecoveryCost(){
			return RECOVERY_COST;
		}
		public int GetMedal(){
			return medal_;
		}

		// Depth-sorted objects: {kind, id, depth, sprite, frame, x, y, ... , scaleX, scaleY, rot,
		// -, -, alpha, -}. Kind 7 and the others draw from resField_.
		public void ClearZSortObjects(int list){
			zsort_[list] = new List<int[]>();
		}
		public void InsertGameObject(int list, int kind, int id, int depth, int sprite, int frame, int x, int y){
			InsertGameObject(list, kind, id, depth, sprite, frame, x, y, 0, 0, 100, 100, 0, 0, 0, 255, 0);
		}
		public void InsertGameObject(int list, int kind, int id, int depth, int sprite, int frame, int x, int y, int a, int b, int scaleX, int scaleY, float rot, int c, int d, int alpha, int e){
			if(zsort_[list] == null){
				ClearZSortObjects(list);
			}
			zsort_[list].Add(new int[]{kind, id, depth, sprite, frame, x, y, a, b, scaleX, scaleY, (int)rot, c, d, alpha, e});
		}
		public void Zsort(int list){
			// OrderBy is stable: equal depths keep their insert order.
			zsort_[list] = zsort_[list].OrderBy(o => o[2]).ToList();
		}
		public void DrawZSortObjects(Graphics g, int list, bool clear){
			if(zsort_[list] == null){
				return;
			}
			foreach(int[] o in zsort_[list]){
				if(o[14] > 0){
					resField_.DrawSeb(g, o[5], o[6], o[3], o[4]);
				}
			}
			if(clear){
				ClearZSortObjects(list);
			}
		}
		/// <summary>
		/// Draws the effect records queued in objects_ ({effect, -, fighter, x, y, h, ..., depth});
		/// each plays its frames once.
		/// </summary>
		public void DrawEffect3D(object view, int ofsX, int ofsY){
			for(int i = objects_.Size() - 1;i >= 0;i --){
				int[] eff = (int[])objects_.ElementAt(i);
				resField_.DrawSeb(g_, ofsX + eff[3], ofsY + eff[4] - eff[5], 40, eff[1] + 1);
				if(++eff[1] >= 10){
					objects_.RemoveElementAt(i);
				}
			}
		}
		// Effects are drawn by the renderer, which the stand-in leaves out.
		public Effect AddEffectObject(Viewport v, Fighter f, int effectId, int x, int y, int h, int depth, int n){
			return new Effect();
		}
		public Effect AddEffectKirakira(Viewport v, Fighter f, int x, int y, int n, int depth){
			return new Effect();
		}
		public Effect AddEffectMiss2(Viewport v, Fighter f, int x, int y, int type, int depth){
			return new Effect();
		}

		public void DrawSeb(Graphics g, int x, int y, Seb seb, Image[] img, int frame, int num, int den){
			// The gauge shows num/den of the sprite's width.
			int[] r = seb.GetBoundingRect();
			g.ClipRect(x, y, r[2] * num / den, r[3], true);
			g.DrawImage(img.Length > 0 ? img[0] : null, x, y, r[0], r[1], r[2], r[3]);
			g.PopClip();
		}
		public void DrawNumImage(Graphics g, int font, string pre, int v, string post, int x, int y, int space, int anchor){
			g.DrawString(pre + v + post, x, y, anchor);
		}
		public void DrawNumImage(Graphics g, int font, int v, int x, int y, int space, int anchor){
			DrawNumImage(g, font, "", v, "", x, y, space, anchor);
		}
		public void DrawHuman(Graphics g, int x, int y, int motion, int frame, Character chara, int a, int b, int c){
			DrawHuman(g, x, y, motion, frame, chara == null ? -1 : chara.id_, a, b, c);
		}
		public void DrawHuman(Graphics g, int x, int y, int motion, int frame, int charaId, int a, int b, int c){
			if(charaId >= 0 && resBody_ != null){
				resBody_.DrawSeb(g, x, y, motion, frame);
			}
		}
		public void DrawResident(Graphics g, int x, int y, int motion, int frame, Character chara){
			if(chara != null && resResident_ != null){
				resResident_.DrawSeb(g, x, y, motion, frame);
			}
		}
		/// <summary>
		/// The durability row: the value against the airplane's limit.
		/// </summary>
		public void DrawDurabilityGauge(Graphics g, int x, int y, int w, int v, Airplane plane, bool bar, int anchor){
			g.DrawString(v + "/" + plane.GetDurabilityMax(bar), x, y, anchor);
		}
		public void DrawEnchantMiniIcon(Graphics g, int x, int y, Fighter.Enchant e){
			resCom_.DrawSeb(g, x, y, 70, e.GetSkill().icon_);
		}
		public void DrawTargetFrame(Graphics g, int x, int y, int w, int h, bool blink, int frame, bool corner){
			resField_.DrawSeb(g, x, y, 12, frame);
			resField_.DrawSeb(g, x + w, y + h, 12, frame);
		}
		public void DrawFukidashi(Graphics g, int x, int y, int no, int time, bool tail){
			resField_.DrawSeb(g, x, y, 30 + no, time);
		}
		public void DrawFukidashiWindow2(Graphics g, int x, int y, int w, bool tail, int baseX, string text, bool center){
			g.DrawString(text, x + w / 2, y, 17);
		}
	}
}
