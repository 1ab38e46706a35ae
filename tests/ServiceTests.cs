/*
 * Tests the service helpers on their own, without booting the program. Counter totals are read
 * back through the KairoService singleton. FriendPlayTimeData is written and read back through
 * streams. IntentUtil packets are checked both whole and with one bit changed.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using system.friend.ui;
using system.install.ui;
using ext.util;

// Counter, FriendPlayTimeData, IbResult and IntentUtil.
public class ServiceTests : TempDirs {
	/// <summary>
	/// The singleton's counters carry over from test to test, so each test compares against the
	/// value it read before counting.
	/// </summary>
	KairoService service_ = KairoService.GetInstance();

	[Theory]
	[InlineData(0, "lottery_item")]
	[InlineData(1, "lottery_plane")]
	[InlineData(2, "lottery_parts")]
	[InlineData(3, "lottery_premium")]
	[InlineData(4, "lottery")]
	public void CountUp_SplitsLotteryByLotId(int id, string name) {
		// NewApp points LotData at a fresh AppData before the lot rows are built.
		TestData.NewApp();
		int before = service_.GetCounter(name);
		// Lot ids 0 to 3 each add to their own counter, and id 4 adds to the plain lottery
		// counter; a count of 2 raises the total by 2.
		Counter.CountUp(Counter.Type.Lottery, 2, TestData.Lot(id));
		Assert.Equal(before + 2, service_.GetCounter(name));
	}

	[Fact]
	public void CountUp_SwallowsMissingOrWrongLotData() {
		int before = service_.GetCounter("lottery");
		// Neither null nor a string in place of lot data throws or counts.
		Counter.CountUp(Counter.Type.Lottery, 1, null);
		Counter.CountUp(Counter.Type.Lottery, 1, "lot");
		Assert.Equal(before, service_.GetCounter("lottery"));
	}

	[Fact]
	public void FriendPlayTime_RoundTrip() {
		FriendPlayTimeData src = new FriendPlayTimeData("friend-7 ゆう", 95, 2);
		ByteArrayInputStream s = new ByteArrayInputStream(TestData.Write(src.Serialize));
		FriendPlayTimeData back = new FriendPlayTimeData();
		back.Deserialize(s);
		Assert.Equal("friend-7 ゆう", SecureString.ToString(back.friendId_));
		Assert.Equal(new[]{95, 2}, new[]{back.minute_.Get(), back.state_.Get()});
		// Read returning -1 shows that Deserialize took exactly the bytes Serialize wrote.
		Assert.Equal(-1, s.Read());
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(3, false)]
	public void IbResult_OnlyZeroSucceeds(int response, bool success) {
		Assert.Equal(success, new IbResult(response, "done").IsSuccess());
	}

	/// <summary>
	/// The text is followed by every byte value from 0 to 255, so any byte the packing loses or
	/// changes shows up.
	/// </summary>
	static readonly byte[] SEND = Encoding.UTF8.GetBytes("score=1200;name=ken;").Concat(Enumerable.Range(0, 256).Select(i => (byte)i)).ToArray();

	[Fact]
	public void IntentUtil_UnpackGivesBackPackedBytes() {
		string packet = SecureString.ToString(IntentUtil.PackSendData((byte[])SEND.Clone()));
		Assert.Equal(SEND, IntentUtil.UnpackReceivedData(packet));
	}

	[Fact]
	public void IntentUtil_DamagedPacketFailsCrc() {
		byte[] raw = Base64.Decode(SecureString.ToString(IntentUtil.PackSendData((byte[])SEND.Clone())));
		// Flips the lowest bit of the last decoded byte.
		raw[raw.Length - 1] ^= 1;
		// The bare Exception is the CRC check's; a broken stream would throw another type.
		Assert.Throws<Exception>(() => IntentUtil.UnpackReceivedData(Base64.Encode(raw)));
	}
}
