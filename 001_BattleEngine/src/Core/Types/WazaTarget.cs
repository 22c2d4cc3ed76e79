namespace BattleEngine.Core.Types;

/// <summary>Whom a move aims at.</summary>
public enum WazaTarget : byte
{
    Unknown = 0,
    /// <summary>One creature other than the user, chosen.</summary>
    OpponentSelect,
    /// <summary>One ally next to the user, chosen.</summary>
    AllySelect,
    /// <summary>The user or an ally next to it, chosen.</summary>
    AllyOrSelfSelect,
    /// <summary>One opponent, chosen.</summary>
    EnemySelect,
    /// <summary>Every creature other than the user.</summary>
    AllExceptSelf,
    /// <summary>Every opponent.</summary>
    AllEnemies,
    /// <summary>The user.</summary>
    Self,
    /// <summary>The user's allies on the field.</summary>
    AllAllies,
    /// <summary>One opponent picked at random.</summary>
    RandomEnemy,
    /// <summary>Every creature on the field.</summary>
    All,
    /// <summary>The opponents' side of the field.</summary>
    EnemySide,
    /// <summary>The user's side of the field.</summary>
    OwnSide,
    /// <summary>The whole field.</summary>
    WholeField,
    /// <summary>The one opponent facing the user.</summary>
    OnlyOpponent,
}
