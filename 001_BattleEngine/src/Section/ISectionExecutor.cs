namespace BattleEngine.Section;

public interface ISectionExecutor { }
