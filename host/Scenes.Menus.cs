// The scenes the start puts in and the tests use (see Scenes.cs): the main menu and its screens, and the loading screen.
using System;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The font the menu labels of the scene being made use.</summary>
	static UIFont sFont;

	/// <summary>The main menu scene: the GUIManager with the screens it switches between.</summary>
	public static void MainMenu()
	{
		Common("Menu music");

		GameObject root = Inactive("UI Root", null, null);
		sFont = Make("Font", root.transform, null, typeof(UIFont)).GetComponent<UIFont>();
		// First under the root, so its Awake turns the other screens off before they wake.
		GUIManager manager = Make("GUIManager", root.transform, null, typeof(GUIManager)).GetComponent<GUIManager>();
		GameObject main = Make("Main menu", root.transform, null, typeof(UIPanel), typeof(UIStaticPanelControl));
		MainMenuViewController menu = main.AddComponent<MainMenuViewController>();
		UIStaticPanelControl panel = main.GetComponent<UIStaticPanelControl>();
		menu.LeaderboardButton = MenuButton("Leaderboard", main.transform, panel);
		menu.AchievementsButton = MenuButton("Achievements", main.transform, panel);
		menu.CreditsButton = MenuButton("Credits", main.transform, panel);
		menu.CampaignButton = MenuButton("Campaign", main.transform, panel);
		menu.OptionsButton = MenuButton("Options", main.transform, panel);
		menu.SurvivalButton = MenuButton("Survival", main.transform, panel);
		// Play brings in the campaign and survival buttons, or starts the tutorial while it is unplayed.
		GameObject play = MenuButton("Play", main.transform, panel);
		SubmenuTransition submenu = play.AddComponent<SubmenuTransition>();
		submenu.DelayBetweenEachButton = 0.1f;
		submenu.ButtonsToFlyAway = new[] { play };
		submenu.ButtonsToFlyIn = new[] { menu.CampaignButton, menu.SurvivalButton };
		play.AddComponent<PlayTutorial>().LoadingUIIn = LoadingScreen(root.transform);
		MainMenuLightningControl lightning = Make("Lightning", main.transform).AddComponent<MainMenuLightningControl>();
		lightning.LightningSprite = Make("Lightning sprite", lightning.transform, null, typeof(UISprite)).GetComponent<UISprite>();
		lightning.LightningScreen = Make("Lightning screen", lightning.transform, null, typeof(UISprite));
		lightning.LightningSound = "Lightning";

		GameObject credits = Make("Credits", root.transform);
		CreditsViewController creditsView = credits.AddComponent<CreditsViewController>();
		creditsView.PriviNex = Make("PriviNex", credits.transform);
		Make("Foot", Make("LLeg", Make("Everything", Make("Root", creditsView.PriviNex.transform).transform).transform).transform);
		creditsView.ARDust = Make("AR dust", credits.transform);
		creditsView.BackButton = Button("Back", credits.transform);
		creditsView.ARHead = Button("AR head", credits.transform);
		creditsView.AGHead = Button("AG head", credits.transform);
		creditsView.GWLogo = Button("GW logo", credits.transform);

		GameObject settings = Make("Settings GUI", root.transform);
		SettingsViewController settingsView = settings.AddComponent<SettingsViewController>();
		settingsView.BackButton = Button("Back", settings.transform);
		settingsView.MusicCheckbox = Make("Music", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.SoundCheckbox = Make("Sound", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.IntroCheckbox = Make("Intro", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.CloudCheckbox = Make("Cloud", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));
		settingsView.WeaponCheckbox = Make("Weapon", settings.transform, null, typeof(BoxCollider), typeof(UICheckbox));

		GameObject map = MapGUI(root.transform);
		GameObject warehouse = WarehouseGUI(root.transform);
		manager.GUIs = new[] { main, credits, map, settings, warehouse };
		// Opens the map at once when a level sent the player back to it.
		SubGUIStarter starter = Make("Sub GUI starter", root.transform, null, typeof(SubGUIStarter)).GetComponent<SubGUIStarter>();
		starter.GUIToActivate = "Map GUI";
		root.SetActive(true);
	}

	/// <summary>A main menu button: its collider, and its glow beside it that fades in while it is pressed.</summary>
	static GameObject MenuButton(string name, Transform parent, UIStaticPanelControl panel)
	{
		GameObject button = Button(name, parent);
		button.AddComponent<Animation>();
		UIFadeButton fade = button.AddComponent<UIFadeButton>();
		fade.tweenTarget = Make(name + " glow", parent, null, typeof(UISprite));
		fade.tweenTarget.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
		fade.callWhenFinished = "FinishedTweenColor";
		fade.staticPanelControl = panel;
		return button;
	}

	/// <summary>A label in the scene's font.</summary>
	static UILabel Label(string name, Transform parent)
	{
		UILabel label = Make(name, parent, null, typeof(UILabel)).GetComponent<UILabel>();
		label.font = sFont;
		return label;
	}

	/// <summary>The map screen: ten levels, each with its panel and its lock (a panel with the lock's animation).</summary>
	static GameObject MapGUI(Transform parent)
	{
		GameObject map = Make("Map GUI", parent);
		MapViewController view = map.AddComponent<MapViewController>();
		view.LevelSelectors = new GameObject[10];
		view.LevelLocks = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			view.LevelSelectors[i] = Button("Level " + i, map.transform);
			Make("Panel", view.LevelSelectors[i].transform, null, typeof(UIPanel));
			view.LevelLocks[i] = Make("Lock " + i, map.transform, null, typeof(UIPanel));
			Make("Lock", view.LevelLocks[i].transform, null, typeof(Animation));
		}
		view.LevelName = Label("Level name", map.transform).gameObject;
		view.BackButton = Button("Back", map.transform);
		view.ForwardButton = Button("Forward", map.transform);
		view.MapTitle = Make("Title", map.transform, null, typeof(UISprite)).GetComponent<UISprite>();
		return map;
	}

	/// <summary>
	/// The warehouse screen: five equipped-weapon slots, and the store grid (the four stats, then a
	/// store entry for each weapon and one for each firearm's ammo) seen through the draggable store camera.
	/// </summary>
	static GameObject WarehouseGUI(Transform parent)
	{
		GameObject warehouse = Make("Warehouse home GUI", parent);
		NewWarehouseViewController view = warehouse.AddComponent<NewWarehouseViewController>();
		view.BackButton = Button("Back", warehouse.transform);
		view.GoButton = Button("Go", warehouse.transform);
		view.LoadingUIIn = Inactive("Loading UI in", warehouse.transform, null);
		Faded(view.LoadingUIIn);
		MessageBox box = Make("Message box", warehouse.transform, null, typeof(UIPanel), typeof(BoxCollider)).AddComponent<MessageBox>();
		box.MBLabel = Label("Text", box.transform).gameObject;
		box.TapIconContainer = Make("Tap icon container", box.transform);
		box.TapIcon = Make("Tap icon", box.TapIconContainer.transform, null, typeof(UIPanel));
		box.Text = new[] { "Welcome to the warehouse. Buy and upgrade weapons with your coins.", "Train your stats with XP points, then tap GO." };
		view.MessageBox = box.gameObject;
		view.MessageBox.SetActive(false);
		view.CoinsAvailableLabel = Label("Coins", warehouse.transform);
		view.XPPointsAvailableLabel = Label("XP points", warehouse.transform);
		view.StoreCamera = Make("Store camera", warehouse.transform, null, typeof(Camera), typeof(UIDraggableCamera));
		view.StoreItemsDraggableCamera = view.StoreCamera.GetComponent<UIDraggableCamera>();

		GameObject slots = Make("Equipped weapons", warehouse.transform, null, typeof(UIPanel));
		view.EquippedWeaponSlots = new EquippedWeaponSlot[5];
		for (int i = 0; i < 5; i++)
		{
			EquippedWeaponSlot slot = Button("Slot " + i, slots.transform).AddComponent<EquippedWeaponSlot>();
			slot.Index = i;
			slot.Icon = Make("Icon", slot.transform, null, typeof(UISprite)).GetComponent<UISprite>();
			slot.Glow = Make("Glow", slot.transform, null, typeof(UISprite));
			view.EquippedWeaponSlots[i] = slot;
		}

		view.WeaponStoreGrid = Make("Store grid", warehouse.transform, null, typeof(UIGrid));
		int n = 0;
		foreach (StatType stat in Enum.GetValues(typeof(StatType)))
		{
			StoreItem<StoreStats>(view, (n++).ToString("D2") + stat, 10).Stats = stat;
		}
		for (WeaponName w = WeaponName.Axe; w <= WeaponName.Bowl; w++)
		{
			StoreItem<StoreWeapon>(view, (n++).ToString("D2") + w, 5).StoreWeaponName = w;
		}
		for (WeaponName w = WeaponName.Pistol; w <= WeaponName.Bowl; w++)
		{
			StoreItem<StoreAmmo>(view, (n++).ToString("D2") + w + " ammo", 0).StoreWeaponName = w;
		}
		return warehouse;
	}

	/// <summary>
	/// A store entry in the warehouse grid: a panel with a child for each part the entry shows, named
	/// after its field (a button drags the store camera; Level gets the given number of pips).
	/// </summary>
	static T StoreItem<T>(NewWarehouseViewController view, string name, int pips) where T : MonoBehaviour
	{
		T entry = Make(name, view.WeaponStoreGrid.transform, null, typeof(UIPanel)).AddComponent<T>();
		Transform t = entry.transform;
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			if (f.FieldType == typeof(GameObject))
			{
				GameObject go = f.Name.EndsWith("Label") ? Label(f.Name, t).gameObject : Make(f.Name, t);
				if (f.Name.EndsWith("Button"))
				{
					go.AddComponent<BoxCollider>();
					go.AddComponent<UIDragCamera>();
				}
				f.SetValue(entry, go);
			}
			else if (f.FieldType == typeof(UILabel))
			{
				f.SetValue(entry, Label(f.Name, t));
			}
			else if (f.FieldType == typeof(UISprite))
			{
				f.SetValue(entry, Make(f.Name, t, null, typeof(UISprite)).GetComponent<UISprite>());
			}
			else if (f.FieldType == typeof(UIDraggableCamera))
			{
				f.SetValue(entry, view.StoreItemsDraggableCamera);
			}
			else if (f.FieldType == typeof(GameObject[]))
			{
				GameObject[] level = new GameObject[pips];
				for (int i = 0; i < pips; i++)
				{
					level[i] = Make("Level " + i, t, null, typeof(UISprite));
				}
				f.SetValue(entry, level);
			}
		}
		return entry;
	}

	/// <summary>The loading screen ("levelLoader"): the DataManager with the tips, and the LevelLoader with its tip label.</summary>
	public static void LoadingScreen()
	{
		Make("DataManager", null, null, typeof(DataManager)).GetComponent<DataManager>().Tips = new[]
		{
			"Train your STAMINA in the warehouse to endure more damage.",
			"Upgrade your weapons with the coins you collect.",
			"Buy ammo before you go: a firearm without it is no use.",
		};
		GameObject screen = Make("Level loader");
		screen.AddComponent<LevelLoader>().TipText = Make("Tip", screen.transform, null, typeof(UILabel)).GetComponent<UILabel>();
	}
}
