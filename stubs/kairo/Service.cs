// Stand-in for the maker's framework: the game's server connection (kairo.unity.ui.KairoService)
// and its HTTP error report (Http). It opens no socket and never contacts the host or address it
// is given: it records the settings, counts what AccessCounter sends, keeps registered scores and
// answers the score request from them. Http error codes: 0 = none; 1 = Start before Init.
using System;
using System.Collections.Generic;
using System.Text;

namespace kairo.unity.ui {

	public class KairoService {
		public const int ERR_NOT_INITIALIZED = 1;

		private static readonly KairoService instance_ = new KairoService();

		private readonly object lock_ = new object();
		private bool inited_;
		private bool started_;
		private int appVer_;
		private string host_;
		private string ip_;
		private byte[] blob_;
		private byte mode_;
		private bool flag_;
		private readonly Dictionary<string, byte[]> logLevels_ = new Dictionary<string, byte[]>();
		private readonly Dictionary<string, int> counters_ = new Dictionary<string, int>();
		private readonly Dictionary<int, long> scores_ = new Dictionary<int, long>();

		private KairoService() {
		}

		public static KairoService GetInstance() {
			return instance_;
		}

		/// <summary>Records the connection settings (blob is copied). Connects to nothing.</summary>
		public void Init(int appVer, string host, string ip, byte[] blob, byte mode, bool flag) {
			lock (lock_) {
				appVer_ = appVer;
				host_ = host;
				ip_ = ip;
				blob_ = blob == null ? null : (byte[])blob.Clone();
				mode_ = mode;
				flag_ = flag;
				inited_ = true;
			}
		}

		/// <summary>Records the three log levels for api.</summary>
		public void SetLogLevel(string api, byte a, byte b, byte c) {
			lock (lock_) {
				logLevels_[api] = new byte[] { a, b, c };
			}
		}

		/// <summary>Marks the service started (again is a no-op) and clears Http's error. Without Init it sets Http's error
		/// (ERR_NOT_INITIALIZED) and throws InvalidOperationException.</summary>
		public void Start() {
			lock (lock_) {
				if (!inited_) {
					Http.SetError(ERR_NOT_INITIALIZED, "The service was started before it was initialised.");
					throw new InvalidOperationException("KairoService.Start called before Init");
				}
				if (started_) {
					return;
				}
				started_ = true;
				Http.SetError(0, "");
			}
		}

		/// <summary>Adds up to the counter name (kind is not used to key it).</summary>
		public void AccessCounter(int kind, string name, int up) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			lock (lock_) {
				int v;
				counters_.TryGetValue(name, out v);
				counters_[name] = v + up;
			}
		}

		/// <summary>The counter's total; 0 if nothing was counted.</summary>
		public int GetCounter(string name) {
			lock (lock_) {
				int v;
				return name != null && counters_.TryGetValue(name, out v) ? v : 0;
			}
		}

		/// <summary>Keeps score as pid's score (replacing an earlier one).</summary>
		public void RegistScore(int pid, long score) {
			lock (lock_) {
				scores_[pid] = score;
			}
		}

		/// <summary>UTF-8 "OK\n" then, for each pid of the comma list pids, its held score or an
		/// empty field, comma-separated ("0,1" with only pid 1 = 10 gives "OK\n,10").</summary>
		public byte[] GetScore(string pids) {
			StringBuilder sb = new StringBuilder("OK\n");
			string[] ids = (pids ?? "").Split(',');
			lock (lock_) {
				for (int i = 0; i < ids.Length; i++) {
					if (i > 0) {
						sb.Append(',');
					}
					int pid;
					long score;
					if (int.TryParse(ids[i].Trim(), out pid) && scores_.TryGetValue(pid, out score)) {
						sb.Append(score);
					}
				}
			}
			return Encoding.UTF8.GetBytes(sb.ToString());
		}
	}

	/// <summary>The service's last error: code 0 and "" when there is none.</summary>
	public static class Http {
		private static readonly object lock_ = new object();
		private static int code_;
		private static string text_ = "";

		public static int GetErrorCode() {
			lock (lock_) {
				return code_;
			}
		}

		public static string GetErrorText() {
			lock (lock_) {
				return text_;
			}
		}

		internal static void SetError(int code, string text) {
			lock (lock_) {
				code_ = code;
				text_ = text ?? "";
			}
		}
	}
}
