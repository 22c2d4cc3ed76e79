namespace BattleEngine.Section;

public interface IBattleDriverQuery { }
