/*
 * Runs the game in-process and turns typed commands into host inputs, then describes what they
 * caused as plain text lines. Start points Host's output, prefs path, scene builder and FlyUp
 * prefab at this session, resets it and loads the Start scene. Every later command goes through
 * Execute, which dispatches to Host input calls followed by a few settle frames, or to the screen
 * or validate reports. Each line goes through print into one buffer that TakeOutput drains. Debug
 * messages reach that buffer too, because Host.Output is this session's print. Host's hooks are
 * static, so a later Start replaces this session's.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Drops;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using Bravelio.Tests;
using Bravelio.Utils;
using UnityEngine;

namespace Bravelio.Player
{
    /// <summary>
    /// The player's run of the game: starts it, takes the user's typed commands and gives back what they printed
    /// (the screen, Debug messages, opened URLs). Tests drive the game through it as the user does.
    /// </summary>
    public sealed class Session
    {
        /// <summary>
        /// Printed for any non-empty command whose name or argument count matches no branch of
        /// Execute.
        /// </summary>
        public const string Usage = "commands: screen | click X Y | drag X1 Y1 X2 Y2 | pinch FROM TO | key escape | wait SECONDS | validate | quit";

        // Frames run after an input, so that what it did shows.
        private const int SETTLE_FRAMES = 3;

        // The atlases each atlas test reads, in the order of its constructor's atlas parameters.
        private static readonly Dictionary<string, string[]> testAtlases = new Dictionary<string, string[]>
        {
            { "MenusAtlasXmlTest", new[] { "images/menus" } },
            { "MainsceneAtlasXmlTest", new[] { "images/main" } },
            { "UnitsAtlasXmlTest", new[] { "images/units" } },
            { "GlowsAtlasXmlTest", new[] { "images/glows" } },
            { "UnitButtonsAtlasXmlTest", new[] { "images/unit_buttons" } },
            { "FlagsAtlasXmlTest", new[] { "images/flags" } },
            { "LevelsAtlasXmlTest", new[] { "images/levels" } },
            { "SceneAtlasXmlTest", new[] { "images/scenes/cod", "images/scenes/red_alert", "images/scenes/jhikhad_army" } }
        };

        /// <summary>
        /// Holds the lines printed since the last TakeOutput; Execute drains it before returning.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// Counts every line ever printed and is never reset by TakeOutput, so validate can count
        /// its problems as the difference before and after.
        /// </summary>
        private int printed;
        /// <summary>
        /// How many AdMobProvider calls the last screen already reported, so each call is printed
        /// once.
        /// </summary>
        private int adsSeen;
        private bool quit;

        private Session()
        {
        }

        /// <summary>Whether the game ended (Application.Quit or `quit`).</summary>
        public bool Ended
        {
            // QuitRequested also becomes true when the game itself calls Application.Quit, not
            // only after the quit command.
            get { return quit || Host.QuitRequested; }
        }

        /// <summary>Starts the game as the Unity player does, with the progress (PlayerPrefs) kept in inPrefsPath.</summary>
        public static Session Start(string inPrefsPath)
        {
            // The constructor is private, so Start is the only way to get a session with Host
            // wired to it.
            Session session = new Session();
            // Debug output from the game is routed here, so it lands in the same buffer and counts
            // toward printed.
            Host.Output = session.print;
            Host.PrefsPath = inPrefsPath;
            Host.SceneBuilder = Scenes.Build;
            Host.Prefabs["FlyUp"] = () =>
            {
                GameObject go = new GameObject("FlyUp");
                Scenes.flyUp(go);
                return go;
            };
            // Reset comes after the hooks are set and before the scene loads.
            Host.Reset();
            // As a new run of the program: no army or level chosen yet.
            PlayerInfo.Instance.Dispose();
            // Loading Start runs GameStartBehaviour, which asks for MainMenu; that request is only
            // carried out at the end of a frame, so the settle frames below are what reach the
            // menu.
            Host.LoadScene("Start");
            session.settle();
            return session;
        }

        /// <summary>What was printed since the last call (or the last command).</summary>
        public string TakeOutput()
        {
            // The buffer is cleared, so a second call right after gives an empty string.
            string result = output.ToString();
            output.Clear();
            return result;
        }

        /// <summary>Carries out one typed command; gives back what it printed.</summary>
        public string Execute(string inCommand)
        {
            // A null separator splits on any whitespace, and empty entries are dropped, so "
            // click   10  20 " gives three words.
            string[] words = inCommand.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Each argument becomes a number, or NaN when it does not parse; parsing is
            // culture-invariant, so "1.5" works under any locale.
            float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
            // Both count and words.Length are checked below, so any non-numeric argument rejects a
            // command: "click 10 abc" has count 1 and falls through to Usage.
            int count = numbers.Count(n => !float.IsNaN(n));
            string name = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            KeyCode key = KeyCode.None;
            try
            {
                // Each branch needs an exact word count, so extra arguments fall through to the
                // Usage line.
                if (name == "screen" && words.Length == 1)
                {
                    screen();
                }
                else if (name == "click" && count == 2 && words.Length == 3)
                {
                    Host.Click(numbers[0], numbers[1]);
                    settle();
                }
                else if (name == "drag" && count == 4 && words.Length == 5)
                {
                    Host.Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
                    settle();
                }
                else if (name == "pinch" && count == 2 && words.Length == 3)
                {
                    Host.Pinch(numbers[0], numbers[1]);
                    settle();
                }
                else if (name == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out key) && !int.TryParse(words[1], out _))
                {
                    Host.Key(key);
                    settle();
                }
                else if (name == "wait" && count == 1 && words.Length == 2 && numbers[0] >= 0)
                {
                    Host.Run(numbers[0]);
                }
                else if (name == "validate" && words.Length == 1)
                {
                    validate();
                }
                else if (name == "quit" && words.Length == 1)
                {
                    // The flag is set before Application.Quit, so Ended is true even if the quit
                    // call throws.
                    quit = true;
                    Application.Quit();
                }
                else if (name != "")
                {
                    // An empty or blank line prints nothing at all.
                    print(Usage);
                }
            }
            catch (Exception e)
            {
                // GetBaseException gives the innermost exception, so a failure inside a reflected
                // call shows its own message rather than the wrapper's.
                print("error: " + e.GetBaseException().Message);
            }
            return TakeOutput();
        }

        private void print(string inLine)
        {
            output.AppendLine(inLine);
            printed++;
        }

        private void settle()
        {
            // Stops early once the game asks to quit, so no frame runs after Application.Quit.
            for (int i = 0; i < SETTLE_FRAMES && !Host.QuitRequested; i++)
            {
                Host.Frame();
            }
        }

        #region Screen

        /// <summary>
        /// Prints the scene, GUI items, loose texts, buttons and drops, then the battle and any new
        /// ad calls, in that order.
        /// </summary>
        private void screen()
        {
            print("scene " + Application.loadedLevelName);
            // Remembers GUI button texts, so a GUIText showing the same words is not printed a
            // second time as text.
            HashSet<string> buttons = new HashSet<string>();
            foreach (GuiItem item in Host.GuiItems)
            {
                if (!string.IsNullOrEmpty(item.Text))
                {
                    print(item.Kind.ToLowerInvariant() + " " + quote(item.Text) + at(item.Rect.center.x, item.Rect.center.y) + (item.Enabled ? "" : " (disabled)"));
                    if (item.Kind == "Button")
                    {
                        buttons.Add(item.Text);
                    }
                }
            }
            List<GameObject> objects = Host.Objects.Where(o => o.activeInHierarchy).ToList();
            foreach (GameObject go in objects)
            {
                GUIText guiText = go.GetComponent<GUIText>();
                if (guiText != null && guiText.enabled && !string.IsNullOrEmpty(guiText.text) && !buttons.Contains(guiText.text))
                {
                    Vector3 p = guiText.transform.position;
                    // GUIText positions are viewport fractions with y from the bottom; on a 1280
                    // by 800 screen, (0.5, 0.25) prints as at 640 600.
                    print("text " + quote(guiText.text) + at(p.x * Screen.width, (1 - p.y) * Screen.height));
                }
                TextBehaviour text = go.GetComponent<TextBehaviour>();
                // Texts on a button or under one are skipped here, since describe prints them with
                // that button.
                if (text != null && text.Enabled && !string.IsNullOrEmpty(text.Text) && owner(go) == null)
                {
                    print("text " + quote(text.Text) + at(go.transform.position));
                }
            }
            foreach (GameObject go in objects)
            {
                ButtonBehaviour button = go.GetComponent<ButtonBehaviour>();
                if (button != null && go.collider != null)
                {
                    string states;
                    string name = describe(button, out states);
                    print("object " + name + at(go.collider.bounds.center) + states);
                }
                DropObjectBehaviour drop = go.GetComponent<DropObjectBehaviour>();
                // A drop whose "drop" value is not a DropInfo, or is missing, is not printed.
                DropInfo info = drop != null ? Scenes.get(drop, "drop") as DropInfo : null;
                if (info != null && go.collider != null)
                {
                    print("drop " + info.Drop + " " + info.Amount + at(go.collider.bounds.center));
                }
            }
            // The battle report needs a chosen level; MainScene with no current level prints no
            // battle section.
            if (Application.loadedLevelName == "MainScene" && PlayerInfo.Instance.CurrentLevel != null)
            {
                battle(objects);
            }
            // What the ads stand-in was asked since the last screen (the banner shown or hidden, an interstitial).
            if (AdMobProvider.Calls.Count > adsSeen)
            {
                print("ads: " + string.Join(", ", AdMobProvider.Calls.Skip(adsSeen)));
            }
            // Updated even when nothing was printed, so the next screen starts after the last call
            // seen.
            adsSeen = AdMobProvider.Calls.Count;
        }

        // The button a text belongs to (its label or another part), if any.
        private static ButtonBehaviour owner(GameObject inObject)
        {
            // Starts at the object itself, so a text on the button's own object also counts as
            // owned.
            for (Transform t = inObject.transform; t != null; t = t.parent)
            {
                ButtonBehaviour button = t.gameObject.GetComponent<ButtonBehaviour>();
                if (button != null)
                {
                    return button;
                }
            }
            return null;
        }

        // E.g. `UnitButton Tank level 1 "2" "$150"`: the kind, what it stands for, its texts; its states (" (creating 40%)").
        private static string describe(ButtonBehaviour inButton, out string outStates)
        {
            List<string> words = new List<string> { inButton.GetType().Name.Replace("Behaviour", "") };
            // The first non-null of the button's "unit", "skill" and "levelEntity" values decides
            // what it stands for.
            object subject = Scenes.get(inButton, "unit") ?? Scenes.get(inButton, "skill") ?? Scenes.get(inButton, "levelEntity");
            if (subject is UnitInfo)
            {
                UnitInfo unit = (UnitInfo)subject;
                // A unit with no LevelInfo shows 0 stars; otherwise upgrade level 2 shows as
                // "stars 3".
                words.Add(unit.Unit + " stars " + (unit.LevelInfo != null ? unit.UpgradeLevel + 1 : 0));
            }
            else if (subject is SkillInfo)
            {
                words.Add(((SkillInfo)subject).Skill.ToString());
            }
            else if (subject is Level)
            {
                // Level ids count from 0, so id 4 prints as "level 5".
                words.Add("level " + (((Level)subject).Id + 1));
            }
            List<string> texts = inButton.gameObject.GetComponentsInChildren<TextBehaviour>()
                .Where(t => t.Enabled && !string.IsNullOrEmpty(t.Text)).Select(t => quote(t.Text)).ToList();
            words.AddRange(texts);
            if (subject == null && texts.Count == 0)
            {
                // Only a button with neither subject nor text is named by its back sprite, and "?"
                // stands in when that sprite is missing.
                words.Add(spriteName(Scenes.get(inButton, "back") as SpriteBehaviour));
            }
            List<string> states = new List<string>();
            // Either the button's own Enabled flag or the component's enabled flag being false
            // marks it disabled.
            if (!inButton.Enabled || !inButton.enabled)
            {
                states.Add("disabled");
            }
            if ((inButton as ISelectable)?.IsSelected == true || (inButton as LanguageButtonBehaviour)?.Selected == true)
            {
                states.Add("selected");
            }
            if ((inButton as PurchaseButtonBehaviour)?.Restricted == true)
            {
                states.Add("blocked");
            }
            foreach (string part in new[] { "check", "glow" })
            {
                SpriteBehaviour sprite = Scenes.get(inButton, part) as SpriteBehaviour;
                // Check and glow sprites become states only on skill buttons; other buttons ignore
                // them.
                if (sprite != null && sprite.renderer.enabled && inButton is SkillButtonBehaviour)
                {
                    states.Add(part == "check" ? "checked" : "ready");
                }
            }
            object progress = Scenes.get(inButton, "progress");
            if (progress is float && (float)progress < 1f)
            {
                // The cast truncates: a progress of 0.456 on a unit button gives "creating 45%". A
                // progress of 1 or more, or a non-float value, adds no state.
                states.Add((inButton is SkillButtonBehaviour ? "reloading " : "creating ") + (int)((float)progress * 100) + "%");
            }
            SpriteBehaviour rank = Scenes.get(inButton, "rank") as SpriteBehaviour;
            if (rank != null)
            {
                states.Add("medal " + spriteName(rank));
            }
            // With no states this is empty; otherwise they are joined, as " (disabled, selected)".
            outStates = states.Count > 0 ? " (" + string.Join(", ", states) + ")" : "";
            return string.Join(" ", words);
        }

        // The atlas region a sprite shows (its last path part), found by the sprite's frame.
        private static string spriteName(SpriteBehaviour inSprite)
        {
            if (inSprite == null)
            {
                return "?";
            }
            // Matches the sprite by its frame rectangle against every region of every loaded
            // atlas; the first equal rectangle wins.
            Rect frame = (Rect)Scenes.get(inSprite, "frame");
            foreach (BitmapAtlas atlas in ((Dictionary<string, BitmapAtlas>)Scenes.get(BitmapAtlases.Instance, "atlases")).Values)
            {
                foreach (KeyValuePair<string, Rect> region in (Dictionary<string, Rect>)Scenes.get(atlas, "frames"))
                {
                    // A zero-width frame never matches, so an unset frame falls back to the
                    // object's name.
                    if (region.Value.Equals(frame) && frame.width > 0)
                    {
                        // Only the last path part is kept, so "buttons/back" gives "back".
                        return region.Key.Substring(region.Key.LastIndexOf('/') + 1);
                    }
                }
            }
            return inSprite.name;
        }

        // The level, the balance, the camera and every unit and blocker of the battle.
        private void battle(List<GameObject> inObjects)
        {
            Camera camera = Camera.main;
            print(string.Format(CultureInfo.InvariantCulture, "battle: level {0}, balance {1}, xp {2}, time {3:0.0}, speed {4:0.##}, camera x {5:0} size {6:0}",
                PlayerInfo.Instance.CurrentLevel.Id + 1, PlayerInfo.Instance.CurrentLevelBudget, PlayerInfo.Instance.CurrentLevelStatistics.XP,
                Time.time, Time.timeScale, camera.transform.position.x, camera.orthographicSize));
            FooterBehaviour footer = inObjects.Select(o => o.GetComponent<FooterBehaviour>()).FirstOrDefault(f => f != null);
            if (footer != null)
            {
                Rect bar = (Rect)Scenes.get(footer, "progressHealthFrame"), full = (Rect)Scenes.get(footer, "healthFrame");
                // The bar's share of the full frame: a width of 45 out of 180 prints 25%; a
                // zero-width frame prints 0%.
                print("footer: health bar " + Mathf.RoundToInt(full.width > 0 ? 100 * bar.width / full.width : 0) + "%");
            }
            List<UnitBehaviour> units = inObjects.Select(o => o.GetComponent<UnitBehaviour>()).Where(u => u != null && u.Unit != null)
                .OrderBy(u => u.transform.position.x).ToList();
            foreach (bool enemy in new[] { false, true })
            {
                // Own units come first, then enemies; a side with no units still prints its label
                // with an empty list.
                print((enemy ? "enemy: " : "own: ") + string.Join(", ", units.Where(u => u.IsEnemy == enemy)
                    .Select(u => u.Unit.Unit + " " + u.Health + "hp x" + Mathf.RoundToInt(u.transform.position.x))));
            }
            // Only objects named BlockerTrigger count, so each blocker appears once.
            List<string> blockers = inObjects.Select(o => o.GetComponent<BlockerBehaviour>()).Where(b => b != null && b.name == "BlockerTrigger")
                .Select(b => b.Blocker + " x" + Mathf.RoundToInt(b.transform.position.x)).ToList();
            if (blockers.Count > 0)
            {
                print("blockers: " + string.Join(", ", blockers));
            }
            // What skills leave on the battlefield: raging units (their attack power), darkened ones, clouds, rays, blackouts.
            List<string> effects = units.Where(u => Scenes.get(u, "rage") != null).Select(u => u.Unit.Unit + " rage " + u.Unit.LevelInfo.AttackPower + "ap x" + Mathf.RoundToInt(u.transform.position.x))
                .Concat(units.Where(u => Color.black.Equals(Scenes.get(Scenes.get(u, "bodyScript"), "color"))).Select(u => u.Unit.Unit + " dark x" + Mathf.RoundToInt(u.transform.position.x)))
                .Concat(inObjects.Select(o => (Component)o.GetComponent<CloudBehaviour>() ?? (Component)o.GetComponent<DeathRayBehaviour>() ?? o.GetComponent<BlackoutBehaviour>()).Where(c => c != null)
                    .Select(c => c.GetType().Name.Replace("Behaviour", "") + " x" + Mathf.RoundToInt(c.transform.position.x))).ToList();
            if (effects.Count > 0)
            {
                print("effects: " + string.Join(", ", effects));
            }
            // Only objects named BulletTrigger are listed as bullets; explosions are appended
            // after them.
            List<string> bullets = inObjects.Select(o => o.GetComponent<BulletBehaviour>()).Where(b => b != null && b.name == "BulletTrigger")
                .Select(b => b.Bullet + at(b.transform.position))
                .Concat(inObjects.Where(o => o.GetComponent<ExplosionBehaviour>() != null).Select(o => "Explosion" + at(o.transform.position))).ToList();
            if (bullets.Count > 0)
            {
                print("bullets: " + string.Join(", ", bullets));
            }
        }

        private static string quote(string inText)
        {
            // Trims the text, drops carriage returns and joins lines with " | ", so "Play\r\nNow"
            // becomes "Play | Now" in quotes.
            return "\"" + inText.Trim().Replace("\r", "").Replace("\n", " | ") + "\"";
        }

        private static string at(Vector3 inWorld)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(inWorld);
            // WorldToScreenPoint counts y from the bottom; flipping it makes every printed
            // position count y from the top, as GUI rects do.
            return at(p.x, Screen.height - p.y);
        }

        private static string at(float inX, float inY)
        {
            // Points outside the screen are still printed, with "(off screen)" added; on 1280 by
            // 800, x -20 qualifies.
            bool seen = inX >= 0 && inX <= Screen.width && inY >= 0 && inY <= Screen.height;
            return " at " + Mathf.RoundToInt(inX) + " " + Mathf.RoundToInt(inY) + (seen ? "" : " (off screen)");
        }

        #endregion

        #region Validate

        // The project's own TestSuite over every ITest: the problems they trace, then a count.
        private void validate()
        {
            // Every line printed from here on, including test messages through Debug and caught
            // exceptions, counts as a problem.
            int before = printed;
            XmlNode game = XmlParser.LoadAndGetRoot(GameStartBehaviour.GAME_DATA);
            // All concrete ITest classes except TestSuite, sorted by name so the report order
            // stays the same between runs.
            Type[] types = typeof(ITest).Assembly.GetTypes()
                .Where(t => typeof(ITest).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t != typeof(TestSuite)).OrderBy(t => t.Name).ToArray();
            foreach (Type type in types)
            {
                try
                {
                    // Each test runs in its own suite inside its own try, so one that throws does
                    // not stop the rest.
                    new TestSuite(new[] { construct(type, game) }).Run();
                }
                catch (Exception e)
                {
                    // Exceptions thrown inside constructor.Invoke arrive wrapped, so the inner
                    // one's type and message are what gets printed.
                    Exception inner = e is TargetInvocationException ? e.InnerException : e;
                    print(type.Name + ": " + inner.GetType().Name + ": " + inner.Message);
                }
            }
            // Printed after the count is taken, so this summary line is not counted as a problem.
            print("validate: " + types.Length + " tests, " + (printed - before) + " problems");
        }

        // The game XML for the game node, the atlas XMLs for the atlas nodes.
        private static ITest construct(Type inType, XmlNode inGame)
        {
            // The constructor with the fewest parameters is chosen.
            ConstructorInfo constructor = inType.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            string[] atlases;
            testAtlases.TryGetValue(inType.Name, out atlases);
            int next = 0;
            object[] arguments = constructor.GetParameters().Select(p => p.Name == "inGameNode" || p.Name == "inRoot" || atlases == null
                ? (object)inGame : XmlParser.LoadAndGetRoot(atlases[next++])).ToArray();
            return (ITest)constructor.Invoke(arguments);
        }

        #endregion
    }
}
