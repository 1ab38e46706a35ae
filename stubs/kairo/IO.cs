// Stand-in for the maker's framework storage (kairo.unity.io): the read-only resource files
// (Storage), zip archives (JarInflater, over System.IO.Compression.ZipArchive) and the record
// stores (RecordStore, kept as files). A missing file throws java.io.IOException with its path in
// the message.
//
// Resource root (Storage.GetResRoot): env var GAME_RES, else <program folder>/res.
//   record/1/<n>  record n of the read-only resource store 1 (0 = the main data jar)
//   storage/<name> files for Storage.Read
//   jar/<name>    the archive for new JarInflater(name)
//   <name>        other files, e.g. the sound file ResourceManager.Load(string) reads
//
// Save folder (RecordStore.GetSaveDir): env var GAME_SAVE_DIR, else <user home>/.airplane-field.
// Store s (s != 1) is the folder <save>/<s>; record r of it is the file <save>/<s>/<r>.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace kairo.unity.io {

	/// <summary>Reads the read-only resource files under the resource root.</summary>
	public static class Storage {
		private const string RES_ENV = "GAME_RES";

		/// <summary>GAME_RES if set (and not empty), else the folder "res" next to the program.</summary>
		private static string GetResRoot() {
			string env = Environment.GetEnvironmentVariable(RES_ENV);
			if (!string.IsNullOrEmpty(env)) {
				return env;
			}
			return Path.Combine(AppContext.BaseDirectory, "res");
		}

		/// <summary>The file storage/&lt;name&gt;. kind (3, the app's asset area) and flag (false)
		/// are what the game passes; they select nothing here.</summary>
		public static byte[] Read(int kind, bool flag, string name) {
			return ReadRes("storage/" + name);
		}

		/// <summary>The bytes of a file under the root.</summary>
		internal static byte[] ReadRes(string relative) {
			string path = ResPath(relative);
			if (!File.Exists(path)) {
				throw new java.io.IOException("missing resource " + path);
			}
			return File.ReadAllBytes(path);
		}

		internal static string ResPath(string relative) {
			return Path.Combine(GetResRoot(), relative.Replace('/', Path.DirectorySeparatorChar));
		}
	}

	/// <summary>A zip archive read whole into memory when opened. Entry names are '/'-separated
	/// paths inside the archive.</summary>
	public class JarInflater {
		private readonly string source_;
		private Dictionary<string, byte[]> entries_;

		/// <summary>Opens the zip held in data.</summary>
		public JarInflater(byte[] data) {
			source_ = "jar of " + data.Length + " bytes";
			entries_ = ReadZip(data);
		}

		/// <summary>Opens the zip jar/&lt;jarName&gt; under the resource root.</summary>
		public JarInflater(string jarName) {
			string relative = "jar/" + jarName;
			source_ = Storage.ResPath(relative);
			entries_ = ReadZip(Storage.ReadRes(relative));
		}

		public bool Exist(string name) {
			return entries_.ContainsKey(name);
		}

		/// <summary>A copy of the entry's bytes; IOException when there is no such entry.</summary>
		public byte[] GetData(string name) {
			byte[] data;
			if (!entries_.TryGetValue(name, out data)) {
				throw new java.io.IOException("no entry " + name + " in " + source_);
			}
			return (byte[])data.Clone();
		}

		public java.io.InputStream GetInputStream(string name) {
			return new java.io.ByteArrayInputStream(GetData(name));
		}

		/// <summary>Releases the entries.</summary>
		public void Close() {
			entries_ = null;
		}

		private static Dictionary<string, byte[]> ReadZip(byte[] data) {
			Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.Ordinal);
			using (ZipArchive zip = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read)) {
				foreach (ZipArchiveEntry e in zip.Entries) {
					using (Stream s = e.Open()) {
						MemoryStream buf = new MemoryStream();
						s.CopyTo(buf);
						entries[e.FullName] = buf.ToArray();
					}
				}
			}
			return entries;
		}
	}

	/// <summary>Told when the app resumes (RecordStore.SetListener).</summary>
	public interface IRecordStoreListener {
		void OnResume();
	}

	/// <summary>Record stores. Store 0 is the save, kept as files in the save folder; store 1 is the
	/// read-only resource store under the resource root. Records added by AddRecord are numbered
	/// from 1, like Java's RMS.</summary>
	public class RecordStore {
		private const string SAVE_ENV = "GAME_SAVE_DIR";

		/// <summary>Bytes a save store can hold (AddRecord refuses to go past it).</summary>
		private const int CAPACITY = 256 * 1024;

		private const int RESOURCE_STORE = 1;

		private const int RECORD_INFO_SIZE = 16;

		private static readonly object lock_ = new object();

		private readonly string dir_;

		private RecordStore(string dir) {
			dir_ = dir;
		}

		/// <summary>GAME_SAVE_DIR if set (and not empty), else &lt;user home&gt;/.airplane-field.</summary>
		private static string GetSaveDir() {
			string env = Environment.GetEnvironmentVariable(SAVE_ENV);
			if (!string.IsNullOrEmpty(env)) {
				return env;
			}
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".airplane-field");
		}

		/// <summary>(Re)creates store 0 empty.</summary>
		public static void CreateRecordStore() {
			string dir = StoreDir(0);
			lock (lock_) {
				if (Directory.Exists(dir)) {
					Directory.Delete(dir, true);
				}
				Directory.CreateDirectory(dir);
			}
		}

		/// <summary>Opens a save store; IOException if it was never created.</summary>
		public static RecordStore OpenRecordStore(int store) {
			string dir = StoreDir(store);
			if (!Directory.Exists(dir)) {
				throw new java.io.IOException("no record store " + dir);
			}
			return new RecordStore(dir);
		}

		/// <summary>Appends a record of size zero bytes, numbered one past the highest record.</summary>
		public void AddRecord(int size) {
			lock (lock_) {
				if (size > GetSizeAvailable()) {
					throw new java.io.IOException("record store full: " + dir_ + " (" + size + " bytes asked)");
				}
				int next = 1;
				foreach (KeyValuePair<int, long> r in Records(dir_)) {
					next = Math.Max(next, r.Key + 1);
				}
				WriteFile(Path.Combine(dir_, next.ToString()), new byte[size]);
			}
		}

		/// <summary>CAPACITY less the bytes of the records now in the store (never below 0).</summary>
		public int GetSizeAvailable() {
			lock (lock_) {
				long used = 0;
				foreach (KeyValuePair<int, long> r in Records(dir_)) {
					used += r.Value;
				}
				return (int)Math.Max(0, CAPACITY - used);
			}
		}

		/// <summary>Bytes the store spends on each record's bookkeeping.</summary>
		public static int GetRecordInfoSize() {
			return RECORD_INFO_SIZE;
		}

		/// <summary>Nothing is held open, so there is nothing to release.</summary>
		public void CloseRecordStore() {
		}

		/// <summary>Replaces (or creates) record rec of a save store with data. The store must
		/// exist. CAPACITY limits only AddRecord.</summary>
		public static void WriteRecord(int store, int rec, byte[] data) {
			string dir = StoreDir(store);
			lock (lock_) {
				if (!Directory.Exists(dir)) {
					throw new java.io.IOException("no record store " + dir);
				}
				WriteFile(Path.Combine(dir, rec.ToString()), data);
			}
		}

		/// <summary>Record rec of a store: store 1 from &lt;res root&gt;/record/1/&lt;rec&gt;, other
		/// stores from the save folder. IOException when missing.</summary>
		public static byte[] ReadRecord(int store, int rec) {
			if (store == RESOURCE_STORE) {
				return Storage.ReadRes("record/1/" + rec);
			}
			string path = Path.Combine(StoreDir(store), rec.ToString());
			lock (lock_) {
				if (File.Exists(path)) {
					return File.ReadAllBytes(path);
				}
			}
			throw new java.io.IOException("no record " + path);
		}

		/// <summary>l would be told when the app resumes; the stand-in never pauses, so it is not
		/// kept.</summary>
		public static void SetListener(IRecordStoreListener l) {
		}

		private static string StoreDir(int store) {
			return Path.Combine(GetSaveDir(), store.ToString());
		}

		/// <summary>Record id and size of each record file (names that are numbers) in dir.</summary>
		private static List<KeyValuePair<int, long>> Records(string dir) {
			List<KeyValuePair<int, long>> list = new List<KeyValuePair<int, long>>();
			foreach (string f in Directory.GetFiles(dir)) {
				int id;
				if (int.TryParse(Path.GetFileName(f), System.Globalization.NumberStyles.None, null, out id)) {
					list.Add(new KeyValuePair<int, long>(id, new FileInfo(f).Length));
				}
			}
			return list;
		}

		private static void WriteFile(string path, byte[] data) {
			File.WriteAllBytes(path, data);
		}
	}
}
