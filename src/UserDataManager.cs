/*
 * Keeps the player's per-level progress in a static UserData and stores it in a binary file under
 * the persistent data path. SaveData writes a short header, a record count and four values per
 * level record. LoadData reads the same layout back, first creating the file with empty data if
 * none exists. CalculateTotalPoint sums package high scores from userData, so LoadData must have
 * run first.
 */
using UnityEngine;
using System;
using System.IO;

public class UserDataManager : MonoBehaviour {
	
	public static UserData userData;
	
	private static readonly string fileName = Application.persistentDataPath + "/UserData.dta";
	private static BinaryWriter binaryWriter;
	private static BinaryReader binaryReader;
	
	public static bool unlockAllLevels = false;
	public static int normalLevelCount = 21;
	public static int rateUnlockedLevelIndex = 22;
	public static int facebookUnlockedLevelIndex = 23;
	public static int threeStarUnlockedLevelIndex = 24;
	public static int totalPackageCount = 4;
	
	public static void SaveData () {
		
		try {
			// FileMode.Create replaces any existing file with an empty one before writing.
			binaryWriter = new BinaryWriter(new FileStream(fileName, FileMode.Create));
		}
		catch (IOException e) {
			Debug.LogError(e.Message);
			return;
		}
		
		try {
			//Write data
			binaryWriter.Write((short) 100);	//Dummy data
			
			// After the short come the Int32 count and then, for each record, packageIndex,
			// levelIndex, starCount and highScore, which LoadData reads back as four Int32s in
			// this order.
			binaryWriter.Write(userData.levelUserDatas.Count);
			
			foreach(LevelUserData levelUserData in userData.levelUserDatas) {
				binaryWriter.Write(levelUserData.packageIndex);
				binaryWriter.Write(levelUserData.levelIndex);
				binaryWriter.Write(levelUserData.starCount);
				binaryWriter.Write(levelUserData.highScore);
			}
		}
		catch (IOException e) {
			Debug.LogError(e.Message);
		}
		finally {
			binaryWriter.Close();
		}
	}
	
	public static void LoadData () {
		
		// A missing file is first created holding an empty UserData, then read back like any
		// other.
		if (!File.Exists(fileName)) {
			userData = new UserData();
			SaveData();
		}
		
		userData = null;
		
		try {
			binaryReader = new BinaryReader(new FileStream(fileName, FileMode.Open));
		}
		catch (IOException e) {
			Debug.LogError(e.Message);
			// If the file can't be opened, loading falls back to empty progress.
			userData = new UserData();
			return;
		}
		
		try {

			userData = new UserData();
			
			// The header value is read only to stay aligned with SaveData's layout and is not
			// checked.
			short dummy = binaryReader.ReadInt16();
			
			int levelUserDataCount = binaryReader.ReadInt32();
			
			for (int i = 0; i < levelUserDataCount; i++) {
				LevelUserData levelUserData = new LevelUserData();
				levelUserData.packageIndex = binaryReader.ReadInt32();
				levelUserData.levelIndex = binaryReader.ReadInt32();
				levelUserData.starCount = binaryReader.ReadInt32();
				levelUserData.highScore = binaryReader.ReadInt32();
				userData.levelUserDatas.Add(levelUserData);
			}
		}
		catch (IOException e) {
			// EndOfStreamException derives from IOException, so a truncated file keeps the records
			// read so far in userData.
			Debug.LogError(e.Message);
			return;
		}
		finally {
			binaryReader.Close();
		}
	}
	
	public static int CalculateTotalPoint () {
		
		int point = 0;
		
		// Packages are numbered from 1, so with totalPackageCount 4 this adds up packages 1 to 4.
		for (int i = 1; i < totalPackageCount + 1; i++) {
			PackageUserData packageUserData = userData.GetPackageUserData(i);
			point += packageUserData.totalHighScore;
		}
		
		return point;
	}
}
