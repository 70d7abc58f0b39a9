// The scenes the host registers, each built in code from the game's classes with the values their scripts expect.
// Art and sounds are blank placeholders.
using UnityEngine;
using static Example.Build;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each name here must match a string passed to SceneManager.LoadScene; Title3, for one,
        /// loads "Info" after a button press, and a name not registered only logs an error.
        /// </summary>
        public static void Register()
        {
            Engine.AddScene("Logo", BuildLogo);
            Engine.AddScene("Title", BuildTitle);
            Engine.AddScene("Info", BuildInfo);
            Engine.AddScene("Main", BuildMain);
            Engine.AddScene("DissolveDemo", BuildDissolveDemo);
        }

        static void BuildLogo()
        {
            Camera("Main Camera", Vector3.zero);
            Obj("Logo").AddComponent<Logo>();
            Text("LogoText", null, "LOGO");
        }

        static void BuildTitle()
        {
            Camera("Main Camera", Vector3.zero);
            GameObject title = Obj("Title");
            // Title3.Start fetches this AudioSource with GetComponent to play its button sound, so
            // it must sit on the same object.
            title.AddComponent<AudioSource>();
            Sounds(title.AddComponent<Title3>());
            Text("TitleText", null, "TITLE");
            // The labels match Title3's buttons: Joystick1Button0 starts a new game and
            // Joystick1Button1 continues.
            Text("NewGame", null, "0: NEW GAME");
            Text("Continue", null, "1: CONTINUE");
        }

        static void BuildInfo()
        {
            Camera("Main Camera", Vector3.zero);
            GameObject go = Obj("Info");
            go.AddComponent<AudioSource>();
            var info = go.AddComponent<Info>();
            Sounds(info);
            info.englishInfo = new GameObject[3];
            info.japaneseInfo = new GameObject[3];
            // Each language has three pages. Index i gets the pages named English(i+1) and
            // Japanese(i+1), so the names run from English1 to English3.
            for (int i = 0; i < 3; i++)
            {
                info.englishInfo[i] = UI("English" + (i + 1), null, "English page " + (i + 1));
                info.japaneseInfo[i] = UI("Japanese" + (i + 1), null, "Japanese page " + (i + 1));
            }
        }
    }
}
