using UnityEngine;
using Xunit;

public class LevelFlowTests : SceneTest
{
	[Fact]
	public void LevelStatusCountsSpawnedEnemiesAndUnlocksTheExitWhenTheyAreKilled()
	{
		New("Game Status", typeof(GameStatus));
		GameObject enemy = Prefab("Enemy", typeof(CharacterDamage));
		var spawn = New("Spawn").Add<EnemyRespawn>();
		spawn.enemyPrefab = enemy;
		GameObject gate = New("Gate"), goal = New("Goal");
		var level = New("Level").Add<LevelStatus>();
		level.needToKillAllEnemies = true;
		level.exitGateway = gate;
		level.levelGoal = goal;

		StandIn.Step();
		Assert.Equal(1, GameStatus.enemiesOnLevel);
		Assert.False(goal.active);
		var spawned = (CharacterDamage)Object.FindObjectOfType(typeof(CharacterDamage));
		spawned.SendMessage("ApplyDamage", 100f, SendMessageOptions.RequireReceiver);
		StandIn.Run(0.1f);

		Assert.True(spawned == null);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.False(gate.active);
		Assert.True(goal.active);
		Assert.Empty(StandIn.Errors);
	}
}
