using System;
using kairo.unity.util;

namespace system{
	public static class KairoText{
		/// <summary>
		/// Fills the &lt;0&gt;, &lt;1&gt;… slots of text from the tab-joined args.
		/// </summary>
		public static string LT(string text, string args){
			return StringUtil.Replace(text, args);
		}
	}
}
