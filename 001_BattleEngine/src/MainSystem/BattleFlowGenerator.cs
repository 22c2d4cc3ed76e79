namespace BattleEngine.MainSystem;

public class BattleFlowGenerator { }
