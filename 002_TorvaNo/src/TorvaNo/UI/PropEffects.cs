/*
 * Declares two byte-backed enums whose zero and default is None. Values follow the order of
 * declaration, so inserting a member renumbers every member after it.
 */
using Godot;

namespace TorvaNo.UI;

public enum AttackKind : byte { None, Lunge, LungeHard, Dash, Jump, Spin }
public enum EffectKind : byte
{
    None,
    Orb, OrbFast, OrbMulti, OrbArc, Beam, BeamWide, Stream, BallLarge,
    Slam, Punch, Kick, Bite, Slash, SlashX, Claw, Whip, Engulf, Burst, Shower, Rising, Swirl, Scatter, Spark, Lightning, LightningBig,
    ScreenShake, ScreenFlash, ScreenDim, SoundRings, WindSweep, Powder, Wave, Shield,
    GlowUp, GlowDown, Heal, DrainOrbs, Confuse, Wrap, StatusTint, Shadow,
    Explosion, SelfDestruct
}
