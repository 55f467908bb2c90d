using System.Collections.Generic;
using EV;
using QUEST;
using UnityEngine;

namespace DUNGEON
{
    public partial class DungeonManager : SingletonMonoBehaviour<DungeonManager>
    {
        /// <summary>
        /// 全ての部屋を一度に作る（CreateRandamall）。
        /// The floor's rooms are laid out as at the first step of CreateNeeded, then every room but
        /// the start gets a type drawn from the floor's room types, never the type of a room linked
        /// to it nor one of _ngRoomEvent. The floor-type room changes run last, as after
        /// CreateRoomEventFirst.
        /// </summary>
        private void CreateDungeonfloor(QuestDetails questDetails)
        {
            CreateDungeonfloorNeeded();

            foreach (var room in _DungeonRoomDatas)
            {
                if (room.Id == Vector2.zero)
                {
                    continue;
                }

                List<NgRoomType> Nglist = new List<NgRoomType>();
                room.connectRooms.ForEach(roomcon =>
                {
                    var linked = _DungeonRoomDatas.Find(rd => rd.Id == roomcon.ConnectRoomid);
                    if (linked != null && -1 == Nglist.FindIndex(Ng => Ng.eROOMTYPE == linked.eROOMTYPE))
                    {
                        var Ngtype = new NgRoomType();
                        Ngtype.eROOMTYPE = linked.eROOMTYPE;
                        Nglist.Add(Ngtype);
                    }
                });
                Nglist.AddRange(_ngRoomEvent);

                room.eROOMTYPE = LotteryRoomTyoe(Nglist);
                room.Roomlife = _roomEventMaster.EVENTs.Find(rve => rve.ID == room.eROOMTYPE).ROOMLIFEMAX;
                room.LookedFlg = false;
                room.RoomPreConfiguredFlg = true;
            }

            ChangeRandomRoom();
        }

        /// <summary>
        /// 再開後のイベント終了: the event of the room the save was made in ends as any room event
        /// does (CoEndEvent).
        /// </summary>
        private void ResumeEvent_End()
        {
            StartCoroutine(Event_End());
        }
    }
}
