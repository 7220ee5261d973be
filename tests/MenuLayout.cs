using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The menu scene for tests. Each object a MenuBrain inspector field holds is made and named after
/// the field (arrays: field0, field1..., field2_0 after a digit; an xAnim or xRenderer field sits on
/// x's object), except those the code finds by name: menu_saveslotN, deleteN, music and sound (the
/// save screen's renderers), the keep's PartyButtonN and the tavern's leftArrow, rightArrow and
/// hireButton. The town's buildings, one "exit" + screen name per menu, the warning's okay/cancel,
/// each window's field + "Okay"/"Cancel" and the merchant's merchantPortraitN are added. Every
/// screen sits at the camera x its menu moves to,
/// with its buttons on the layers of the masks that raycast them; windows are parked at y 7.
/// Build() makes the database first, or keeps the one a level load left (setup changes it before
/// the menu wakes), then the menu as a scene, so MenuBrain's Awake finds it all wired.
/// </summary>
public class MenuLayout
{
	public const int Item = 8, Party = 9, Upgrade = 10, Cancel = 11, Okay = 12, Exit = 13;
	public static readonly Dictionary<string, float> Screens = new Dictionary<string, float> {
		{ "town", -20 }, { "armory", 0 }, { "merchant", -40 }, { "academy", -60 }, { "tavern", -80 },
		{ "keep", -100 }, { "map", 20 }, { "saves", 40 }, { "intro", 60 } };
	static readonly Dictionary<string, int> Sizes = new Dictionary<string, int> {
		{ "inventoryIcons", 24 }, { "inventoryIcons2", 28 }, { "skillIcons", 12 }, { "keepIcons", 12 }, { "keepLevels", 12 },
		{ "redSquares", 20 }, { "merchantArrows", 8 }, { "litLines", 6 }, { "litSticks", 5 }, { "skillGreyouts", 10 },
		{ "mapIcons", 12 }, { "mapJunk", 12 }, { "sounds", 8 }, { "tutorialStrings", 17 }, { "dialogStrings", 6 },
		{ "saveSlotRenderers", 3 }, { "deleteRenderers", 3 }, { "narratorRenderer", 2 }, { "characterSheetWeapons", 2 } };

	public Database DB;
	public MenuBrain Brain;
	public Camera Camera;
	public readonly Dictionary<string, Transform> Objects = new Dictionary<string, Transform>();

	[System.Runtime.CompilerServices.IndexerName("Object")]
	public Transform this[string name] { get { return Objects[name]; } }

	public static MenuLayout Build(Action<Database> setup = null)
	{
		MenuLayout m = new MenuLayout();
		GameObject kept = GameObject.Find("**DATABASE");
		m.DB = kept ? kept.GetComponent<Database>() : new GameObject("**DATABASE").AddComponent<Database>();
		if (setup != null) setup(m.DB);
		// Prefabs the menu instantiates: weapon models and the map's icons and sticks.
		foreach (ItemData item in m.DB.itemDB)
			if (item.ingameModel != "none") Host.RegisterResource(item.ingameModel, new GameObject(item.ingameModel));
		Host.RegisterResource("Weapons/shield1", new GameObject("shield1"));
		Host.RegisterResource("Weapons/shield2", new GameObject("shield2"));
		foreach (string e in new[] { "ArrowRight", "ArrowLeft", "Crown", "Checkbox", "Skullface", "Lock", "darkStick0", "darkStick1",
			"darkStick2", "darkStick3", "lightStick0", "lightStick1", "lightStick2", "lightStick3" })
			Host.RegisterResource("MapElements/" + e, m.Button(e, Item, new Vector3(0, 50, 0)).gameObject);
		Host.Scene(m.Wire);
		return m;
	}

	void Wire()
	{
		Camera = Make("Main Camera", new Vector3(Screens["town"], 0, -10)).gameObject.AddComponent<Camera>();
		Objects["cameraLens"] = Objects["cameraTransform"] = Camera.transform;
		Brain = new GameObject("MenuBrain").AddComponent<MenuBrain>();
		foreach (FieldInfo f in typeof(MenuBrain).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			Type t = f.FieldType;
			if (t == typeof(LayerMask))
				f.SetValue(Brain, (LayerMask)(1 << Array.IndexOf(new[] { "itemMask", "partyMask", "upgradeMask", "cancelMask", "okayMask", "exitMask" }, f.Name) + Item));
			else if (t == typeof(string[]))
				f.SetValue(Brain, Array.ConvertAll(new int[Sizes[f.Name]], i => ""));
			else if (t.IsArray)
			{
				int n;
				Array a = Array.CreateInstance(t.GetElementType(), Sizes.TryGetValue(f.Name, out n) ? n : f.Name.EndsWith("Models") ? DB.partyDB.Length : 4);
				if (t != typeof(GameObject[]) && f.Name != "mapIcons" && f.Name != "mapJunk")
					for (int i = 0; i < a.Length; i++) a.SetValue(Part(Name(f.Name, i), t.GetElementType()), i);
				f.SetValue(Brain, a);
			}
			else if (typeof(Component).IsAssignableFrom(t) && t != typeof(Database))
				f.SetValue(Brain, Part(f.Name, t));
		}
		for (int i = 0; i < 17; i++) Brain.tutorialStrings[i] = "tutorial" + i;
		for (int i = 0; i < 6; i++) Brain.dialogStrings[i] = "dialog" + i;
		Brain.tutorialText.parent = Camera.transform;
		Brain.tutorialText.localPosition = new Vector3(0, 10, 5);
		// The armory's, merchant's and tavern's windows over their screens, each with its okay and cancel.
		string[] windows = { "upgradeWindow", "armory", "vendorWindow", "merchant", "hireScreen", "tavern" };
		for (int i = 0; i < windows.Length; i += 2)
		{
			Transform w = this[windows[i]];
			w.position = new Vector3(Screens[windows[i + 1]], 7, 0);
			Button(windows[i] + "Okay", Okay, w.position + new Vector3(-2, -3, -1)).parent = w;
			Button(windows[i] + "Cancel", Cancel, w.position + new Vector3(2, -3, -1)).parent = w;
		}
		// The upgrade, sell/buy and battle buttons on upgradeMask, hidden as the code hides them; the
		// tavern's arrows and hire button on partyMask under the animation they play.
		Place(Brain.upgradeButton, new Vector3(Screens["armory"] + 3, 5, 0), Upgrade);
		Place(Brain.vendorButton, new Vector3(Screens["merchant"] + 3, 5, 0), Upgrade);
		Place(Brain.battleButton, new Vector3(Screens["map"] + 3, 8, 0), Upgrade);
		Transform recruit = Make("recruitButtons", new Vector3(Screens["tavern"], -4.5f, 0));
		Animation recruitAnim = recruit.gameObject.AddComponent<Animation>();
		foreach (string clip in new[] { "idle", "right", "hire" }) Clip(recruitAnim, clip);
		string[] recruitButtons = { "leftArrow", "rightArrow", "hireButton" };
		for (int i = 0; i < 3; i++)
		{
			Transform b = Make(recruitButtons[i], new Vector3(Screens["tavern"] - 3 + 2 * i, -4.5f, 0));
			Place(b, b.position, Party);
			b.parent = recruit;
		}
		foreach (string clip in new[] { "run", "idle", "select" }) Clip(Brain.narratorAnim, clip);
		Clip(Brain.vendorWindowAnim, "Action");

		// The save screen: slots, deletes and toggles on exitMask; the warning's buttons go with it.
		float x = Screens["saves"];
		for (int i = 0; i < 3; i++)
		{
			Place(Brain.saveSlotRenderers[i].transform, new Vector3(x - 3 + 3 * i, 2, 0), Exit);
			Place(Brain.deleteRenderers[i].transform, new Vector3(x - 3 + 3 * i, 0, 0), Exit);
		}
		Place(Brain.musicRenderer.transform, new Vector3(x - 2, -3, 0), Exit);
		Place(Brain.soundRenderer.transform, new Vector3(x + 2, -3, 0), Exit);
		Brain.warningScreen.position = new Vector3(x, 7, -1);
		Button("okay", Okay, Brain.warningScreen.position + new Vector3(-2, -2, 0)).parent = Brain.warningScreen;
		Button("cancel", Cancel, Brain.warningScreen.position + new Vector3(2, -2, 0)).parent = Brain.warningScreen;

		// The town's buildings on okayMask, each but home with a press clip.
		string[] buildings = { "armory", "merchant", "academy", "tavern", "battle", "keep", "home" };
		for (int i = 0; i < buildings.Length; i++)
			Button(buildings[i], Okay, new Vector3(Screens["town"] - 4.5f + 1.5f * i, 0, 0));
		// Each menu's exit at the screen's left, its icons in a grid, its portraits below.
		foreach (string menu in new[] { "armory", "merchant", "academy", "tavern", "keep", "map" })
			Button("exit" + menu, Exit, new Vector3(Screens[menu] - 6, 3, 0));
		Grid(Brain.inventoryIcons, "armory", Brain.portraitButtons);
		// The merchant's portraits, where a dragged bag item is offered for sale, have no field.
		Grid(Brain.inventoryIcons2, "merchant", Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => Make("merchantPortrait" + i, Vector3.zero)));
		Grid(Brain.skillIcons, "academy", Brain.portraitButtons2);
		Grid(Brain.keepIcons, "keep", Brain.portraitButtons3);

		Brain.mapGeo.position = new Vector3(Screens["map"], 0, 0);
		// The narrator walks in from just left of the intro screen, dark.
		Brain.narrator.position = new Vector3(Screens["intro"] - 0.5f, -1, 0);
		foreach (Renderer r in Brain.narratorRenderer) r.material.color = Color.black;
	}

	// The renderers the save screen finds by name, and the keep's portraits.
	static string Name(string field, int i)
	{
		if (field == "saveSlotRenderers") return "menu_saveslot" + (i + 1);
		if (field == "deleteRenderers") return "delete" + (i + 1);
		if (field == "portraitButtons3") return "PartyButton" + (i + 1);
		return field + (char.IsDigit(field[field.Length - 1]) ? "_" : "") + i;
	}

	object Part(string name, Type t)
	{
		if (name == "musicRenderer") name = "music";
		if (name == "soundRenderer") name = "sound";
		foreach (string suffix in new[] { "Anim", "Renderer" })
			if (name.EndsWith(suffix) && Objects.ContainsKey(name.Substring(0, name.Length - suffix.Length)))
				name = name.Substring(0, name.Length - suffix.Length);
		Transform tr = Objects.ContainsKey(name) ? Objects[name] : Make(name, Vector3.zero);
		if (t == typeof(Transform)) return tr;
		GameObject go = tr.gameObject;
		if (t == typeof(TextPrint) && go.GetComponent<TextMesh>() == null) go.AddComponent<TextMesh>();
		if (t == typeof(TitleAnimation))
		{
			TitleAnimation fade = go.AddComponent<TitleAnimation>();
			fade.myRenderer = go.AddComponent<Renderer>();
			fade.enabled = false;
			return fade;
		}
		return go.GetComponent(t) ?? go.AddComponent(t);
	}

	Transform Make(string name, Vector3 position)
	{
		Transform t = new GameObject(name).transform;
		t.position = position;
		Objects[name] = t;
		return t;
	}

	/// <summary>
	/// A named button: a box collider on the layer, and a press clip it plays by default.
	/// </summary>
	public Transform Button(string name, int layer, Vector3 position)
	{
		Transform t = Make(name, position);
		Place(t, position, layer);
		Clip(t.gameObject.AddComponent<Animation>(), "press");
		return t;
	}

	public static void Place(Transform t, Vector3 position, int layer)
	{
		t.position = position;
		t.gameObject.layer = layer;
		if (t.gameObject.GetComponent<BoxCollider>() == null) t.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
	}

	public static void Clip(Animation a, string name)
	{
		a.AddClip(new AnimationClip { length = 0.2f }, name);
	}

	// Icons 1.4 apart, 8 a row from the screen's top left, on itemMask (MenuBrain's Awake gives them
	// their boxes); portraits in a row below on partyMask.
	void Grid(Renderer[] icons, string menu, Transform[] portraits)
	{
		float x = Screens[menu];
		for (int i = 0; i < icons.Length; i++)
		{
			icons[i].transform.position = new Vector3(x - 4.9f + 1.4f * (i % 8), 2.8f - 1.4f * (i / 8), 0);
			icons[i].gameObject.layer = Item;
		}
		if (portraits != null)
			for (int i = 0; i < 4; i++) Place(portraits[i], new Vector3(x - 3 + 1.5f * i, -4, 0), Party);
	}

	/// <summary>
	/// A mouse tap (press frame, release frame) on a point or on an object as the camera sees it.
	/// </summary>
	public void Tap(Transform target)
	{
		Tap(Camera.WorldToScreenPoint(target.position));
	}

	public void Tap(string name)
	{
		Tap(this[name]);
	}

	public static void Tap(Vector3 at)
	{
		Host.MouseDown(at);
		Host.Frame();
		Host.MouseUp();
		Host.Frame();
	}

	// Taps until the tutorial prompt is hidden; returns the prompts shown on the way.
	public string StepTutorial()
	{
		string shown = Brain.tutorialTextText.text;
		while (Brain.activeMenu == 9)
		{
			Tap(new Vector3(500, 400, 0));
			if (Brain.activeMenu == 9) shown += " " + Brain.tutorialTextText.text;
		}
		Xunit.Assert.Equal(10, Brain.tutorialText.localPosition.y);
		Xunit.Assert.False(Brain.tutorialTextBG.enabled);
		return shown;
	}

	/// <summary>
	/// A mouse drag from one object to another: press, move past the drag threshold, release.
	/// </summary>
	public void Drag(Transform from, Transform to)
	{
		Host.MouseDown(Camera.WorldToScreenPoint(from.position));
		Host.Frame();
		Host.MouseMove(Camera.WorldToScreenPoint(to.position));
		Host.Frames(2);
		Host.MouseUp();
		Host.Frame();
	}

	/// <summary>
	/// A finger tap on an object, as a touch device gives.
	/// </summary>
	public void Touch(Transform target)
	{
		Host.TouchDown(0, Camera.WorldToScreenPoint(target.position));
		Host.Frame();
		Host.TouchUp(0);
		Host.Frame();
	}
}
