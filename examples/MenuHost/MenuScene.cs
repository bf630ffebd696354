using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the host's part, since Unity can't run here: builds the objects that the game's scene
/// holds (the menu manager, the three menus with the children their code finds by name, the
/// more-coins and GetJar menus, the costumes and the achievement tabs), loads them, and runs the
/// player loop on one command at a time.
/// </summary>
public class MenuScene
{
	public readonly NMenuManager Manager;
	public readonly MenuStore Store;
	public readonly MenuCostume Costume;
	public readonly MenuAchievements Achievements;
	/// <summary>
	/// MoreCoins and GetJar are bare objects with no children, so Screen lists nothing under them
	/// and only the Escape key, through OnBackButtonPressed, pops them.
	/// </summary>
	public readonly IMenu MoreCoins;
	public readonly IMenu GetJar;

	/// <summary>
	/// Screen searches these in this order and reports the first active one, not the top of the
	/// manager's stack.
	/// </summary>
	readonly IMenu[] m_Menus;

	public MenuScene()
	{
		// Each GameObject adds itself to PlayerLoop.Objects when constructed, so this clears any
		// earlier scene's objects, coroutines, log and time before Load wakes the new ones.
		PlayerLoop.Unload();

		// The menus are created before the manager's object, so in Load their own Start runs
		// before NMenuManager.Start hides them.
		Store = BuildStore();
		Costume = BuildCostume();
		Achievements = BuildAchievements();
		MoreCoins = new GameObject("MenuMoreCoins").AddComponent<IMenu>();
		GetJar = new GameObject("MenuGetJar").AddComponent<IMenu>();
		m_Menus = new IMenu[] { Store, Costume, Achievements, MoreCoins, GetJar };

		// AudioManager plays through GetComponent<AudioSource>() on its own object, so the
		// AudioSource has to sit on this same object.
		GameObject managerObject = new GameObject("MenuManager");
		managerObject.AddComponent<InputManager>();
		managerObject.AddComponent<AudioSource>();
		AudioManager audio = managerObject.AddComponent<AudioManager>();
		// AudioSource.PlayOneShot logs the clip's name, so these names are what appear in the
		// "sound" lines.
		audio.MenuBack = new AudioClip { name = "menu-back" };
		audio.MenuForward = new AudioClip { name = "menu-forward" };
		audio.ShopUpgrade = new AudioClip { name = "shop-upgrade" };

		Manager = managerObject.AddComponent<NMenuManager>();
		// Only these three menus are wired to the manager; Store and Achievements are reached by
		// "open", which pushes them directly.
		Manager.CostumeMenu = Costume;
		Manager.MoreCoinsMenu = MoreCoins;
		Manager.GetJarMenu = GetJar;
		// FireMenuParticles moves this child and plays it, which logs the position.
		Manager.MenuParticles = Child(managerObject, "MenuParticles").AddComponent<ParticleSystem>();

		// Load snapshots the objects built so far, so anything created after this call never gets
		// Awake or Start.
		PlayerLoop.Load();
	}

	/// <summary>
	/// Runs one command, then frames until the slides end, and answers the screen.
	/// </summary>
	public string Run(string command)
	{
		// After trimming, the command is split on single spaces, so "open  store" with two spaces
		// gives an empty argument and the usage reply.
		string[] words = command.Trim().Split(' ');
		// With no argument, open, tap and key report not found, while swipe treats anything but
		// "left" as right.
		string argument = words.Length > 1 ? words[1] : "";

		switch (words[0])
		{
		case "open":
			// PushMenu hides the current top before showing this one, and pushing the same menu
			// twice puts it on the stack twice.
			IMenu menu = argument == "store" ? Store : argument == "costumes" ? Costume : argument == "achievements" ? Achievements : null;
			if (menu == null)
				return "open store|costumes|achievements\n";
			Manager.PushMenu(menu);
			break;

		case "tap":
			// FindObjectsOfType returns only buttons whose object and every parent are active, so
			// buttons of hidden menus can't be tapped. Several menus have a BackButton, and
			// Array.Find takes the first one in creation order.
			ButtonEventHandler button = Array.Find(Component.FindObjectsOfType<ButtonEventHandler>(), b => b.gameObject.name == argument);
			if (button == null)
				return "no active button " + argument + "\n";
			// SendMessage calls OnClick on every component of the button's object that has one.
			button.gameObject.SendMessage("OnClick");
			break;

		case "key":
			KeyCode key;
			// TryParse is case sensitive and also accepts numbers, so "key escape" is refused
			// while "key 2" gives Escape.
			if (!Enum.TryParse(argument, out key))
				return "key LeftArrow|RightArrow|Escape\n";
			// Frame clears KeysDown at its end, so the key counts only for this one frame's
			// Updates.
			PlayerLoop.PressKey(key);
			PlayerLoop.Frame();
			break;

		case "swipe":
			// A press at x 480 and a release at 180 or 780 gives a drag of -300 or +300 along x
			// and none along y. That is past InputManager's 50 minimum, so it raises Left or
			// Right.
			PlayerLoop.Pointer(true, new Vector3(480, 320, 0));
			// Each pointer state needs its own frame, because InputManager sees down and up in
			// separate Updates and Frame resets both flags.
			PlayerLoop.Frame();
			PlayerLoop.Pointer(false, new Vector3(argument == "left" ? 180 : 780, 320, 0));
			PlayerLoop.Frame();
			break;

		default:
			return "commands: open NAME, tap NAME, key NAME, swipe left|right\n";
		}

		// Frames keep running while any coroutine waits. A 0.3 second tween at 1/60 second a frame
		// takes about 18 frames.
		while (PlayerLoop.Busy)
			PlayerLoop.Frame();

		return Screen();
	}

	/// <summary>
	/// The top menu and the saved coins, its active buttons, labels and sprites, then what the stand-ins printed.
	/// </summary>
	string Screen()
	{
		StringBuilder screen = new StringBuilder();
		// The manager hides covered menus, so normally only one of the five is active here.
		IMenu top = Array.Find(m_Menus, menu => menu.gameObject.activeSelf);
		// Coins are read fresh from PlayerData and grouped under N0, so 12500 shows as 12,500 in
		// the current culture's format.
		screen.AppendLine("== " + (top == null ? "no menu" : top.gameObject.name) + " == coins " + PlayerData.Coins.ToString("N0"));

		if (top != null)
		{
			// GetComponentsInChildren skips inactive objects, so hidden rows and buttons are left
			// out.
			screen.AppendLine("buttons: " + string.Join(", ", Array.ConvertAll(top.GetComponentsInChildren<ButtonEventHandler>(), b => b.gameObject.name)));
			foreach (UIWidget widget in top.GetComponentsInChildren<UIWidget>())
			{
				// The parent's name tells same-named widgets apart, such as each row's PriceLabel.
				// No menu root built here carries a widget, so each widget found has a parent.
				string path = widget.transform.parent.gameObject.name + "/" + widget.gameObject.name;
				UILabel label = widget as UILabel;
				// Each widget this file builds is either a label or a sprite, so a non-label casts
				// to UISprite. Line breaks in label text are printed as " / ".
				screen.AppendLine(label != null ? path + ": " + label.text.Replace("\n", " / ") : path + " [" + ((UISprite)widget).spriteName + "]");
			}
		}

		// Lines logged during Load are also still here, so they appear after the first command's
		// screen.
		foreach (string line in PlayerLoop.Log)
			screen.AppendLine("> " + line);
		PlayerLoop.Log.Clear();

		return screen.ToString();
	}

	MenuStore BuildStore()
	{
		GameObject root = new GameObject("MenuStore");
		MenuStore store = root.AddComponent<MenuStore>();

		store.ButtonParentObject = Child(root, "Buttons");
		store.BackButton = Button(store.ButtonParentObject, "BackButton");
		store.FreeCoinsButton = Button(store.ButtonParentObject, "FreeCoinsButton");
		store.MoreCoinsButton = Button(store.ButtonParentObject, "MoreCoinsButton");
		store.MoreGamesButton = Button(store.ButtonParentObject, "MoreGamesButton");
		store.CostumesButtonHandler = Button(store.ButtonParentObject, "CostumesButton");
		store.StoreAlert = Sprite(store.ButtonParentObject, "StoreAlert", "store-alert");

		store.ScrollAnimatorParent = Child(root, "ScrollAnimator");
		store.ScrollPanel = Child(store.ScrollAnimatorParent, "ScrollPanel");
		// SetDragAmount looks up UIPanel on its own object, so both components share ScrollPanel.
		store.ScrollPanel.AddComponent<UIPanel>();
		store.ScrollPanel.AddComponent<UIDraggablePanel>();
		// UITable.Reposition stacks the direct children of Table, and Table sits under ScrollPanel
		// so the draggable panel's bounds take in every row.
		GameObject table = Child(store.ScrollPanel, "Table");
		store.ScrollTable = table.AddComponent<UITable>();

		// Row layouts: upgrades carry UpgradeBarSprite, consumables a QuantityLabel, and permanent
		// items neither.
		string[] upgrade = { "PriceLabel", "CoinIconSprite", "UpgradeBarSprite", "UpgradeTextSprite" };
		string[] consumable = { "PriceLabel", "CoinIconSprite", "QuantityLabel" };
		string[] permanent = { "PriceLabel", "CoinIconSprite", "UpgradeTextSprite" };

		// DoubleCoins is the only row with a fixed price string and no coin icon, and its children
		// are passed one by one through params.
		store.DoubleCoinsProduct = Product(table, "DoubleCoins", "Double the value of every coin.", "$0.99", "PriceLabel", "UpgradeTextSprite");
		// Upgrade rows get no description and no price text here.
		store.SlowTimeProduct = Product(table, "SlowTime", "", "", upgrade);
		store.SprintProduct = Product(table, "Sprint", "", "", upgrade);
		store.InvincibilityProduct = Product(table, "Invincibility", "", "", upgrade);
		store.CoinMultiplierProduct = Product(table, "CoinMultiplier", "", "", upgrade);
		store.MagnetProduct = Product(table, "Magnet", "", "", upgrade);
		store.MultiCoinProduct = Product(table, "MultiCoins", "", "", upgrade);
		// Consumable prices come from PlayerData, so 250 shows as 250 and 2500 as 2,500.
		store.DoubleJumpProduct = Product(table, "DoubleJump", "", PlayerData.DoubleJumpPrice.ToString("N0"), consumable);
		store.ResurrectionProduct = Product(table, "Resurrection", "", PlayerData.ResurrectionPrice.ToString("N0"), consumable);
		store.SuperResurrectionProduct = Product(table, "SuperResurrection", "Lasts for 60 seconds.\nPress space to activate.", PlayerData.SuperResurrectionPrice.ToString("N0"), consumable);
		store.BoostProduct = Product(table, "Boost", "Start a run with a boost.", PlayerData.BoostPrice.ToString("N0"), consumable);
		store.SuperBoostProduct = Product(table, "SuperBoost", "Start a run with a long boost.", PlayerData.SuperBoostPrice.ToString("N0"), consumable);
		store.PermaDoubleJumpProduct = Product(table, "PermaDoubleJump", "Unlimited double jumps.", "", permanent);
		store.PermaBoostProduct = Product(table, "PermaBoost", "Unlimited boosts.", "", permanent);
		store.PermaSuperBoostProduct = Product(table, "PermaSuperBoost", "Unlimited super boosts.", "", permanent);

		return store;
	}

	/// <summary>
	/// A store row: a button with its description label and the named children, labels where the
	/// name ends in Label and sprites otherwise.
	/// </summary>
	static MenuStore.StoreProduct Product(GameObject table, string name, string description, string price, params string[] children)
	{
		// The row object is itself the button, so a product is tapped by its row name, such as
		// "tap Magnet".
		GameObject row = Button(table, name).gameObject;
		Label(row, "ItemDescriptionLabel", description);
		foreach (string child in children)
		{
			// Only PriceLabel receives the price, and other labels such as QuantityLabel start
			// empty. Labels are placed at (300, -20) and sprites at (0, -40), the offsets that
			// UITable's bounds measure.
			if (child.EndsWith("Label"))
				Label(row, child, child == "PriceLabel" ? price : "").transform.localPosition = new Vector3(300, -20, 0);
			else
				Sprite(row, child, child == "UpgradeTextSprite" ? "title-buy" : child == "CoinIconSprite" ? "coin" : "").transform.localPosition = new Vector3(0, -40, 0);
		}
		return new MenuStore.StoreProduct { ParentObject = row };
	}

	MenuCostume BuildCostume()
	{
		GameObject root = new GameObject("MenuCostume");
		MenuCostume menu = root.AddComponent<MenuCostume>();

		menu.BottomButtonParent = Child(root, "Buttons");
		menu.BackButtonHandler = Button(menu.BottomButtonParent, "BackButton");
		menu.LeftArrowHandler = Button(menu.BottomButtonParent, "LeftArrow");
		menu.RightArrowHandler = Button(menu.BottomButtonParent, "RightArrow");
		menu.BuyButtonHandler = Button(menu.BottomButtonParent, "BuyButton");
		// ButtonLabel hangs under BuyButton rather than Buttons, so Screen prints it as
		// BuyButton/ButtonLabel.
		menu.ButtonLabel = Label(menu.BuyButtonHandler.gameObject, "ButtonLabel", "");
		menu.MoreGamesHandler = Button(menu.BottomButtonParent, "MoreGamesButton");

		menu.PanelParent = Child(root, "Panel");
		menu.NameLabel = Label(menu.PanelParent, "NameLabel", "");
		menu.DescLabel = Label(menu.PanelParent, "DescLabel", "");
		menu.PadlockSprite = Sprite(menu.PanelParent, "Padlock", "padlock");
		menu.MoneyParent = Child(menu.PanelParent, "Money");
		menu.CoinLabel = Label(menu.MoneyParent, "CoinLabel", "");
		Sprite(menu.MoneyParent, "CoinIcon", "coin");

		GameObject costumes = Child(menu.PanelParent, "Costumes");
		// Each costume's index in this array becomes part of the PlayerSkin and CostumeOwned keys,
		// so reordering it changes which costume saved data refers to.
		menu.Characters = costumes.AddComponent<GranRunCharacters>();
		// Runner, priced 0, is unlocked from the start, and Golden, being special, always reports
		// locked. Ninja at index 1 stays locked until CostumeOwned1 is set.
		menu.Characters.Characters = new GranRunCharacters.CharacterData[]
		{
			CostumeData(costumes, "Runner", "The classic look.", 0, false),
			CostumeData(costumes, "Ninja", "Silent and quick.", 5000, false),
			CostumeData(costumes, "Pirate", "Arr, coins ahoy!", 10000, false),
			CostumeData(costumes, "Robot", "Runs on batteries.", 20000, false),
			CostumeData(costumes, "Golden", "Shines like treasure.", 0, true),
		};

		GameObject dots = Child(menu.PanelParent, "Dots");
		// There is one dot per costume, so five here.
		menu.SelectionDots = new UISprite[menu.Characters.Characters.Length];
		for (int i = 0; i < menu.SelectionDots.Length; i++)
			menu.SelectionDots[i] = Sprite(dots, "Dot" + i, "dot-empty");

		return menu;
	}

	static GranRunCharacters.CharacterData CostumeData(GameObject parent, string name, string description, int price, bool special)
	{
		GameObject body = Child(parent, name);
		// The costume object holds a Body sprite named after the lowercased costume, and an
		// unnamed Tick sprite that becomes UnlockedSprite.
		Sprite(body, "Body", name.ToLowerInvariant());
		return new GranRunCharacters.CharacterData
		{
			Name = name,
			Description = description,
			ObjectData = body,
			UnlockedSprite = Sprite(body, "Tick", ""),
			Price = price,
			Special = special,
		};
	}

	MenuAchievements BuildAchievements()
	{
		GameObject root = new GameObject("MenuAchievements");
		MenuAchievements menu = root.AddComponent<MenuAchievements>();

		menu.ButtonParentObject = Child(root, "Buttons");
		menu.BackButton = Button(menu.ButtonParentObject, "BackButton");
		menu.GameCenterButton = Button(menu.ButtonParentObject, "GameCenterButton");

		GameObject panel = Child(root, "ScrollPanel");
		menu.ScrollPanel = panel.AddComponent<UIPanel>();
		menu.BestScore = Label(panel, "BestScore", "");
		menu.MostCoins = Label(panel, "MostCoins", "");
		menu.FarthestDistance = Label(panel, "FarthestDistance", "");
		menu.TotalCoins = Label(panel, "TotalCoins", "");
		menu.TotalDistance = Label(panel, "TotalDistance", "");

		// Row i matches AchievementData.Achievements[i]; for example row 0 goes with
		// best_score_100000 and its goal of 100000.
		string[,] tabs =
		{
			{ "High Scorer", "Score 100,000 points in a run." },
			{ "Coin Grabber", "Collect 1,000 coins in a run." },
			{ "Long Haul", "Run 5,000m in a run." },
			{ "Treasure Hoard", "Collect 50,000 coins in all." },
			{ "Marathon", "Run 100,000m in all." },
			{ "Fully Loaded", "Upgrade a powerup all the way." },
		};
		// GetLength(0) counts the rows, six here, named Achievement0 to Achievement5 below.
		menu.Achievements = new MenuAchievements.AchievementTab[tabs.GetLength(0)];
		for (int i = 0; i < menu.Achievements.Length; i++)
		{
			GameObject tab = Child(panel, "Achievement" + i);
			Sprite(tab, "AchievementIcon", "");
			Label(tab, "Title", tabs[i, 0]);
			Label(tab, "Desc", tabs[i, 1]);
			menu.Achievements[i] = new MenuAchievements.AchievementTab { ParentObject = tab };
		}

		return menu;
	}

	/// <summary>
	/// Setting parent also adds the child to the parent's list, which enumeration, FindChild and
	/// GetComponentsInChildren walk.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static ButtonEventHandler Button(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<ButtonEventHandler>();
	}

	static UILabel Label(GameObject parent, string name, string text)
	{
		UILabel label = Child(parent, name).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// A sprite measures 40 by 40 whatever its spriteName is.
	/// </summary>
	static UISprite Sprite(GameObject parent, string name, string spriteName)
	{
		UISprite sprite = Child(parent, name).AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		return sprite;
	}
}
