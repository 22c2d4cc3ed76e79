/*
 * Deals fixed damage rolled between half and one and a half times the user's level, never below 1.
 * Level 50 rolls between 25 and 75; level 1 always gives 1.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: LevelDamageMove
namespace MoveScripts2
{
	public class LevelDamageMove : MoveScript
	{
		public override int FixedDamage(MoveContext context)
		{
			int lvl = context.Attacker.Instance.Level;
			int minRange = Math.Max(1, lvl / 2);
			int maxRange = (int)(lvl * 1.5f);
			return Math.Max(1, BattleUtils.RandomInt(minRange, maxRange));
		}
	}
}
