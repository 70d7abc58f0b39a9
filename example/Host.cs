// The host's part: starts a scene, turns typed commands into gamepad input and time, and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// This is static, so Scenes.Register runs once per process even when Start is called again
        /// for another scene.
        /// </summary>
        static bool registered;

        /// <summary>Registers the scenes (once) and loads the first one.</summary>
        public static void Start(string scene)
        {
            if (!registered) Scenes.Register();
            registered = true;
            Engine.Load(scene);
        }

        /// <summary>Runs one typed command; false for quit or an unknown command.</summary>
        public static bool Run(string line)
        {
            // Empty entries are dropped, so extra spaces don't count as words, and a blank line
            // returns true having done nothing.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            switch (w[0])
            {
                // Only press advances time, by one Engine.Frame after pressing. Hold, release and
                // axis just change input and leave time to a later wait or press.
                case "press" when w.Length == 2:
                    Input.Press(Button(w[1]));
                    Engine.Frame();
                    return true;
                case "hold" when w.Length == 2:
                    Input.Hold(Button(w[1]));
                    return true;
                case "release" when w.Length == 2:
                    Input.Release(Button(w[1]));
                    return true;
                case "axis" when w.Length == 3:
                    // Numbers parse with the invariant culture, so "0.5" needs a dot in any
                    // locale. A malformed number throws, and nothing here catches it.
                    Input.SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
                    return true;
                case "wait" when w.Length == 2:
                    Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
                    return true;
                case "click" when w.Length == 2:
                    Click(w[1]);
                    return true;
                case "slide" when w.Length == 3:
                    Slide(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
                    return true;
                // Returning false is what makes Main leave its loop after printing the screen once
                // more.
                case "quit":
                    Application.Quit();
                    return false;
                // A known command with the wrong number of words, like "press" alone, fails its
                // when guard and lands here too.
                default:
                    Console.WriteLine("commands: press N | hold N | release N | axis NAME VALUE | wait SECONDS | click NAME | slide NAME VALUE | quit");
                    return true;
            }
        }

        /// <summary>
        /// The number counts up from the first gamepad button, so "press 3" gives
        /// KeyCode.Joystick1Button3.
        /// </summary>
        static KeyCode Button(string n) => KeyCode.Joystick1Button0 + int.Parse(n, CultureInfo.InvariantCulture);

        /// <summary>Clicks the active button of that name, as the event system would.</summary>
        public static void Click(string name)
        {
            Button b = Active<Button>(name);
            if (b == null) Console.WriteLine("no active button " + name);
            else b.onClick.Invoke();
        }

        /// <summary>Sets the active slider of that name, as a drag would.</summary>
        public static void Slide(string name, float value)
        {
            Slider s = Active<Slider>(name);
            if (s == null) Console.WriteLine("no active slider " + name);
            else s.value = value;
        }

        /// <summary>
        /// The first match in Engine.Objects order wins. An object that is inactive or whose
        /// component is disabled is skipped, so buttons in a hidden menu cannot be clicked.
        /// </summary>
        static T Active<T>(string name) where T : Behaviour =>
            Engine.Objects.Select(g => g.GetComponent<T>()).FirstOrDefault(x => x != null && x.name == name && x.isActiveAndEnabled);

        /// <summary>What the screen shows now; the sounds and log lines since the last call.</summary>
        public static string Screen()
        {
            var s = new StringBuilder();
            Camera cam = Camera.main;
            // A mask of 0 reads as black and exactly 32, the UI layer alone, as UI only. Any other
            // mask, UI plus more included, reads as the world.
            string view = cam == null ? "none" : cam.cullingMask == 0 ? "black" : cam.cullingMask == 1 << Build.UILayer ? "UI only" : "the world";
            s.Append("[" + Engine.SceneName + "] t=" + Time.time.ToString("F1", CultureInfo.InvariantCulture) + "s camera: " + view);
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            // HP is read from SimplePlayerHealth on the Player-tagged object and printed with at
            // most one decimal, so 87.26 shows as 87.3 and 100 as 100.
            if (player != null) s.Append(" | player " + player.transform.position + " HP " + player.GetComponent<SimplePlayerHealth>().PHealth().ToString("0.#", CultureInfo.InvariantCulture));
            foreach (Camera other in Engine.Objects.Select(g => g.GetComponent<Camera>()).Where(c => c != null && c != cam && c.isActiveAndEnabled))
                s.Append(" | " + other.name + " " + other.transform.position);
            s.AppendLine();
            var ui = Engine.Objects.Where(g => g.layer == Build.UILayer && g.activeInHierarchy).Select(Describe).Where(d => d != null).ToList();
            if (ui.Count > 0) s.AppendLine("UI: " + string.Join(", ", ui));
            if (Engine.Sounds.Count > 0) s.AppendLine("sounds: " + string.Join(", ", Engine.Sounds));
            // GroupBy keeps the order of first appearance, so three identical lines print once as
            // "log: X (x3)" where the first one stood.
            foreach (var group in Engine.Log.GroupBy(l => l)) s.AppendLine("log: " + group.Key + (group.Count() > 1 ? " (x" + group.Count() + ")" : ""));
            Engine.Sounds.Clear();
            Engine.Log.Clear();
            return s.ToString();
        }

        static string Describe(GameObject g)
        {
            var image = g.GetComponent<Image>();
            // A disabled Image hides the whole entry, its text and bars included.
            if (image != null && !image.enabled) return null;
            string d = g.name;
            var tmp = g.GetComponent<TextMeshProUGUI>();
            if (tmp != null) d += " \"" + tmp.text + "\"";
            var text = g.GetComponent<Text>();
            if (text != null) d += " \"" + text.text + "\"";
            var bar = g.GetComponent<SimpleHealthBar>();
            // Fill is a fraction shown as a whole percentage, so 0.456 prints as 46%.
            if (bar != null) d += " " + Math.Round(bar.fill * 100) + "%";
            var scroll = g.GetComponent<Scrollbar>();
            if (scroll != null) d += " size " + scroll.size.ToString("F2", CultureInfo.InvariantCulture);
            // GameManager moves the food gauge down by the food level.
            if (g.name == "FoodLevel") d += " level " + (-g.transform.localPosition.y).ToString("F1", CultureInfo.InvariantCulture);
            if (g.transform is RectTransform rect && rect.sizeDelta.x != 0) d += " width " + rect.sizeDelta.x.ToString("F1", CultureInfo.InvariantCulture);
            if (image?.sprite != null) d += " [" + image.sprite.name + "]";
            if (g.GetComponent<Button>() != null) d += " (button)";
            // A container with nothing of its own to show is told by its children.
            return d == g.name && g.transform.childCount > 0 ? null : d;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no argument the Logo scene starts, and the first screen prints before any
            // command is read.
            Host.Start(args.Length > 0 ? args[0] : "Logo");
            Console.Write(Host.Screen());
            string line;
            // The loop also ends at the end of input or once Application.hasQuit is set.
            while (!Application.hasQuit && (line = Console.ReadLine()) != null)
            {
                bool go = Host.Run(line);
                Console.WriteLine("> " + line.Trim());
                Console.Write(Host.Screen());
                // The break comes after the echo and the screen, so the quit command's own result
                // is still shown.
                if (!go) break;
            }
        }
    }
}
