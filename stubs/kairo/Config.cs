// Stand-in for the maker's framework (kairo.common.cfg.Config): the build switches.
// DEBUG is readonly and false in every start: it guards purchase checks, so nothing may set it.

namespace kairo.common.cfg {

	public static class Config {
		/// <summary>Debug build switch. Always false; readonly on purpose.</summary>
		public static readonly bool DEBUG = false;
		/// <summary>Shows debug overlays; toggled at run time.</summary>
		public static bool SHOW_DEBUG = false;
		/// <summary>Lets the callers write diagnostics through Log.</summary>
		public static bool PRINT = false;
		/// <summary>The maker's web site; none in this build.</summary>
		public static readonly string URL_SITE = "";
		/// <summary>User registration is not offered.</summary>
		public static readonly bool REGIST_ENABLE = false;
	}
}
