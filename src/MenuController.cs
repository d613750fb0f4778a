/*
 * Main menu. Awake builds level buttons into pages of CountInGroup, shows the first page, and
 * unlocks buttons from saved progress. Swipe switches pages and the arrow buttons. Starting a
 * level or survival mode shows a loading screen and loads the "Game" scene asynchronously behind a
 * progress bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    public Sprite lvl_opened;
    public Sprite lvl_completed;
    public RectTransform Levels;
    public LvlButton PrefabBtn;
    public GridLayoutGroup PrefabBlock;
    public List<LvlButton> lvl_buttons;
    public Button Forw;
    public Button Prew;
    [SerializeField] private bool openAllLevels;
    private float Spacing;
    [SerializeField] public GameObject Loading;
    [SerializeField] public GameObject MainMenu;
    [SerializeField] public Slider ProgressBar;
    [Header("CountLevels = StaticData.Maxlevel")]public int CountLevels;
    public List<GameObject> Blocks;
    public int currentBlock;

    public bool isOpenMission;
    public int CountInGroup = 15;
    private GridLayoutGroup GLG_Block;

    private void Awake()
    {
        StaticData.Init();
        // The serialized CountLevels is always replaced by StaticData.MaxLevel.
        CountLevels = StaticData.MaxLevel;

        Forw.interactable = true;
        Prew.interactable = false;

		lvl_buttons = new List<LvlButton> ();
        GLG_Block = Instantiate(PrefabBlock);
        GLG_Block.transform.SetParent(Levels);
        GLG_Block.transform.localScale = Vector3.one;
        GLG_Block.name = "Block_1";
        GLG_Block.gameObject.SetActive(true);
        Blocks.Add(GLG_Block.gameObject);

        GridLayoutGroup grid_block = Levels.GetComponent<GridLayoutGroup>();
        Spacing = grid_block.spacing.x;
        // Half the grid spacing on each side gives the pages even outer margins.
        grid_block.padding.left = (int)Spacing / 2;
        grid_block.padding.right = (int)Spacing / 2;

        int btn_block = 1;
        for (int i = 1; i <= CountLevels; i++)
        {
            LvlButton pref = Instantiate(PrefabBtn);
            pref.transform.SetParent(GLG_Block.transform);
            pref.transform.localScale = Vector3.one;
            // The button goes into the current page before the page check below, so the
            // CountInGroup-th button ends its page.
            pref.Set(i, LoadLevel, false);
            // A new inactive page starts after every CountInGroup-th button, except after the last
            // one. For example, 40 levels with 15 per page give pages of 15, 15 and 10; 30 levels
            // give two pages, not an empty third.
            if(i % CountInGroup == 0 && i != 0 && i != CountLevels)
            {
                ++btn_block;
                GLG_Block = Instantiate(PrefabBlock);
                GLG_Block.transform.SetParent(Levels);
                GLG_Block.transform.localScale = Vector3.one;
                GLG_Block.name = "Block_" + btn_block;
                GLG_Block.gameObject.SetActive(false);
                Blocks.Add(GLG_Block.gameObject);
            }
            lvl_buttons.Add(pref);
        }
        OpenLevels();
    }

    public void Swipe(int dir)
    {
        currentBlock += dir;
        // The modulo wraps a forward step past the last page back to page 0.
        currentBlock = currentBlock % Blocks.Count;

        foreach (var item in Blocks)
        {
            item.SetActive(false);
        }
        Blocks[currentBlock].SetActive(true);

        // Prew is disabled on the first page and Forw on the last, which limits how Swipe is
        // called.
        Prew.interactable = currentBlock == 0 ? false : true;
        Forw.interactable = currentBlock == Blocks.Count - 1 ? false : true;

    }

    public void OpenLevels()
    {
        
        int openLvl = 0;

        if (openAllLevels)
        {
            openLvl = CountLevels; // откроет все
        }
        else
        {
            openLvl = StaticData.HigestLevel;
        }

        // Buttons 1 through openLvl get the completed sprite and are marked Open.
        for (int i = 0; i < openLvl; i++)
        {
            lvl_buttons[i].btn.interactable = true;
            lvl_buttons[i].GetComponent<Image>().sprite = lvl_completed;
            lvl_buttons[i].Open = true;
        }
        // The current mission's button, at index MissionLevel - 1, gets the opened sprite. Mission
        // 0 is survival mode and has no button.
        if (StaticData.MissionLevel != 0)
        {
            lvl_buttons[StaticData.MissionLevel - 1].btn.interactable = true;
            lvl_buttons[StaticData.MissionLevel - 1].GetComponent<Image>().sprite = lvl_opened;
        }


    }

    public void LoadSurvive()
    {
        // Mission level 0 is survival mode.
        StaticData.MissionLevel = 0;
        LoadLevel();
    }

    public void LoadLevel()
    {
        MainMenu.SetActive(false);
        Loading.SetActive(true);
        StartCoroutine(cr_LoadLevel());
    }

    IEnumerator cr_LoadLevel(){


        AsyncOperation ao = SceneManager.LoadSceneAsync("Game");
        float time = 3f;
        float timeCounter = 0f;
        while(timeCounter < time)
        {
            // Unscaled time keeps the bar moving even when timeScale is 0. The bar fills over a
            // fixed 3 seconds, independent of real load progress.
            timeCounter += Time.unscaledDeltaTime;
            ProgressBar.value = timeCounter / time;
            yield return null;
        }
       
        ProgressBar.value = 1f;
        while (!ao.isDone){
            yield return null;
        }
        ao.allowSceneActivation = true;
        yield return null;
    }

    [ContextMenu ("Clear")]
    public void ClearData()
    {
        PlayerPrefs.DeleteAll();
    }

    private void Update()
    {
        // The Escape key quits the application.
        if (Input.GetKeyDown(KeyCode.Escape))
            Quit();
    }

    public void Quit()
    {
        Application.Quit();
    }
}
