/*
 * Holds what a description board shows: type, name, texts and effect colour, an optional button
 * with an action, a modal flag, the ability or amulet being described, difficulty counts, symbol
 * and state flags, and a grade out of a maximum.
 */
using ABILITY;
using AMULET;
using COMDATA;
using MAGIC;
using System;
using UnityEngine;

namespace DBOARD
{
    public class DescriptionBoardViewData
    {
        public EBOARD Type;                 // ボードタイプ
        public string Name;                 //　アビリティ名称
        public string Desc;                 //　アビリティ説明
        public string Effect;               // 効果
        public string Effect_sub;           // エフェクト（動的な物）
        public Color EffectColor;           // エフェクト色
        public string Episode;                      //　エピソード
        public bool Button;                 //　ボタンの表示
        /// <summary>
        /// Holds a delegate alongside the Button flag; it can be null.
        /// </summary>
        public Action Action;               // 任意アクション
        public bool Modal;                  // 周囲のタップで閉じる      
        public Ability Ability;             // 所持アビリティ
        public Amulet Amulet;               // 所持アミュレット
        public bool Closed;                 // 使用済み
        /// <summary>
        /// Pairs with DifficultyCurrent.
        /// </summary>
        public int DifficultyTotal;         // 難度
        public int DifficultyCurrent;       // 現在の難度
        public bool LibraryFLG;             //　使用中表示
        public int CountA;                  //　シンボル消失種類数
        public int CountB;                  //　シンボル消失種類数
        public EMAGICID FlexA;              // シンボル
        public EMAGICID FlexB;              // シンボル
        public bool flexed;                 // 流動中
        public bool lost;                   // 消失中
        public int grade;                   // 評価
        public int maxGrade;                // 最大評価
        public bool en;                     // 劣化状態
    }
}
