/*
 * Finds a unit's active mental status and fills a StrParam with the default message for a cured
 * status. CheckMentalSick scans a fixed table in order. MakeDefaultCureMsg maps the status to a
 * string ID through GetCureStrID, then appends arguments: the Pokémon ID, the item ID when an item
 * was used, and one extra argument for Bind or LeechSeed. A false return means the status has no
 * message and the StrParam was left untouched.
 */
using BattleEngine.Action;
using BattleEngine.Core.Types;
using BattleEngine.Daldedor.Status;
using BattleEngine.Daldedor.Unit;

namespace BattleEngine.Section;

/// <summary>
/// Sick helpers: mental sick judge + default cure messages.
/// </summary>
public static class BattleSickSystem
{
    /// <summary>
    /// Table order is the priority. If a unit has both Infatuation and Taunt, CheckMentalSick
    /// returns Infatuation.
    /// </summary>
    private static readonly WazaSick[] MentalSickTable = new WazaSick[]
    {
        WazaSick.Infatuation, WazaSick.Torment, WazaSick.Disable,
        WazaSick.HealBlock, WazaSick.Encore, WazaSick.Taunt
    };

    /// <summary>Cure message string IDs per sick.</summary>
    private static readonly CureMsgEntry[] CureMsgTable = new CureMsgEntry[]
    {
        new() { Sick = WazaSick.Poison,       NotItemStrID = 83,  UseItemStrID = 296 },
        new() { Sick = WazaSick.Burn,         NotItemStrID = 89,  UseItemStrID = 300 },
        new() { Sick = WazaSick.Sleep,        NotItemStrID = 105, UseItemStrID = 298 },
        new() { Sick = WazaSick.Freeze,       NotItemStrID = 99,  UseItemStrID = 299 },
        new() { Sick = WazaSick.Paralysis,    NotItemStrID = 94,  UseItemStrID = 297 },
        new() { Sick = WazaSick.Encore,       NotItemStrID = 187, UseItemStrID = -1 },
        new() { Sick = WazaSick.Disable,      NotItemStrID = 199, UseItemStrID = -1 },
        new() { Sick = WazaSick.Embargo,      NotItemStrID = 239, UseItemStrID = -1 },
        new() { Sick = WazaSick.Bind,         NotItemStrID = 126, UseItemStrID = 126 },
        new() { Sick = WazaSick.LeechSeed,    NotItemStrID = 126, UseItemStrID = 126 },
        new() { Sick = WazaSick.Telekinesis,  NotItemStrID = 362, UseItemStrID = -1 },
        new() { Sick = WazaSick.Taunt,        NotItemStrID = 191, UseItemStrID = -1 },
        new() { Sick = WazaSick.MagnetRise,   NotItemStrID = 216, UseItemStrID = -1 },
        new() { Sick = WazaSick.HealBlock,    NotItemStrID = 284, UseItemStrID = -1 },
        new() { Sick = WazaSick.Torment,      NotItemStrID = 194, UseItemStrID = -1 },
        new() { Sick = WazaSick.Confusion,    NotItemStrID = 118, UseItemStrID = 301 },
        new() { Sick = WazaSick.Infatuation,  NotItemStrID = 114, UseItemStrID = 302 },
    };

    /// <summary>
    /// UseItemStrID of -1 means there is no item-specific string, and the no-item string is used
    /// instead. Bind and LeechSeed use the same ID in both columns.
    /// </summary>
    private struct CureMsgEntry
    {
        public WazaSick Sick;
        public int NotItemStrID;
        public int UseItemStrID;
    }

    /// <summary>
    /// Return the first active mental sick on the unit, or None.
    /// </summary>
    public static WazaSick CheckMentalSick(BattleUnit unit)
    {
        // Returns on the first table entry the unit has, so later mental statuses are not reported
        // even when they are active.
        for (int i = 0; i < MentalSickTable.Length; i++)
        {
            if (unit.CheckSick(MentalSickTable[i]))
                return MentalSickTable[i];
        }
        return WazaSick.None;
    }

    /// <summary>
    /// Linear search where the first entry whose Sick matches is used. A status absent from the
    /// table, such as Nightmare, yields -1.
    /// </summary>
    private static int GetCureStrID(WazaSick sick, bool isUseItem)
    {
        for (int i = 0; i < CureMsgTable.Length; i++)
        {
            if (CureMsgTable[i].Sick == sick)
            {
                int strID = isUseItem ? CureMsgTable[i].UseItemStrID : CureMsgTable[i].NotItemStrID;
                // Example: Encore with an item gives UseItemStrID -1, which falls back to
                // NotItemStrID 187.
                if (strID < 0) strID = CureMsgTable[i].NotItemStrID;
                return strID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Write the default cure string (if any) into StrParam.
    /// </summary>
    public static bool MakeDefaultCureMsg(
        WazaSick sickID,
        SickCont oldCont,
        uint pokeID,
        ushort itemID,
        StrParam str)
    {
        // An item ID of 0 means no item was involved, which selects the no-item string and leaves
        // out the item argument.
        bool isUseItem = itemID != 0;
        int strID = GetCureStrID(sickID, isUseItem);
        if (strID < 0) return false;

        // Arguments are appended in a fixed order after Setup. The Pokémon ID comes first, then
        // the item ID if any, then the Bind or LeechSeed extra, so the string's placeholders
        // depend on this sequence.
        str.Setup(BattleStringType.Set, (ushort)strID);
        str.AddArg((int)pokeID);
        if (isUseItem) str.AddArg(itemID);

        // Extra: bind -> waza ID as arg, leech seed -> fixed arg
        switch (sickID)
        {
            case WazaSick.Bind:
                // For Bind, the previous status container's Param holds the move number that
                // applied it, and that number becomes the last argument.
                var wazaNo = (WazaNo)oldCont.Param;
                str.AddArg((ushort)wazaNo);
                break;
            case WazaSick.LeechSeed:
                // LeechSeed always adds the constant 73 as its last argument, whatever the old
                // container holds.
                str.AddArg(73);
                break;
        }
        return true;
    }
}
