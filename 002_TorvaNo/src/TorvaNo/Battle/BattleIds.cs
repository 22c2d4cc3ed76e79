namespace TorvaNo.Battle;

/// <summary>Stats that battle stages and stat reads name; HP has no stage.</summary>
public enum StatType { Attack, Defense, SpAttack, SpDefense, Speed, Accuracy, Evasion }

/// <summary>Battle weather; None = 0 is clear skies.</summary>
public enum Weather { None = 0, Sun, Rain, Sandstorm, Hail }
