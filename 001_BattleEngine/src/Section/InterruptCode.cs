namespace BattleEngine.Section;

public enum InterruptCode { None, Default, PokeChange, PokeCover, LevelUp, QuitShowdown, QuitEscape, QuitTurnover }
