// host/ stands in for the Unity player that loads the scenes: Player turns typed commands into
// frames, touches and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using Core.Utilities;
using TMPro;
using TowerDefense.Towers;
using TowerDefense.Towers.Placement;
using TowerDefense.UI.HUD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Runs the frames (30 a second) and the commands: wait SECONDS, click TARGET, drag FROM TO,
    /// press TARGET, move TARGET, release, key NAME, screen, quit. A target is a UI object's path
    /// (or the end of it), "cell X,Y" (a grid cell) or "lane N" (the middle of lane 1..5); a path
    /// with spaces is written in quotes.
    /// </summary>
    internal static class Player
    {
        private const float FrameTime = 1f / 30f;
        private const int DragFrames = 6;

        /// <summary>
        /// One frame; the GUI labels are those it draws.
        /// </summary>
        public static void Step()
        {
            GUI.ClearLabels();
            StandIn.Step(FrameTime);
        }

        /// <summary>
        /// Runs one command line; false for quit.
        /// </summary>
        public static bool Run(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                return Execute(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("[host] " + e.Message);
                return true;
            }
        }

        private static bool Execute(List<string> words)
        {
            int at = 1;
            switch (words[0])
            {
                case "wait":
                    float seconds = words.Count > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f;
                    for (int i = 0; i < (int)Math.Round(seconds / FrameTime) && !StandIn.QuitRequested; i++)
                    {
                        Step();
                    }
                    break;
                case "click":
                    Click(Target(words, ref at));
                    break;
                case "drag":
                    object from = Target(words, ref at);
                    Drag(from, Target(words, ref at));
                    break;
                case "press":
                    Press(Point(Target(words, ref at)));
                    break;
                case "move":
                    Move(Point(Target(words, ref at)));
                    break;
                case "release":
                    Release();
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    StandIn.KeyDown(key);
                    Step();
                    StandIn.KeyUp(key);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("[host] unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        /// <summary>
        /// A click on a UI object goes to the pointer-click handlers of it or its nearest parent
        /// that has one (Button, EventTriggerListener), unless its image is off or lets the pointer
        /// through; a click on the board is a tap.
        /// </summary>
        private static void Click(object target)
        {
            if (target is GameObject go)
            {
                Graphic graphic = go.GetComponent<Graphic>();
                if (graphic != null && (!graphic.enabled || !graphic.raycastTarget))
                {
                    Console.WriteLine("[host] " + go.name + " cannot be tapped: its image is off or not a raycast target");
                    return;
                }
                EventSystem.pointerOverUI = true;
                PointerEventData data = new PointerEventData(EventSystem.current) { position = go.transform.position };
                for (Transform t = go.transform; t != null; t = t.parent)
                {
                    if (ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerClickHandler))
                    {
                        break;
                    }
                }
                Step();
                EventSystem.pointerOverUI = false;
            }
            else if (target is Vector2 point)
            {
                StandIn.SetMousePosition(point);
                StandIn.MouseButtonDown(0);
                Step();
                StandIn.MouseButtonUp(0);
                Step();
            }
        }

        /// <summary>
        /// On the board: press, move over a few frames, let go (read through UnityEngine.Input).
        /// From a UI object: begin drag, drag over a few frames, enter the object dropped on, end drag.
        /// </summary>
        private static void Drag(object from, object to)
        {
            Vector2 start = Point(from);
            Vector2 end = Point(to);
            if (from is Vector2)
            {
                Press(start);
                Move(end);
                Release();
                return;
            }
            GameObject dragged = (GameObject)from;
            GameObject target = to as GameObject;
            EventSystem.pointerOverUI = true;
            PointerEventData data = new PointerEventData(EventSystem.current) { position = start };
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.beginDragHandler);
            Step();
            for (int i = 1; i <= DragFrames; i++)
            {
                data.position = Vector2.Lerp(start, end, (float)i / DragFrames);
                if (i == DragFrames && target != null && target != dragged)
                {
                    ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
                }
                ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
                Step();
            }
            ExecuteEvents.Execute(dragged, data, ExecuteEvents.endDragHandler);
            if (target != null && target != dragged)
            {
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerExitHandler);
            }
            Step();
            EventSystem.pointerOverUI = false;
        }

        /// <summary>
        /// A board drag held over commands: the pointer goes down at a point, moves to another over
        /// a few frames, lets go.
        /// </summary>
        private static void Press(Vector2 point)
        {
            StandIn.SetMousePosition(point);
            StandIn.MouseButtonDown(0);
            Step();
        }

        private static void Move(Vector2 end)
        {
            Vector2 start = Input.mousePosition;
            for (int i = 1; i <= DragFrames; i++)
            {
                StandIn.SetMousePosition(Vector2.Lerp(start, end, (float)i / DragFrames));
                Step();
            }
        }

        private static void Release()
        {
            StandIn.MouseButtonUp(0);
            Step();
        }

        /// <summary>
        /// Prints each active UI text and image (path, then the text or the sprite's name; not those
        /// under a CanvasGroup faded out) and the GUI labels of the last frame.
        /// </summary>
        private static void PrintScreen()
        {
            foreach (GameObject go in StandIn.GameObjects())
            {
                if (go.transform.parent == null)
                {
                    PrintTree(go.transform);
                }
            }
            foreach (string label in GUI.labels)
            {
                Console.WriteLine("[screen] GUI \"" + label.TrimEnd('\n') + "\"");
            }
            PrintBoard();
        }

        /// <summary>
        /// The board, as nothing is drawn: each grid cell with the materials its tile shows (look,
        /// drag preview, tower shadow) and the tower standing on it (its shown level; CanPlace when
        /// lit as a drop target), the ghost being dragged and each particle effect playing.
        /// </summary>
        private static void PrintBoard()
        {
            foreach (PlacementTile tile in UnityEngine.Object.FindObjectsOfType<PlacementTile>())
            {
                TowerPlacementGridEndless grid = tile.GetComponentInParent<TowerPlacementGridEndless>();
                IntVector2 cell = grid.WorldToGrid(tile.transform.position, new IntVector2(1, 1));
                string line = "[screen] cell " + cell.x + "," + cell.y + Look(tile.tileRenderer) + Look(tile.canPlaceRenderer) + Look(tile.towerVSRenderer);
                foreach (Tower tower in UnityEngine.Object.FindObjectsOfType<Tower>())
                {
                    TowerLevel level = tower.currentTowerLevel;
                    if (tower.placementArea == (IPlacementArea)grid && tower.gridPosition.x == cell.x && tower.gridPosition.y == cell.y && level.gameObject.activeSelf)
                    {
                        line += " " + tower.towerName + " " + level.name + (level.canPlaceEffect != null && level.canPlaceEffect.activeSelf ? " CanPlace" : "");
                    }
                }
                Console.WriteLine(line);
            }
            foreach (TowerPlacementGhost ghost in UnityEngine.Object.FindObjectsOfType<TowerPlacementGhost>())
            {
                Vector3 at = ghost.transform.position;
                Console.WriteLine("[screen] ghost " + ghost.name + " at " + Mathf.RoundToInt(at.x) + "," + Mathf.RoundToInt(at.z));
            }
            foreach (ParticleSystem effect in UnityEngine.Object.FindObjectsOfType<ParticleSystem>())
            {
                if (effect.isPlaying)
                {
                    Console.WriteLine("[screen] effect " + StandIn.PathOf(effect.gameObject));
                }
            }
        }

        /// <summary>
        /// " <material>" (with its texture) for a renderer that shows, else nothing.
        /// </summary>
        private static string Look(Renderer renderer)
        {
            if (!renderer.enabled || !renderer.gameObject.activeInHierarchy || renderer.sharedMaterial == null)
            {
                return "";
            }
            Texture texture = renderer.sharedMaterial.GetTexture("_MainTex");
            return " <" + renderer.sharedMaterial.name + (texture != null ? ":" + texture.name : "") + ">";
        }

        private static void PrintTree(Transform t)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (!t.gameObject.activeInHierarchy || group != null && group.alpha <= 0f)
            {
                return;
            }
            foreach (Graphic g in t.GetComponents<Graphic>())
            {
                if (!g.enabled)
                {
                    continue;
                }
                string path = StandIn.PathOf(t.gameObject);
                if (g is Text text)
                {
                    Console.WriteLine("[screen] " + path + " \"" + text.text + "\"");
                }
                else if (g is TMP_Text tmp)
                {
                    Console.WriteLine("[screen] " + path + " \"" + tmp.text + "\"");
                }
                else if (g is Image image)
                {
                    Console.WriteLine("[screen] " + path + " <" + (image.sprite != null ? image.sprite.name : "") + ">");
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                PrintTree(t.GetChild(i));
            }
        }

        /// <summary>
        /// The target starting at words[at]: a screen point for "cell X,Y" and "lane N", else the
        /// active UI object with that path (or ending with it); a missing one stops the command.
        /// </summary>
        private static object Target(List<string> words, ref int at)
        {
            if (at >= words.Count)
            {
                throw new ArgumentException("missing target");
            }
            string word = words[at++];
            if ((word == "cell" || word == "lane") && at < words.Count)
            {
                string[] numbers = words[at++].Split(',');
                Vector3 world;
                TowerPlacementGridEndless grid = GameObject.FindGameObjectWithTag("PlaceTower").GetComponent<TowerPlacementGridEndless>();
                if (word == "cell")
                {
                    world = grid.GridToWorld(new IntVector2(int.Parse(numbers[0]), int.Parse(numbers[1])), new IntVector2(1, 1));
                }
                else
                {
                    world = BattleScene.LaneMiddle(int.Parse(numbers[0]));
                }
                Vector3 screen = GameObject.Find("SceneCamera3D").GetComponent<Camera>().WorldToScreenPoint(world);
                return new Vector2(screen.x, screen.y);
            }
            GameObject found = null;
            foreach (GameObject go in StandIn.GameObjects())
            {
                string path = StandIn.PathOf(go);
                if (go.activeInHierarchy && (path == word || path.EndsWith("/" + word)))
                {
                    found = go;
                    if (path == word)
                    {
                        break;
                    }
                }
            }
            if (found == null)
            {
                throw new ArgumentException("no active object " + word);
            }
            return found;
        }

        private static Vector2 Point(object target)
        {
            return target is GameObject go ? (Vector2)go.transform.position : (Vector2)target;
        }

        /// <summary>
        /// Words split at spaces; a part in double quotes is one word.
        /// </summary>
        private static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            string[] parts = line.Trim().Split('"');
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 1)
                {
                    words.Add(parts[i]);
                }
                else
                {
                    words.AddRange(parts[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            return words;
        }
    }
}
