/*
 * Runs one level. Awake loads the level asset named by the static package and level indexes and
 * decides whether the success screen offers a next level. It also works out the level's maximum
 * score and star thresholds and shows hints on package 1's first three levels. Each frame, Update
 * sets physics gravity and refreshes the line and star bars. EndGame and BadBoyFail end play once:
 * they freeze drawing and spawning, score the result, save it and show an end screen after a
 * delay. Button and checkbox handlers either fade out before loading a scene or switch the drawing
 * tool.
 */
using UnityEngine;
using System.Collections;

public class GameManagerScript : MonoBehaviour
{
    public enum GameState
    {
        Intro,
        Playing,
        Failed,
        Succeed
    }

    private LineDrawer lineDrawer;

    public UIPanel gamePanel;

    /// <summary>
    /// Percentages of maxPoint; they set the star-bar thresholds in InitStarProgressBar and the
    /// star count in EndGame.
    /// </summary>
    public int threeStarLimit = 50;
    public int twoStarLimit = 75;

    public LiquidSpawnerScript[] liquidSpawners;

    public SuccessEndScript successEndScript;
    public FailedEndScript failedEndScript;
    public FailedEndScript_2 failedEndScript_2;
    private Rect leftPanelRect;

    public UIFilledSprite lineProgressBar;
    public UIFilledSprite starProgressBar;

    public UISprite twoStarSeperator;
    public UISprite threeStarSeperator;

    public UISprite star1FilledSprite;
    public UISprite star2FilledSprite;
    public UISprite star3FilledSprite;


    /// <summary>
    /// Absolute score thresholds, derived once in Awake from maxPoint and the two limits.
    /// </summary>
    private int threeStarPoint;
    private int twoStarPoint;

    public UILabel topScoreLabel;
    public UISprite topScoreSprite;

    private int maxPoint;

    /// <summary>
    /// Starts as Playing; the in-game back and replay buttons work only in Playing or Failed, and
    /// the end methods lock the state once it is Failed or Succeed.
    /// </summary>
    private GameState gameState = GameState.Playing;

    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static GameManagerScript instance;


    /// <summary>
    /// Divisor for the line bar, so a level whose line limit equals this value starts with a full
    /// bar.
    /// </summary>
    public static int globalLineLimit = 300;

    public static int globalWaterCapacity = 100;

    /// <summary>
    /// Chosen before the scene loads; with level index it builds the resource name, e.g. package 1
    /// and level 3 give "Level_1_3".
    /// </summary>
    public static int packageIndexToLoad = -1;

    /// <summary>
    /// NextButtonClick increments this before loading, so the next scene's Awake loads the
    /// following level.
    /// </summary>
    public static int levelIndexToLoad = -1;

    public Transform tutorial_WaterSpawn;
    public Transform tutorial_LineDraw;
    public Transform tutorial_LineErasing;

    public GameObject arrowSprite;

    public UILabel infoLabel;

    //-- game end things
    [HideInInspector]
    public int collectedLeafCount = 2;

    /// <summary>
    /// These end-of-game fields, collectedLeafCount included, hold placeholder defaults; EndGame
    /// overwrites every one of them before the success screen is shown.
    /// </summary>
    [HideInInspector]
    public int liquidPoints = 532;

    [HideInInspector]
    public int linePoints = 234; //-- 78 * 3

    [HideInInspector]
    public int starPoints = 300;

    [HideInInspector]
    public int totalPoints = 1066;

    /// <summary>
    /// Decided once in Awake; when false the success screen's next button is hidden.
    /// </summary>
    private bool nextButtonAvailableOnSuccess;


    /// <summary>
    /// Order matters: the level must load before spawners are searched for, and maxPoint must exist
    /// before InitStarProgressBar runs.
    /// </summary>
    void Awake()
    {
        //** ROTATION MANAGEMENT **//
        if (packageIndexToLoad == 4)
        {
            // Package 4 steers gravity with the accelerometer in Update, so landscape
            // auto-rotation is switched off there and restored on the way back to the menu.
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
        }
        else
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
        }

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }

        // A missing asset only logs a message; the default indexes of -1 produce "Level_-1_-1".
        TextAsset levelTextAssetToLoad = Resources.Load("Level_" + packageIndexToLoad + "_" + levelIndexToLoad, typeof(TextAsset)) as TextAsset;

        if (levelTextAssetToLoad != null)
        {
            gameObject.GetComponent<LevelLoader_G>().LoadLevel(levelTextAssetToLoad);
        }
        else
        {
            Debug.Log("LEVEL NOT FOUND");
        }
        	
        lineDrawer = GetComponent<LineDrawer>();

        //-- if liquid spawners are not specified, lets find it
        if (liquidSpawners == null || liquidSpawners.Length == 0)
        {
            // Runs after the level is loaded, so spawners created by the loader can be included.
            liquidSpawners = FindObjectsOfType(typeof(LiquidSpawnerScript)) as LiquidSpawnerScript[];
        }

        leftPanelRect = new Rect(0, 0, 120, Screen.height);


        LevelUserData levelData = null;

        if (UserDataManager.userData != null)
        {
            levelData = UserDataManager.userData.GetLevelUserData(packageIndexToLoad, levelIndexToLoad);
        }

        if (levelData != null)
        {
            //set the display score	                             
            this.topScoreLabel.text = levelData.highScore.ToString();
        }

        PackageUserData packageUserData = null;

        if (UserDataManager.userData != null)
        {
            packageUserData = UserDataManager.userData.GetPackageUserData(packageIndexToLoad);
        }


        //we know how many normal levels are there
        //it could be unlocked by rating
        //unlocked by facebook


        nextButtonAvailableOnSuccess = false;

        // Only the first matching branch applies. Levels below normalLevelCount always get Next. A
        // special level is offered when it is the very next index and its flag is set: rating
        // done, sharing done, or the package's three-star unlock.
        if (levelIndexToLoad < UserDataManager.normalLevelCount)
        {
            nextButtonAvailableOnSuccess = true;
        }
        else if (levelIndexToLoad + 1 == UserDataManager.rateUnlockedLevelIndex && PlayerPrefs.GetInt("PopToSave_RateDone", 0) != 0)
        {
            nextButtonAvailableOnSuccess = true;
        }
        else if (levelIndexToLoad + 1 == UserDataManager.facebookUnlockedLevelIndex && PlayerPrefs.GetInt("PopToSave_FacebookShareDone", 0) != 0)
        {
            nextButtonAvailableOnSuccess = true;
        }
        else if (levelIndexToLoad + 1 == UserDataManager.threeStarUnlockedLevelIndex && packageUserData != null && packageUserData.threeStarSpecialLevelUnlocked)
        {
            nextButtonAvailableOnSuccess = true;
        }        

        // Unlock-all overrides the checks above for indexes below the three-star special level.
        if (UserDataManager.unlockAllLevels && levelIndexToLoad < UserDataManager.threeStarUnlockedLevelIndex)
        {
            nextButtonAvailableOnSuccess = true;
        }

        // HideNextLevelButton is called only when none of the unlock conditions above held.
        if (!nextButtonAvailableOnSuccess)
        {
           successEndScript.HideNextLevelButton();
        }


        //hide the pencil button if it is not available 
        if(!lineDrawer.allowedLineTypeIndexes.Contains(0))
        {
            // With the pencil type (index 0) not allowed, a zero line budget keeps unusable lines
            // out of maxPoint and the line bar.
            lineDrawer.lineDrawLimit = 0;          
        }



        //-- calculate the maximum score for this level


        int maxTotalWaterCapacity = 0;


        //** sum the starting water capacity **//
        foreach (LiquidSpawnerScript spawner in liquidSpawners)
        {
            // The maximum assumes no water is lost, so each spawner's starting capacity is counted
            // in full.
            maxTotalWaterCapacity += spawner.startingWaterCapacity;       
        }

        // Example: 100 water and a 300 line limit give 100×9 + 300×3 = 1800.
        maxPoint = CalculateTotalPoint(maxTotalWaterCapacity, lineDrawer.lineDrawLimit);



        InitStarProgressBar();


        // Hints appear only on package 1, levels 1 to 3; on every other level the info label and
        // arrow are hidden.
        if (packageIndexToLoad == 1 && levelIndexToLoad == 1)
        {
            //-- only on level 1 show this tip 
            Instantiate(tutorial_WaterSpawn);
        }
        else if(packageIndexToLoad == 1 && levelIndexToLoad == 2)
        {
            //-- only 2. level show this tip
            Instantiate(tutorial_LineDraw);
            infoLabel.gameObject.SetActive(true);
            infoLabel.text = Languages.GetValueOf("PencilCaption");
            arrowSprite.gameObject.SetActive(true);
        }
        else if(packageIndexToLoad == 1 && levelIndexToLoad == 3)
        {
            //-- only 3. level show this tip
            Instantiate(tutorial_LineErasing);
            infoLabel.gameObject.SetActive(true);
            infoLabel.text = Languages.GetValueOf("EraserCaption");
            arrowSprite.gameObject.SetActive(true);
        }
        else
        {
            infoLabel.gameObject.SetActive(false);
            arrowSprite.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        lineDrawer.Play();

        //-- play all objects
        LevelObject.PlayAllLevelObjects();
    }

    /// <summary>
    /// The line bar is the remaining budget over globalLineLimit; e.g. limit 300 with 120 used
    /// gives (300−120)/300 = 0.6.
    /// </summary>
    void Update()
    {
        //** change the gravity here for bad boy level **//
        if (packageIndexToLoad == 4)
        {
            // Gravity follows the device tilt at 9.8 per unit of acceleration, and waters are
            // woken every frame so resting particles respond to the change.
            Chipmunk.gravity = new Vector2(Input.acceleration.x * 9.8f, Input.acceleration.y * 9.8f);
            WaterPoolManager.instance.WakeUpWaters();
        }
        else
        {
            Chipmunk.gravity = new Vector2(0.0f, -9.8f);
        }
    
        //** update the progress bars **//
        lineProgressBar.fillAmount = (float)(lineDrawer.lineDrawLimit - lineDrawer.GetUsedLineCount()) / globalLineLimit;

        UpdateStarProgressBar();
    }

    void OnGUI()
    {
    }

    public void InterceptDrawing()
    {
        lineDrawer.InterceptDrawing();
    }

    private void InitStarProgressBar()
    {
        // Floored; e.g. maxPoint 1800 at 50 percent gives 900.
        threeStarPoint = Mathf.FloorToInt(maxPoint * (this.threeStarLimit / 100f));
        twoStarPoint = Mathf.FloorToInt(maxPoint * (this.twoStarLimit / 100f));
    }

    private void UpdateStarProgressBar()
    {
        int currentTotalWater = 0;

        foreach (LiquidSpawnerScript spawner in liquidSpawners)
        {
            currentTotalWater += spawner.GetLeftWaterCount();
        }

        int currentPoint = CalculateTotalPoint(currentTotalWater, lineDrawer.GetLeftLineCount());

        // Each star fills across its own band: star 1 from 0 to twoStarPoint, star 2 from
        // twoStarPoint to threeStarPoint, star 3 from threeStarPoint to maxPoint; Clamp keeps each
        // within 0–1.
        star3FilledSprite.fillAmount = Mathf.Clamp((currentPoint - threeStarPoint) / (float)(maxPoint - threeStarPoint),0.0f,1.0f);
        star2FilledSprite.fillAmount = Mathf.Clamp((currentPoint - twoStarPoint) / (float)(threeStarPoint - twoStarPoint),0.0f,1.0f);
		star1FilledSprite.fillAmount = Mathf.Clamp((float)currentPoint / twoStarPoint,0.0f,1.0f);
    }

    private void BackToMenuInGameButtonClick()
    {
        // Ignored once the level has succeeded, so the success screen's own buttons handle
        // navigation then.
        if (gameState == GameState.Playing || gameState == GameState.Failed)
        {
            StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(BackToMenuInGameFadeDone));
        }
    }

    private void BackToMenuInGameFadeDone()
    {

        //** ROTATION MANAGEMENT **//
        Screen.autorotateToLandscapeLeft = true;
        // Undoes the package 4 rotation lock from Awake before leaving the level.
        Screen.autorotateToLandscapeRight = true;

        // The ad is shown only when levels aren't unlocked by the static flag or by the saved
        // PlayerPrefs flag.
        if (!UserDataManager.unlockAllLevels && PlayerPrefs.GetInt("PopToSave_UnlockAllLevels") == 0)
        {
            AdMobManager.instance.show();
        }

        Application.LoadLevel("MenuScene");
    }

    private void ReplayInGameButtonClick()
    {
        if (gameState == GameState.Playing || gameState == GameState.Failed)
        {
            StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(ReplayInGameFadeDone));
        }
    }

    private void ReplayInGameFadeDone()
    {
        // Inside GameScene the current scene is reloaded; otherwise LoadingScene is entered
        // instead.
        if (Application.loadedLevelName == "GameScene")
        {
            Application.LoadLevel(Application.loadedLevel);
        }
        else
        {
            Application.LoadLevel("LoadingScene");
        }
    }

    private void BackToMenuFadeDone()
    {

        //** ROTATION MANAGEMENT **//
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        if (!UserDataManager.unlockAllLevels && PlayerPrefs.GetInt("PopToSave_UnlockAllLevels") == 0)
        {
			AdMobManager.instance.show();
        }

        Application.LoadLevel("MenuScene");
    }

    public void ReplayButtonClick()
    {
        // No state check here; it also stops the star-fill sound that the end screen may be
        // playing.
        StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(ReplayFadeDone));

        SoundManager2.instance.StopStarFill();
    }

    private void BackToMenuButtonClick()
    {
        StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(BackToMenuFadeDone));
        SoundManager2.instance.StopStarFill();	
    }

    private void NextButtonClick()
    {
        // Incremented before the fade, so the value is already in place when the next scene's
        // Awake reads it.
        levelIndexToLoad++;        

        SoundManager2.instance.StopStarFill();
        StartCoroutine(BlackFaderScript.instance.AnimateFadeInOut(NextFadeDone));
    }

    private void ReplayFadeDone()
    {
        if (Application.loadedLevelName == "GameScene")
        {
            Application.LoadLevel(Application.loadedLevel);
        }
        else
        {
            Application.LoadLevel("LoadingScene");
        }
    }

    private void NextFadeDone()
    {
        Application.LoadLevel("LoadingScene");
    }

    private void FirstCheckBoxStateChange(bool state)
    {
        if (state && gameState == GameState.Playing)
        {
            // Tool switches happen only on a real change of mode or line type, so rechecking the
            // active tool makes no extra ChangeDrawModeTo call; lineTypes must have at least four
            // entries for all four handlers.
            if (lineDrawer.drawMode != DrawMode.Draw || lineDrawer.selectedLineType != lineDrawer.lineTypes[0])
            {
                lineDrawer.selectedLineType = lineDrawer.lineTypes[0];
                lineDrawer.ChangeDrawModeTo(DrawMode.Draw);
            }
        }
    }

    private void SecondCheckBoxStateChange(bool state)
    {
        if (state && gameState == GameState.Playing)
        {
            if (lineDrawer.drawMode != DrawMode.Draw || lineDrawer.selectedLineType != lineDrawer.lineTypes[1])
            {
                lineDrawer.selectedLineType = lineDrawer.lineTypes[1];
                lineDrawer.ChangeDrawModeTo(DrawMode.Draw);
            }
        }
    }

    private void ThirdCheckBoxStateChange(bool state)
    {
        if (state && gameState == GameState.Playing)
        {
            if (lineDrawer.drawMode != DrawMode.Draw || lineDrawer.selectedLineType != lineDrawer.lineTypes[2])
            {
                lineDrawer.selectedLineType = lineDrawer.lineTypes[2];
                lineDrawer.ChangeDrawModeTo(DrawMode.Draw);
            }
        }
    }

    private void FourthCheckBoxStateChange(bool state)
    {
        if (state && gameState == GameState.Playing)
        {
            if (lineDrawer.drawMode != DrawMode.Draw || lineDrawer.selectedLineType != lineDrawer.lineTypes[3])
            {
                lineDrawer.selectedLineType = lineDrawer.lineTypes[3];
                lineDrawer.ChangeDrawModeTo(DrawMode.Draw);
            }
        }
    }

    private void EraserCheckBoxStateChange(bool state)
    {
        // Only switches when play is running and the mode isn't already Erase.
        if (state && gameState == GameState.Playing && lineDrawer.drawMode != DrawMode.Erase)
        {
            lineDrawer.ChangeDrawModeTo(DrawMode.Erase);
        }
    }

    /// <summary>
    /// Each drop of water left is worth 9 points and each unused line unit 3; e.g. 40 water and 78
    /// lines give 360 + 234 = 594.
    /// </summary>
    private int CalculateTotalPoint(int currentWater, int currentLine)
    {
        return CalculateLiquidPoint(currentWater) + CalculateLinePoint(currentLine);
    }


    private int CalculateLiquidPoint(int currentWater)
    {
        return currentWater * 9;
    }

    private int CalculateLinePoint(int currentLine)
    {
        return currentLine * 3;
    }

    private int CalculateStarCount(int totalPoint, int maximumPoint, int threeStarPercentage, int twoStarPercentage)
    {
        // Rounded up; e.g. 594 of 1800 is 33 percent. The three-star percentage is tested first,
        // and anything below both limits still earns 1 star.
        int scorePercentage = Mathf.CeilToInt((float)totalPoint / maximumPoint * 100f);


        if (scorePercentage >= threeStarPercentage)
        {
            return 3;
        }
        else if (scorePercentage >= twoStarPercentage)
        {
            return 2;
        }
        else
        {
            return 1;
        }

    }

    public bool IsGameEnded()
    {
        if (gameState == GameState.Succeed || gameState == GameState.Failed)
        {
            return true;
        }

        return false;
    }

    private void ChangeGameState(GameState newGameState)
    {
        gameState = newGameState;
    }

    public void EndGame(float extraDelay)
    {
        // Makes the end run once; a later EndGame or BadBoyFail after either outcome returns at
        // once.
        if (gameState == GameState.Failed || gameState == GameState.Succeed)
        {
            return;
        }

        ChangeGameState(GameState.Succeed);

        lineDrawer.DisableLineDrawing();
        lineDrawer.DisableErasing();

        // Spawning and drawing are blocked before scoring, so the counts read below no longer
        // change.
        foreach (LiquidSpawnerScript spawner in liquidSpawners)
        {
            spawner.blockSpawn = true;
        }

        //** lets calculate the score **//
        int currentTotalWater = 0;

        foreach (LiquidSpawnerScript spawner in liquidSpawners)
        {
            currentTotalWater += spawner.GetLeftWaterCount();
        }

        // Stars are judged on water and line points alone; the star bonus is added only to the
        // total.
        liquidPoints = CalculateLiquidPoint(currentTotalWater);
        linePoints = CalculateLinePoint(lineDrawer.GetLeftLineCount());

       
        //-- new star we collected on this level
        collectedLeafCount = CalculateStarCount((liquidPoints + linePoints), maxPoint, this.threeStarLimit, this.twoStarLimit);
		// CalculateLeafPoint gives 100, 300 or 600 for 1, 2 or 3 stars; e.g. 594 points and 1 star
		// total 694.
		starPoints = CalculateLeafPoint (collectedLeafCount);
		totalPoints = liquidPoints + linePoints + starPoints; 
		
        //-- store the current highscore for this level if packageIndex and levelIndex is specified correctly
        if (packageIndexToLoad > 0 && levelIndexToLoad > 0)
        {
            // Saving happens only when both indexes are above 0.
            LevelUserData levelUserData = UserDataManager.userData.GetLevelUserData(packageIndexToLoad, levelIndexToLoad);


            // A first clear stores both values; later clears keep the higher star count and the
            // higher score independently.
            if (levelUserData == null)
            {
                //-- first time we are seeing it
                levelUserData = new LevelUserData();
                levelUserData.packageIndex = packageIndexToLoad;
                levelUserData.levelIndex = levelIndexToLoad;

                levelUserData.starCount = collectedLeafCount;
                levelUserData.highScore = totalPoints;

                UserDataManager.userData.levelUserDatas.Add(levelUserData);
            }
            else
            {
                //-- update the star count if higher
                if (collectedLeafCount > levelUserData.starCount)
                {
                    levelUserData.starCount = collectedLeafCount;
                }

                //-- update the score if higher
                if (totalPoints > levelUserData.highScore)
                {
                    levelUserData.highScore = totalPoints;
                }
            }

            // Saved data is written on every success, whether or not a record changed.
            UserDataManager.SaveData();
        }


        StartCoroutine(ShowEndScreen(extraDelay));
    }

    private IEnumerator ShowEndScreen(float extraDelay)
    {
       // The end screen appears 2 seconds plus extraDelay after the end.
       yield return new WaitForSeconds(2.0f + extraDelay);

       NGUITools.SetActive(successEndScript.gameObject,true);
       successEndScript.ShowSuccessEnd();
    }
    

    /// <summary>
    /// Same freeze as EndGame but with no scoring or saving; it shows the second failed screen.
    /// </summary>
    public void BadBoyFail(float extraDelay)
    {

        //-- already finished
        if (gameState == GameState.Failed || gameState == GameState.Succeed)
        {
            return;
        }

        Debug.Log("BAD BOY FAIL");

        ChangeGameState(GameState.Failed);

        lineDrawer.DisableLineDrawing();
        lineDrawer.DisableErasing();

        foreach (LiquidSpawnerScript spawner in liquidSpawners)
        {
            spawner.blockSpawn = true;
        }

        StartCoroutine(ShowFailedScreen(extraDelay));
    }

    private IEnumerator ShowFailedScreen(float extraDelay)
    {
        yield return new WaitForSeconds(2.0f + extraDelay);

        NGUITools.SetActive(this.failedEndScript_2.gameObject, true);
        this.failedEndScript_2.ShowFailedEnd();
    }

    /// <summary>
    /// Any count outside 1–3 earns no bonus.
    /// </summary>
    private static int CalculateLeafPoint(int leafCount)
    {
		if (leafCount == 1) {
			return 100;
		} else if (leafCount == 2) {
			return 300;
		} else if (leafCount == 3) {
			return 600;
		}
        
		return 0;
    }

    public void FailGame()
    {
        // Only the state changes; drawing, spawning and the end screen are left as they are.
        ChangeGameState(GameState.Failed);
    }
}
