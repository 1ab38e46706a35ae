using System;
using kairo.unity.ui;

namespace form{
	/// <summary>
	/// The ranking form; the boot creates it ahead so its class is loaded.
	/// </summary>
	public class RankForm:MyFormBase{
		public RankForm():base(0){}
	}
	/// <summary>
	/// The friend form; its resources ship with the common resources, so there is nothing more
	/// to load.
	/// </summary>
	public static class FriendForm{
		public static void LoadResource(){
		}
	}
	/// <summary>
	/// An event that runs after a delay; the boot creates one ahead so its class is loaded.
	/// </summary>
	public class DelayEvent{
	}
}
