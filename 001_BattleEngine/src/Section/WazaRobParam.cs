/*
 * Records up to six rob entries in three parallel arrays kept in step by index, with RobberCount
 * giving how many are filled. Init empties every slot, Add appends one entry and ignores any past
 * the sixth, and CopyFrom duplicates another instance's count and slots.
 */
using System;
using BattleEngine.Core.Types;

namespace BattleEngine.Section;

/// <summary>
/// 技を奪うための情報
/// </summary>
public class WazaRobParam
{
    private const int MaxPositions = 6;
    public readonly byte[] RobberPokeID = new byte[MaxPositions];
    public readonly PokePosition[] TargetPos = new PokePosition[MaxPositions];
    public readonly byte[] TargetPokeID = new byte[MaxPositions];
    public byte RobberCount;

    public void Init()
    {
        RobberCount = 0;
        for (var i = 0; i < MaxPositions; i++)
        {
            RobberPokeID[i] = 0;
            TargetPos[i] = PokePosition.Null;
            TargetPokeID[i] = 0;
        }
    }

    public void Add(byte robberPokeID, byte targetPokeID, PokePosition targetPos)
    {
        if (RobberCount < MaxPositions)
        {
            RobberPokeID[RobberCount] = robberPokeID;
            TargetPokeID[RobberCount] = targetPokeID;
            TargetPos[RobberCount] = targetPos;
            RobberCount++;
        }
    }

    public void CopyFrom(WazaRobParam src)
    {
        RobberCount = src.RobberCount;
        // Copies all six slots, not only the filled ones, so entries beyond RobberCount also match
        // the source.
        Array.Copy(src.RobberPokeID, RobberPokeID, MaxPositions);
        Array.Copy(src.TargetPos, TargetPos, MaxPositions);
        Array.Copy(src.TargetPokeID, TargetPokeID, MaxPositions);
    }
}
