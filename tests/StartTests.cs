/*
 * Checks that a newly started Master has four profiles, sound on and game statistics, shows no
 * level yet, then loads Play.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MasterWakesWithFourProfilesAndStatisticsThenAsksForPlay()
	{
		using (var stage = new Stage())
		{
			Master master = stage.StartMaster();

			Assert.Equal(4, master.profiles.Count);
			Assert.Equal(2, master.profiles[1].profileNumber);
			Assert.True(master.soundOn);
			GameStat stat = master.gameStats.GetGame(GameInfo.GameId.Exact, true, 2);
			Assert.Equal(9, stat.GetAccuracyStars(95));
			Assert.Equal(8, stat.GetAttemptsStars(3));
			Assert.Equal("", Application.loadedLevelName);

			stage.Run(1.1f);
			Assert.Equal("Play", Application.loadedLevelName);
			// A Unity object converts to false once destroyed, so this checks Master outlives the
			// level load.
			Assert.True(master);
		}
	}
}
