using System;

namespace panel{
	/// <summary>
	/// The main menu panel; the boot creates one ahead so its class is loaded.
	/// </summary>
	public class MainPanel{
	}
}
