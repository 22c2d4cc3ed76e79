namespace TorvaNo.Data;

/// <summary>Six stat values: base stats, IVs, EVs, EV yield or calculated stats.</summary>
public class StatBlock
{
    public int Hp { get; set; }
    public int Attack { get; set; }
    public int Defense { get; set; }
    public int SpAttack { get; set; }
    public int SpDefense { get; set; }
    public int Speed { get; set; }
}
