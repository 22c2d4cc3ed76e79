/*
 * Computes base power from the defender's raised stat stages; lowered stages are ignored.
 */
using System;
using System.Linq;
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: PunishMove
namespace MoveScripts2
{
	public class PunishMove : MoveScript
	{
		public override int BasePowerCallback(MoveContext context)
		{
			var def = context.Defender;
			int totalBoosts = 0;
			if (def.AtkStage > 0) totalBoosts += def.AtkStage;
			if (def.DefStage > 0) totalBoosts += def.DefStage;
			if (def.SpAStage > 0) totalBoosts += def.SpAStage;
			if (def.SpDStage > 0) totalBoosts += def.SpDStage;
			if (def.SpeStage > 0) totalBoosts += def.SpeStage;
			if (def.AccuracyStage > 0) totalBoosts += def.AccuracyStage;
			if (def.EvasionStage > 0) totalBoosts += def.EvasionStage;
			// The result is 60 plus 20 per positive stage, capped at 200. For example, +2 Attack
			// and +1 Speed give 120, and seven or more stages reach the cap.
			return Math.Min(200, 60 + 20 * totalBoosts);
		}
	}
}
