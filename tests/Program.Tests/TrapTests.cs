using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The job "traps" of the later levels: from level 12 RoomBehaviour.MakeTraps sets laser traps
/// (Traps/LaserVariable) and from level 16 moving saws (Traps/Blade) in the rooms between the
/// entrance and the exit, as an endless run started at level 16 from the skip-stage popup builds them.
/// </summary>
public class TrapTests
{
	[Fact]
	public void RunFromLevel16BuildsRoomsWithSawsAndLasersAndPlacesHero()
	{
		// The skip-stage popup (SkipStageHandler.OnSkip) leaves the levels to skip on the GameManager.
		GameObject hero = null;
		string[] errors = UnitWeaponTests.LoggedExceptions(() => hero = CombatTests.StartEndlessRoom(1, 4, () => GameManager.Instance.SkippedLevels = 16));
		Assert.Empty(errors);
		Assert.Equal(16, GameManager.Instance.CurrentLevel);
		Assert.True(Vector3.Distance(GameObject.Find("Entrance").transform.position, hero.transform.position) < 3f);

		ObstacleMove[] saws = Object.FindObjectsOfType<ObstacleMove>().Where(s => s.name == "Saw Trap").ToArray();
		ObstacleLaser[] lasers = Object.FindObjectsOfType<ObstacleLaser>();
		Assert.NotEmpty(saws);
		Assert.NotEmpty(lasers);
		Assert.All(saws, s => Assert.Equal("Sprites/Stages/Stage" + GameManager.Instance.TileSet + "/Traps/saw", s.GetComponent<DragonBonesSprite>().DragonBonesPath));
		Assert.All(saws.Concat<Component>(lasers), t => Assert.Equal(10, t.GetComponentInChildren<ObstacleDamage>(true).Damage));

		// The saws run back and forth along their EndPoint; a laser's beam is off for its Delay
		// (3 to 6 s), then grows to the room's height.
		ObstacleLaser first = lasers.OrderBy(l => l.Delay).First();
		Vector3[] starts = saws.Select(s => s.transform.localPosition).ToArray();
		errors = UnitWeaponTests.LoggedExceptions(() => EngineLoop.Run(first.Delay - 0.2f));
		Assert.Empty(errors);
		Assert.All(saws.Zip(starts), p => Assert.NotEqual(p.Second, p.First.transform.localPosition));
		Assert.False(first.transform.Find("Beam").gameObject.activeSelf);
		EngineLoop.Run(0.4f);
		Assert.True(first.transform.Find("Beam").gameObject.activeSelf);
		Assert.True(first.transform.Find("Beam").localScale.x > 0f);
	}
}
