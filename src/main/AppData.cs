using System;
using java.util;
using kairo.unity.util;
using data;
using game;
using game.room;

namespace main{
	/// <summary>
	/// The game's shared state: the tables, the owned objects, the saves, and the script
	/// interpreter that the tables' scripts run through.
	/// </summary>
	public partial class AppData{
		static AppData instance_;

		/// <summary>
		/// A packed element is type * PACK_TYPE + id, the type being a DataPack type.
		/// </summary>
		public const int PACK_TYPE = 100000;

		public static string defSaveP_ = "system";
		public static int[] defSaveI_ = new int[64];
		public static long[] defSaveL_ = new long[2];
		public static string[] defSaveS_ = new string[]{"", "", ""};
		public static int[] defSaveB_ = new int[]{0, 0, 0};

		public SecureProperty sysSave_;
		public SecureProperty save_;

		public Character[] characters_;
		public EventData[] eventData_;
		public AreaData[] areaData_;
		public StageData[] stageData_;
		public WappenData[] wappenData_;
		public ItemData[] itemData_;
		public int[][] itemIndexTable_;
		public Item[] items_;
		public PartsData[] partsData_;
		public AirplaneData[] airplaneData_;
		public SkillData[] skillData_;
		public TechnologyData[] technologyData_;
		public FloorData[] floorData_;

		public Vector parts_ = new Vector();
		public Vector airplanes_ = new Vector();
		public Vector salvageAirplanes_ = new Vector();
		public Vector members_ = new Vector();
		public Hangar hangar_ = new Hangar();

		public AppData(){
			instance_ = this;
			InitSystemSaveData();
			save_ = NewGameSave();
		}
		/// <summary>
		/// An empty game save: the ints the field and the tables keep, a version in ints[12].
		/// </summary>
		static SecureProperty NewGameSave(){
			return new SecureProperty("game", new int[160], new long[2], new string[2], new int[0]);
		}
		public static AppData GetInstance(){
			if(instance_ == null){
				new AppData();
			}
			return instance_;
		}

		public static int Clamp(int v, int min, int max){
			return v < min ? min : (v > max ? max : v);
		}
		public static int ClampMin(int v, int min){
			return v < min ? min : v;
		}
		public static int ClampMax(int v, int max){
			return v > max ? max : v;
		}

		/// <summary>
		/// Puts each record at the index equal to its id, with nulls between.
		/// </summary>
		public BaseData[] AdjustDataList(BaseData[] list, int kind){
			int max = -1;
			foreach(BaseData d in list){
				if(d != null && d.id_ > max){
					max = d.id_;
				}
			}
			BaseData[] ret = (BaseData[])Array.CreateInstance(list.GetType().GetElementType(), max + 1);
			foreach(BaseData d in list){
				if(d != null){
					ret[d.id_] = d;
				}
			}
			return ret;
		}

		public DataPack UnpackElements(int packed){
			int type = packed / PACK_TYPE;
			int id = packed % PACK_TYPE;
			switch(type){
			case DataPack.TYPE_PARTS: return new DataPack(new Parts(partsData_[id]));
			case DataPack.TYPE_ITEM_DATA: return new DataPack(itemData_[id]);
			case DataPack.TYPE_PLANE: return new DataPack(new Airplane(airplaneData_[id]));
			case DataPack.TYPE_CHARA: return new DataPack(characters_[id]);
			case DataPack.TYPE_PARTS_DATA: return new DataPack(partsData_[id]);
			case DataPack.TYPE_PLANE_DATA: return new DataPack(airplaneData_[id]);
			case DataPack.TYPE_SKILL_DATA: return new DataPack(skillData_[id]);
			case DataPack.TYPE_INTEGER: return new DataPack(id);
			case DataPack.TYPE_TECHNOLOGY: return new DataPack(technologyData_[id]);
			case DataPack.TYPE_ITEM: return new DataPack(items_[id]);
			case DataPack.TYPE_FLOOR_DATA: return new DataPack(floorData_[id]);
			}
			return new DataPack();
		}

		/// <summary>
		/// The item instance of the given quality.
		/// </summary>
		public Item GetItem(ItemData data, int quality){
			return items_[itemIndexTable_[data.id_][quality]];
		}

		/// <summary>
		/// A term script is met when every row is: 10 item id, count (in stock); 23 floor id (built);
		/// 34 or 38 packed element (owned); 37 character id (in the party). An empty script is met.
		/// </summary>
		public bool CheckTermScript(int[][] script){
			if(script.Length == 0 || script[0].Length == 0){
				return true;
			}
			foreach(int[] row in script){
				if(!CheckTerm(row)){
					return false;
				}
			}
			return true;
		}
		bool CheckTerm(int[] row){
			switch(row[0]){
			case 10: return GetItem(itemData_[row[1]], 0).stock_ >= (row.Length > 2 ? row[2] : 1);
			case 23: return hangar_.SearchFloor((short)row[1], 0) != null;
			case 34:
			case 38: return HasElement(UnpackElements(row[1]));
			case 37: return members_.IndexOf(characters_[row[1]]) != -1;
			}
			return false;
		}
		bool HasElement(DataPack pack){
			if(pack.GetItemData(true) != null){
				return GetItem(pack.GetItemData(true), 0).stock_ > 0;
			}
			for(int i = 0;i < airplanes_.Size();i ++){
				if(((Airplane)airplanes_.ElementAt(i)).GetData() == pack.GetPlaneData(true)){
					return true;
				}
			}
			for(int i = 0;i < parts_.Size();i ++){
				if(((Parts)parts_.ElementAt(i)).GetData() == pack.GetPartsData(true)){
					return true;
				}
			}
			return pack.GetChara() != null && members_.IndexOf(pack.GetChara()) != -1;
		}

		/// <summary>
		/// Runs an exec script from row start on: 10 item id, count; 23 floor id; 34 and 38 packed
		/// element, count; 37 character id. Other rows do nothing here.
		/// </summary>
		public void ExecuteScript(int[][] script, bool popup, string name, object arg, int start = 0){
			for(int i = start;i < script.Length;i ++){
				int[] row = script[i];
				if(row.Length == 0){
					continue;
				}
				int num = row.Length > 2 ? row[2] : 1;
				switch(row[0]){
				case 10: GetItem(itemData_[row[1]], 0).stock_ += num; break;
				case 23: hangar_.AddFloor(floorData_[row[1]]); break;
				case 34:
				case 38: GiveElement(UnpackElements(row[1]), num); break;
				case 37: GiveElement(new DataPack(characters_[row[1]]), 1); break;
				}
			}
		}
		void GiveElement(DataPack pack, int num){
			if(pack.GetItemData(true) != null){
				GetItem(pack.GetItemData(true), 0).stock_ += num;
			}else if(pack.GetPlaneData(true) != null){
				airplanes_.AddElement(pack.GetPlane() ?? new Airplane(pack.GetPlaneData()));
			}else if(pack.GetPartsData(true) != null){
				parts_.AddElement(pack.GetParts() ?? new Parts(pack.GetPartsData()));
			}else if(pack.GetChara() != null && members_.IndexOf(pack.GetChara()) == -1){
				members_.AddElement(pack.GetChara());
			}else if(pack.GetFloorData() != null){
				hangar_.AddFloor(pack.GetFloorData());
			}
		}
	}
}
