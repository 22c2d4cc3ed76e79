using System.Collections.Generic;

namespace BattleEngine.AI;

/// <summary>
/// FlatBuffers-compatible AI table structures.
/// These mirror the structs defined in the original AI .bin schema.
/// </summary>

/// <summary>Argument value in an AI function call.</summary>
public struct ArgTable
{
    /// <summary>
    /// Filled from an int16 in the file, so loaded values range from -32768 to 32767.
    /// </summary>
    public int Value;
    public ArgTable(int value) => Value = value;
}

/// <summary>A single function invocation within an AI function set.</summary>
public class FuncCall
{
    /// <summary>
    /// Combines this call's result with the result of the earlier calls. It is ignored on the first
    /// call of a set.
    /// </summary>
    public FuncAndOr AndOr;
    /// <summary>
    /// When false, the call's result is inverted before it is combined.
    /// </summary>
    public bool IsMatch;
    public FuncType Type;
    public List<ArgTable> Args = new();
}

/// <summary>One scored function set within an AI entry point.</summary>
public class FuncSet
{
    public int ScoreTrue;
    public int ScoreFalse;
    /// <summary>
    /// When true, no later set in the same array runs once this set's score has been added.
    /// </summary>
    public bool IsReturn;
    public List<FuncCall> FuncCalls = new();
}

/// <summary>Array of function sets for a given AI entry point / waza table.</summary>
public class FuncSetArray
{
    public List<FuncSet> Sets = new();
}

/// <summary>One waza-specific AI table entry (used by basic/double/strong/expert AI).</summary>
public class AiWazaTable
{
    /// <summary>
    /// Matched against IWazaDataProvider.GetAISeqNo for the move being scored.
    /// </summary>
    public int WazaSeqNo;
    public FuncSetArray FuncSets = new();
}

/// <summary>Container for a waza AI table file (one type = one file in the bundle).</summary>
public class AiWazaTableList
{
    public List<AiWazaTable> Entries = new();
}

/// <summary>One item-specific AI table entry.</summary>
public class AiItemTable
{
    public int ItemId;
    public FuncSetArray FuncSets = new();
}

/// <summary>Container for the item AI table file.</summary>
public class AiItemTableList
{
    public List<AiItemTable> Entries = new();
}

/// <summary>Container for the pokechange AI table file.</summary>
public class AiPokechangeTableList
{
    public FuncSetArray FuncSets = new();
}
