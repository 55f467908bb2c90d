/*
 * Gives each character a fixed integer ID; explicit initializers start separate blocks (1, 50,
 * 100, 200, 250, 300, 900), and members between them count up by one, so CH_MAINCHARA is 902.
 */
using UnityEngine;

namespace CHAR
{
	//敵追加の際はCH_ENEMYの下に追加する。
	public enum ECHARAID
	{
		CH_None			,

		CH_Natsu		=	1	,
		CH_Lucy			,
		CH_Gray			,
		CH_Erza			,
		CH_Wendy		,
		CH_Gildarts		,
		CH_Sting		,
		CH_Rogue		,
		CH_Ichiya		,
		CH_Jubia		,
		CH_Laxus		,
		CH_Gajil		,
		CH_Mirajane		,
		CH_Yukino		,
		CH_Gerald		,	// ジェラール
		CH_Kagura		,
		CH_ENatsu		,
		CH_Sherria		,
		CH_Lyon			,
		CH_Jura			,
		CH_Hibiki		,
		CH_Eve			,
		CH_Millianna	,
		CH_Risley		,
		CH_Meredy		,
		CH_Cobra		,
		CH_Sorano		,
		CH_Levy			,
		CH_Elfman		,
		CH_Lisanna		,
		CH_Cana			,
		CH_Flare		,
		CH_Brandish		,
		CH_Ren			,
		CH_Mest			,	// メスト
		CH_Fried		,	// フリード	
		CH_Bickslow		,	// ビックスロー
		CH_Evergreen	,	// エバーグリーン
		/// <summary>
		/// CH_Evergreen already falls on 38, so the explicit 39 equals the implicit value and only
		/// pins it.
		/// </summary>
		CH_Makarov		= 39,	// マカロフ
		CH_Mystogan		,	// 40


		CH_Auther		= 50,	// 作者

// ペット
		CH_Happy	=	100	,
		CH_Charles		,
		CH_Lector		,
		CH_Frosch		,
		CH_Panther		,

		CH_Labi			=	200	,
		CH_Enemy		,
		CH_Other		,	// NPC系
		CH_Shop			,	// アイテムショップ　NPC

		CH_Touka		= 250,
		CH_Yakuto	=	300	,
		CH_Shiki		,
		CH_Haru			,
		CH_PTSEQ_1		= 900,
		CH_PTSEQ_2		,
		CH_MAINCHARA	,	// 902
	}
}
