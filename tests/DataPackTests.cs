/*
 * Checks DataPack, which wraps one game object of a known type together with optional int and long
 * options and writes it to a java.io stream. RoundTrip writes packs into one buffer, reads them
 * back between DataPack.BeginDeserialize and EndDeserialize, and requires the stream to be read to
 * its end. Its callback runs before EndDeserialize, when packs pointing into AppData's lists still
 * hold no data while objects found in no list are already rebuilt. Each test gets its own AppData
 * from TestData.NewApp, since xUnit makes a new class instance per test.
 */
using System;
using System.Linq;
using Xunit;
using java.io;
using java.lang;
using java.util;
using data;
using game;
using game.room;
using main;
using system.billing.ui;

public class DataPackTests : TempDirs {
	AppData app_ = TestData.NewApp();

	// One datum per type, at the index equal to its DataPack type.
	object[] Data() {
		return new object[]{ new Parts(app_.partsData_[0]), app_.itemData_[0], new Airplane(app_.airplaneData_[0]), app_.characters_[0],
			app_.partsData_[0], app_.airplaneData_[1], app_.skillData_[0], 5, app_.hangar_.AddFloor(app_.floorData_[0]),
			app_.technologyData_[0], app_.items_[1], app_.floorData_[0], new BillingItem(20) };
	}
	/// <summary>
	/// Constructor overloads are chosen at compile time, so a value held as object needs this type
	/// switch to reach the constructor for its type; anything unmatched becomes an empty pack.
	/// </summary>
	static DataPack Pack(object d) {
		switch(d){
		case Parts v: return new DataPack(v);
		case ItemData v: return new DataPack(v);
		case Airplane v: return new DataPack(v);
		case Character v: return new DataPack(v);
		case PartsData v: return new DataPack(v);
		case AirplaneData v: return new DataPack(v);
		case SkillData v: return new DataPack(v);
		case int v: return new DataPack(v);
		case HangarFloor v: return new DataPack(v);
		case TechnologyData v: return new DataPack(v);
		case Item v: return new DataPack(v);
		case FloorData v: return new DataPack(v);
		case BillingItem v: return new DataPack(v);
		}
		return new DataPack();
	}
	static DataPack[] RoundTrip(DataPack[] src, Action<DataPack[]> beforeEnd = null) {
		// All packs go into one buffer back to back, so each Deserialize must consume exactly its
		// own bytes.
		ByteArrayInputStream s = new ByteArrayInputStream(TestData.Write(os => { foreach(DataPack p in src) p.Serialize(os); }));
		DataPack.BeginDeserialize();
		// ToArray forces every Deserialize to run here, before beforeEnd and EndDeserialize; a
		// lazy Select would only deserialize after the end call.
		DataPack[] dst = src.Select(_ => { DataPack d = new DataPack(); d.Deserialize(s); return d; }).ToArray();
		beforeEnd?.Invoke(dst);
		DataPack.EndDeserialize();
		// Read returning -1 means the whole buffer was consumed and no pack left bytes behind.
		Assert.Equal(-1, s.Read());
		return dst;
	}

	[Fact]
	public void FlexGetters_ReachMasterData() {
		object[] data = Data();
		Assert.Same(app_.partsData_[0], Pack(data[0]).GetPartsData(true));
		Assert.Same(app_.airplaneData_[0], Pack(data[2]).GetPlaneData(true));
		Assert.Same(app_.floorData_[0], Pack(data[8]).GetFloorData(true));
		// An Item pack answers with the ItemData it is built on, here itemData_[1] for
		// app_.items_[1].
		Assert.Same(app_.itemData_[1], Pack(data[10]).GetItemData(true));
		Assert.Same(app_.itemData_[0], Pack(data[1]).GetItemData(true));
		Assert.Null(new DataPack((Airplane)null).GetPlaneData(true));
		// A pack whose type has no item data, here a character, yields null instead of throwing.
		Assert.Null(Pack(data[3]).GetItemData(true));
	}

	[Fact]
	public void InitFromPack_SharesDataCopiesOptions() {
		DataPack src = new DataPack(app_.characters_[1]).SetOption(1, 2).SetOptionLong(9);
		// The copy shares the held object but gets its own option array, so changing one pack's
		// options leaves the other's alone.
		DataPack copy = new DataPack(src);
		Assert.Same(src.data_, copy.data_);
		Assert.Equal(src.type_, copy.type_);
		Assert.Equal(new[]{1, 2}, copy.opt_);
		Assert.NotSame(src.opt_, copy.opt_);
		Assert.Equal(new[]{9L}, copy.optL_);
		DataPack keep = new DataPack().SetOption(7);
		// Init takes the other pack's data but keeps this pack's options: { 7 } survives although
		// the source has none.
		keep.Init(new DataPack(app_.characters_[0]));
		Assert.Equal(new[]{7}, keep.opt_);
	}

	[Fact]
	public void RoundTrip_ResolvesIndexesAtEndDeserialize() {
		// Each wanted object sits at index 1 of its list, behind another entry at index 0, so
		// resolving by a wrong index would pick the other entry.
		Parts part = new Parts(app_.partsData_[0]);
		app_.parts_.AddElement(new Parts(app_.partsData_[0]));
		app_.parts_.AddElement(part);
		Airplane plane = new Airplane(app_.airplaneData_[1]);
		app_.airplanes_.AddElement(new Airplane(app_.airplaneData_[0]));
		app_.airplanes_.AddElement(plane);
		app_.hangar_.AddFloor(app_.floorData_[0]);
		HangarFloor floor = app_.hangar_.AddFloor(app_.floorData_[0]);
		// The negative ints check that -1, -10 and -99 come back as plain ints. The billing item
		// comes from MyBilling.GetItem(20), which returns the same object for the same id;
		// BillingItem does not override Equals, so Assert.Equal below compares references.
		DataPack[] src = { new DataPack(part), new DataPack(app_.itemData_[1]), new DataPack(plane), new DataPack(app_.characters_[1]),
			new DataPack(app_.partsData_[0]), new DataPack(app_.airplaneData_[1]), new DataPack(app_.skillData_[0]), new DataPack(123456), new DataPack(-1), new DataPack(-10), new DataPack(-99),
			new DataPack(floor), new DataPack(app_.technologyData_[0]), new DataPack(system.billing.MyBilling.GetInstance().GetItem(20)), new DataPack(app_.floorData_[0]) };
		// Before EndDeserialize no pack holds data: objects that live in the lists are resolved
		// only by the end call.
		DataPack[] dst = RoundTrip(src, queued => Assert.All(queued, d => Assert.Null(d.data_)));
		for(int i = 0;i < src.Length;i ++){
			Assert.Equal(src[i].type_, dst[i].type_);
			Assert.Equal(src[i].data_, dst[i].data_);
		}

		// BeginDeserialize drops packs an unfinished load left queued.
		DataPack stale = new DataPack();
		stale.Deserialize(new ByteArrayInputStream(TestData.Write(src[0].Serialize)));
		DataPack.BeginDeserialize();
		DataPack.EndDeserialize();
		Assert.Null(stale.data_);
	}

	[Fact]
	public void RoundTrip_PartOnPlaneSlotByPath() {
		// On a salvaged plane: the search passes the owned ones first.
		Vector planes = app_.salvageAirplanes_;
		app_.airplanes_.AddElement(new Airplane(app_.airplaneData_[0]));
		Airplane plane = new Airplane(app_.airplaneData_[1]);
		planes.AddElement(new Airplane(app_.airplaneData_[0]));
		planes.AddElement(plane);
		Parts part = new Parts(app_.partsData_[0]);
		// The part sits in slot [1][0] of the second salvaged plane, and app_.parts_ gets a
		// separate part on the same PartsData, so a match by data alone would return the wrong
		// object.
		plane.parts_[1][0] = part;
		app_.parts_.AddElement(new Parts(app_.partsData_[0]));
		DataPack pack = new DataPack(part);
		ByteArrayInputStream s = new ByteArrayInputStream(TestData.Write(pack.Serialize));
		// The first three bytes are skipped so the five ints that follow can be read directly; the
		// expected list pins that exact encoding.
		s.Read();
		s.Read();
		s.Read();
		Assert.Equal(new[]{-10, 1, 1, 1, 0}, Enumerable.Range(0, 5).Select(_ => kairo.unity.util.StreamUtil.ReadInt(s)));
		// Same, not merely equal: the path has to lead back to this very object.
		Assert.Same(part, RoundTrip(new[]{pack})[0].data_);
	}

	[Fact]
	public void RoundTrip_RebuildsObjectsInNoList() {
		Parts loose = new Parts(app_.partsData_[0]);
		Item item = new Item(app_.itemData_[1]){ id_ = 1, quality_ = 2, stock_ = 40 };
		Airplane plane = new Airplane(app_.airplaneData_[1]){ durability_ = 33 };
		plane.parts_[0][1] = new Parts(app_.partsData_[0]);
		// Objects found in no list are rebuilt as new objects while deserializing, so data_ is
		// already set before EndDeserialize.
		DataPack[] dst = RoundTrip(new[]{new DataPack(loose), new DataPack(item), new DataPack(plane)}, rebuilt => Assert.All(rebuilt, d => Assert.NotNull(d.data_)));
		Assert.NotSame(loose, dst[0].data_);
		Assert.Same(app_.partsData_[0], dst[0].GetParts().GetData());
		Item item2 = dst[1].GetItem();
		Assert.Same(app_.itemData_[1], item2.GetData());
		Assert.Equal(new[]{1, 2, 40}, new[]{item2.id_, item2.quality_, item2.stock_});
		Airplane plane2 = dst[2].GetPlane();
		Assert.Same(app_.airplaneData_[1], plane2.GetData());
		Assert.Equal(33, plane2.durability_);
		// An empty slot stays null, and a filled one is rebuilt on the same PartsData.
		Assert.Null(plane2.parts_[0][0]);
		Assert.Same(app_.partsData_[0], plane2.parts_[0][1].GetData());
	}

	[Fact]
	public void RoundTrip_NullDataAndOptions() {
		DataPack none = new DataPack();
		DataPack empty = new DataPack((Parts)null).SetOption(new int[0]);
		DataPack opts = new DataPack(5).SetOption(new[]{1, -2, 300000}).SetOptionLong(long.MinValue, 7);
		DataPack[] dst = RoundTrip(new[]{none, empty, opts});
		// A pack with no data keeps TYPE_NONE, while a null Parts still comes back as TYPE_PARTS.
		Assert.Equal(DataPack.TYPE_NONE, dst[0].type_);
		Assert.Equal(DataPack.TYPE_PARTS, dst[1].type_);
		Assert.Null(dst[1].data_);
		// An empty option array comes back empty, not null, while long options that were never set
		// stay null.
		Assert.Empty(dst[1].opt_);
		Assert.Null(dst[1].optL_);
		Assert.Equal(5, dst[2].GetInteger().IntValue());
		// Negative values, 300000 (beyond 16 bits) and long.MinValue all survive, so options are
		// not written in a narrower width.
		Assert.Equal(opts.opt_, dst[2].opt_);
		Assert.Equal(opts.optL_, dst[2].optL_);
	}

	[Fact]
	public void GetName_NamesEachType() {
		string[] names = Data().Select(d => Pack(d).GetName()).ToArray();
		// The names come from the test data; the billing item gives "", as does an empty pack.
		Assert.Equal(new[]{"Gun", "Fuel", "Zero", "Ken", "Gun", "Hawk", "Dash", "5", "Dock", "Radar", "Bolt", "Dock", ""}, names);
		Assert.Equal("", new DataPack().GetName());
	}

	[Fact]
	public void Equals_ComparesHeldData() {
		DataPack ken = new DataPack(app_.characters_[0]);
		Assert.True(DataPack.Equals(ken, ken));
		// Equality ignores options: the same character with an extra option still compares equal.
		Assert.True(DataPack.Equals(ken, new DataPack(app_.characters_[0]).SetOption(1)));
		Assert.False(DataPack.Equals(ken, new DataPack(app_.characters_[1])));
		Assert.False(DataPack.Equals(ken, (DataPack)null));
		Assert.False(DataPack.Equals((DataPack)null, ken));
		// Two packs without data compare equal even though their types differ, TYPE_NONE and
		// TYPE_PARTS.
		Assert.True(DataPack.Equals(new DataPack(), new DataPack((Parts)null)));
	}
}
