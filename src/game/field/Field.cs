using System;
using java.util;
using data;
using game;
using main;

namespace game.field{
	/// <summary>
	/// The field of a stage: a slanted grid of chips. A cell one column right lies 32 px right, one
	/// row down lies 16 px left and 32 px down (the strides of the move step).
	/// </summary>
	public class Field{
		public const int CELL_W = 32;
		public const int CELL_H = 32;
		public const int ROW_SHIFT = 16;

		public StageData stage_;
		public StageData data_;
		public Quest quest_;
		public FieldChip[][] mapchips_;
		public FieldChip[] cellList_;
		public FieldChip start_;
		public FieldChip goal_;
		public int[] view_;
		public int[] creaturesDefeat_;
		public int turn_;

		/// <summary>
		/// Builds the field of the quest's stage (or of the stage alone): map rows give the chip
		/// kinds (0 none, 1 cell, 2 way), event rows {x, y, event id}, the start {x, y}.
		/// </summary>
		public Field(StageData stage, Quest quest){
			stage_ = stage;
			data_ = stage;
			quest_ = quest;
			AppData ap = AppData.GetInstance();
			creaturesDefeat_ = new int[ap.creatureData_ != null ? ap.creatureData_.Length : 0];
			int h = stage.map_.Length;
			int w = 0;
			foreach(int[] row in stage.map_){
				w = Math.Max(w, row.Length);
			}
			Vector cells = new Vector();
			mapchips_ = new FieldChip[h][];
			for(int yi = 0;yi < h;yi ++){
				mapchips_[yi] = new FieldChip[w];
				for(int xi = 0;xi < w;xi ++){
					FieldChip mc = new FieldChip(xi, yi, xi < stage.map_[yi].Length ? stage.map_[yi][xi] : 0);
					mapchips_[yi][xi] = mc;
					if(mc.kind_ != 0){
						cells.AddElement(mc);
					}
				}
			}
			cellList_ = new FieldChip[cells.Size()];
			for(int i = 0;i < cellList_.Length;i ++){
				cellList_[i] = (FieldChip)cells.ElementAt(i);
			}
			int drop = 0;
			foreach(int[] ev in stage.events_){
				FieldChip mc = mapchips_[ev[1]][ev[0]];
				mc.eventId_ = ev[2];
				mc.flag_ = ev.Length > 3 ? ev[3] : 0;
				if(mc.eventId_ == FieldChip.EVENT_GOAL){
					goal_ = mc;
				}else if(mc.eventId_ == 8 && drop < stage.fieldDropItems_.Size()){
					// opt_: {count, -, -, -, 1 while it lies there}.
					mc.fieldDropItem_ = new DataPack((DataPack)stage.fieldDropItems_.ElementAt(drop++));
					mc.fieldDropItem_.opt_ = new int[]{1, 0, 0, 0, 1};
				}else if(mc.eventId_ == FieldChip.EVENT_FIGHT){
					mc.group_ = MakeEnemyGroup();
				}
				if(mc.eventId_ == 9){
					mc.quest_ = quest;
				}
			}
			start_ = mapchips_[stage.start_[1]][stage.start_[0]];
			// link_: the directions (AppData.DIRECT1) that lead to a cell or a way.
			foreach(FieldChip mc in cellList_){
				Vector links = new Vector();
				for(int d = 0;d < 4;d ++){
					FieldChip n = GetMapChip(mc.xi_ + AppData.DIRECT1[d][0], mc.yi_ + AppData.DIRECT1[d][1]);
					if(n != null && (n.IsCell() || n.IsWay())){
						links.AddElement(new java.lang.JInteger(d));
					}
				}
				mc.link_ = Util.IntegerVectorToIntAry(links);
			}
			// Chips farther than the fog range from the start begin hidden.
			foreach(FieldChip mc in cellList_){
				mc.blind_ = InSight(mc, start_) ? 0 : 100;
			}
			int left = -(h - 1) * ROW_SHIFT - CELL_W / 2;
			view_ = new int[]{left, 0, Math.Max(w * CELL_W + (h - 1) * ROW_SHIFT, 240), Math.Max(h * CELL_H, 400)};
		}
		/// <summary>
		/// Whether the chip lies within the stage's fog range (in steps) of the other.
		/// </summary>
		public bool InSight(FieldChip mc, FieldChip from){
			return Math.Abs(mc.xi_ - from.xi_) + Math.Abs(mc.yi_ - from.yi_) <= stage_.fog_;
		}
		static int FloorDiv(int a, int b){
			return (int)Math.Floor((double)a / b);
		}
		public static int[] GetCellLocation(int px, int py){
			int yi = FloorDiv(py, CELL_H);
			return new int[]{FloorDiv(px + yi * ROW_SHIFT + CELL_W / 2, CELL_W), yi};
		}
		public static int[] GetCellCenter(int xi, int yi){
			return new int[]{xi * CELL_W - yi * ROW_SHIFT, yi * CELL_H + CELL_H / 2};
		}
		public int GetWidth(){
			return mapchips_.Length > 0 ? mapchips_[0].Length : 0;
		}
		public int GetHeight(){
			return mapchips_.Length;
		}
		public FieldChip GetMapChip(int xi, int yi){
			if(yi < 0 || yi >= GetHeight() || xi < 0 || xi >= GetWidth()){
				return null;
			}
			return mapchips_[yi][xi];
		}
		public FieldChip GetMapChipFromPosition(int px, int py){
			int[] c = GetCellLocation(px, py);
			return GetMapChip(c[0], c[1]);
		}
		/// <summary>
		/// An enemy group from the stage's enemy rows {creature id, HP, FP, stealth}; the first is
		/// the leader.
		/// </summary>
		public FieldGroup MakeEnemyGroup(){
			AppData ap = AppData.GetInstance();
			int[][] rows = stage_.enemies_;
			FieldUnit[] units = new FieldUnit[rows.Length];
			for(int i = 0;i < rows.Length;i ++){
				CreatureData cd = ap.creatureData_[rows[i][0]];
				Fighter f = new Fighter(100 + i, cd.name_, rows[i][1], rows[i][2], rows[i][3]);
				units[i] = new FieldUnit(f);
			}
			return new FieldGroup(units);
		}
		/// <summary>
		/// One turn passes; false once the stage's turn limit (0 none) is reached.
		/// </summary>
		public bool PassageTurn(){
			turn_ ++;
			return stage_.turnLimit_ <= 0 || turn_ < stage_.turnLimit_;
		}
		/// <summary>
		/// A field skill used by a fighter lays its enchant on that fighter.
		/// </summary>
		public void AddEnchant(Fighter f, int skillId, ItemData item){
			f.AddEnchant(f, skillId, 1, -1, item);
		}
	}

	/// <summary>
	/// One chip of the field: its kind, event, what stands on it and its fog.
	/// </summary>
	public class FieldChip{
		public const int EVENT_GOAL = 2;
		public const int EVENT_FIGHT = 7;

		public int xi_, yi_;
		public int y_;
		public int kind_;
		public int eventId_ = -1;
		public int flag_;
		public bool overwritable_ = true;
		public int blind_;
		public bool opening_;
		public int[] link_ = new int[0];
		public FieldGroup group_;
		public FieldUnit charaUnit_;
		public Quest quest_;
		public DataPack fieldDropItem_;

		public FieldChip(int xi, int yi, int kind){
			xi_ = xi;
			yi_ = yi;
			kind_ = kind;
			y_ = Field.GetCellCenter(xi, yi)[1];
		}
		public int GetEventId(){
			return eventId_;
		}
		public bool IsCell(){
			return kind_ == 1;
		}
		public bool IsWay(){
			return kind_ == 2;
		}
		public bool CheckEventFalg(int flag){
			return (flag_ & flag) != 0;
		}
		/// <summary>
		/// Starts lifting the fog; Update brings blind_ down to 0.
		/// </summary>
		public void Open(){
			opening_ = true;
		}
		public void Update(){
			if(opening_){
				blind_ = Math.Max(blind_ - 10, 0);
				opening_ = blind_ > 0;
			}
		}
		public void ExecuteScript(int[][] script){
			AppData.GetInstance().ExecuteScript(script, true, null, this);
		}
	}

	/// <summary>
	/// A group of units; the first one is the main unit.
	/// </summary>
	public class FieldGroup{
		public FieldUnit[] units_;
		public Vector unitList_ = new Vector();

		public FieldGroup(FieldUnit[] units){
			units_ = units;
			foreach(FieldUnit u in units){
				if(u != null){
					unitList_.AddElement(u);
				}
			}
		}
		public FieldUnit GetMainUnit(){
			for(int i = 0;i < units_.Length;i ++){
				if(units_[i] != null){
					return units_[i];
				}
			}
			return null;
		}
	}

	/// <summary>
	/// A fighter as a unit on the field, with its status box and speech bubble.
	/// </summary>
	public class FieldUnit{
		public Fighter fighter_;
		public Fighter token_;
		public StatusBox statusBox_;
		public int[] skillUseNum_ = new int[256];
		public int accumulatedDamage_;
		public int fukidashiNo_ = -1;
		public int fukidashiPosition_;
		public int fukidashiTime_;

		public FieldUnit(Fighter f){
			fighter_ = f;
			token_ = f;
			f.unit_ = this;
		}
		public StatusBox GetStatusBox(){
			return statusBox_;
		}
		public bool IsExistFront(){
			return fighter_ != null && !fighter_.IsShootDown() && fighter_.state_ < Fighter.STATE_ESCAPING;
		}
		public bool IsExistField(){
			return fighter_ != null && fighter_.state_ != Fighter.STATE_ABSENCE && fighter_.state_ != Fighter.STATE_ESCAPED;
		}
		public string GetNameP(){
			return fighter_.GetNameP();
		}
	}

	/// <summary>
	/// Another team moving on the map (0 roaming, 1 waiting, 2 met).
	/// </summary>
	public class OtherTeam{
		public int state_;
		public int unitX_, unitY_;
		public int contactFrame_;
		public FieldUnit unit_;

		public void ChangeState(int state){
			state_ = state;
		}
		public void Draw(int ofsX, int ofsY){
			unit_.token_.x_ = unitX_;
			unit_.token_.y_ = unitY_;
			unit_.token_.Render(ofsX, ofsY);
		}
	}

	/// <summary>
	/// An effect handle; the renderer stand-in draws nothing, so it stays alive.
	/// </summary>
	public class Effect{
		public bool alive_ = true;
	}

	/// <summary>
	/// A drawing area effects are placed in.
	/// </summary>
	public class Viewport{
	}

	/// <summary>
	/// A float vector of three (the camera's drag speed and its remainder).
	/// </summary>
	public class Vector3f{
		float x_, y_, z_;

		public float GetX(){ return x_; }
		public float GetY(){ return y_; }
		public float GetZ(){ return z_; }
		public void Set(float x, float y, float z){
			x_ = x;
			y_ = y;
			z_ = z;
		}
		public void SetX(float x){ x_ = x; }
		public void SetZ(float z){ z_ = z; }
		public void Add(Vector3f v){
			Add(v.x_, v.y_, v.z_);
		}
		public void Add(float x, float y, float z){
			x_ += x;
			y_ += y;
			z_ += z;
		}
	}
}
