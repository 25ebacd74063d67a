using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using HexMap;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part. It builds the scene's two root objects with the real components,
    /// runs frames, turns typed input into clicks and keys, and prints the screen. No game logic lives here.
    /// </summary>
    public static class Program
    {
        private const float FrameStep = 0.02f;

        private static string _shownPath;

        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            return Run(input, Console.Out);
        }

        /// <summary>
        /// Starts the program, then runs the commands of the input, one a line, until it ends, a quit
        /// command, or the program quits itself.
        /// </summary>
        public static int Run(TextReader input, TextWriter output)
        {
            Engine.Reset();
            Engine.RuntimeTypes.UnionWith(new[] { typeof(Stack), typeof(Unit), typeof(AirMission), typeof(Airfield), typeof(ExplosionFlak) });
            Engine.AssetProvider = ProvideAsset;
            Engine.LoadScene(BuildScene);
            Engine.Frame();

            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }

                try
                {
                    if (!Execute(words, line, output))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }

            output.Flush();
            return 0;
        }

        /// <summary>
        /// The scene: SteamManager, the handler that forwards the engine's log to the game's log, then
        /// MainManager with what its fields name, the screens under the pre-game object, the dialogs under
        /// the global dialogs (the message dialog last, above the others), the game manager under the
        /// in-game object, and the editor dialogs under their container.
        /// </summary>
        private static void BuildScene()
        {
            Engine.CreateSceneObject("SteamManager").AddComponent<SteamManager>();
            Engine.CreateSceneObject("GlobalExceptionHandler").AddComponent<GlobalExceptionHandler>();
            MainManager main = Engine.CreateSceneObject("MainManager").AddComponent<MainManager>();
            foreach (FieldInfo field in typeof(MainManager).GetFields())
            {
                string typeName = field.FieldType.Name;
                Transform parent = typeName.StartsWith("Dialog") ? main._globalDialogs
                    : typeName.StartsWith("Screen") ? main._preGame.transform
                    : field.FieldType == typeof(GameManager) ? main._inGame.transform : null;
                if (parent != null)
                {
                    ((Component)field.GetValue(main)).transform.SetParent(parent, false);
                }
            }
            main._messageDialog.transform.SetAsLastSibling();
            // The scenario editor's dialogs, which the game manager names, sit in their own container.
            foreach (FieldInfo field in typeof(GameManager).GetFields().Where(f => typeof(EditorBase).IsAssignableFrom(f.FieldType)))
            {
                ((Component)field.GetValue(main._gameManager)).transform.SetParent(main._scenarioEditorDialogs, false);
            }
            BuildMap(main._gameManager);
            BuildBattleMaps(main._battleMapsDialog);
            BuildPrefabs(main._gameManager);
            BuildToggleGroups(main);
            WireControls(main);
            // The campaign map finds its battle markers by the prefab's name.
            main._campaignScreen._campaignBattleTemplate.name = "CampaignBattle";
        }

        /// <summary>
        /// The scene's text assets: MainManager's _fileTutorialN holds the text of the file
        /// StreamingAssets/Tutorials/Tutorial N - ....ict, named after that file as the engine names
        /// an asset. Every other asset is a blank one.
        /// </summary>
        private static UnityEngine.Object ProvideAsset(Type type, string name)
        {
            Match match = Regex.Match(name, "^_fileTutorial([0-9])$");
            if (type != typeof(TextAsset) || !match.Success)
            {
                return null;
            }

            string file = Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Tutorials"), "Tutorial " + match.Groups[1].Value + " *" + GameGlobal.TutorialExtension).Single();
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        /// <summary>
        /// What the prefabs hold beyond placeholders. Prefabs are assets, not scene objects: the
        /// panels' button prefabs wait under an inactive root, out of the panels they clear out, and
        /// the group button holds its click handler; the name of a unit model's body sprite ends in
        /// the facing it shows.
        /// </summary>
        private static void BuildPrefabs(GameManager gameManager)
        {
            Transform prefabs = Engine.CreateSceneObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);
            gameManager._panelGroups._prefabGroupButton.transform.SetParent(prefabs, false);
            gameManager._panelGroups._prefabGroupButton.AddComponent<GroupButton>();
            gameManager._panelGroups._prefabGroupButton.AddComponent<PointerClickHandler>();
            gameManager._panelAirfields._prefabAirfieldButton.transform.SetParent(prefabs, false);

            foreach (FieldInfo field in typeof(GameManager).GetFields())
            {
                if (Regex.IsMatch(field.Name, "^_prefab(Tank|AntiTank|Infantry|Recon|Artillery)"))
                {
                    Transform body = ((GameObject)field.GetValue(gameManager)).transform.Find("_bodyTransform/BodySprite");
                    Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero, 1);
                    sprite.name = field.Name + "_1";
                    body.GetComponent<SpriteRenderer>().sprite = sprite;
                }
            }
        }

        /// <summary>
        /// The scene's toggle groups: each set of sibling toggles that the code reads one by one as a single
        /// choice, so that turning one on turns the others off. Map 1 is the create-scenario dialog's default
        /// map, and custom the other scenario type.
        /// </summary>
        private static void BuildToggleGroups(MainManager main)
        {
            foreach (Component screen in new Component[] { main._scenarioScreen, main._campaignScreen })
            {
                BuildToggleGroup(screen.transform.Find("ToggleGroupSide"), "ToggleAxis", "ToggleAllies");
                BuildToggleGroup(screen.transform.Find("ToggleGroupDifficulty"), "ToggleEasy", "ToggleNormal", "ToggleHard");
            }
            BuildToggleGroup(main._createScenarioDialog.transform.Find("Panel/ToggleGroupMap"), "ToggleMap1", "ToggleMap2", "ToggleMap3");
            BuildToggleGroup(main._createScenarioDialog.transform.Find("Panel2/ToggleGroupScenarioType"), "ToggleOriginal", "ToggleCustom");
            Transform misc = main._optionsDialog.transform.Find("PanelMisc/Misc");
            BuildToggleGroup(misc.Find("ToggleUIScale"), "ToggleUIScale1", "ToggleUIScale2", "ToggleUIScale3", "ToggleUIScale4", "ToggleUIScale5");
            BuildToggleGroup(misc.Find("ToggleUnitScale"), "ToggleUnitScale1", "ToggleUnitScale2", "ToggleUnitScale3", "ToggleUnitScale4", "ToggleUnitScale5");
        }

        /// <summary>
        /// The change events that the scene wires to handlers no code calls: the create-scenario dialog's
        /// scenario type, the options' debug log and the lobby's lock.
        /// </summary>
        private static void WireControls(MainManager main)
        {
            main._createScenarioDialog.transform.Find("Panel2/ToggleGroupScenarioType/ToggleOriginal").GetComponent<Toggle>().onValueChanged.AddListener(isOn => main._createScenarioDialog.UpdateScreenType());
            main._optionsDialog.transform.Find("PanelMisc/Misc/ToggleCustomLog").GetComponent<Toggle>().onValueChanged.AddListener(main._optionsDialog.ToggleCustomLog_ValueChanged);
            main._multiplayerScreen.transform.Find("Info/ToggleLock").GetComponent<Toggle>().onValueChanged.AddListener(main._multiplayerScreen.ToggleLock_ValueChanged);
        }

        private static void BuildToggleGroup(Transform parent, params string[] toggles)
        {
            ToggleGroup group = parent.gameObject.AddComponent<ToggleGroup>();
            foreach (string toggle in toggles)
            {
                parent.Find(toggle).GetComponent<Toggle>().group = group;
            }
        }

        /// <summary>
        /// The battle maps' background art has a size in the scene, which the replay scales to the
        /// screen: here 24 by 21 pixels a hex of each map's grid (an assumed size; the art is not
        /// written).
        /// </summary>
        private static void BuildBattleMaps(DialogBattleMaps dialog)
        {
            Transform maps = dialog.transform.Find("Maps");
            maps.Find("BattleMap1").GetComponent<RectTransform>().sizeDelta = new Vector2(140 * 24, 160 * 21);
            foreach (string name in new[] { "BattleMap2", "BattleMap2_Late", "BattleMap2_LateRR" })
            {
                maps.Find(name).GetComponent<RectTransform>().sizeDelta = new Vector2(166 * 24, 76 * 21);
            }
            maps.Find("BattleMap3").GetComponent<RectTransform>().sizeDelta = new Vector2(200 * 24, 100 * 21);
        }

        // The map's size in hexes: every hex the code and the scenarios name lies inside it.
        private const int MapCols = 192;
        private const int MapRows = 160;

        /// <summary>
        /// The map layers the game manager holds, as the scene has them: each its own object under
        /// its map, named as in the scene (the game finds its backup copies by those names), sized,
        /// the land filled with blank Clear tiles and map 1's area layer (the only map a scenario
        /// uses) with the AI's areas. The art is not written, so every other layer stays empty.
        /// </summary>
        private static void BuildMap(GameManager gameManager)
        {
            HexTile clear = new HexTile { name = "Clear" };
            foreach (FieldInfo field in typeof(GameManager).GetFields())
            {
                if (field.FieldType == typeof(HexMap.HexMap))
                {
                    // E.g. the field _landMap1 holds the layer "Land" of map 1 (the object _map1).
                    Match match = Regex.Match(field.Name, "^_(.)(.*?)(Map([0-9]))?$");
                    string name = match.Groups[1].Value.ToUpperInvariant() + match.Groups[2].Value;
                    Transform map = match.Groups[4].Success ? gameManager.transform.Find("_map" + match.Groups[4].Value) : gameManager.transform;
                    HexMap.HexMap layer = map.Find(name).GetComponent<HexMap.HexMap>();
                    layer.Resize(MapCols, MapRows);
                    if (name == "Land")
                    {
                        layer.Fill(clear);
                    }
                    else if (field.Name == "_areaMap1")
                    {
                        FillAreas(layer);
                    }
                    field.SetValue(gameManager, layer);
                }
            }
        }

        // Map 1's AI areas, each its id and central hex, as AIData.InitializeAreas makes them.
        private static readonly int[,] AreaCentres1 =
        {
            { 1, 7, 19 }, { 2, 10, 4 }, { 3, 23, 26 }, { 4, 34, 21 }, { 5, 34, 8 }, { 7, 44, 44 }, { 8, 54, 32 },
            { 9, 56, 26 }, { 10, 43, 67 }, { 11, 57, 64 }, { 12, 74, 52 }, { 13, 36, 88 }, { 14, 55, 84 },
            { 15, 71, 85 }, { 16, 37, 110 }, { 17, 55, 115 }, { 18, 10, 10 }, { 19, 95, 116 }, { 20, 66, 130 },
            { 21, 84, 131 }, { 22, 100, 145 }, { 23, 108, 82 }, { 24, 118, 91 }, { 25, 115, 116 },
            { 26, 127, 145 }, { 27, 133, 138 }, { 28, 133, 118 }, { 29, 132, 100 }, { 30, 91, 69 },
            { 31, 90, 45 }, { 33, 120, 80 },
        };

        /// <summary>
        /// Map 1's area layer as the art paints it: every hex belongs to the area whose central hex is
        /// nearest, in a blank tile named "Area" and the two-digit id, the name AIData reads back.
        /// </summary>
        private static void FillAreas(HexMap.HexMap layer)
        {
            int[,] centres = AreaCentres1;
            HexTile[] tiles = new HexTile[centres.GetLength(0)];
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i] = new HexTile { name = "Area" + centres[i, 0].ToString("00") };
            }
            for (int col = 0; col < layer.Width; col++)
            {
                for (int row = 0; row < layer.Height; row++)
                {
                    int nearest = 0;
                    for (int i = 1; i < tiles.Length; i++)
                    {
                        if (Util.HexOffsetDistance(col, row, centres[i, 1], centres[i, 2]) < Util.HexOffsetDistance(col, row, centres[nearest, 1], centres[nearest, 2]))
                        {
                            nearest = i;
                        }
                    }
                    layer.SetTileAt(col, row, tiles[nearest], false);
                }
            }
        }

        private static bool Execute(string[] words, string line, TextWriter output)
        {
            switch (words[0])
            {
                case "click":
                    Click(words[1], words.Length > 2 ? line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim() : null);
                    Engine.Frame();
                    return true;
                case "set":
                    Set(FindPath(words[1]), line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim());
                    Engine.Frame();
                    return true;
                case "key":
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    // "key Return click ...": a listener that checks which key ended an input field's edit.
                    if (words.Length > 3 && words[2] == "click")
                    {
                        Click(words[3], words.Length > 4 ? line.Substring(line.IndexOf(words[3]) + words[3].Length).Trim() : null);
                    }
                    Engine.Frame();
                    return true;
                case "hold":
                case "release":
                    Engine.SetKeyHeld((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words[0] == "hold");
                    Engine.Frame();
                    return true;
                case "hex":
                    Engine.MousePosition = Util.Position(HexCoordinates.FromOffsetCoordinates(int.Parse(words[1]), int.Parse(words[2])));
                    Engine.PressMouse(words.Length > 3 && words[3] == "right" ? 1 : 0);
                    Engine.Frame();
                    return true;
                case "point":
                    Point(FindPath(words[1]));
                    Engine.Frame();
                    return true;
                case "wait":
                    int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameStep);
                    for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                    {
                        Engine.Frame();
                    }
                    return true;
                case "show":
                    _shownPath = words.Length > 1 ? words[1] : null;
                    Show(words.Length > 1 ? FindPath(words[1]) : null, output);
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine("error: unknown command " + words[0]);
                    return true;
            }
        }

        /// <summary>
        /// What a button's listener does in the scene: calls the public method on the active instance of
        /// the component type, with the one argument where the method takes one.
        /// </summary>
        private static void Click(string target, string argument)
        {
            int dot = target.LastIndexOf('.');
            Type type = typeof(MainManager).Assembly.GetType(target.Substring(0, dot), true);
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .First(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == (argument == null ? 0 : 1));
            Component component = Engine.FindActive(type);
            if (component == null)
            {
                throw new InvalidOperationException("no active " + type.Name);
            }

            object[] arguments = argument == null ? new object[0] : new[] { Convert(argument, method.GetParameters()[0].ParameterType) };
            method.Invoke(component, arguments);
        }

        /// <summary>
        /// A pointer click on the object at the path (a list item), as the event system gives it: to the
        /// first click handler on the object or above it, with the object as what the pointer hit.
        /// </summary>
        private static void Point(GameObject target)
        {
            for (Transform transform = target.transform; transform != null; transform = transform.parent)
            {
                IPointerClickHandler handler = transform.GetComponents<Component>().OfType<IPointerClickHandler>().FirstOrDefault();
                if (handler != null)
                {
                    handler.OnPointerClick(new PointerEventData(null) { pointerCurrentRaycast = new RaycastResult { gameObject = target } });
                    return;
                }
            }
            throw new InvalidOperationException("nothing to click at " + target.name);
        }

        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }

            // A control that the scene passes to its own listener (e.g. a toggle), by its path.
            if (typeof(Component).IsAssignableFrom(type))
            {
                return FindPath(value).GetComponents<Component>().First(c => type.IsInstanceOfType(c));
            }

            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets a control's value as the player would, so that the control raises its change event.
        /// </summary>
        private static void Set(GameObject target, string value)
        {
            // GetComponent would add the asked control to a placeholder, so only controls already there count.
            if (target.GetComponents<TMP_InputField>().FirstOrDefault() is TMP_InputField inputField)
            {
                inputField.text = value;
            }
            else if (target.GetComponents<Toggle>().FirstOrDefault() is Toggle toggle)
            {
                toggle.isOn = bool.Parse(value);
            }
            else if (target.GetComponents<TMP_Dropdown>().FirstOrDefault() is TMP_Dropdown dropdown)
            {
                dropdown.value = int.Parse(value);
            }
            else if (target.GetComponents<Slider>().FirstOrDefault() is Slider slider)
            {
                slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            else
            {
                throw new InvalidOperationException("no control at " + target.name);
            }
        }

        /// <summary>
        /// An object by its path from a root of the scene, e.g. MainManager/_mainScreen/TextVersion.
        /// </summary>
        private static GameObject FindPath(string path)
        {
            string[] names = path.Split('/', 2);
            GameObject root = Engine.Roots.First(r => r.name == names[0]);
            return names.Length == 1 ? root : root.transform.Find(names[1]).gameObject;
        }

        /// <summary>
        /// The screen's stand-in: the texts and control values of the active objects below the path, and
        /// each object on the map with the hex it stands on.
        /// </summary>
        private static void Show(GameObject root, TextWriter output)
        {
            foreach (GameObject gameObject in root != null ? new[] { root } : Engine.Roots.ToArray())
            {
                Show(gameObject.transform, root != null ? _shownPath : gameObject.name, output);
            }
        }

        private static void Show(Transform transform, string path, TextWriter output)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return;
            }

            foreach (Component component in transform.GetComponents<Component>())
            {
                string value = Describe(component);
                if (value != null)
                {
                    output.WriteLine(path + " " + value);
                }
            }

            foreach (Transform child in transform)
            {
                Show(child, path + "/" + child.name, output);
            }
        }

        private static string Describe(Component component)
        {
            switch (component)
            {
                case TMP_InputField inputField:
                    return "[" + inputField.text + "]";
                case TMP_Dropdown dropdown:
                    return "<" + (dropdown.options.Count > dropdown.value ? dropdown.options[dropdown.value].text : "") + ">";
                case TMP_Text text:
                    return string.IsNullOrEmpty(text.text) ? null : "\"" + text.text + "\"";
                case Toggle toggle:
                    return toggle.isOn ? "[x]" : "[ ]";
                case Slider slider:
                    return "= " + slider.value.ToString(CultureInfo.InvariantCulture);
            }

            // An object on the map: the first hex field or property its type declares.
            MemberInfo hexMember = component.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => (m as FieldInfo)?.FieldType == typeof(HexCoordinates) || (m as PropertyInfo)?.PropertyType == typeof(HexCoordinates));
            if (hexMember == null)
            {
                return null;
            }

            HexCoordinates hex = (HexCoordinates)(hexMember is FieldInfo field ? field.GetValue(component) : ((PropertyInfo)hexMember).GetValue(component));
            return component.GetType().Name + " at " + hex.Col + "," + hex.Row;
        }
    }
}
