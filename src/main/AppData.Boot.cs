using System;
using java.util;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.util;
using kairo.common.cfg;
using data;
using game;

namespace main{
	/// <summary>
	/// What the boot loads and keeps: the system save, the resources, the tables and the texts.
	/// </summary>
	public partial class AppData{
		public static string[] softLabels_ = new string[]{"", ""};
		/// <summary>
		/// Resource file names; [1][26] is the sound resource.
		/// </summary>
		public static string[][] RSFILENAMESS = new string[][]{
			new string[0],
			new string[]{"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "sound.dat"}
		};
		/// <summary>
		/// The sounds that are background music.
		/// </summary>
		public static int[] BGM = new int[]{0, 1, 2, 3};
		public static string[] talks_;
		public static int[] nextExpTable_;

		public form.MyFormBase frmTitle_;

		public ResourceManager resLoad_, resConnect_, resCom_, resBody_, resHead_, resResident_, resSound_,
			resTitle_, resDeco_, resGame_, resBilling_, resPub_, resHangar_, resBattle_, resField_,
			resMapChip_, resStage_, resRunway_, resCreature_, resAirplane_, resParts_, resLottery_,
			resBullet_, resEffect_, resResult_;

		public int[] bodyHeadHeight_;
		public string[] stageImageFiles_;
		public Image[] stageImages_;
		public string[] creatureShapeFiles_;
		public string[] creatureImageFiles_;
		public Image[] creatureImages_;
		public string[] airplaneShapeFiles_;
		public string[][] airplaneImageFiles_;
		public Image[][] airplaneImages_;
		public int[][][] resBulletDomains_;
		public ShapeData[] airplaneShape_;
		public ShapeData[] creatureShape_;

		public string[] manualTexts_;
		public int[] newsTypes_;
		public string[] newsTitles_;
		public string[] newsTexts_;
		public string[] eventMsgs_;

		public EventData[] updateEventData_;
		public AttributeData[] attributeData_;
		public string[] characterSource_;
		public int[] walkResidents_;
		public int[] sitResidents_;
		public ResidentTalkData[] residentTalkData_;
		public ItemData[][] itemDataTable_;
		public ItemData[] toolCafes_;
		public Item[][] itemTable_;
		public PhotoBonusData[] photoBonusData_;
		public DecorationData[] decorationData_;
		public TeamRatingData[] teamRatingData_;
		public ReinforceGroupData[] reinforceGroupData_;
		public TrainingData[] trainingData_;
		public CreatureData[] creatureData_;
		public PartsCategoryData[] partsCategoryData_;
		public PartsData[][] partsDataTable_;
		public EmblemData[] emblemData_;
		public int[] emblemTable_;
		public BulletData[] bulletData_;
		public JobData[] jobData_;
		public AreaData challengeArea_;
		public AreaData[][] landformAreas_;
		public QuestData[] questData_;
		public SkillData[] sortedSkillData_;
		public SkillData[] resistEnchantSkills_;
		/// <summary>
		/// The skills of each aura group; sized here because the load reads its length.
		/// </summary>
		public SkillData[][] auraSkillData_ = new SkillData[4][];
		public SpecialEffectData[] specialEffectData_;
		public EffectData[] effectData_;
		public MapEventData[] mapEventData_;
		public RandomEventData[] randomEventData_;
		public TownData[] townData_;
		public LotData[] lotData_;

		/// <summary>
		/// Loads the system save, the first record of store 0 (the debug import writes the same
		/// record); false when there is none or it is unreadable.
		/// </summary>
		public bool LoadSystem(){
			try{
				sysSave_.Load(RecordStore.ReadRecord(0, 1));
				return true;
			}catch(Exception){
				return false;
			}
		}
		public void InitSystemSaveData(){
			sysSave_ = new SecureProperty(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
		}
		public void SaveSystem(){
			RecordStore.WriteRecord(0, 1, sysSave_.Save());
		}
		public void AddErrorLog(string text){
			Log.Info(text, null);
		}
		/// <summary>
		/// The resources ship with the program, so there is nothing to fetch again.
		/// </summary>
		public void ResourceReDownload(){
		}
		/// <summary>
		/// The per-character bytes of the system save follow the character table when it grows.
		/// </summary>
		public void InitTakeData(){
			byte[] take = sysSave_.bins[0];
			if(take.Length < characters_.Length){
				Array.Resize(ref take, characters_.Length);
				sysSave_.bins[0] = take;
			}
		}
		public static string RegistString(string text){
			return text;
		}
		/// <summary>
		/// Checks that every enemy row of a group names the same area (row[1]).
		/// </summary>
		public static bool CheckEnemyArea(int[][] enemies){
			for(int i = 1;i < enemies.Length;i ++){
				if(enemies[i].Length > 1 && enemies[0].Length > 1 && enemies[i][1] != enemies[0][1]){
					Log.Info("enemy areas not uniform", null);
					return false;
				}
			}
			return true;
		}
		public string GetDefaultCreatureShapeFile(int index){
			return "c" + index;
		}
		public string GetDefaultCreatureImageFile(int index){
			return "c" + index + ".png";
		}
		public string GetDefaultAirplaneShapeFile(int index){
			return "a" + index;
		}
		public byte[] CgiGetScore(string pids){
			return KairoService.GetInstance().GetScore(pids);
		}
		/// <summary>
		/// Tiles sprite over w x h from (x, y).
		/// </summary>
		public void DrawSebRepeat(Graphics g, ResourceManager res, int x, int y, int[] sprite, int seb, int w, int h){
			for(int yy = 0;yy < h;yy += sprite[5]){
				for(int xx = 0;xx < w;xx += sprite[4]){
					res.DrawSeb(g, x + xx, y + yy, seb);
				}
			}
		}
		/// <summary>
		/// The connecting indicator: the logo with a frame that turns with the clock.
		/// </summary>
		public void DrawConnecting(Graphics g, int cx, int cy){
			int frame = (int)(java.lang.JSystem.CurrentTimeMillis() / 100 % resConnect_.seb[0].GetMaxFrame());
			resConnect_.DrawSeb(g, cx, cy, 0, frame);
		}
	}
}
