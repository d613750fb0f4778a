// The Menu scene as the designer laid it out in the editor, built in code.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class MenuScene
{
    public static void Build()
    {
        var canvas = Obj("Canvas", null, typeof(RectTransform)).transform;
        var prefabs = Obj("Prefabs", canvas, typeof(RectTransform));
        var block = Obj("PrefabBlock", prefabs.transform, typeof(RectTransform), typeof(GridLayoutGroup));
        var btn = Obj("PrefabBtn", prefabs.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(LvlButton));
        btn.GetComponent<Image>().sprite = Sprite.Create("LevelLocked");
        btn.GetComponent<LvlButton>().btn = btn.GetComponent<Button>();
        btn.GetComponent<LvlButton>().label = Label("Number", btn.transform);
        prefabs.SetActive(false);

        var menu = Add<MenuController>(Obj("MenuController", canvas));
        var main = Obj("MainMenu", canvas, typeof(RectTransform));
        var levels = Obj("Levels", main.transform, typeof(RectTransform), typeof(GridLayoutGroup));
        levels.GetComponent<GridLayoutGroup>().spacing = new Vector2(40, 40);
        ((RectTransform)levels.transform).sizeDelta = new Vector2(1200, 700);
        Btn("Survive", main.transform, menu.LoadSurvive);
        Btn("Quit", main.transform, menu.Quit);
        var loading = Obj("Loading", canvas, typeof(RectTransform));
        Label("LoadingText", loading.transform, "Loading...");
        menu.ProgressBar = Slide("ProgressBar", loading.transform);
        loading.SetActive(false);

        menu.lvl_opened = Sprite.Create("LevelOpened");
        menu.lvl_completed = Sprite.Create("LevelCompleted");
        menu.Levels = (RectTransform)levels.transform;
        menu.PrefabBlock = block.GetComponent<GridLayoutGroup>();
        menu.PrefabBtn = btn.GetComponent<LvlButton>();
        menu.Forw = Btn("Forw", main.transform, () => menu.Swipe(1));
        menu.Prew = Btn("Prew", main.transform, () => menu.Swipe(-1));
        menu.Loading = loading;
        menu.MainMenu = main;
    }
}
