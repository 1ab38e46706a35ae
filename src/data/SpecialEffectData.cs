/*
 * Holds one special effect definition, parsed from a tab-separated record, together with its
 * per-game discovery state. The string constructor caches the shared AppData instance the first
 * time, then Load fills the fields in a fixed column order. NewGame resets the state and marks
 * effects flagged for initial find as found, which through ChangeState also sets new_. Serialize
 * and Deserialize persist state_ and then new_, in that order.
 */
using System;
using kairo.unity.util;
using main;
using java.lang;
using java.io;
using JInteger = java.lang.JInteger;

namespace data
{
	//*******************************************************************
	//特殊効果データ
	//*******************************************************************
	public class SpecialEffectData : BaseData
	{
		/// <summary>
		/// Bit flags stored in flag_, which Load reads from the last column; NewGame tests
		/// FLAG_INIT_FIND through Check.
		/// </summary>
		public const int FLAG_INIT_FIND	= 0x00000001; //初期取得
		public const int FLAG_NUMBER	= 0x00000002; //個数付き
		public const int FLAG_BAD		= 0x00000004; //敵用
		public const int FLAG_SHOW		= 0x00000008; //説明画面に乗せる
		
		public const int STATE_UNFINDED	= 0; //未発見
		public const int STATE_FINDED	= 1; //発見
		
		//アプデ
		public static AppData	apdat_;
		
		public String name_;
		public int icon_;
		
		//条件
		public int					potentTiming_;		//スキル発動タイミング
		/// <summary>
		/// The first index is 0 or 1, each entry holding the three-level array parsed from its own
		/// column.
		/// </summary>
		public int[][][][]			potentTerms_;		//発動条件
		
		//効果
		public int[][][][]			potence_;			//各レベルの発動量
		public int					enchantSkill_;		//付与呪文
		public int					airplaneSpeck_;		//チェック飛行時間
		public int					partsSpeck_;		//チェックパーツ数
		public String				explain_;			//効果説明文
		
		//ステータス
		public int	state_;					//発見
		public bool	new_;					//１ゲーム目で新種が出るかどうか
		public bool	read_;					//既読
		
		//************************************************
		//コンストラクタ
		//************************************************
		public SpecialEffectData()
		{
		}
		
		//************************************************
		//コンストラクタ
		//************************************************
		public SpecialEffectData( String src )
		{
			if( apdat_ == null )
				apdat_ = AppData.GetInstance();
			
			Load( src );
		}
		
		//************************************************
		//ロード
		//************************************************
		public void Load( String src )
		{
			int p = 0;
			// p walks the columns in order: id, name, icon, timing, two term columns, potence,
			// enchant, airplane, parts, explain, flag, so a record needs at least 12 fields.
			String[] s = StringUtil.Split( src, "\t" );
			
			id_		= JInteger.ParseInt( s[p++] );
			name_	= s[p++];
			icon_	= JInteger.ParseInt( s[p++] );
			
			potentTiming_	= JInteger.ParseInt( s[p++] );
			potentTerms_	= new int[2][][][];
			
			potentTerms_[0]	= Util.GetInt3Array( s[p++] );
			potentTerms_[1]	= Util.GetInt3Array( s[p++] );
			
			potence_		= Util.GetInt4Array( s[p++] );
			enchantSkill_	= JInteger.ParseInt( s[p++] );
			
			airplaneSpeck_	= JInteger.ParseInt( s[p++] );
			partsSpeck_		= JInteger.ParseInt( s[p++] );
			
			explain_		= s[p++];
			
			flag_			= JInteger.ParseInt( s[p++] );
		}
		
		public void ChangeState( int state )
		{
			// new_ is set only on the unfound-to-found transition; finding an already found effect
			// or resetting leaves it unchanged.
			if( state_ == STATE_UNFINDED && state == STATE_FINDED )
				new_ = true;
			
			state_ = state;
		}
		
		//************************************************
		//ニューゲーム
		//************************************************
		public override void NewGame()
		{
			state_	= STATE_UNFINDED;
			new_	= false;
			read_	= false;
			
			ChangeState( STATE_UNFINDED );
			
			// Example: with flag_ 0x9 the FLAG_INIT_FIND bit is set, so the effect starts found
			// with new_ true.
			if( Check( FLAG_INIT_FIND ) )
			{
				ChangeState( STATE_FINDED );
			}
		}
		
		//************************************************
		//入力
		//************************************************
		public override void Deserialize( InputStream stream )
		{
			state_			= StreamUtil.ReadByte( stream );
			new_			= StreamUtil.ReadBoolean( stream );
		}
		
		//************************************************
		//出力
		//************************************************
		public override void Serialize( OutputStream os )
		{
			// state_ is narrowed to one signed byte, matching the single byte Deserialize reads
			// back before the boolean.
			StreamUtil.WriteByte( os, (sbyte)state_ );
			StreamUtil.WriteBoolean( os, new_ );
		}
	}
}
