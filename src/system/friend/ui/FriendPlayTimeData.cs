/*
 * Carries a friend's id, a minute count and a state, each held in a SecureString or SecureInt
 * wrapper, and copies them to and from a stream.
 */
namespace system.friend.ui
{
	using kairo.unity.util;
	using java.io;
	
	public class FriendPlayTimeData
	{
		public FriendPlayTimeData()
		{
		}
		
		public FriendPlayTimeData(string friendId, int minute, int state)
		{
			this.friendId_ = SecureString.ValueOf(friendId);
			this.minute_ = new SecureInt(minute);
			this.state_ = new SecureInt(state);
		}
		
		public void  Serialize(OutputStream os)
		{
			StreamUtil.WriteString(os, SecureString.ToString(friendId_));
			StreamUtil.WriteInt(os, minute_.Get());
			StreamUtil.WriteInt(os, state_.Get());
		}
		
		/// <summary>
		/// Reads the string, then minute, then state, in the same order Serialize writes them;
		/// changing the order in only one method breaks round trips.
		/// </summary>
		public void  Deserialize(InputStream stream)
		{
			friendId_ = SecureString.ValueOf(StreamUtil.ReadString(stream));
			minute_ = new SecureInt(StreamUtil.ReadInt(stream));
			state_ = new SecureInt(StreamUtil.ReadInt(stream));
		}
		
		public SecureString friendId_;
		public SecureInt minute_ = new SecureInt();
		public SecureInt state_ = new SecureInt();
	}
}
