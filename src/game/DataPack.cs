/*
 * Wraps one game object, catalogue entry or integer together with a type code and optional int and
 * long argument arrays, so that one value can carry any of these kinds. The typed getters return
 * null when the code does not match, and the flex variants also reach a live object's data.
 * Serialize writes the type, the options and then either a reference (a list index, an id, or a
 * four-int path to a part fitted on an airplane) or the whole object. Deserialize reads references
 * back but cannot resolve them yet, so it queues the pack in a shared static list. The expected
 * order is BeginDeserialize, then every Deserialize, then EndDeserialize, which looks each
 * reference up in AppData and the billing singleton.
 */
using UnityEngine;
using java.io;
using kairo.unity.util;
using data;
using java.util;
using java.lang;
using game;
using game.room;
using main;

namespace game{
	public class DataPack {
		public const int TYPE_NONE = -1;
		public const int TYPE_PARTS = 0;
		public const int TYPE_ITEM_DATA = 1;
		public const int TYPE_PLANE = 2;
		public const int TYPE_CHARA = 3;
		public const int TYPE_PARTS_DATA = 4;
		public const int TYPE_PLANE_DATA = 5;
		public const int TYPE_SKILL_DATA = 6;
		public const int TYPE_INTEGER = 7;
		public const int TYPE_FLOOR = 8;
		public const int TYPE_TECHNOLOGY = 9;
		public const int TYPE_ITEM = 10;
		public const int TYPE_FLOOR_DATA = 11;
		public const int TYPE_BILLING_ITEM = 12;

		/// <summary>
		/// type_ decides which cast the getters and Serialize apply to data_; the Init overloads
		/// always set both together, and a mismatched pair would make a getter throw on its cast.
		/// </summary>
		public int type_;
		public object data_;
		/// <summary>
		/// Extra arguments carried with the value. A length is written as a signed byte and -1
		/// means null, so a length must stay within 0..127 to round-trip.
		/// </summary>
		public int[] opt_;
		public long[] optL_;

		public DataPack(){
			Init();
		}

		public DataPack(DataPack data){
			Init(data);
		}

		public DataPack(Parts parts){
			Init(parts);
		}

		public DataPack(ItemData item){
			Init(item);
		}

		public DataPack(Item item){
			Init(item);
		}

		public DataPack(Airplane plane){
			Init(plane);
		}

		public DataPack(Character chara){
			Init(chara);
		}

		public DataPack(PartsData parts){
			Init(parts);
		}

		public DataPack(AirplaneData plane){
			Init(plane);
		}

		public DataPack(SkillData skill){
			Init(skill);
		}

		public DataPack(int value){
			Init(value);
		}

		public DataPack(HangarFloor floor){
			Init(floor);
		}

		public DataPack(TechnologyData tech){
			Init(tech);
		}

		public DataPack(FloorData floor){
			Init(floor);
		}
		
		public DataPack(system.billing.ui.BillingItem item){
			Init(item);
		}

		/// <summary>
		/// Resets only the type and data; opt_ and optL_ keep whatever they held before.
		/// </summary>
		public void Init(){
			type_ = TYPE_NONE;
			data_ = null;
		}

		/// <summary>
		/// data_ is shared by reference. When the source has no option array, this pack's existing
		/// array is left as it was rather than set to null.
		/// </summary>
		public void Init(DataPack data){
			type_ = data.type_;
			data_ = data.data_;
			if( data.opt_ != null ){
				opt_ = main.Util.ArrayCopy(data.opt_);
			}
			if( data.optL_ != null ){
				optL_ = main.Util.ArrayCopy(data.optL_);
			}
		}

		public void Init(Parts parts){
			type_ = TYPE_PARTS;
			data_ = parts;
		}

		public Parts GetParts(){
			return type_ == TYPE_PARTS ? (Parts)data_ : null;
		}

		public void Init(ItemData item){
			type_ = TYPE_ITEM_DATA;
			data_ = item;
		}

		public ItemData GetItemData(){
			return GetItemData(false);
		}

		/// <summary>
		/// With flex set, a pack holding a live Item also answers with that item's GetData();
		/// without flex, the same pack returns null.
		/// </summary>
		public ItemData GetItemData(bool flex){
			if( type_ == TYPE_ITEM_DATA ){
				return (ItemData)data_;
			}
			if(flex && type_ == TYPE_ITEM && data_ != null ){
				return ((Item)data_).GetData();
			}
			return null;
		}

		public void Init(Item item){
			type_ = TYPE_ITEM;
			data_ = item;
		}
		
		public Item GetItem(){
			return type_ == TYPE_ITEM ? (Item)data_ : null;
		}

		public void Init(Airplane plane){
			type_ = TYPE_PLANE;
			data_ = plane;
		}
		
		public Airplane GetPlane(){
			return type_ == TYPE_PLANE ? (Airplane)data_ : null;
		}

		public void Init(Character chara){
			type_ = TYPE_CHARA;
			data_ = chara;
		}
		
		public Character GetChara(){
			return type_ == TYPE_CHARA ? (Character)data_ : null;
		}

		public void Init(PartsData parts){
			type_ = TYPE_PARTS_DATA;
			data_ = parts;
		}
		
		public PartsData GetPartsData(){
			return GetPartsData(false);
		}

		public PartsData GetPartsData(bool flex){
			if( type_ == TYPE_PARTS_DATA ){
				return (PartsData)data_;
			}
			if(flex && type_ == TYPE_PARTS && data_ != null ){
				return ((Parts)data_).GetData();
			}
			return null;
		}

		public void Init(AirplaneData plane){
			type_ = TYPE_PLANE_DATA;
			data_ = plane;
		}
		
		public AirplaneData GetPlaneData(){
			return GetPlaneData(false);
		}

		public AirplaneData GetPlaneData(bool flex){
			if( type_ == TYPE_PLANE_DATA ){
				return (AirplaneData)data_;
			}
			if(flex && type_ == TYPE_PLANE && data_ != null ){
				return ((Airplane)data_).GetData();
			}
			return null;
		}

		public void Init(SkillData skill){
			type_ = TYPE_SKILL_DATA;
			data_ = skill;
		}
		
		public SkillData GetSkillData(){
			return type_ == TYPE_SKILL_DATA ? (SkillData)data_ : null;
		}
		/// <summary>
		/// One queue shared by every pack between BeginDeserialize and EndDeserialize, so only one
		/// deserialization pass can be in progress at a time.
		/// </summary>
		internal static Vector dataPackList_ = new Vector();

		/// <summary>
		/// The int is boxed in a JInteger so that data_ can stay an object like every other kind.
		/// </summary>
		public void Init(int value){
			type_ = TYPE_INTEGER;
			data_ = new JInteger(value);
		}

		public JInteger GetInteger(){
			return type_ == TYPE_INTEGER ? (JInteger)data_ : null;
		}

		public void Init(HangarFloor floor){
			type_ = TYPE_FLOOR;
			data_ = floor;
		}

		public HangarFloor GetFloor(){
			return type_ == TYPE_FLOOR ? (HangarFloor)data_ : null;
		}

		public void Init(TechnologyData tech){
			type_ = TYPE_TECHNOLOGY;
			data_ = tech;
		}

		public TechnologyData GetTechnology(){
			return type_ == TYPE_TECHNOLOGY ? (TechnologyData)data_ : null;
		}

		public void Init(FloorData floor){
			type_ = TYPE_FLOOR_DATA;
			data_ = floor;
		}

		public FloorData GetFloorData(bool flex = false){
			if( type_ == TYPE_FLOOR_DATA ){
				return (FloorData)data_;
			}
			if(flex && type_ == TYPE_FLOOR && data_ != null ){
				return ((HangarFloor)data_).GetData();
			}
			return null;
		}

		public void Init(system.billing.ui.BillingItem item){
			type_ = TYPE_BILLING_ITEM;
			data_ = item;
		}
		
		public system.billing.ui.BillingItem GetBillingItem(){
			return type_ == TYPE_BILLING_ITEM ? (system.billing.ui.BillingItem)data_ : null;
		}

		/// <summary>
		/// Each SetOption replaces the previous array and returns this for chaining; the array
		/// overload keeps the caller's array itself, so later changes to it show through.
		/// </summary>
		public DataPack SetOption(int v){
			opt_ = new int[]{v};
			return this;
		}
		public DataPack SetOption(int v1,int v2){
			opt_ = new int[]{v1,v2};
			return this;
		}
		public DataPack SetOption(int[] opt){
			opt_ = opt;
			return this;
		}

		public DataPack SetOptionLong(long v){
			optL_ = new long[]{v};
			return this;
		}
		public DataPack SetOptionLong(long v1,long v2){
			optL_ = new long[]{v1,v2};
			return this;
		}
		public DataPack SetOptionLong(long[] opt){
			optL_ = opt;
			return this;
		}

		/// <summary>
		/// Layout: type byte; then, unless TYPE_NONE, each option array as a signed length byte (-1
		/// for null) and its values; then an int marker: -99 for null data, a list index or id, -10
		/// plus a four-int path, or -1 followed by the full object. An integer pack writes its
		/// value there instead.
		/// </summary>
		public void Serialize(OutputStream os){
			AppData appData = AppData.GetInstance();
			// A TYPE_NONE pack writes only this single byte.
			StreamUtil.WriteByte(os,(sbyte)type_);
			if( type_ == TYPE_NONE ){
				return;
			}
			if( opt_ == null ){
				StreamUtil.WriteByte(os,(sbyte)-1);
			}else{
				StreamUtil.WriteByte(os,(sbyte)opt_.Length);
				for(int i=0;i<opt_.Length;i++){
					StreamUtil.WriteInt(os,opt_[i]);
				}
			}
			if( optL_ == null ){
				StreamUtil.WriteByte(os,(sbyte)-1);
			}else{
				StreamUtil.WriteByte(os,(sbyte)optL_.Length);
				for(int i=0;i<optL_.Length;i++){
					StreamUtil.WriteLong(os,optL_[i]);
				}
			}
			if( data_ == null ){
				StreamUtil.WriteInt(os,-99);
				return;
			}
			if( type_ == TYPE_PARTS ){
				// A loose part is written as its index in parts_. Failing that, airplanes_ (i=0)
				// and then salvageAirplanes_ (i=1) are searched for a fitted part. For example, a
				// part in slot [2][0] of the third salvage plane writes -10, 1, 2, 2, 0. The break
				// only leaves the innermost loop; the outer loops stop because index is now -10.
				int index = appData.parts_.IndexOf(data_);
				if( index != -1 ){
					StreamUtil.WriteInt(os,index);
				}else{
					for(int i=0;i<2 && index == -1;i++){
						Vector srcArray = i==0 ? appData.airplanes_ : appData.salvageAirplanes_;
						for(int j=0;j<srcArray.Size() && index == -1;j++){
							Airplane plane = (Airplane)srcArray.ElementAt(j);
							for(int k=0;k<plane.parts_.Length && index == -1;k++){
								for(int l=0;l<plane.parts_[k].Length;l++){
									if( plane.parts_[k][l] == data_ ){
										index = -10;
										StreamUtil.WriteInt(os,index);
										StreamUtil.WriteInt(os,i);
										StreamUtil.WriteInt(os,j);
										StreamUtil.WriteInt(os,k);
										StreamUtil.WriteInt(os,l);
										break;
									}
								}
							}
						}
					}
					// A part found in neither place is written in full after a -1 marker.
					if( index == -1 ){
						StreamUtil.WriteInt(os,index);
						((Parts)data_).Serialize(os);
					}
				}
			}
			// Items are always written in full, never as an index.
			if( type_ == TYPE_ITEM ){
				StreamUtil.WriteInt(os,-1);
				((Item)data_).Serialize(os);
			}
			if( type_ == TYPE_ITEM_DATA ){
				StreamUtil.WriteInt(os,((ItemData)data_).id_);
			}
			// A plane outside airplanes_ writes -1 and then its full data.
			if( type_ == TYPE_PLANE ){
				int index = appData.airplanes_.IndexOf(data_);
				StreamUtil.WriteInt(os,index);
				if( index == -1 ){
					((Airplane)data_).Serialize(os);
				}
			}
			if( type_ == TYPE_CHARA ){
				StreamUtil.WriteInt(os,((Character)data_).id_);
			}
			if( type_ == TYPE_PARTS_DATA ){
				StreamUtil.WriteInt(os,((PartsData)data_).id_);
			}
			if( type_ == TYPE_PLANE_DATA ){
				StreamUtil.WriteInt(os,((AirplaneData)data_).id_);
			}
			if( type_ == TYPE_SKILL_DATA ){
				StreamUtil.WriteInt(os,((SkillData)data_).id_);
			}
			if( type_ == TYPE_INTEGER ){
				StreamUtil.WriteInt(os,((JInteger)data_).IntValue());
			}
			if( type_ == TYPE_FLOOR ){
				HangarFloor floor = (HangarFloor)data_;
				// The model id and floor number are each cast to short before being joined, so a
				// value outside the short range does not survive.
				StreamUtil.WriteInt(os,BitUtil.Join((short)floor.modelId_,(short)floor.number_));
			}
			if( type_ == TYPE_TECHNOLOGY ){
				StreamUtil.WriteInt(os,((TechnologyData)data_).id_);
			}
			if( type_ == TYPE_FLOOR_DATA ){
				StreamUtil.WriteInt(os,((FloorData)data_).id_);
			}
			if( type_ == TYPE_BILLING_ITEM ){
				StreamUtil.WriteInt(os,((system.billing.ui.BillingItem)data_).id_);
			}
		}

		public void Deserialize(InputStream stream){
			type_ = StreamUtil.ReadByte(stream);
			// data_ is cleared first. A TYPE_NONE pack returns before the option arrays are read,
			// so it keeps its earlier opt_ and optL_.
			data_ = null;
			if( type_ == TYPE_NONE ){
				return;
			}
			int len = StreamUtil.ReadByte(stream);
			if( len == -1 ){
				opt_ = null;
			}else{
				opt_ = new int[len];
				for(int i=0;i<opt_.Length;i++){
					opt_[i] = StreamUtil.ReadInt(stream);
				}
			}
			len = StreamUtil.ReadByte(stream);
			if( len == -1 ){
				optL_ = null;
			}else{
				optL_ = new long[len];
				for(int i=0;i<optL_.Length;i++){
					optL_[i] = StreamUtil.ReadLong(stream);
				}
			}

			// Holds the marker, index, id or integer value until DeserialzieFinal turns it into
			// data_.
			deserialize_ = StreamUtil.ReadInt(stream);
			// An integer pack's int is its value, never a marker.
			if( type_ == TYPE_INTEGER ){
				dataPackList_.AddElement(this);
				return;
			}
			// A null reference is not queued, so data_ stays null.
			if( deserialize_ == -99 ){
				return;
			}
			if( deserialize_ == -10 ){
				deserializeParam_ = new int[4];
				deserializeParam_[0] = StreamUtil.ReadInt(stream);
				deserializeParam_[1] = StreamUtil.ReadInt(stream);
				deserializeParam_[2] = StreamUtil.ReadInt(stream);
				deserializeParam_[3] = StreamUtil.ReadInt(stream);
				dataPackList_.AddElement(this);
				return;
			}
			// Any other value other than -1 is an index or id that is resolved later. -1 means the
			// full object follows in the stream.
			if( deserialize_ != -1 ){
				dataPackList_.AddElement(this);
				return;
			}
			// Only parts, planes and items are ever read inline; for any other type a -1 leaves
			// data_ null.
			if( type_ == TYPE_PARTS ){
				Parts parts = new Parts();
				parts.Deserialize(stream);
				data_ = parts;
			}
			if( type_ == TYPE_PLANE ){
				Airplane plane = new Airplane();
				plane.Deserialize(stream);
				data_ = plane;
			}
			if( type_ == TYPE_ITEM ){
				Item item = new Item();
				item.Deserialize(stream);
				data_ = item;
			}
		}

		int deserialize_;
		int[] deserializeParam_;
		/// <summary>
		/// Turns the stored value into an object. Parts and planes are looked up by position in
		/// their Vectors; the other catalogues are indexed by the id_ that Serialize wrote, so an
		/// entry's id_ must equal its array position to round-trip. A floor value is split back
		/// into its two shorts and looked up through the hangar.
		/// </summary>
		void DeserialzieFinal(){
			AppData appData = AppData.GetInstance();
			if( type_ == TYPE_PARTS ){
				if( deserialize_ == -10 ){
					// A first path value of 0 selects airplanes_; any other value selects
					// salvageAirplanes_.
					Vector srcArray = deserializeParam_[0]==0 ? appData.airplanes_ : appData.salvageAirplanes_;
					Airplane plane = (Airplane)srcArray.ElementAt(deserializeParam_[1]);
					data_ = plane.parts_[deserializeParam_[2]][deserializeParam_[3]];
				}else{
					data_ = appData.parts_.ElementAt(deserialize_);
				}
			}
			if( type_ == TYPE_ITEM ){
				data_ = appData.items_[deserialize_];
			}
			if( type_ == TYPE_ITEM_DATA ){
				data_ = appData.itemData_[deserialize_];
			}
			if( type_ == TYPE_PLANE ){
				data_ = appData.airplanes_.ElementAt(deserialize_);
			}
			if( type_ == TYPE_CHARA ){
				data_ = appData.characters_[deserialize_];
			}
			if( type_ == TYPE_PARTS_DATA ){
				data_ = appData.partsData_[deserialize_];
			}
			if( type_ == TYPE_PLANE_DATA ){
				data_ = appData.airplaneData_[deserialize_];
			}
			if( type_ == TYPE_SKILL_DATA ){
				data_ = appData.skillData_[deserialize_];
			}
			if( type_ == TYPE_INTEGER ){
				data_ = new JInteger(deserialize_);
			}
			if( type_ == TYPE_FLOOR ){
				short[] parameter = BitUtil.Split(deserialize_);
				data_ = appData.hangar_.SearchFloor(parameter[0],parameter[1]);
			}
			if( type_ == TYPE_TECHNOLOGY ){
				data_ = appData.technologyData_[deserialize_];
			}
			if( type_ == TYPE_FLOOR_DATA ){
				data_ = appData.floorData_[deserialize_];
			}
			if( type_ == TYPE_BILLING_ITEM ){
				data_ = system.billing.MyBilling.GetInstance().GetItem(deserialize_);
			}
			// The pending fields are cleared so the pack carries no stale reference state
			// afterwards.
			deserialize_ = -1;
			deserializeParam_ = null;
		}

		/// <summary>
		/// Drops packs left queued by a pass that never reached EndDeserialize.
		/// </summary>
		public static void BeginDeserialize(){
			dataPackList_.RemoveAllElements();
		}
		/// <summary>
		/// Resolves the packs in the order they were read, so the AppData lists and the billing
		/// items must already hold the referenced objects when this runs.
		/// </summary>
		public static void EndDeserialize(){
			for(int i=0;i<dataPackList_.Size();i++){
				((DataPack)dataPackList_.ElementAt(i)).DeserialzieFinal();
			}
			dataPackList_.RemoveAllElements();
		}
		/// <summary>
		/// Billing-item packs, TYPE_NONE packs and unknown types fall through to an empty string.
		/// </summary>
		public string GetName(){
			if( type_ == TYPE_PARTS ){
				return GetParts().GetName();
			}
			if( type_ == TYPE_ITEM ){
				return GetItem().GetName();
			}
			if( type_ == TYPE_ITEM_DATA ){
				return GetItemData().name_;
			}
			if( type_ == TYPE_PLANE ){
				return GetPlane().GetName();
			}
			if( type_ == TYPE_CHARA ){
				return GetChara().name_;
			}
			if( type_ == TYPE_PARTS_DATA ){
				return GetPartsData().name_;
			}
			if( type_ == TYPE_PLANE_DATA ){
				return GetPlaneData().GetName();
			}
			if( type_ == TYPE_SKILL_DATA ){
				return GetSkillData().name_;
			}
			if( type_ == TYPE_INTEGER ){
				return JString.ValueOf(GetInteger().IntValue());
			}
			if( type_ == TYPE_FLOOR ){
				return GetFloor().GetName();
			}
			if( type_ == TYPE_FLOOR_DATA ){
				return GetFloorData().name_;
			}
			if( type_ == TYPE_TECHNOLOGY ){
				return GetTechnology().name_;
			}
			return string.Empty;
		}
		/// <summary>
		/// Compares by reference only; type_ and the options are ignored. Two integer packs holding
		/// 5 in separate JInteger objects compare unequal, while any two packs whose data_ is null
		/// compare equal.
		/// </summary>
		public static bool Equals(DataPack data1,DataPack data2){

			if( data1 == data2 ){
				return true;
			}
			if( data1 == null || data2 == null ){
				return false;
			}
			if( data1.data_ == data2.data_ ){
				return true;
			}
			return false;
		}

	};
}
