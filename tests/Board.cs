// Reads the board that `screen` prints and picks taps on it.
using System.Collections.Generic;
using System.Linq;

public class Board {
    public readonly Dictionary<(int x, int y), string> cells = new Dictionary<(int x, int y), string>();
    // The slots with a modifier on their chip (shown with "*").
    public readonly HashSet<(int x, int y)> modified = new HashSet<(int x, int y)>();
    public readonly int moves, score;

    public Board(string screen) {
        string[] lines = screen.Substring(screen.LastIndexOf("board (")).Split('\n');
        string head = lines[0];
        moves = int.Parse(head.Substring(head.IndexOf("moves ") + 6).Split(',')[0]);
        score = int.Parse(head.Substring(head.IndexOf("score ") + 6).TrimEnd(')'));
        foreach (string line in lines.Skip(1).Where(l => l.Contains(':'))) {
            int y = int.Parse(line.Substring(0, line.IndexOf(':')).Trim());
            string row = line.Substring(line.IndexOf(':') + 1);
            for (int x = 0; x * 3 + 3 <= row.Length; x++) {
                string cell = row.Substring(x * 3 + 1, 2).Trim();
                if (cell.EndsWith("*")) modified.Add((x, y));
                cells[(x, y)] = cell.TrimEnd('*');
            }
        }
    }

    static readonly (int, int)[] sides = { (1, 0), (-1, 0), (0, 1), (0, -1) };

    bool IsChip(string c) { return c.Length == 1 && char.IsUpper(c[0]); }

    bool HasTwin((int x, int y) p) {
        return sides.Any(s => cells.TryGetValue((p.x + s.Item1, p.y + s.Item2), out string n) && n == cells[p]);
    }

    // A chip with a same-coloured straight neighbour, of the colours allowed (any when none given).
    public string Group(params string[] colours) {
        var p = cells.Keys.Where(k => IsChip(cells[k]) && (colours.Length == 0 || colours.Contains(cells[k])) && HasTwin(k))
            .OrderBy(k => k.y).ThenBy(k => k.x).Cast<(int x, int y)?>().FirstOrDefault();
        return p == null ? null : "tap Slot_" + p.Value.x + "_" + p.Value.y;
    }

    public string Colour(string tap) {
        string[] p = tap.Substring(tap.IndexOf("Slot_") + 5).Split('_');
        return cells[(int.Parse(p[0]), int.Parse(p[1]))];
    }

    public string Lone() {
        var p = cells.Keys.First(k => IsChip(cells[k]) && !HasTwin(k));
        return "tap Slot_" + p.x + "_" + p.y;
    }
}
