using UnityEngine;
using System;
using data;
using game;
using system;
using kairo;
using kairo.unity;
using kairo.unity.ui;

namespace main{
	public class Counter {

		public enum Type{
			Picking,//!< 0:ピッキング(成功数)
			Challenge,//!< 1:チャレンジ(成功数)
			Recovery,//!< 2:リカバリー(成功数)
			Continue,//!< 3:コンティニュー(回数)
			CardReset,//!< 4:カードリロール(回数)
			Skill,//!< 5:スキル所持数
			Lottery,//!< 6:ガチャ回数
			Speed,//!< 7:飛行距離[km]
			Stamina,//!< 8:消費スタミナ
			Item,//!< 9:アイテム使用回数
			Money,//!< 10:課金額[円]
			Building,//!< 11:エリア活動開始回数
			Reuse,//!< 12:パーツ再使用回数
			Point//!< 13:ポイント獲得数
		};
		/// <summary>
		/// Indexed by the Type value, so entries must stay in the same order as the enum.
		/// </summary>
		public static readonly string[] TYPENAMES = new string[]{
			"picking","challenge","recovery","continue","card_reset","skill","lottery","speed","stamina"
			,"item","money","building","reuse","point"
		};

		/// <summary>
		/// Any failure, including missing or wrong data for Lottery, is swallowed so counting never
		/// interrupts the caller.
		/// </summary>
		public static void CountUp(Type type,int up=1,object data=null){
		    try{
			//type切り替え
			string name = TYPENAMES[(int)type];

			// Lottery counts are split by LotData id; other ids get no suffix.
			if( type == Type.Lottery ){
				LotData d =(LotData)data;
				if( d.id_ == LotData.ID_ITEM ){
					name+="_item";
				}
				if( d.id_ == LotData.ID_PARTS ){
					name+="_parts";
				}
				if( d.id_ == LotData.ID_PLANE){
					name+="_plane";
				}
				if( d.id_ == LotData.ID_PLANE_DX ){
					name+="_premium";
				}
			}
			KairoService.GetInstance().AccessCounter(0,name,up);
		    }catch(Exception){}
		}


	};
}
