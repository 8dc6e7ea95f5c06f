using System;
using WellaZo;
using UnityEngine;

namespace WellaZo
{
	/// <summary>
	/// Auto unlock achievements when the player scores a number of points
	/// </summary>
	public class AchievementUnlocker : MonoBehaviour
	{
		/// <summary>
		/// Serializable so the list can be edited in the Inspector.
		/// </summary>
		[Serializable]
		public struct ScoreAchievement
		{
			public string achievementName;
			/// <summary>
			/// Score at which this achievement unlocks.
			/// </summary>
			public int scoreToUnlock;
		}

		[Header("Check to disable automatic achievement unlocking")]
		public bool disable;

		[Header("List of achievements to unlock")]
		public ScoreAchievement[] achievements;
	}

}
