/*
 * Serializable node of a room graph. Each RoomData keeps its own Vector2 Id and a list of
 * ConnectRoom links that name each neighbour by that neighbour's Id plus a connection type, so
 * rooms are joined by ID lookup rather than by object references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RoomData 
{
    public Vector2 Id;//部屋ID
    public List<ConnectRoom> connectRooms = new List<ConnectRoom>();//つながっている部屋　複数持つ
    public EnemyGroupData enemyGropup = new EnemyGroupData();//敵グループ
    public Vector2 DrawPos;//部屋座標
    public bool DrawFlag = false;//表示フラグ
    public EV.EROOMTYPE eROOMTYPE;
    public int Roomlife = 0;//ここまでくると剪定部屋になるルート

    public bool RoomPreConfiguredFlg = false;

    public bool LookedFlg = false;

    public ShopData ShopData;

    public GameObject RoomObj;
    public TE.E_TERRAIN_ID e_TERRAIN_ID;

    /// <summary>
    /// MemberwiseClone is shallow: the copy shares connectRooms, enemyGropup, ShopData and RoomObj
    /// with the source, so edits to those objects show in both rooms.
    /// </summary>
    public RoomData Clone()
    {
        RoomData roomData = (RoomData)this.MemberwiseClone();
        return roomData;
    }
}
[Serializable]
public partial class ConnectRoom
{
    public EROOMCONNECT eROOMCONNECT;
    public Vector2 ConnectRoomid;
}
