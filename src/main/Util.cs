using System;
using java.util;
using java.lang;

namespace main{
	/// <summary>
	/// Shared helpers. Table cells hold int arrays in one text syntax: ',' between the numbers of
	/// a row, '/' between rows, ';' between the blocks of a 3-level array and ':' between those of
	/// a 4-level one, e.g. "1,2/3,4" is {{1,2},{3,4}}. "NULL" stands for -1 and an empty cell is
	/// an empty array. Script cells (EventData.ReadScript) use the 2-level form, one row per step.
	/// </summary>
	public static class Util{
		static readonly System.Random random_ = new System.Random();

		public static int[] ArrayCopy(int[] src){
			return (int[])src.Clone();
		}
		public static long[] ArrayCopy(long[] src){
			return (long[])src.Clone();
		}
		public static int[] GetIntArray(string src){
			if(src == null || src.Trim().Length == 0){
				return new int[0];
			}
			string[] s = src.Split(',');
			int[] ret = new int[s.Length];
			for(int i = 0;i < s.Length;i ++){
				string v = s[i].Trim();
				ret[i] = v == "NULL" ? -1 : JInteger.ParseInt(v);
			}
			return ret;
		}
		public static int[][] GetInt2Array(string src){
			string[] s = SplitCell(src, '/');
			int[][] ret = new int[s.Length][];
			for(int i = 0;i < s.Length;i ++){
				ret[i] = GetIntArray(s[i]);
			}
			return ret;
		}
		public static int[][][] GetInt3Array(string src){
			string[] s = SplitCell(src, ';');
			int[][][] ret = new int[s.Length][][];
			for(int i = 0;i < s.Length;i ++){
				ret[i] = GetInt2Array(s[i]);
			}
			return ret;
		}
		public static int[][][][] GetInt4Array(string src){
			string[] s = SplitCell(src, ':');
			int[][][][] ret = new int[s.Length][][][];
			for(int i = 0;i < s.Length;i ++){
				ret[i] = GetInt3Array(s[i]);
			}
			return ret;
		}
		static string[] SplitCell(string src, char sep){
			if(src == null || src.Trim().Length == 0){
				return new string[0];
			}
			return src.Split(sep);
		}
		/// <summary>
		/// There and back: from to to over the first half of frames, back over the second (a band).
		/// </summary>
		public static int Easing2(int from, int to, int frames, int t, int type){
			int half = frames / 2;
			if(t < half){
				return kairo.unity.graph.Graph.Easing(from, to, half, t, type);
			}
			return kairo.unity.graph.Graph.Easing(to, from, frames - half, t - half, -type);
		}
		public static int Random(int n){
			lock(random_){
				return random_.Next(n);
			}
		}
		/// <summary>
		/// Index of v in a[from..to), or -1; a negative to searches to the end.
		/// </summary>
		public static int Search(int[] a, int v, int from, int to){
			if(to < 0 || to > a.Length){
				to = a.Length;
			}
			for(int i = from;i < to;i ++){
				if(a[i] == v){
					return i;
				}
			}
			return -1;
		}
		public static void ArrayInit(int[] a, int v){
			for(int i = 0;i < a.Length;i ++){
				a[i] = v;
			}
		}
		public static void ArrayInit(int[][] a, int v){
			for(int i = 0;i < a.Length;i ++){
				ArrayInit(a[i], v);
			}
		}
		public static void ArrayChange(int[][] a, int i, int j){
			int[] t = a[i];
			a[i] = a[j];
			a[j] = t;
		}
		public static int[] IntegerVectorToIntAry(Vector v){
			int[] ret = new int[v.Size()];
			for(int i = 0;i < ret.Length;i ++){
				ret[i] = ((JInteger)v.ElementAt(i)).IntValue();
			}
			return ret;
		}
		/// <summary>
		/// An .inf list has one "number name" line per file; the result holds each name at its
		/// number, with null where no file has that number.
		/// </summary>
		public static string[] AdjustIndexedFileList(string[] list){
			int max = -1;
			foreach(string line in list){
				int n = InfNumber(line);
				if(n > max){
					max = n;
				}
			}
			string[] ret = new string[max + 1];
			foreach(string line in list){
				int n = InfNumber(line);
				if(n >= 0){
					ret[n] = line.Trim().Substring(line.Trim().IndexOf(' ') + 1).Trim();
				}
			}
			return ret;
		}
		static int InfNumber(string line){
			string t = line.Trim();
			int sp = t.IndexOf(' ');
			int n;
			if(sp <= 0 || !int.TryParse(t.Substring(0, sp), out n)){
				return -1;
			}
			return n;
		}
		public static string GetFileName(string path){
			int p = path.LastIndexOf('/');
			return p < 0 ? path : path.Substring(p + 1);
		}
		public static string GetFileNameWithoutExtension(string path){
			string name = GetFileName(path);
			int p = name.LastIndexOf('.');
			return p < 0 ? name : name.Substring(0, p);
		}
		public static void Gc(){
			GC.Collect();
		}
	}
}
