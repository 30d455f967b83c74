using Biped;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs that run on the shipped data (languages, store), on the booted game.
[Collection("Game")]
public class DataJobsTests
{
    /// <summary>
    /// Runs a console line through the game's command system; the store test uses it to reset the
    /// save and give it coins.
    /// </summary>
    static void Command(string line) { SimpleSingleton<Biped.GameCmd.GameCommandSystem>.Instance.ExecuteGameCommand(line); }

    [Fact]
    public void EachOfferedLanguageGivesItsOwnText()
    {
        // The label's Localization component rewrites its Text on each language change, and the
        // loop reads text.text right after SetLanguage, so the new text must be there at once.
        var label = new GameObject("label");
        Text text = label.AddComponent<Text>();
        label.AddComponent<Localization>().localizedKey = "Level_end_complete";
        LocalizationManager localization = SimpleSingleton<LocalizationManager>.Instance;
        // Two languages that give the same text count once here, and the count check below then
        // fails.
        var shown = new System.Collections.Generic.HashSet<string>();

        var offered = Resources.Load<FontManager>("Font/FontManager").config;
        foreach (FontMap language in offered)
        {
            localization.SetLanguage(language.lang, true);
            shown.Add(text.text);
        }
        // English is set back so the later tests in the shared "Game" collection see the default
        // language.
        localization.SetLanguage("en", true);
        Object.Destroy(label);

        // The font config offers 11 languages; adding or dropping one means changing this number.
        Assert.Equal(11, offered.Count);
        Assert.Equal(offered.Count, shown.Count);
        // A text starting with "[E]" fails the test even when it differs from every other
        // language's text.
        Assert.DoesNotContain(shown, s => s.StartsWith("[E]"));
    }

    // a UI part of a screen, under the screen or under one of its parts
    static T Part<T>(GameObject screen, string name, Component parent = null) where T : Component
    {
        // The RectTransform is given at creation, so the UI components added next sit on a
        // RectTransform and not on a plain Transform.
        var part = new GameObject(name, typeof(RectTransform));
        // Unity's bool test on a Component is false for null, so a part with no parent goes
        // straight under the screen.
        part.transform.SetParent(parent ? parent.transform : screen.transform);
        return part.AddComponent<T>();
    }

    [Fact]
    public void TheCreditsScreenShowsItsCreditsWithTheSavedLanguagesRoles()
    {
        // what the UI scene holds: the credits screen with its video, its scrolled list and one block as the list's template
        var screen = new GameObject("Game_Menu_Credit");
        // The screen stays inactive while its parts are wired, so its components do not wake
        // before their fields are set.
        screen.SetActive(false);
        CreditUINode credits = screen.AddComponent<CreditUINode>();
        credits.player = Part<RawImage>(screen, "Video").gameObject;
        credits.scrollRect = Part<ScrollRect>(screen, "Scroll");
        credits.scrollRect.viewport = Part<Image>(screen, "Viewport", credits.scrollRect).rectTransform;
        credits.scrollRect.content = Part<Image>(screen, "Content", credits.scrollRect.viewport).rectTransform;
        credits.item = Part<CreditUIItem>(screen, "Block", credits.scrollRect.content);
        credits.item.left = Part<TextMeshProUGUI>(screen, "Role", credits.item);
        credits.item.right = Part<TextMeshProUGUI>(screen, "Names", credits.item);
        credits.item.right_shadow = Part<TextMeshProUGUI>(screen, "Shadow", credits.item);
        credits.item.background = Part<Image>(screen, "Background", credits.item);
        GameMenuManager menus = GameMenuManager.GetInstance();
        // The screen exists before this refresh, so the menu manager can take it in.
        menus.RefreshUINode();
        // Each visit in Shown returns the menus to this state.
        MenuUINodeState before = menus.GetTopNodeState();
        // The user prefs are copied because ChangeLanguage writes into the save, and the copy is
        // put back once both languages are read.
        var prefs = new System.Collections.Generic.List<UserPrefStat>(ArchiveManager.data.UserPref);
        string[] Shown(string language)
        {
            ArchiveManager.data.ChangeLanguage(language);
            SimpleSingleton<LocalizationManager>.Instance.Init(); // as the boot reads the save
            menus.SetNodeState(MenuUINodeState.Game_NodeState_Credit);
            // One frame lets the credits screen fill its list before the blocks are read.
            EngineHost.RunFrame(1f / 60f);
            string[] blocks = System.Array.ConvertAll(credits.scrollRect.content.GetComponentsInChildren<CreditUIItem>(),
                block => block.left.text + ":" + block.right.text);
            // The screen is left after each visit, so the next language's visit opens it again and
            // rebuilds its list in that language.
            menus.SetNodeState(before);
            EngineHost.RunFrame(1f / 60f);
            return blocks;
        }

        string[] french = Shown("fr");
        string[] chinese = Shown("zh");
        ArchiveManager.data.UserPref = prefs;
        // Init runs again so the localization follows the restored prefs and not the last language
        // read.
        SimpleSingleton<LocalizationManager>.Instance.Init();
        Object.Destroy(screen);

        // In French only the roles are translated and the names stay in English; in Chinese both
        // parts are translated.
        Assert.Equal(new[] { "Conception:The project team", "Programmation:The project team", "Graphismes:The project team",
            "Remerciements:You, for playing" }, french);
        Assert.Equal(new[] { "设计:项目组", "程序:项目组", "美术:项目组", "特别感谢:正在游玩的你" }, chinese);
    }

    [Fact]
    public void BuyingTheHatInTheStoreTakesItsPriceInCoins()
    {
        // The save starts from 0 coins plus 150. The hat's 100 leaves the 50 checked at the end.
        Command("clear");
        Command("addcoin 150");
        // what the avatar preview prefab holds: a camera and a pivot for the model
        GameObject preview = SimpleSingleton<SuitManager>.Instance.avatarPreview;
        // Each load returns the same prefab object, so its camera and pivot are added only once in
        // a run.
        if (!preview.GetComponent<AvatarPreview>())
        {
            new GameObject("Camera", typeof(Camera)).transform.SetParent(preview.transform);
            preview.AddComponent<AvatarPreview>().pivot = new GameObject("Pivot").transform;
        }
        // what the UI scene holds: the store screen with its lists and texts, and one item slot as the list's template
        var screen = new GameObject("Game_Menu_Store");
        screen.SetActive(false);
        StoreUINode store = screen.AddComponent<StoreUINode>();
        store.tabList = Part<UINodeList>(screen, "TabList");
        store.itemList = Part<UINodeList>(screen, "ItemList");
        Part<ScrollRect>(screen, "Scroll", store.itemList).content = Part<Image>(screen, "Content", store.itemList).rectTransform;
        StoreUIItem slot = Part<UINodeListItem>(screen, "Item", store.itemList).gameObject.AddComponent<StoreUIItem>();
        slot.equipedIcon = Part<Image>(screen, "Equiped", slot);
        slot.itemIcon = Part<Image>(screen, "Icon", slot);
        slot.priceIcon = Part<Image>(screen, "PriceIcon", slot);
        slot.priceTxt = Part<TextMeshProUGUI>(screen, "Price", slot);
        store.itemNameText = Part<TextMeshProUGUI>(screen, "Name");
        store.goldTxt = Part<TextMeshProUGUI>(screen, "Gold");
        store.joystickHint = Part<JoystickHint>(screen, "Hint");
        store.joystickHint.item = Part<Image>(screen, "Item", store.joystickHint).transform;
        store.previewImage = Part<RawImage>(screen, "Preview");
        GameMenuManager menus = GameMenuManager.GetInstance();
        menus.RefreshUINode();
        MenuUINodeState before = menus.GetTopNodeState();

        menus.SetNodeState(MenuUINodeState.Game_NodeState_Store);
        EngineHost.RunFrame(1f / 60f);
        // Item 0 is "none". Confirming it costs nothing and must not unlock trophy 4.
        store.OnMouseEnter(store.itemList.GetElemenet(0).gameObject);
        store.OnItemSelectConfirmed(); // "none", free
        // This is read between the two choices, so it shows that "none" alone gives no trophy.
        bool noneGaveTrophy = ArchiveManager.data.TrophyUnlockList.Exists(t => t.trophyId == 4);
        store.OnMouseEnter(store.itemList.GetElemenet(1).gameObject);
        // Item 1 is the hat. Buying it takes 100 of the 150 coins, unlocks outfit 1 and equips it.
        store.OnConfirmPurchase();
        menus.SetNodeState(before);
        EngineHost.RunFrame(1f / 60f);
        Object.Destroy(screen);

        Assert.Equal(50, ArchiveManager.data.collectData.GetItemCollectCount(ItemType.Item_Type_Coin));
        Assert.True(ArchiveManager.GetInstance().isOutfitUnlock(1));
        Assert.True(OutfitManager.GetInstance().isOutfitEquiped(1, 1));
        Assert.False(noneGaveTrophy);
        Assert.Contains(ArchiveManager.data.TrophyUnlockList, t => t.trophyId == 4); // "Unlock an outfit"
    }
}
