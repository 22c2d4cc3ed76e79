/*
 * Replaces any current weather with rain, lasting 8 turns if the user holds Damp Rock and 5
 * otherwise, and announces it.
 */
using TorvaNo.Battle;
using TorvaNo.Data;

// Move script: RainDanceMove
namespace MoveScripts2
{
	public class RainDanceMove : MoveScript
	{
		public override void OnHit(MoveContext context)
		{
			var attacker = context.Attacker;

			context.State.CurrentWeather = Weather.Rain;
			context.State.WeatherTurns = (attacker.HeldItem == ItemId.DampRock) ? 8 : 5;

			context.Events.Add(new MessageEvent
			{
				IsPlayer = attacker.SideIndex == 0,
				Message = "It started to rain!"
			});
		}
	}
}
