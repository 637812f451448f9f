/*
 * Stores per-level progress records in one flat list and derives package-wide summaries from them.
 * GetLevelUserData looks up a single record by package and level index. GetPackageUserData scans
 * every record of a package to total its stars and scores, and works out which normal and special
 * levels are unlocked, using limits read from UserDataManager.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class UserData 
{
	public List<LevelUserData> levelUserDatas = new List<LevelUserData> ();
	
	//Functions
	
	public LevelUserData GetLevelUserData (int packageIndex, int levelIndex)
	{
		// Linear scan that returns the first record matching both indices, or null when none
		// matches, so any later duplicate is never returned.
		foreach (LevelUserData levelUserData in levelUserDatas) {
			if (levelUserData.packageIndex == packageIndex && levelUserData.levelIndex == levelIndex) {
				return levelUserData;
			}
		}
		return null;
	}
	public PackageUserData GetPackageUserData (int packageIndex)
	{
		PackageUserData packageUserData = new PackageUserData ();
		
		int passedLevelNumber = 0;
		int totalLevelStarCount = 0;
		bool oneStarLevelHasBeenPassed = false;
		foreach (LevelUserData levelUserData in levelUserDatas) {
			if (levelUserData.packageIndex == packageIndex) {
				packageUserData.levelCount++;
				// Each recorded level counts as three possible stars, so totalStarCount is three
				// times the number of records in the package.
				packageUserData.totalStarCount += 3;
				packageUserData.collectedStarCount += levelUserData.starCount;
				packageUserData.totalHighScore += levelUserData.highScore;
				
				//Normal Level
				if (levelUserData.levelIndex <= UserDataManager.normalLevelCount) {
					// Only levels with an index up to normalLevelCount count toward progress;
					// passedLevelNumber ends as the highest such index, e.g. records at levels 3
					// and 7 give 7.
					passedLevelNumber = Mathf.Max (passedLevelNumber, levelUserData.levelIndex);
					totalLevelStarCount += levelUserData.starCount;
				}
				
				if (levelUserData.starCount == 1) {
					oneStarLevelHasBeenPassed = true;
				}
			}
		}
			
		//Package Progessions
		
		if (totalLevelStarCount == UserDataManager.normalLevelCount * 3) {
			// This unlock needs every normal level at three stars; with normalLevelCount 20 that
			// is exactly 60 stars.
			packageUserData.threeStarSpecialLevelUnlocked = true;
		}
		
		if (!UserDataManager.unlockAllLevels) {
			// The next level after the highest passed one, capped at normalLevelCount; e.g.
			// highest 7 gives 8, and no records give 1.
			packageUserData.lastAvailableLevelIndex = Mathf.Min (passedLevelNumber + 1, UserDataManager.normalLevelCount);
		} else {
			packageUserData.lastAvailableLevelIndex = UserDataManager.normalLevelCount;
		}
			
		//Special Levels Progressions
		
		if (passedLevelNumber > 20) {
			// Needs a recorded normal level with an index above 20.
			packageUserData.oneStarSpecialLevelUnlocked = true;
		}
		
		// Requires the one-star special unlock and no level in the package left at exactly one
		// star.
		if (!oneStarLevelHasBeenPassed && packageUserData.oneStarSpecialLevelUnlocked) {
			packageUserData.twoStarSpecialLevelUnlocked = true;
		}

		return packageUserData;
	}
}

public class PackageUserData
{
	public int levelCount;	
	public int totalStarCount;
	public int collectedStarCount;
	public int totalHighScore;	
	public int lastAvailableLevelIndex;	
	public bool threeStarSpecialLevelUnlocked;
	public bool twoStarSpecialLevelUnlocked;
	public bool oneStarSpecialLevelUnlocked;
}

public class LevelUserData
{
	public int packageIndex = -1;
	public int levelIndex = -1;
	
	public int starCount;	
	public int highScore;
}
