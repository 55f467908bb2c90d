/*
 * Serializable per-floor record holding a floor number, plus map and boss indexes that default to
 * -1.
 */
using DS;
using QUEST;
using System;

[Serializable]
public class FloorData
{
    public int FloorNum = 0;
    public int mapindex = -1;
    public int BossIndex = -1;
}
