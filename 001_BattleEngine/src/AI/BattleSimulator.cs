namespace BattleEngine.AI;

public class BattleSimulator { }
