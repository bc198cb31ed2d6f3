using UnityEngine;
using static Build;

public static partial class Scenes
{
    static void EditorScene() { Done(); }
    static void RaceScene() { Done(); }
    static void LevelListScene() { Done(); }
}
