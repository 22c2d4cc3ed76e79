namespace BattleEngine.MainSystem;

public class BattleDriver : BattleEngine.Section.IBattleDriverQuery { public struct SetupParam { } }
