// The host's part: builds what the game's scene file would hold (objects, components and their
// inspector values, art as blank placeholders), runs its frames on typed commands and prints its
// state.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the scene the game runs in; building a new one clears the Engine, so only the latest
/// Scene's objects take part in frames.
/// </summary>
public class Scene
{
	/// <summary>
	/// These five are kept for Command and Show; every other object is reached through the game's
	/// own fields or by searching Engine.objects.
	/// </summary>
	public readonly GameControl game;
	public readonly SoundControl sound;
	public readonly Renmevel_Control hero;
	public readonly BG_shift background;
	public readonly UIViewport viewport;

	public Scene(bool resetData = false, int startScore = 0)
	{
		// Clearing first resets time, frame count, input flags and every list, so a second Scene
		// starts from frame 0 with nothing left over.
		Engine.Clear();
		var main = Add<Camera>("Main Camera", 0, 0);
		// The tag lets Camera.main find this camera; with orthographicSize 3.2 and a
		// 640-pixel-high screen, WorldToScreenPoint maps one world unit to 640 / 2 / 3.2 = 100
		// pixels.
		main.gameObject.tag = "MainCamera";
		main.orthographicSize = 3.2f;
		main.transform.position = new Vector3(0, 0, -10);

		sound = Add<SoundControl>("SoundControl");
		// Fifteen clips of half a second, named by the words in order.
		sound.Taps = "menuopen menuclose hint jet jump charge nogas gas getscore crash hit die warning gameover tap".Split(' ')
			.Select(n => new AudioClip { name = n, length = 0.5f }).ToArray();
		// Music sources start inactive; Show reports as music only those whose objects are active.
		sound.BGMs = "title main lose win".Split(' ').Select(n => Add<AudioSource>(n, active: false)).ToArray();
		// With a 60-second clip, isPlaying stays true for 3000 frames after Play at the default
		// 0.02 s step, counting only frames while the object is active.
		foreach (var bgm in sound.BGMs) bgm.clip = new AudioClip { name = bgm.gameObject.name, length = 60 };
		// AudioMan is taken out of the scene as a template: it gets no Awake or Update itself, but
		// each Instantiate copy of it joins the scene with its DestroySelf flag already set.
		sound.AudioMan = Template(Add<AudioSource>("AudioMan").gameObject);
		sound.AudioMan.AddComponent<DestroySelf>().AfterPlayed = true;

		game = Add<GameControl>("GameControl");
		game.ifResetData = resetData;
		game.startScore = startScore;
		// Panels passed false start inactive; Show lists a panel as on screen only while it is
		// active, and their animations do not tick until then.
		game.UIblack = Go("UIblack", false);
		game.UItitle = Clips(Go("UItitle", false), "title_off");
		game.UIHints = Go("UIHints", false);
		game.UIbattle = Clips(Go("UIbattle", false), "battle_out");
		// Clips puts logo_out first, so a bare Play() on the logo plays logo_out, not logo_in.
		game.UImLogo = Clips(Go("UImLogo"), "logo_out", "logo_in");
		game.UIwatermakr = Clips(Go("UIwatermakr"), "watermark");
		game.UIreward = Clips(Go("UIreward", false), "pop_down_1_0");
		game.UI_gameover = Clips(Go("UI_gameover", false), "gameover_out");
		game.UI_Hint_detail = Go("UI_Hint_detail", false);
		game.UI_TopHint = Go("UI_TopHint");
		game.UImyCode = Add<UILabel>("UImyCode");
		game.RewardLevel = Add<UILabel>("RewardLevel");
		game.DiscountCode = Add<UILabel>("DiscountCode");
		game.UIscore = Add<UILabel>("UIscore");
		Clips(game.UIscore.gameObject, "score");
		game.GameOverScore = Add<UILabel>("GameOverScore");
		game.GameOverBest = Add<UILabel>("GameOverBest");
		game.LabelEmail = Add<UILabel>("LabelEmail");
		game.LabelEmail.text = "Enter Here";
		game.EmailInput = Add<UIInput>("EmailInput");
		game.EmailInput.defaultText = "Enter Here";
		// Twenty-one gauge cells, gas1 to gas21, all off at start; Show counts the active ones as
		// lit.
		game.UIgas = Enumerable.Range(1, 21).Select(i => Add<UISprite>("gas" + i, active: false)).ToArray();
		foreach (var gas in game.UIgas) gas.spriteName = "ui17";
		game.UIgasFrame = Add<UISprite>("UIgasFrame");
		// The frame's TweenColor starts disabled; Show reports its enabled flag as whether the
		// frame is blinking.
		game.UIgasFrame.gameObject.AddComponent<TweenColor>().enabled = false;
		Clips(game.UIgasFrame.gameObject, "frame");
		game.Par_UIGas = Add<ParticleSystem>("Par_UIGas");
		// Five points at x 7, with y from -2 to 2 (i - 2 for i = 0 to 4).
		game.Points = Enumerable.Range(0, 5).Select(i => Add<Transform>("Point" + i, 7, i - 2)).ToArray();

		hero = Add<Renmevel_Control>("Renmevel", -6.7f, 0);
		game.Renmevel = hero.gameObject;
		hero.GameScript = game;
		hero.FaceExp = Textures("face", 7);
		// Child gives the face a Renderer, and Show reports the texture of its first material as
		// the face.
		hero.FaceModel = Child(hero.gameObject, "Face");
		hero.Fire = Particles("Fire", 2);
		hero.Fire_ring = Particles("Fire_ring", 2);
		hero.Smoke = Particles("Smoke", 2);
		hero.Boom = Add<ParticleSystem>("Boom");
		hero.Par_Speed = Add<ParticleSystem>("Par_Speed");
		hero.Par_Gas = Add<ParticleSystem>("Par_Gas");
		// Six waypoints; the last, (-6.7, 2), lies straight above the hero's start at (-6.7, 0).
		hero.TitlePath = new (float, float)[] { (-3, 1), (0, 2), (3, 1), (3, -1), (0, -1.5f), (-6.7f, 2) }
			.Select((p, i) => Add<Transform>("TitlePath" + i, p.Item1, p.Item2)).ToArray();
		// Colliders default to radius 0.5, so the hero touches a devil or gas can once their
		// centres come within 1 unit in x and y.
		hero.gameObject.AddComponent<Collider>();
		// fly comes first, so a bare Play() on the hero plays fly.
		Clips(hero.gameObject, "fly", "idle", "charge", "double_charge", "die", "fall");

		var devil = Add<DevilControl>("Devil");
		// The tag is set before templating because Copy carries it over and Show finds devils by
		// it; the template itself is unlisted, so it is never counted.
		devil.gameObject.tag = "Enemy";
		devil.gameObject.AddComponent<Collider>();
		devil.HeadTexture = Textures("head", 2);
		devil.BodyTexture = Textures("body", 2);
		// Head and Body are children, so Unlist takes them out with the template and Copy gives
		// each devil its own, with HeadModel and BodyModel remapped to the copies.
		devil.HeadModel = Child(devil.gameObject, "Head");
		devil.BodyModel = Child(devil.gameObject, "Body");
		game.Devils = Template(devil.gameObject);
		var gasCan = Add<Gas_Control>("Gas");
		gasCan.gameObject.tag = "Gas";
		gasCan.gameObject.AddComponent<Collider>();
		// Like the devil, the gas can is tagged and templated; Clips returns the object, so it
		// chains straight into Template.
		game.Gas = Template(Clips(gasCan.gameObject, "idle", "get"));

		// Each button is found by name with click NAME; each gets its number, the game object as
		// target and the name of the tap sound.
		foreach (var (name, number) in new[] { ("retry", 1), ("start", 3), ("ok", 4), ("store", 5), ("site", 11), ("facebook", 12),
			("twitter", 13), ("instagram", 14), ("youtube", 15), ("soundcloud", 16), ("hint", 17) })
		{
			var button = Add<BtClick>(name);
			button.target = game.gameObject;
			button.BtNum = number;
			button.btSound = "tap";
		}

		background = Add<BG_shift>("Background");
		background.gameObject.AddComponent<Renderer>();
		background.gameObject.AddComponent<ScreenFit>();
		viewport = Add<UIViewport>("Viewport Camera");
		viewport.gameObject.AddComponent<Camera>();
		// The viewport corners span x -2.4 to 2.4 and y -1.6 to 1.6, a 3:2 box like the 960 by 640
		// screen.
		viewport.topLeft = Add<Transform>("TopLeft", -2.4f, 1.6f);
		viewport.bottomRight = Add<Transform>("BottomRight", 2.4f, -1.6f);

		// One frame here runs Awake and Start for every active behaviour and a first Update before
		// any command is read, and advances Time.time by one step.
		Engine.Step();
	}

	/// <summary>Runs one typed command: wait S, tap, click NAME, type TEXT, esc or show.</summary>
	public void Command(string line)
	{
		// Splitting into at most two parts keeps the argument whole, so "type a b" sets the label
		// to "a b"; an empty line gives an empty command and the help text.
		var words = line.Trim().Split(' ', 2);
		var arg = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "wait":
				// The seconds are read in the invariant culture, so "0.5" parses anywhere; at 0.02
				// s a step, "wait 1" runs about 50 frames, stopping early on quit.
				var end = Time.time + float.Parse(arg, CultureInfo.InvariantCulture);
				while (Time.time < end && !Engine.quit) Engine.Step();
				break;
			case "tap":
				// Step clears tap and escape at its end, so each lasts exactly one frame.
				Engine.tap = true;
				Engine.Step();
				break;
			case "esc":
				Engine.escape = true;
				Engine.Step();
				break;
			case "click":
				// Only objects still in the scene that have a BtClick are searched; the first
				// match wins, an unknown name does nothing, and no frame runs.
				Engine.objects.Find(o => o.name == arg && o.GetComponent<BtClick>() != null)?.SendMessage("OnClick");
				break;
			case "type":
				// Writes the label straight away and runs no frame.
				game.LabelEmail.text = arg;
				break;
			case "show":
				Show();
				break;
			default:
				Engine.Print("commands: wait S, tap, click NAME, type TEXT, esc, show");
				break;
		}
	}

	void Show()
	{
		var ui = new[] { game.UIblack, game.UItitle, game.UIHints, game.UIbattle, game.UImLogo, game.UIwatermakr, game.UIreward, game.UI_gameover, game.UI_Hint_detail, game.UI_TopHint };
		Engine.Print("ui: " + string.Join(" ", ui.Where(o => o.activeSelf).Select(o => o.name)));
		Engine.Print("labels: " + string.Join(", ", Engine.objects.Select(o => o.GetComponent<UILabel>()).Where(l => l != null).Select(l => l.gameObject.name + "=" + l.text)));
		var lit = game.UIgas.Where(s => s.gameObject.activeSelf).ToList();
		Engine.Print($"gauge: {lit.Count} lit {string.Join(" ", lit.Select(s => s.spriteName).Distinct())}, frame blinking {game.UIgasFrame.GetComponent<TweenColor>().enabled}");
		// Listed clips are those still playing; a non-looping one drops out once half a second of
		// its time has ticked.
		var clips = new[] { "fly", "idle", "charge", "double_charge", "die", "fall" }.Where(hero.animation.IsPlaying);
		Engine.Print($"hero: {hero.transform.position} {string.Join(" ", clips)} face {hero.FaceModel.renderer.materials[0].mainTexture?.name}");
		// Devils are found by tag among listed objects, so the unlisted template is left out; one
		// whose head texture is head1 is marked tinted.
		Engine.Print("devils: " + string.Join(" ", Engine.objects.Where(o => o.tag == "Enemy").Select(o => o.transform.position + (o.GetComponent<DevilControl>().HeadModel.renderer.material.mainTexture?.name == "head1" ? " tinted" : ""))));
		Engine.Print("gas cans: " + string.Join(" ", Engine.objects.Where(o => o.tag == "Gas").Select(o => o.transform.position)));
		Engine.Print("music: " + string.Join(" ", sound.BGMs.Where(b => b.gameObject.activeSelf).Select(b => b.gameObject.name)));
		Engine.Print($"background: offset {background.renderer.material.mainTextureOffset} scale {background.transform.localScale}");
		Engine.Print($"viewport: rect {viewport.camera.rect} size {viewport.camera.orthographicSize}");
		// Reads every public static field of GlobalVar by reflection, so fields added there show
		// up without changes here.
		Engine.Print("GlobalVar: " + string.Join(", ", typeof(GlobalVar).GetFields(BindingFlags.Static | BindingFlags.Public).Select(f => f.Name + "=" + f.GetValue(null))));
	}

	static GameObject Go(string name, bool active = true, float x = 0, float y = 0)
	{
		var g = new GameObject(name);
		g.SetActive(active);
		g.transform.position = new Vector3(x, y, 0);
		return g;
	}

	static T Add<T>(string name, float x = 0, float y = 0, bool active = true) where T : Component, new()
	{
		var g = Go(name, active, x, y);
		// A GameObject already gets its Transform as components[0], which the transform property
		// reads, so that one is returned rather than a second being added.
		return typeof(T) == typeof(Transform) ? (T)(Component)g.transform : g.AddComponent<T>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		// The child is also a listed scene object of its own; Unlist and Copy follow the children
		// list to reach it.
		var g = Go(name);
		g.AddComponent<Renderer>();
		parent.children.Add(g);
		return g;
	}

	/// <summary>Clips of half a second; the first plays on Play(), fly, idle and fall loop.</summary>
	static GameObject Clips(GameObject g, params string[] names)
	{
		var animation = g.AddComponent<Animation>();
		foreach (var name in names) animation.AddClip(name, 0.5f, name == "fly" || name == "idle" || name == "fall");
		return g;
	}

	/// <summary>
	/// Names get an index: Particles("Fire", 2) gives Fire0 and Fire1.
	/// </summary>
	static ParticleSystem[] Particles(string name, int count) => Enumerable.Range(0, count).Select(i => Add<ParticleSystem>(name + i)).ToArray();

	static Texture[] Textures(string name, int count) => Enumerable.Range(0, count).Select(i => new Texture { name = name + i }).ToArray();

	static GameObject Template(GameObject g)
	{
		// Unlisting keeps the object and its fields intact but out of Step, Triggers and searches;
		// Instantiate copies rejoin the scene because the GameObject constructor lists them.
		Engine.Unlist(g);
		return g;
	}
}
