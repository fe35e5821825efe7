using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

/// <summary>
/// The host's part: loads scene 0, runs the frames, moves and clicks the mouse from typed commands
/// and prints what a screen would show.
/// </summary>
public static class Game
{
    public const string usage = "commands: hover X Y | click X Y | wait S | show";
    static readonly Dictionary<string, char> spriteChars = new Dictionary<string, char>
    {
        ["pure"] = '.', ["road"] = '=', ["corrupted"] = '#', ["blessed"] = '+', ["highlight1"] = 'o', ["highlight2"] = 'x'
    };

    public static bool quit { get; private set; }

    static Game() => Application.quitting += () => quit = true;

    /// <summary>Registers the scenes, seeds the random numbers so that a run can be repeated, and loads Boot,
    /// which loads Main. The mouse starts away from everything.</summary>
    public static void Start(int seed = 1)
    {
        quit = false;
        Input.mousePosition = new Vector3(-10, -10, 0);
        Scenes.Register();
        UnityEngine.Random.InitState(seed);
        SceneManager.LoadScene(0);
        Frames(2);
    }

    /// <summary>Carries out one command line and returns what it prints.</summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 3 && (words[0] == "hover" || words[0] == "click")
            && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y))
        {
            Input.mousePosition = new Vector3(x + 0.5f, y + 0.5f, 0);
            Frames(3);
            if (words[0] == "click")
            {
                Engine.PressMouse();
                Frames(1);
                Engine.ReleaseMouse();
                Frames(1);
            }
            return "";
        }
        if (words.Length == 2 && words[0] == "wait"
            && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Frames((int)Math.Round(seconds / Time.deltaTime));
            return "";
        }
        if (words.Length == 1 && words[0] == "show")
            return Show();
        return usage + "\n";
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !quit; i++)
            Engine.RunFrame();
    }

    /// <summary>The scene and time, the board with the objects over it, the texts and the sounds.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        text.AppendLine(SceneManager.GetActiveScene().name + "  time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
        Tilemap tilemap = UnityEngine.Object.FindObjectsOfType<Tilemap>().FirstOrDefault();
        if (tilemap != null)
        {
            var board = new char[Scenes.width, Scenes.height];
            for (int x = 0; x < Scenes.width; x++)
                for (int y = 0; y < Scenes.height; y++)
                    board[x, y] = spriteChars.GetValueOrDefault(tilemap.GetSprite(new Vector3Int(x, y, 0))?.name ?? "", ' ');
            void mark(Vector3 position, char c)
            {
                Vector3Int cell = Cell(position);
                if (cell.x >= 0 && cell.x < Scenes.width && cell.y >= 0 && cell.y < Scenes.height)
                    board[cell.x, cell.y] = c;
            }
            foreach (CorruptableEntity entity in UnityEngine.Object.FindObjectsOfType<CorruptableEntity>())
                foreach (Vector3Int cell in entity.area ?? new Vector3Int[0])
                    mark(new Vector3(cell.x, cell.y, 0), 'B');
            foreach (MoveAndDestroy mover in UnityEngine.Object.FindObjectsOfType<MoveAndDestroy>())
                mark(mover.transform.position, '*');
            foreach (TrackEnemy turret in UnityEngine.Object.FindObjectsOfType<TrackEnemy>())
                mark(turret.transform.position, 'T');
            foreach (Enemy enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
                mark(enemy.transform.position, "rfgs"[(int)enemy.type]);
            text.AppendLine("   " + string.Concat(Enumerable.Range(0, Scenes.width).Select(x => x % 10)));
            for (int y = Scenes.height - 1; y >= 0; y--)
                text.AppendLine(y.ToString().PadLeft(2) + " " + string.Concat(Enumerable.Range(0, Scenes.width).Select(x => board[x, y])));
        }
        foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(m => !string.IsNullOrEmpty(m.text)))
        {
            Vector3Int cell = Cell(mesh.transform.position);
            text.AppendLine($"text ({cell.x},{cell.y}) \"{mesh.text.Replace("\n", "\\n")}\"");
        }
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            text.AppendLine($"sound {source.clip?.name ?? "none"} {(source.isPlaying ? "playing" : "stopped")}");
        return text.ToString();
    }

    static Vector3Int Cell(Vector3 position) => new Vector3Int((int)MathF.Floor(position.x), (int)MathF.Floor(position.y), 0);

    static void Main()
    {
        Start();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
            Console.Write(Command(line));
    }
}
