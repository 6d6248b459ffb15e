using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The job "hazards": a spike that RoomBehaviour.MakeTraps puts in a room (Traps/Spike with its
/// ObstacleDamage) hurts the hero that runs into it, once per entry, and knocks it up and away;
/// the contact reaches it as OnTriggerEnter2D.
/// </summary>
public class HazardTests
{
	[Fact]
	public void SpikeHurtsTheHeroOncePerEntryAndKnocksItUpAndAway()
	{
		// A run started at level 7 (as SkipStageHandler starts one), where the rooms' traps are
		// spikes: the first seed whose rooms got some; the rightmost of them, so a knock to the right
		// takes the hero into no other. The Rifle has "Health Up" (its upgrade 5) bought to the cap:
		// 25 health.
		GameObject hero = null;
		ObstacleDamage spike = null;
		for (int seed = 1; seed < 10 && spike == null; seed++)
		{
			hero = CombatTests.StartEndlessRoom(1, seed, () => {
				GameManager.Instance.SkippedLevels = 7;
				for (int i = 0; i < 5; i++)
					SaveManager.Instance.AddUpgradeForUnit(1, 5);
			});
			spike = UnityEngine.Object.FindObjectsOfType<ObstacleDamage>().OrderBy(s => s.transform.position.x).LastOrDefault();
		}
		Entity life = hero.GetComponent<Entity>();
		CollisionControl2D body = hero.GetComponent<CollisionControl2D>();
		Assert.Equal(25, life.GetHealth());

		// The hero runs into the spike from the room's side, a little right of its middle: 10
		// damage, and it is thrown up and to the right.
		Vector3 inSpike = spike.transform.position + spike.transform.up * 0.25f + new Vector3(0.3f, 0f, 0f);
		hero.transform.position = inSpike;
		EngineLoop.Step(0.02f);
		Assert.Equal(15, life.GetHealth());
		Assert.Equal(new Vector3(4f, 4f, 0f), body.GetVelocity());

		// Held in the spike for 0.3 s, longer than ObstacleDamage keeps its list of those it hurt
		// (0.16 s), it is not hurt again.
		for (int i = 0; i < 15; i++)
		{
			hero.transform.position = inSpike;
			EngineLoop.Step(0.02f);
		}
		Assert.Equal(15, life.GetHealth());

		// Out of it and back in: a second hit.
		hero.transform.position = inSpike + spike.transform.up * 2f;
		EngineLoop.Step(0.02f);
		hero.transform.position = inSpike;
		EngineLoop.Step(0.02f);
		Assert.Equal(5, life.GetHealth());
	}
}
