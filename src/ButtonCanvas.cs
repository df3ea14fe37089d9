/*
 * Runs the in-level HUD and round flow: axe icons, score and best-score digits, win and loss
 * checks, and scene changes. State is shared with other scripts through PlayerPrefs keys such as
 * Score, BestScore, Atk, ConTinAtk and one key per level name. Start initializes the SDK
 * singleton, registers the video callback, then calls Reset to size the axe count from tagged
 * objects and build the icons. Each throw calls Axed, and Update polls CheckWin and CheckLose
 * while the round is undecided. A win sets next once to start PostWin; a loss opens the lose
 * panel, from which a successful video revives the round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ButtonCanvas : MonoBehaviour
{
    public GameObject axePrefab;
    public GameObject axesParent;
    /// <summary>
    /// Axes left. It also indexes icons: Axed grays child axes-1 and the one-axe video grant
    /// whitens child axes.
    /// </summary>
    public int axes;
    public Color disabledColor;
    public GameObject ScoreBoard;
    public GameObject bestScoreText;
    /// <summary>
    /// Compared with the active scene name in PostWin; a match resets Score and loads level
    /// selection instead of the next build index.
    /// </summary>
    public string totalLevels="50";
    public bool win=false;                    
    public bool lose=false;
    /// <summary>
    /// One-shot flag: CheckWin sets it and Update clears it when it starts PostWin.
    /// </summary>
    public bool next=false;
    /// <summary>
    /// Set when Axed drops axes to zero; PostLose declares a loss only while it is set.
    /// </summary>
    public bool axeOver=false;
    public bool stop=false;
    public GameObject mmCanvas;
    public GameObject inGameCanvas;
    public GameObject losePanel;
    public GameObject videoAdBar;
    public Slider bossSlider;
    public Text levelNumber;
    public GameObject winParticles;
    /// <summary>
    /// Five decimal digits, lowest first, so only the last five digits of a score are drawn.
    /// </summary>
    private int[] scoreDigits = new int[5];
    private int[] bestScoreDigits = new int[5];
    /// <summary>
    /// Alpha of the streak image, lowered by half of deltaTime each frame, so it fades from 1 to 0
    /// in about two seconds.
    /// </summary>
    float color_a = 1.0f;

    /// <summary>
    /// atk and time form a two-second window that opens each time Atk is raised.
    /// </summary>
    private bool atk= false;
    private float time = 0;

    /// <summary>
    /// When true, a revive refills axes only if none remain, and the flag is then cleared.
    /// </summary>
    public bool Boom;

    /// <summary>
    /// Set by PlayVedio so the next successful video grants one axe instead of a revive.
    /// </summary>
    bool addAxes = false;

    /// <summary>
    /// Axe count from Reset; it caps one-axe grants and sets the revive size.
    /// </summary>
    int axeNum;

    /// <summary>
    /// Latch so the streak image is switched on once per scene.
    /// </summary>
    bool ShowGood = false;
    void Start()
    {
          
        
        ASCSDKInterface.Instance.Init();
        // Success grants an axe or revives, depending on addAxes. Failure dims the PlayVideo
        // button or hides WatchAdCircle, depending on the same flag.
        ASCSDKInterface.Instance.OnVideoCallBack = (CallBackStatus status) => {
            if(status == CallBackStatus.SUCCEED)
            {
                if (addAxes)
                {

                    addAxes = false;
                    // Icons are used from the end, so child axes is the first gray one. With
                    // axeNum 5 and axes 3, child 3 turns white and axes becomes 4.
                    if (axes < axeNum)
                    {
                        axesParent.transform.GetChild(axes).GetComponent<Image>().color = Color.white;
                        axes++;
                   }
                }
                else
                {
                    CommonResetValues();
                    if (Boom == false)
                    {

                        // Rounds half of axeNum up: 5 gives 2 plus 1, so icons 0 to 2 turn white
                        // and axes grows by 3.
                        int reviveAxes = axeNum / 2;
                        if (axeNum % 2 != 0)
                        {
                            reviveAxes++;

                        }
                        for (int i = 0; i < reviveAxes; i++)
                        {
                            axesParent.transform.GetChild(i).GetComponent<Image>().color = Color.white;
                            axes++;
                        }
                    }
                    else
                    {
                        if (axes == 0)
                        {
                            int reviveAxes = axeNum / 2;
                            if (axeNum % 2 != 0)
                            {
                                reviveAxes++;

                            }
                            for (int i = 0; i < reviveAxes; i++)
                            {
                                axesParent.transform.GetChild(i).GetComponent<Image>().color = Color.white;
                                axes++;
                            }

                        }
                        Boom = false;
                    }
                }
            }
            else
            {
                if (addAxes)
                {
                    addAxes = false;
                    transform.Find("InGame").Find("PlayVideo").GetComponent<Image>().color = disabledColor;

                }
                else
                {
                    transform.Find("LosePanel").Find("WatchAdCircle").gameObject.SetActive(false);

                }
            }
        };

        
        losePanel.SetActive(false);
        Reset();
    }

     

    // Update is called once per frame
    void Update()
    {
        

        // Four or more consecutive hits show the InGame Image once; later frames fade it.
        if (PlayerPrefs.GetInt("ConTinAtk") >= 4 && ShowGood== false)
        {
            ShowGood = true;
            transform.Find("InGame").transform.Find("Image").gameObject.SetActive(true);        
        }
        if (ShowGood)
        {
            transform.Find("InGame").transform.Find("Image").gameObject.GetComponent<Image>().color = new Vector4(1, 1, 1, color_a -= Time.deltaTime/2);
        }
        // Atk is consumed here and restarts the two-second window. If the window lapses without
        // another Atk, ConTinAtk returns to 0, so a streak needs hits less than two seconds apart.
        if (PlayerPrefs.GetInt("Atk") == 1)
        {
            PlayerPrefs.SetInt("Atk", 0);
            atk = true;
            time = 0;

        }
        if (atk)
        {
            time += Time.deltaTime;
        }
        if (time >= 2)
        {
            time = 0;
            atk = false;
            PlayerPrefs.SetInt("ConTinAtk", 0);

        }

        

        if (!win && !lose)
        {
            CheckWin();
            // While axes is zero, each frame starts another PostLose. The first one to finish sets
            // lose, and later ones find lose already set.
            CheckLose();
        }

        

        // Runs every frame after a loss; LogBestScore only ever raises the stored best.
        if (lose)
        {
            LogBestScore();
            PlayerPrefs.SetInt("ConTinAtk", 0);
            PlayerPrefs.SetInt("Atk", 0);
            losePanel.SetActive(true);
        }

        if (next)
        {
            

            PlayerPrefs.SetInt("ConTinAtk", 0);
            PlayerPrefs.SetInt("Atk", 0);
            // Clearing next here keeps PostWin to a single run. win stays true, so CheckWin is not
            // polled again.
            next = false;
            StartCoroutine(PostWin());
        }

        if (losePanel.activeSelf)
        {
            if (videoAdBar.GetComponent<Image>().fillAmount > 0)
            {
                // fillAmount drops from 1 to 0 in five seconds. After that the video button is
                // disabled and Retry replaces WatchAdBtn.
                videoAdBar.GetComponent<Image>().fillAmount-=Time.deltaTime/5;
            }
            else
            {
                videoAdBar.GetComponentInChildren<Button>(true).interactable = false;
                videoAdBar.transform.parent.Find("Retry").gameObject.SetActive(true);
                videoAdBar.transform.Find("WatchAdBtn").gameObject.SetActive(false);

            }
        }
        //assign score
        levelNumber.text = SceneManager.GetActiveScene().name + "关 ";

        
        // Score4 shows units and Score shows ten-thousands: 1234 loads sprites 0, 1, 2, 3, 4 from
        // Score through Score4.
        scoreDigits[0] = PlayerPrefs.GetInt("Score") % 10;
        scoreDigits[1] = PlayerPrefs.GetInt("Score") / 10 % 10;
        scoreDigits[2] = PlayerPrefs.GetInt("Score") / 100 % 10;
        scoreDigits[3] = PlayerPrefs.GetInt("Score") / 1000 % 10;
        scoreDigits[4] = PlayerPrefs.GetInt("Score") / 10000 % 10;
        ScoreBoard.transform.Find("Score4").GetComponent<Image>().sprite =
        Resources.Load<Sprite>("Score/" + scoreDigits[0].ToString());
        ScoreBoard.transform.Find("Score3").GetComponent<Image>().sprite =
        Resources.Load<Sprite>("Score/" + scoreDigits[1].ToString());
        ScoreBoard.transform.Find("Score2").GetComponent<Image>().sprite =
        Resources.Load<Sprite>("Score/" + scoreDigits[2].ToString());
        ScoreBoard.transform.Find("Score1").GetComponent<Image>().sprite =
        Resources.Load<Sprite>("Score/" + scoreDigits[3].ToString());
        ScoreBoard.transform.Find("Score").GetComponent<Image>().sprite =
        Resources.Load<Sprite>("Score/" + scoreDigits[4].ToString());

        
        // The best score is shown without leading zeros. topDigit is the highest nonzero digit,
        // and child 0 shows it. Children 1..topDigit show the lower digits in order: 4230 gives
        // topDigit=3 and children "4","2","3","0". A best score of 0 hides every child.
        bestScoreDigits[0] = PlayerPrefs.GetInt("BestScore") % 10;
        bestScoreDigits[1] = PlayerPrefs.GetInt("BestScore") / 10 % 10;
        bestScoreDigits[2] = PlayerPrefs.GetInt("BestScore") / 100 % 10;
        bestScoreDigits[3] = PlayerPrefs.GetInt("BestScore") / 1000 % 10;
        bestScoreDigits[4] = PlayerPrefs.GetInt("BestScore") / 10000 % 10;
        int topDigit=0;
        for(int j = bestScoreDigits.Length-1; j >= 0; j--)
        {
            if (bestScoreDigits[j] > 0)
            {
                topDigit = j;
                bestScoreText.transform.GetChild(0).gameObject.SetActive(true);
                
                bestScoreText.transform.GetChild(0).GetComponent<Image>().sprite
                = Resources.Load<Sprite>("Score/" + bestScoreDigits[j].ToString());

                break;
            }
            else
            {
                
                // Positions above topDigit are exactly the leading zeros met here, so hiding child
                // j as the scan passes clears them.
                bestScoreText.transform.GetChild(j).gameObject.SetActive(false);

            }
        }

        for (int i = 1; i <=topDigit; i++)
        {
            bestScoreText.transform.GetChild(i).gameObject.SetActive(true);
            bestScoreText.transform.GetChild(i).GetComponent<Image>().sprite
            = Resources.Load<Sprite>("Score/" + bestScoreDigits[topDigit - i].ToString());
            
        }
        
        

        

        //Check Boss
        GameObject bossParent = GameObject.FindGameObjectWithTag("BossParent");
        if (bossParent != null)
        {
            // The boss slider is shown once a BossParent exists and is not hidden again here.
            bossSlider.gameObject.SetActive(true);
        }

        //Camera BackEvent
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape banks the best score, zeroes Score and returns to level selection.
            LogBestScore();
            PlayerPrefs.SetInt("Score", 0);
            SceneManager.LoadScene("LevelSelection");
        }
        
    }

    /// <summary>
    /// Called from Start. A boss round gets its required count plus 2; otherwise the target count
    /// plus 2 is used, so three targets give 5. Child 0 is kept and whitened, the other icons are
    /// destroyed, and axes-1 new icons are added, so the icon count equals axes.
    /// </summary>
    private void Reset()
    {
        StopAllCoroutines();
        CommonResetValues();
        GameObject bossParent = GameObject.FindGameObjectWithTag("BossParent");
        if (bossParent != null)
        {
            axes = bossParent.GetComponent<BossScript>().noOfAxeRequired+2;
            axeNum = axes;
        }
        else
        {
            GameObject[] targetParents = GameObject.FindGameObjectsWithTag("TargetParent");
            axes = targetParents.Length+2;//要扣掉最開始多的
            axeNum = axes;
        }
        axesParent.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        if (axesParent.transform.childCount > 1)
        {
            for (int i = 1; i < axesParent.transform.childCount; i++)
            {
                Destroy(axesParent.transform.GetChild(i).gameObject);
            }
        }
        for (int i = 0; i < axes - 1; i++)//要扣掉最開始多的
        {
            Instantiate(axePrefab, axesParent.transform);
            
        }
    }

    void CheckWin()
    {
        GameObject[] targetParents = GameObject.FindGameObjectsWithTag("TargetParent");
        GameObject[] bossParent = GameObject.FindGameObjectsWithTag("BossParent");
        // A win needs every TargetParent and BossParent object gone and no loss declared.
        if (targetParents.Length == 0 && bossParent.Length == 0 && !lose)
        {
            win = true;
            lose = false;
            next = true;
        }
    }

    void CheckLose()
    {
        if (axes == 0)
        {
            StartCoroutine(PostLose());
        }

    }

    /// <summary>
    /// Sets the AudioSource on the object winParticles refers to before spawning a copy, so Source
    /// 1 spawns it muted. It then marks the key named after the scene as 1, which LSCanvas reads as
    /// unlocked. On the last level it ends at level selection; otherwise it adds 50 per axe left,
    /// so 3 axes give 150, and loads the next build index.
    /// </summary>
    IEnumerator PostWin()
    {
        yield return new WaitForSeconds(0.5f);
        if (PlayerPrefs.GetInt("Source") == 1)
        {
            winParticles.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            winParticles.GetComponent<AudioSource>().enabled = true;
        }

        Instantiate(winParticles);
        yield return new WaitForSeconds(1.5f);
        OnIntersClick();
        PlayerPrefs.SetInt(SceneManager.GetActiveScene().name,1);

        if (SceneManager.GetActiveScene().name == totalLevels)
        {
            PlayerPrefs.SetInt("Score", 0);
            SceneManager.LoadScene("LevelSelection");
        }
        else
        {
            PlayerPrefs.SetInt("Score", PlayerPrefs.GetInt("Score") + 50 * axes);
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
        

        

    }

    IEnumerator PostLose()
    {
        // The two-second wait lets a last thrown axe clear the level first. lose is set only if
        // the round is still undecided and axeOver holds.
        yield return new WaitForSeconds(2f);
        if (!win && !lose && axeOver)
        {
            lose = true;
            LogBestScore();
        }
    }

    public void Axed()
    {
        // Grays the last white icon, so axes must be above zero when this runs; GameController
        // stops calling it once axeOver is set.
        axesParent.transform.GetChild(axes - 1).GetComponent<Image>().color = disabledColor;
        axes--;
        if (axes <= 0 && !axeOver)
        {
            axeOver = true;
            
        }

        
    }

    void LogBestScore()
    {
        if(PlayerPrefs.GetInt("Score") > PlayerPrefs.GetInt("BestScore")){
            PlayerPrefs.SetInt("BestScore", PlayerPrefs.GetInt("Score"));

        }
    }
    
    public void AddScore(int score)
    {
        PlayerPrefs.SetInt("Score", PlayerPrefs.GetInt("Score") + score);
    }

    
    /// <summary>
    /// Unlike FailRestart, this also clears the streak keys before reloading the scene.
    /// </summary>
    public void Restart()
    {
        PlayerPrefs.SetInt("ConTinAtk", 0);
        PlayerPrefs.SetInt("Atk", 0);
        losePanel.SetActive(false);
        LogBestScore();
        PlayerPrefs.SetInt("Score", 0);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void FailRestart()
    {
        losePanel.SetActive(false);
        LogBestScore();
        PlayerPrefs.SetInt("Score", 0);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    void OnIntersClick()
    {

        if (ASCSDKInterface.Instance.GetIntersFlag())
        {
            // The build index is passed as a string.
            ASCSDKInterface.Instance.ShowInters("" + SceneManager.GetActiveScene().buildIndex);
        }
    }

    public void OnshowVedio()
    {

        // addAxes stays false here, so a successful video takes the revive path.
        if (ASCSDKInterface.Instance.GetVideoFlag())
        {
            ASCSDKInterface.Instance.ShowVideo();
        }
    }

    public void LevelSelection()
    {
        LogBestScore();
        SceneManager.LoadScene("LevelSelection");
    }

    public void ResetAll()
    {
        PlayerPrefs.SetInt("BestScore",0);
        PlayerPrefs.SetInt("Score", 0);
    }

    /// <summary>
    /// Boss rounds get exactly the required count, and target rounds get at least one axe per
    /// remaining target. The first axes icons are whitened, then the round flags are cleared.
    /// </summary>
    public void PostRewardAd()
    {
        StopAllCoroutines();
        GameObject bossParent = GameObject.FindGameObjectWithTag("BossParent");
        if (bossParent != null)
        {
            axes = bossParent.GetComponent<BossScript>().noOfAxeRequired;
        }
        else
        {
            GameObject[] targetParents = GameObject.FindGameObjectsWithTag("TargetParent");
            if (axes < targetParents.Length)
            {
                axes = targetParents.Length;//要扣掉最開始多的
            }
        }
        for (int i = 0; i < axes; i++)
        {
            axesParent.transform.GetChild(i).GetComponent<Image>().color = Color.white;
        }
        CommonResetValues();
        Debug.Log("Revived");
    }

    void CommonResetValues()
    {
        axeOver = false;
        win = false;
        lose = false;
        losePanel.SetActive(false);
        // Refilling the bar restarts its five-second drain on the next loss.
        videoAdBar.GetComponent<Image>().fillAmount = 1;
        videoAdBar.GetComponentInChildren<Button>(true).enabled = true;
    }

    public void Return()
    {
        LogBestScore();
        PlayerPrefs.SetInt("Score", 0);
        SceneManager.LoadScene("LevelSelection");
    }

    public void PlayVedio()
    {
        if (ASCSDKInterface.Instance.GetVideoFlag())
        {
            addAxes = true;
            ASCSDKInterface.Instance.ShowVideo();
        }
    }
}
