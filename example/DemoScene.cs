// The dissolve demo scene: a box with mesh renderers and an Ethan with skinned mesh renderers, each with a rotate
// toggle, a dissolve button, a scrollbar and a re-show button.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildDissolveDemo()
        {
            Camera("Main Camera", new Vector3(0, 1, -5));
            Obj("EventSystem").AddComponent<EventSystem>();
            // The box stands at x = -2 and Ethan at x = 2, 4 apart and 5 ahead of the camera at z
            // = -5. Each gets two child renderers of one type, each with its own material.
            GameObject box = Obj("Box", null, new Vector3(-2, 0, 0));
            Renderer<MeshRenderer>("BoxTop", box.transform);
            Renderer<MeshRenderer>("BoxBottom", box.transform);
            GameObject ethan = Obj("Ethan", null, new Vector3(2, 0, 0));
            Renderer<SkinnedMeshRenderer>("EthanBody", ethan.transform);
            Renderer<SkinnedMeshRenderer>("EthanGlasses", ethan.transform);

            // The canvas is a root UI object on layer 5, and the eight controls below are its
            // children.
            GameObject canvas = UI("Canvas", null);
            // DemoUIManager is a root object outside the canvas. Each reference it uses is filled
            // in here, the box side first and then Ethan's in the same order.
            var demo = Obj("DemoUIManager").AddComponent<DemoUIManager>();
            demo.boxGameObject = box;
            demo.boxRotateToggle = UI("BoxRotate", canvas.transform).AddComponent<Toggle>();
            // No click handler is passed, so the buttons carry no listener when built.
            demo.dissolveBoxButton = Button("DissolveBox", canvas.transform);
            demo.boxScrollbar = UI("BoxScrollbar", canvas.transform).AddComponent<Scrollbar>();
            demo.reShowBoxButton = Button("ReShowBox", canvas.transform);
            demo.ethanGameObject = ethan;
            demo.ethanRotateToggle = UI("EthanRotate", canvas.transform).AddComponent<Toggle>();
            demo.dissolveEthanButton = Button("DissolveEthan", canvas.transform);
            demo.ethanScrollbar = UI("EthanScrollbar", canvas.transform).AddComponent<Scrollbar>();
            demo.reShowEthanButton = Button("ReShowEthan", canvas.transform);
        }
    }
}
