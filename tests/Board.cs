// Reads the board that `screen` prints and picks taps on it.
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Built from one screen dump; cells maps (x, y) to that cell's text with any "*" removed. Each
/// pick is returned as a command string, and ties go to the lowest row, then the lowest column.
/// </summary>
public class Board {
    public readonly Dictionary<(int x, int y), string> cells = new Dictionary<(int x, int y), string>();
    // The slots with a modifier on their chip (shown with "*").
    public readonly HashSet<(int x, int y)> modified = new HashSet<(int x, int y)>();
    public readonly int moves, score;

    public Board(string screen) {
        // Only the last board in screen is read, so a replay that prints several boards gives the
        // final one.
        string[] lines = screen.Substring(screen.LastIndexOf("board (")).Split('\n');
        string head = lines[0];
        // Moves is the number after "moves " up to the first comma, and score is what follows
        // "score " without the closing parenthesis.
        moves = int.Parse(head.Substring(head.IndexOf("moves ") + 6).Split(',')[0]);
        score = int.Parse(head.Substring(head.IndexOf("score ") + 6).TrimEnd(')'));
        // Each row line starts with its y before a colon; other lines are skipped.
        foreach (string line in lines.Skip(1).Where(l => l.Contains(':'))) {
            int y = int.Parse(line.Substring(0, line.IndexOf(':')).Trim());
            string row = line.Substring(line.IndexOf(':') + 1);
            // A cell takes three characters, a separator and a two-character field, so x = 2 reads
            // characters 7 and 8; a partial field at the end is not read.
            for (int x = 0; x * 3 + 3 <= row.Length; x++) {
                // A blank field trims to an empty string and is still stored; IsChip rejects it.
                string cell = row.Substring(x * 3 + 1, 2).Trim();
                if (cell.EndsWith("*")) modified.Add((x, y));
                cells[(x, y)] = cell.TrimEnd('*');
            }
        }
    }

    static readonly (int, int)[] sides = { (1, 0), (-1, 0), (0, 1), (0, -1) };

    // Is a straight neighbour of p among cells?
    public static bool Near(IEnumerable<(int x, int y)> cells, (int x, int y) p) {
        return sides.Any(s => cells.Contains((p.x + s.Item1, p.y + s.Item2)));
    }

    // The chips of p's colour joined to it through straight neighbours.
    public List<(int x, int y)> GroupAt((int x, int y) p) {
        List<(int x, int y)> group = new List<(int x, int y)> { p };
        // The group grows while it is walked, and Contains keeps each cell once; p is included, so
        // a lone chip gives a group of one.
        for (int i = 0; i < group.Count; i++)
            foreach (var s in sides) {
                var n = (group[i].x + s.Item1, group[i].y + s.Item2);
                if (!group.Contains(n) && cells.TryGetValue(n, out string c) && c == cells[p]) group.Add(n);
            }
        return group;
    }

    /// <summary>
    /// A chip is one upper-case letter; longer tags such as "Bi" are not chips.
    /// </summary>
    bool IsChip(string c) { return c.Length == 1 && char.IsUpper(c[0]); }

    bool HasTwin((int x, int y) p) {
        return sides.Any(s => cells.TryGetValue((p.x + s.Item1, p.y + s.Item2), out string n) && n == cells[p]);
    }

    // A chip with a same-coloured straight neighbour, of the colours allowed (any when none given).
    public string Group(params string[] colours) {
        // The cast to a nullable tuple makes FirstOrDefault give null, not (0, 0), when nothing
        // qualifies.
        var p = cells.Keys.Where(k => IsChip(cells[k]) && (colours.Length == 0 || colours.Contains(cells[k])) && HasTwin(k))
            .OrderBy(k => k.y).ThenBy(k => k.x).Cast<(int x, int y)?>().FirstOrDefault();
        return p == null ? null : "tap Slot_" + p.Value.x + "_" + p.Value.y;
    }

    public string Colour(string tap) {
        string[] p = tap.Substring(tap.IndexOf("Slot_") + 5).Split('_');
        return cells[(int.Parse(p[0]), int.Parse(p[1]))];
    }

    // A swap of straight neighbours that makes a line of at least `length` (or, with makesLine
    // false, one that makes no line of three), as the command that drags it.
    public string Swap(bool makesLine = true, int length = 3) {
        foreach (var a in cells.Keys.OrderBy(k => k.y).ThenBy(k => k.x))
            foreach (var s in new[] { (1, 0), (0, 1) }) {
                var b = (a.x + s.Item1, a.y + s.Item2);
                // Only right and upper neighbours are tried, which covers each pair once; equal
                // colours are skipped because swapping them changes nothing.
                if (!cells.ContainsKey(b) || !IsChip(cells[a]) || !IsChip(cells[b]) || cells[a] == cells[b]) continue;
                Dictionary<(int x, int y), string> swapped = new Dictionary<(int x, int y), string>(cells) { [a] = cells[b], [b] = cells[a] };
                // The longest run through either moved chip decides. With makesLine false, both
                // runs must stay under 3.
                int line = System.Math.Max(Line(swapped, a), Line(swapped, b));
                if (makesLine ? line >= length : line < 3) return "drag Slot_" + a.x + "_" + a.y + " Slot_" + b.Item1 + "_" + b.Item2;
            }
        return null;
    }

    static int Line(Dictionary<(int x, int y), string> c, (int x, int y) p) {
        int best = 0;
        foreach (var d in new[] { (1, 0), (0, 1) }) {
            int n = 1;
            // The run counts the cell itself plus equal cells outward in both directions, so R R
            // [R] R gives 4.
            for (int i = 1; c.TryGetValue((p.x + d.Item1 * i, p.y + d.Item2 * i), out string v) && v == c[p]; i++) n++;
            for (int i = 1; c.TryGetValue((p.x - d.Item1 * i, p.y - d.Item2 * i), out string v) && v == c[p]; i++) n++;
            best = System.Math.Max(best, n);
        }
        return best;
    }

    // A path of `length` same-coloured chips, each next to the one before (straight or diagonal).
    public string Chain(int length) {
        foreach (var start in cells.Keys.Where(k => IsChip(cells[k])).OrderBy(k => k.y).ThenBy(k => k.x)) {
            List<(int x, int y)> path = Path(new List<(int x, int y)> { start }, length);
            if (path != null) return "drag " + string.Join(" ", path.Select(p => "Slot_" + p.x + "_" + p.y));
        }
        return null;
    }

    /// <summary>
    /// Depth-first with backtracking: all eight neighbours are tried (dx = dy = 0 is the last cell
    /// and fails Contains), and the first full path wins, or null.
    /// </summary>
    List<(int x, int y)> Path(List<(int x, int y)> path, int length) {
        if (path.Count == length) return path;
        var last = path[path.Count - 1];
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++) {
                var next = (last.x + dx, last.y + dy);
                if (path.Contains(next) || !cells.TryGetValue(next, out string c) || c != cells[path[0]]) continue;
                List<(int x, int y)> found = Path(path.Append(next).ToList(), length);
                if (found != null) return found;
            }
        return null;
    }

    public string Lone() {
        // First throws when every chip has a twin; unlike Group, no row order is applied.
        var p = cells.Keys.First(k => IsChip(cells[k]) && !HasTwin(k));
        return "tap Slot_" + p.x + "_" + p.y;
    }
}
