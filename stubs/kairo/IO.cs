// Stand-in for the maker's framework storage (kairo.unity.io): the read-only resource files
// (Storage), zip archives (JarInflater, over System.IO.Compression.ZipArchive) and the record
// stores (RecordStore, kept as files). A missing or broken file throws java.io.IOException with
// the path in its message.
//
// Resource root (Storage.GetResRoot): env var GAME_RES, else <program folder>/res.
//   record/1/<n>  record n of the read-only resource store 1 (0 = the main data jar)
//   storage/<name> files for Storage.Read
//   jar/<name>    the archive for new JarInflater(name)
//   <name>        other files, e.g. the sound file ResourceManager.Load(string) reads
// Wherever a zip is read from the root, a folder of that name stands for a zip of its files
// (names relative to the folder, '/'-separated), so archives can ship as plain text folders.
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
		public const string RES_ENV = "GAME_RES";

		/// <summary>GAME_RES if set (and not empty), else the folder "res" next to the program.</summary>
		public static string GetResRoot() {
			string env = Environment.GetEnvironmentVariable(RES_ENV);
			if (!string.IsNullOrEmpty(env)) {
				return env;
			}
			return Path.Combine(AppContext.BaseDirectory, "res");
		}

		/// <summary>The file storage/&lt;name&gt;. kind (3, the app's asset area) and flag (false)
		/// are what the game passes; they select nothing here.</summary>
		public static byte[] Read(int kind, bool flag, string name) {
			return ReadRes("storage/" + CheckName(name));
		}

		/// <summary>The bytes of a file under the root; a folder gives a zip of its files.</summary>
		internal static byte[] ReadRes(string relative) {
			string path = ResPath(relative);
			try {
				if (File.Exists(path)) {
					return File.ReadAllBytes(path);
				}
				if (Directory.Exists(path)) {
					return JarInflater.ZipFolder(path);
				}
			}
			catch (java.io.IOException) {
				throw;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				throw new java.io.IOException("cannot read " + path + ": " + e.Message);
			}
			throw new java.io.IOException("missing resource " + path);
		}

		internal static string ResPath(string relative) {
			return Path.Combine(GetResRoot(), relative.Replace('/', Path.DirectorySeparatorChar));
		}

		/// <summary>A relative name that stays under its folder.</summary>
		internal static string CheckName(string name) {
			if (string.IsNullOrEmpty(name) || Path.IsPathRooted(name)) {
				throw new java.io.IOException("bad resource name: " + name);
			}
			foreach (string part in name.Replace('\\', '/').Split('/')) {
				if (part == "..") {
					throw new java.io.IOException("bad resource name: " + name);
				}
			}
			return name;
		}
	}

	/// <summary>A zip archive read whole into memory when opened. Entry names are '/'-separated
	/// paths inside the archive.</summary>
	public class JarInflater {
		private readonly string source_;
		private Dictionary<string, byte[]> entries_;

		/// <summary>Opens the zip held in data.</summary>
		public JarInflater(byte[] data) {
			if (data == null) {
				throw new java.io.IOException("no jar data");
			}
			source_ = "jar of " + data.Length + " bytes";
			entries_ = ReadZip(data, source_);
		}

		/// <summary>Opens jar/&lt;jarName&gt; under the resource root (a zip, or a folder).</summary>
		public JarInflater(string jarName) {
			string relative = "jar/" + Storage.CheckName(jarName);
			source_ = Storage.ResPath(relative);
			entries_ = ReadZip(Storage.ReadRes(relative), source_);
		}

		public bool Exist(string name) {
			return Entries().ContainsKey(Normalize(name));
		}

		/// <summary>A copy of the entry's bytes; IOException when there is no such entry.</summary>
		public byte[] GetData(string name) {
			byte[] data;
			if (name == null || !Entries().TryGetValue(Normalize(name), out data)) {
				throw new java.io.IOException("no entry " + name + " in " + source_);
			}
			return (byte[])data.Clone();
		}

		public java.io.InputStream GetInputStream(string name) {
			return new java.io.ByteArrayInputStream(GetData(name));
		}

		/// <summary>Releases the entries; later reads throw IOException.</summary>
		public void Close() {
			entries_ = null;
		}

		private Dictionary<string, byte[]> Entries() {
			Dictionary<string, byte[]> e = entries_;
			if (e == null) {
				throw new java.io.IOException("closed: " + source_);
			}
			return e;
		}

		private static string Normalize(string name) {
			string n = name.Replace('\\', '/');
			while (n.StartsWith("./", StringComparison.Ordinal)) {
				n = n.Substring(2);
			}
			return n.TrimStart('/');
		}

		private static Dictionary<string, byte[]> ReadZip(byte[] data, string source) {
			Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.Ordinal);
			try {
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data, false), ZipArchiveMode.Read)) {
					foreach (ZipArchiveEntry e in zip.Entries) {
						string name = Normalize(e.FullName);
						if (name.Length == 0 || name.EndsWith("/", StringComparison.Ordinal)) {
							continue;
						}
						using (Stream s = e.Open()) {
							MemoryStream buf = new MemoryStream();
							s.CopyTo(buf);
							entries[name] = buf.ToArray();
						}
					}
				}
			}
			catch (Exception e) when (e is InvalidDataException || e is IOException || e is NotSupportedException) {
				throw new java.io.IOException("broken jar " + source + ": " + e.Message);
			}
			return entries;
		}

		/// <summary>A zip of the files under dir (all levels), in name order.</summary>
		internal static byte[] ZipFolder(string dir) {
			string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			MemoryStream ms = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true)) {
				foreach (string f in files) {
					string name = Path.GetRelativePath(dir, f).Replace('\\', '/');
					ZipArchiveEntry entry = zip.CreateEntry(name, CompressionLevel.Fastest);
					byte[] data = File.ReadAllBytes(f);
					using (Stream s = entry.Open()) {
						s.Write(data, 0, data.Length);
					}
				}
			}
			return ms.ToArray();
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
		public const string SAVE_ENV = "GAME_SAVE_DIR";

		/// <summary>Bytes a save store can hold (AddRecord refuses to go past it).</summary>
		public const int CAPACITY = 256 * 1024;

		public const int RESOURCE_STORE = 1;

		private const int RECORD_INFO_SIZE = 16;

		private static readonly object lock_ = new object();
		private static IRecordStoreListener listener_;

		private readonly int store_;
		private readonly string dir_;
		private bool closed_;

		private RecordStore(int store, string dir) {
			store_ = store;
			dir_ = dir;
		}

		/// <summary>GAME_SAVE_DIR if set (and not empty), else &lt;user home&gt;/.airplane-field.</summary>
		public static string GetSaveDir() {
			string env = Environment.GetEnvironmentVariable(SAVE_ENV);
			if (!string.IsNullOrEmpty(env)) {
				return env;
			}
			string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
			if (string.IsNullOrEmpty(home)) {
				home = Environment.GetEnvironmentVariable("HOME") ?? ".";
			}
			return Path.Combine(home, ".airplane-field");
		}

		/// <summary>(Re)creates store 0 empty.</summary>
		public static void CreateRecordStore() {
			string dir = StoreDir(0);
			lock (lock_) {
				try {
					if (Directory.Exists(dir)) {
						Directory.Delete(dir, true);
					}
					Directory.CreateDirectory(dir);
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
					throw new java.io.IOException("cannot create " + dir + ": " + e.Message);
				}
			}
		}

		public static bool Exists(int store) {
			if (store == RESOURCE_STORE) {
				return Directory.Exists(Storage.ResPath("record/1"));
			}
			return Directory.Exists(StoreDir(store));
		}

		/// <summary>Opens a save store; IOException if it was never created. Store 1 cannot be
		/// opened (read it with ReadRecord).</summary>
		public static RecordStore OpenRecordStore(int store) {
			if (store == RESOURCE_STORE) {
				throw new java.io.IOException("record store 1 is the read-only resource store");
			}
			string dir = StoreDir(store);
			if (!Directory.Exists(dir)) {
				throw new java.io.IOException("no record store " + dir);
			}
			return new RecordStore(store, dir);
		}

		/// <summary>Appends a record of size zero bytes, numbered one past the highest record.</summary>
		public void AddRecord(int size) {
			if (size < 0) {
				throw new java.io.IOException("negative record size " + size);
			}
			lock (lock_) {
				CheckOpen();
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
				CheckOpen();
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

		/// <summary>Later AddRecord and GetSizeAvailable calls on this object throw IOException.</summary>
		public void CloseRecordStore() {
			closed_ = true;
		}

		/// <summary>Replaces (or creates) record rec of a save store with data. The store must
		/// exist; store 1 is read-only. CAPACITY limits only AddRecord.</summary>
		public static void WriteRecord(int store, int rec, byte[] data) {
			if (store == RESOURCE_STORE) {
				throw new java.io.IOException("record store 1 is read-only");
			}
			if (data == null) {
				throw new java.io.IOException("no data for record " + rec);
			}
			if (rec < 0) {
				throw new java.io.IOException("bad record id " + rec);
			}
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
			if (rec < 0) {
				throw new java.io.IOException("bad record id " + rec);
			}
			if (store == RESOURCE_STORE) {
				return Storage.ReadRes("record/1/" + rec);
			}
			string path = Path.Combine(StoreDir(store), rec.ToString());
			lock (lock_) {
				try {
					if (File.Exists(path)) {
						return File.ReadAllBytes(path);
					}
				}
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
					throw new java.io.IOException("cannot read " + path + ": " + e.Message);
				}
			}
			throw new java.io.IOException("no record " + path);
		}

		public static void SetListener(IRecordStoreListener l) {
			lock (lock_) {
				listener_ = l;
			}
		}

		private void CheckOpen() {
			if (closed_) {
				throw new java.io.IOException("record store " + store_ + " is closed");
			}
		}

		private static string StoreDir(int store) {
			if (store < 0) {
				throw new java.io.IOException("bad record store " + store);
			}
			return Path.Combine(GetSaveDir(), store.ToString());
		}

		/// <summary>Record id and size of each record file (names that are numbers) in dir.</summary>
		private static List<KeyValuePair<int, long>> Records(string dir) {
			List<KeyValuePair<int, long>> list = new List<KeyValuePair<int, long>>();
			try {
				foreach (string f in Directory.GetFiles(dir)) {
					int id;
					if (int.TryParse(Path.GetFileName(f), System.Globalization.NumberStyles.None, null, out id)) {
						list.Add(new KeyValuePair<int, long>(id, new FileInfo(f).Length));
					}
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				throw new java.io.IOException("cannot list " + dir + ": " + e.Message);
			}
			return list;
		}

		/// <summary>Writes through a temporary file, so a crash never leaves half a record.</summary>
		private static void WriteFile(string path, byte[] data) {
			string tmp = path + ".tmp";
			try {
				File.WriteAllBytes(tmp, data);
				File.Move(tmp, path, true);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				throw new java.io.IOException("cannot write " + path + ": " + e.Message);
			}
		}
	}
}
