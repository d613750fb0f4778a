/*
 * Scene-wide game controller. Awake initializes static data, the object pool, the spawner, the
 * player, allies and tasks, in that order. It then loads the current mission and wires up reward
 * handling for kills and mission completion. It also owns pause and resume through Time.timeScale,
 * scene changes, and saving progress when the app is paused or quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// главный контроллер игры
public class MainConroller : MonoBehaviour{

    static MainConroller instance = null;
    public static MainConroller Instance
    {
        get
        {
            if (instance == null)
            {
                // Found lazily the first time it is used, then cached.
                instance = FindObjectOfType<MainConroller>();
            }
            return instance;
        }
    }

    [SerializeField] public PlayerController player;
    [SerializeField] public MonoPull pull;
    [SerializeField] public BotController spawn_controller;
    [SerializeField] public TaskController task_controller;
    [SerializeField] public PopupInfo popup;
    [SerializeField] public Text gold;
    [SerializeField] public AllyController ally_controller;
    [SerializeField] public UnityStandardAssets.CrossPlatformInput.MobileControlRig MCR;
    [SerializeField] public WinScreen win_screen;
    [SerializeField] public GameObject lose_screen;
    [SerializeField] public TutorialController Tutor;
    [SerializeField] public Transform water;
    [SerializeField] public GameObject Loading;

        /// <summary>
        /// awake, загрузка элементов
        /// </summary>
    public void Awake()
    {
        // StaticData goes first because the pool, task and gold setup below read from it.
        StaticData.Init();
        pull.Init();

        spawn_controller.Init();
        // Each spawner death event pays out gold through RewardForKill.
        spawn_controller.OnDeath += RewardForKill;

        player.Init();
        ally_controller.Init();

        task_controller.Init();
        task_controller.SetTask(StaticData.MissionLevel);
        task_controller.OnComplete += () =>
        {
            // The rating prompt appears only after missions 3, 5 and 7.
            if(StaticData.MissionLevel==3 || StaticData.MissionLevel == 5 || StaticData.MissionLevel == 7)
                AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();
            win_screen.Show(task_controller.Current_task.reward);

            // The next mission unlocks only when the highest unlocked mission is completed and it
            // is still below MaxLevel.
            if (StaticData.MissionLevel == StaticData.HigestLevel && StaticData.HigestLevel < StaticData.MaxLevel)
            {
                StaticData.HigestLevel++;
            }
            StaticData.AddGold(task_controller.Current_task.reward); 
            StaticData.Save();
            GMHZ_Show.Instance.ShowNow();
        };
        gold.text = StaticData.GoldCurrent.ToString();
        // The timed display is enabled only for mission level 0.
        GMHZ_Show.Instance.show_on_timer = StaticData.MissionLevel == 0;
        GMHZ_Show.Instance.ShowNow();
        // The tutorial shows until the "TutorialCompleted" preference is set to a nonzero value.
        if (PlayerPrefs.GetInt("TutorialCompleted", 0) == 0)
        {
            Tutor.Show();
        }
    }
    public void Rate() 
    {
        AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();
    }

    private void RewardForKill(NPCBehaviour sender)
    {
        // A level-up is detected by comparing the level before and after AddGold, because gold can
        // raise the level.
        int prev_level = StaticData.PlayerLevel;
        StaticData.AddGold(sender.reward);
        if (StaticData.PlayerLevel > prev_level)
        {
            if (StaticData.MissionLevel == 0)
            {
                GMHZ_Show.Instance.ShowNow();
            }
            popup.Show("Level UP!");
            player.AvalvlText.text = StaticData.PlayerLevel.ToString();
           
        }
        gold.text = StaticData.GoldCurrent.ToString();
        InGamePopup inGamePopup = pull.Pop("Popup").GetComponent<InGamePopup>();
        inGamePopup.Show(player.transform.position, Color.yellow, "+" + sender.reward.ToString());
        // The popup is moved 12 units along the player's local Z axis, so it appears in front of
        // the player.
        inGamePopup.transform.Translate(new Vector3(0, 0, 12), player.transform);
    }

    public void Pause()
    {
        MCR.ShowStick(false);
        // Time.timeScale 0 stops time-scaled updates and physics.
        Time.timeScale = 0;
    }

    public void Play(bool showStick=true)
    {
        if (showStick)
        {
            MCR.ShowStick(true);
        }
        Time.timeScale = 1;
    }


    public void Restart()
    {
        // timeScale carries across scene loads, so each scene change first restores it to 1 with
        // the stick hidden.
        Play(false);
        SceneManager.LoadScene("Game");
    }

    public void Menu()
    {
        Play(false);
        Loading.SetActive(true);
        SceneManager.LoadScene("Menu");

    }

    public void NextLevel()
    {
        Play(false);
        // The next mission is saved before reloading, so the new scene's Awake reads it.
        StaticData.MissionLevel++;
        StaticData.Save();
        SceneManager.LoadScene("Game");
    }

    [ContextMenu("LoadHigest")]
    public void LoadLast()
    {
        StaticData.MissionLevel = StaticData.HigestLevel;
        SceneManager.LoadScene("Game");
    }

    [ContextMenu ("Clear")]
    void Clear()
    {
        // Wipes all saved preferences, including progress and the tutorial flag.
        PlayerPrefs.DeleteAll(); 
    }

    void OnApplicationPause(bool pauseStatus)
    {
        StaticData.Save();
    }

    void OnApplicationQuit()
    {
        StaticData.Save();
    }

}
