// Stand-in for the maker's framework: the game's server connection (kairo.unity.ui.KairoService)
// and its HTTP error report (Http). It opens no socket and never contacts the host or address it
// is given: it counts what AccessCounter sends, keeps the scores a test registers and answers the
// score request from them. Its requests never fail, so Http reports no error.
using System.Collections.Generic;
using System.Text;

namespace kairo.unity.ui {

	public class KairoService {
		private static readonly KairoService instance_ = new KairoService();

		private readonly object lock_ = new object();
		private readonly Dictionary<string, int> counters_ = new Dictionary<string, int>();
		private readonly Dictionary<int, long> scores_ = new Dictionary<int, long>();

		private KairoService() {
		}

		public static KairoService GetInstance() {
			return instance_;
		}

		/// <summary>The connection settings: the stand-in connects to nothing, so they are not
		/// kept.</summary>
		public void Init(int appVer, string host, string ip, byte[] blob, byte mode, bool flag) {
		}

		/// <summary>The three log levels for api: nothing is logged, so they are not kept.</summary>
		public void SetLogLevel(string api, byte a, byte b, byte c) {
		}

		/// <summary>Starts the service: there is nothing to connect to.</summary>
		public void Start() {
		}

		/// <summary>Adds up to the counter name (kind is not used to key it).</summary>
		public void AccessCounter(int kind, string name, int up) {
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

		/// <summary>Keeps score as pid's score (replacing an earlier one). Only a test registers
		/// scores: the program sends none.</summary>
		public void RegistScore(int pid, long score) {
			lock (lock_) {
				scores_[pid] = score;
			}
		}

		/// <summary>UTF-8 "OK\n" then, for each pid of the comma list pids, its held score or an
		/// empty field, comma-separated ("0,1" with only pid 1 = 10 gives "OK\n,10").</summary>
		public byte[] GetScore(string pids) {
			StringBuilder sb = new StringBuilder("OK\n");
			string[] ids = pids.Split(',');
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

	/// <summary>The service's last error. The stand-in's requests never fail, so there is none:
	/// code 0 and "".</summary>
	public static class Http {
		public static int GetErrorCode() {
			return 0;
		}

		public static string GetErrorText() {
			return "";
		}
	}
}
