using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AStar;
using HexMap;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: hex geometry on the map's offset grid, map queries, paths, time, input, UI and
/// file helpers.
/// Hex directions are numbered 1 to 6 clockwise from the upper right: 1 NE, 2 E, 3 SE, 4 SW, 5 W,
/// 6 NW (rows grow upwards and odd rows sit half a hex to the right). The movement grids are
/// indexed by this number: grid d at a hex is the cost of entering that hex while moving in
/// direction d. Out-of-range directions wrap, so 0 is 6 and 7 is 1.
/// </summary>
public static class Util
{
    // Axial steps (X, Z) of HexCoordinates for directions 1..6.
    private static readonly int[] _stepX = { 0, 1, 1, 0, -1, -1 };
    private static readonly int[] _stepZ = { 1, 0, -1, -1, 0, 1 };

    #region Hex geometry

    /// <summary>
    /// Wraps any direction into 1..6.
    /// </summary>
    private static int WrapDirection(int direction)
    {
        return ((direction - 1) % 6 + 6) % 6 + 1;
    }

    /// <summary>
    /// Axial coordinates from Col/Row (the public fields), with the same rounding as HexCoordinates.
    /// </summary>
    private static void Axial(int col, int row, out int x, out int z)
    {
        x = col - row / 2;
        z = row;
    }

    public static HexCoordinates GetAdjacentHex(HexCoordinates hex, int direction)
    {
        int x, z;
        Axial(hex.Col, hex.Row, out x, out z);
        int d = WrapDirection(direction) - 1;
        return new HexCoordinates(x + _stepX[d], z + _stepZ[d]);
    }

    /// <summary>
    /// The neighbour in that direction, or null when it is off the map or cannot be entered from
    /// this side by the given side's off-road movement.
    /// </summary>
    public static HexCoordinates? GetAdjacentHex(HexCoordinates hex, int direction, bool isAxis)
    {
        HexCoordinates adjacent = GetAdjacentHex(hex, direction);
        if (!IsOnMap(adjacent.Col, adjacent.Row))
        {
            return null;
        }
        byte[] grid = GameGlobal.GetClearGrid(isAxis, WrapDirection(direction));
        if (grid[GameGlobal.GridLocation(adjacent.Col, adjacent.Row)] == (byte)MovementWeight.Impassable)
        {
            return null;
        }
        return adjacent;
    }

    /// <summary>
    /// The 12 hexes at distance 2, clockwise: odd indexes are the corners two steps in direction
    /// (index+1)/2, even indexes lie between that corner and the next one.
    /// </summary>
    public static HexCoordinates GetAdjacentHex_Radius2(HexCoordinates hex, int index)
    {
        int direction = (WrapIndex12(index) + 1) / 2;
        HexCoordinates first = GetAdjacentHex(hex, direction);
        return GetAdjacentHex(first, WrapIndex12(index) % 2 == 1 ? direction : direction + 1);
    }

    private static int WrapIndex12(int index)
    {
        return ((index - 1) % 12 + 12) % 12 + 1;
    }

    public static int OppositeDirection(int direction)
    {
        return WrapDirection(direction + 3);
    }

    /// <summary>
    /// Direction 1..6 leading from hex to its neighbour adjacentHex, or 0 when they are not
    /// neighbours.
    /// </summary>
    public static int GetHexDirectionAdjacent(HexCoordinates hex, HexCoordinates adjacentHex)
    {
        for (int d = 1; d <= 6; d++)
        {
            if (GetAdjacentHex(hex, d).Equals(adjacentHex))
            {
                return d;
            }
        }
        return 0;
    }

    public static float HexOffsetDistance(HexCoordinates hex1, HexCoordinates hex2)
    {
        return HexOffsetDistance(hex1.Col, hex1.Row, hex2.Col, hex2.Row);
    }

    /// <summary>
    /// Steps between two hexes given in offset coordinates (a whole number).
    /// </summary>
    public static float HexOffsetDistance(int col1, int row1, int col2, int row2)
    {
        int x1, z1, x2, z2;
        Axial(col1, row1, out x1, out z1);
        Axial(col2, row2, out x2, out z2);
        int dx = x2 - x1;
        int dz = z2 - z1;
        return (Math.Abs(dx) + Math.Abs(dz) + Math.Abs(dx + dz)) / 2;
    }

    /// <summary>
    /// True for neighbours; with includeSameHex also for the hex itself.
    /// </summary>
    public static bool IsHexAdjacent(HexCoordinates hex1, HexCoordinates hex2, bool includeSameHex = false)
    {
        float distance = HexOffsetDistance(hex1, hex2);
        return distance == 1 || (includeSameHex && distance == 0);
    }

    /// <summary>
    /// All map hexes within radius of the centre (the centre included), row by row.
    /// </summary>
    public static List<HexCoordinates> GetHexCircle(HexCoordinates center, int radius)
    {
        List<HexCoordinates> hexes = new List<HexCoordinates>();
        int x, z;
        Axial(center.Col, center.Row, out x, out z);
        for (int dz = -radius; dz <= radius; dz++)
        {
            for (int dx = Math.Max(-radius, -radius - dz); dx <= Math.Min(radius, radius - dz); dx++)
            {
                HexCoordinates hex = new HexCoordinates(x + dx, z + dz);
                if (IsOnMap(hex.Col, hex.Row))
                {
                    hexes.Add(hex);
                }
            }
        }
        return hexes;
    }

    public static bool IsOdd(int value)
    {
        return value % 2 != 0;
    }

    /// <summary>
    /// Inclusive test in offset coordinates; the corners may be given in any order.
    /// </summary>
    public static bool IsInRect(HexCoordinates hex, HexCoordinates hexTopLeft, HexCoordinates hexBottomRight)
    {
        return IsInRect(hex, hexTopLeft.Col, hexTopLeft.Row, hexBottomRight.Col, hexBottomRight.Row);
    }

    public static bool IsInRect(HexCoordinates hex, int col1, int row1, int col2, int row2)
    {
        return Math.Min(col1, col2) <= hex.Col && hex.Col <= Math.Max(col1, col2)
            && Math.Min(row1, row2) <= hex.Row && hex.Row <= Math.Max(row1, row2);
    }

    /// <summary>
    /// Whether a hex centre lies inside the polygon whose corners are the hexes of poly, in order.
    /// Hexes on an edge count as inside.
    /// </summary>
    public static bool IsInPoly(int col, int row, List<HexCoordinates> poly)
    {
        if (poly == null || poly.Count == 0)
        {
            return false;
        }
        double px, py;
        Planar(col, row, out px, out py);
        bool inside = false;
        for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
        {
            double xi, yi, xj, yj;
            Planar(poly[i].Col, poly[i].Row, out xi, out yi);
            Planar(poly[j].Col, poly[j].Row, out xj, out yj);
            // On the edge from j to i?
            double cross = (xi - xj) * (py - yj) - (yi - yj) * (px - xj);
            if (Math.Abs(cross) < 1e-6 && Math.Min(xi, xj) - 1e-6 <= px && px <= Math.Max(xi, xj) + 1e-6
                && Math.Min(yi, yj) - 1e-6 <= py && py <= Math.Max(yi, yj) + 1e-6)
            {
                return true;
            }
            if ((yi > py) != (yj > py) && px < (xj - xi) * (py - yi) / (yj - yi) + xi)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>
    /// Hex centre on a plane with hexes one unit wide (the map layout, scaled).
    /// </summary>
    private static void Planar(int col, int row, out double x, out double y)
    {
        int ax, az;
        Axial(col, row, out ax, out az);
        x = ax + az * 0.5;
        y = az * Math.Sqrt(3) / 2;
    }

    /// <summary>
    /// Hexes on the straight line between two hexes, both ends included.
    /// </summary>
    private static List<HexCoordinates> HexLine(HexCoordinates from, HexCoordinates to)
    {
        List<HexCoordinates> line = new List<HexCoordinates>();
        int n = (int)HexOffsetDistance(from, to);
        int x1, z1, x2, z2;
        Axial(from.Col, from.Row, out x1, out z1);
        Axial(to.Col, to.Row, out x2, out z2);
        for (int i = 0; i <= n; i++)
        {
            double t = n == 0 ? 0 : (double)i / n;
            // A tiny nudge keeps points on a hex edge from rounding both ways.
            double x = x1 + (x2 - x1) * t + 1e-6;
            double z = z1 + (z2 - z1) * t + 2e-6;
            double y = -x - z;
            double rx = Math.Round(x), rz = Math.Round(z), ry = Math.Round(y);
            double ex = Math.Abs(rx - x), ez = Math.Abs(rz - z), ey = Math.Abs(ry - y);
            if (ex > ez && ex > ey)
            {
                rx = -ry - rz;
            }
            else if (ez > ey)
            {
                rz = -rx - ry;
            }
            line.Add(new HexCoordinates((int)rx, (int)rz));
        }
        return line;
    }

    /// <summary>
    /// World position of a hex centre on the land map.
    /// </summary>
    public static Vector3 Position(HexCoordinates hex)
    {
        return GameGlobal.LandMap.HexToPosition(hex);
    }

    /// <summary>
    /// The land-map hex containing a world position.
    /// </summary>
    public static HexCoordinates Hex(this Vector3 position)
    {
        return GameGlobal.LandMap.HexFromPosition(position);
    }

    /// <summary>
    /// Snaps a point to the centre of its hex.
    /// </summary>
    public static void CenterToHex(Vector3 point, out HexCoordinates hex, out Vector3 center)
    {
        hex = Hex(point);
        center = Position(hex);
    }

    public static string HexToString(HexCoordinates hex)
    {
        return hex.Col.ToString(CultureInfo.InvariantCulture) + "," + hex.Row.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads "col,row" as written by HexToString.
    /// </summary>
    public static HexCoordinates StringToHex(string text)
    {
        string[] parts = text.Split(',');
        return HexCoordinates.FromOffsetCoordinates(int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
            int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
    }

    #endregion

    #region Directions and angles

    /// <summary>
    /// Hex direction 1..6 closest to a world-space vector (a 60 degree sector each).
    /// </summary>
    public static int GetDirectionFromVector(Vector3 vector)
    {
        float bearing = ClampAngle360((float)(Math.Atan2(vector.x, vector.y) * 180.0 / Math.PI));
        return Math.Min(6, (int)(bearing / 60f) + 1);
    }

    /// <summary>
    /// Hex direction 1..6 pointing from one position to another.
    /// </summary>
    public static int GetDirectionFromVector2(Vector3 from, Vector3 to)
    {
        return GetDirectionFromVector(to - from);
    }

    /// <summary>
    /// Compass bearing in degrees from one point to another, clockwise from up (+y); direction d
    /// lies at bearing 30 + (d-1)*60.
    /// </summary>
    public static float AngleTowardsTarget(Vector3 from, Vector3 to)
    {
        return (float)(Math.Atan2(to.x - from.x, to.y - from.y) * 180.0 / Math.PI);
    }

    /// <summary>
    /// Any angle into [0, 360).
    /// </summary>
    public static float ClampAngle360(float angle)
    {
        angle %= 360f;
        return angle < 0f ? angle + 360f : angle;
    }

    /// <summary>
    /// Distance on the map plane (z is ignored: the camera sits off the plane).
    /// </summary>
    public static float Distance(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    #endregion

    #region Map queries

    private static bool IsOnMap(int col, int row)
    {
        return col >= 0 && row >= 0 && col < MapManager.MapCols && row < MapManager.MapRows
            && col < GameGlobal.GridCols && row < GameGlobal.GridRows;
    }

    /// <summary>
    /// Whether the hex is inside a pathfinding grid.
    /// </summary>
    public static bool IsHexInMap(byte[] grid, HexCoordinates hex)
    {
        return hex.Col >= 0 && hex.Row >= 0 && hex.Col < GameGlobal.GridCols
            && GameGlobal.GridLocation(hex.Col, hex.Row) < grid.Length;
    }

    public static bool IsPassable(bool isAxis, HexCoordinates hex)
    {
        return IsPassable(isAxis, hex.Col, hex.Row);
    }

    /// <summary>
    /// A map hex that the side can enter from at least one side off-road.
    /// </summary>
    public static bool IsPassable(bool isAxis, int col, int row)
    {
        if (!IsOnMap(col, row))
        {
            return false;
        }
        int location = GameGlobal.GridLocation(col, row);
        for (int d = 1; d <= 6; d++)
        {
            if (GameGlobal.GetClearGrid(isAxis, d)[location] != (byte)MovementWeight.Impassable)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True for the player's own side, and for both sides in the scenario editor.
    /// </summary>
    public static bool IsAxisOrScenarioEditor(bool isAxis)
    {
        return isAxis == ScenarioData.IsPlayerAxis || GameGlobal.State == GameState.ScenarioEditor;
    }

    /// <summary>
    /// A hex holding no stack of the other side.
    /// </summary>
    public static bool IsHexFriendly(HexCoordinates hex, bool isAxis)
    {
        foreach (Stack stack in ScenarioData.Stacks)
        {
            if (stack.IsAxis != isAxis && stack.HexCoord.Equals(hex))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A fort next to the hex (or, with includeHex, in it).
    /// </summary>
    public static bool AdjacentToFort(HexCoordinates hex, bool includeHex)
    {
        if (includeHex && MapManager.IsFort(hex))
        {
            return true;
        }
        for (int d = 1; d <= 6; d++)
        {
            HexCoordinates adjacent = GetAdjacentHex(hex, d);
            if (IsOnMap(adjacent.Col, adjacent.Row) && MapManager.IsFort(adjacent))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the stack stands next to (or with) any stack of the list.
    /// </summary>
    public static bool AdjacentToStackList(Stack stack, List<Stack> stacks)
    {
        foreach (Stack other in stacks)
        {
            if (other != stack && IsHexAdjacent(stack.HexCoord, other.HexCoord, true))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The stacks of one side whose zone of control covers the hex (those in it and next to it),
    /// optionally only the ones not routing and only the ones visible to their enemy.
    /// </summary>
    public static StackList GetZOCStacks(HexCoordinates hex, bool isAxis, bool onlyActive, bool onlyVisible)
    {
        StackList result = new StackList();
        for (int d = 0; d <= 6; d++)
        {
            HexCoordinates h = d == 0 ? hex : GetAdjacentHex(hex, d);
            if (!IsOnMap(h.Col, h.Row))
            {
                continue;
            }
            StackList stacks = GameGlobal.GetStacksInHex(h, null, false);
            if (stacks == null)
            {
                continue;
            }
            foreach (Stack stack in stacks)
            {
                if (stack.IsAxis == isAxis && (!onlyActive || !stack.InRout) && (!onlyVisible || stack.VisibleToEnemy))
                {
                    result.Add(stack);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// The stack after current among the stacks in the hex (of one side, or of both when isAxis is
    /// null), wrapping around; the first one when current is null or not there.
    /// </summary>
    public static Stack NextStackInHex(bool? isAxis, HexCoordinates hex, bool onlyVisible, Stack current)
    {
        List<Stack> stacks = ScenarioData.Stacks.Where(x => x.HexCoord.Equals(hex)
            && (isAxis == null || x.IsAxis == isAxis.Value)
            && (!onlyVisible || x.IsAxis == ScenarioData.IsPlayerAxis || x.VisibleToEnemy)).ToList();
        if (stacks.Count == 0)
        {
            return null;
        }
        int index = current == null ? -1 : stacks.IndexOf(current);
        return stacks[(index + 1) % stacks.Count];
    }

    /// <summary>
    /// Centre of the stacks' hexes, with the hex it falls in.
    /// </summary>
    public static HexPosition GetCentroid(StackList stacks)
    {
        if (stacks == null || stacks.Count == 0)
        {
            return HexPosition.FromHex(GameGlobal.NullHex);
        }
        Vector3 sum = Vector3.zero;
        foreach (Stack stack in stacks)
        {
            sum += Position(stack.HexCoord);
        }
        return HexPosition.FromPosition(sum / stacks.Count);
    }

    /// <summary>
    /// Centre of one side's visible stacks, each weighted by 1/(1+distance)^2 from the hex, so the
    /// nearest count most. The hex's own position when there are none.
    /// </summary>
    public static Vector3 GetWeightedCentroid(HexCoordinates hex, bool isAxis)
    {
        Vector3 sum = Vector3.zero;
        float weights = 0f;
        foreach (Stack stack in ScenarioData.Stacks)
        {
            if (stack.IsAxis == isAxis && stack.VisibleToEnemy)
            {
                float distance = HexOffsetDistance(hex, stack.HexCoord);
                float weight = 1f / ((1f + distance) * (1f + distance));
                sum += Position(stack.HexCoord) * weight;
                weights += weight;
            }
        }
        return weights > 0f ? sum / weights : Position(hex);
    }

    /// <summary>
    /// First minefield hex on the straight line between two hexes, or null.
    /// </summary>
    public static HexCoordinates? PathMinefieldIntersection(HexCoordinates from, HexCoordinates to)
    {
        foreach (HexCoordinates hex in HexLine(from, to))
        {
            if (IsOnMap(hex.Col, hex.Row) && MapManager.IsMinefield(hex))
            {
                return hex;
            }
        }
        return null;
    }

    public static bool PathIntersectsMinefield(HexCoordinates from, HexCoordinates to)
    {
        return PathMinefieldIntersection(from, to) != null;
    }

    /// <summary>
    /// Whether the straight line between two hexes crosses a river hex.
    /// </summary>
    public static bool PathIntersectsRiver(HexCoordinates from, HexCoordinates to)
    {
        return HexLine(from, to).Any(x => IsOnMap(x.Col, x.Row) && MapManager.IsRiver(x));
    }

    #endregion

    #region Path conversions

    /// <summary>
    /// World positions of a pathfinder result, from start to goal (FindPath lists goal first).
    /// </summary>
    public static List<Vector3> FinderPathToPositionList(List<PathFinderFast.PathFinderNode> path, HexMap.HexMap map)
    {
        List<Vector3> positions = new List<Vector3>();
        if (path == null)
        {
            return positions;
        }
        for (int i = path.Count - 1; i >= 0; i--)
        {
            positions.Add(map.HexToPosition(HexCoordinates.FromOffsetCoordinates(path[i].X, path[i].Y)));
        }
        return positions;
    }

    public static List<Vector3> HexListToPositions(List<HexCoordinates> hexes, HexMap.HexMap map)
    {
        return hexes.Select(x => map.HexToPosition(x)).ToList();
    }

    public static List<HexCoordinates> PositionListToHexes(List<Vector3> positions, HexMap.HexMap map)
    {
        return positions.Select(x => map.HexFromPosition(x)).ToList();
    }

    #endregion

    #region Time

    // Sun times are computed for Tobruk (32.1 N, 24.0 E) in local time UTC+2.
    private const double SunLatitude = 32.1;
    private const double SunLongitude = 24.0;
    private const double SunUtcOffsetHours = 2.0;

    public static TimeSpan GetSunrise(DateTime date)
    {
        return SunTime(date, true);
    }

    public static TimeSpan GetSunset(DateTime date)
    {
        return SunTime(date, false);
    }

    /// <summary>
    /// Sunrise or sunset (whole minutes) from the usual solar declination and equation-of-time
    /// approximations, with 0.833 degrees for refraction and the sun's radius.
    /// </summary>
    private static TimeSpan SunTime(DateTime date, bool sunrise)
    {
        double g = 2.0 * Math.PI / 365.0 * (date.DayOfYear - 1);
        double equationOfTime = 229.18 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g)
            - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
        double declination = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g) - 0.006758 * Math.Cos(2 * g)
            + 0.000907 * Math.Sin(2 * g) - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
        double latitude = SunLatitude * Math.PI / 180.0;
        double cosHour = Math.Cos(90.833 * Math.PI / 180.0) / (Math.Cos(latitude) * Math.Cos(declination))
            - Math.Tan(latitude) * Math.Tan(declination);
        double hourAngle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, cosHour))) * 180.0 / Math.PI;
        double minutesUtc = 720.0 - 4.0 * (SunLongitude + (sunrise ? hourAngle : -hourAngle)) - equationOfTime;
        return TimeSpan.FromMinutes(Math.Round(minutesUtc + SunUtcOffsetHours * 60.0));
    }

    /// <summary>
    /// Reads a saved game time ("yyyy-MM-dd[ HH:mm[:ss]]"). The day is played from sunrise to
    /// sunset: notBeforeSunrise moves an earlier time of day (e.g. the midnight of a saved start
    /// date) to that day's sunrise, notAfterSunset moves a later one (the 23:00 of an end date) to
    /// sunset.
    /// </summary>
    public static DateTime ParseGameTime(string text, bool notBeforeSunrise, bool notAfterSunset = false)
    {
        DateTime time = DateTime.Parse(text, CultureInfo.InvariantCulture);
        if (notBeforeSunrise && time.TimeOfDay < GetSunrise(time))
        {
            time = time.Date + GetSunrise(time);
        }
        if (notAfterSunset && time.TimeOfDay > GetSunset(time))
        {
            time = time.Date + GetSunset(time);
        }
        return time;
    }

    #endregion

    #region Input and UI

    /// <summary>
    /// Whether a hotkey as stored by the options ("KeyName" or "SHIFT+KeyName") is held.
    /// </summary>
    public static bool CheckHotkey(string hotkey)
    {
        return CheckHotkey(hotkey, false);
    }

    /// <summary>
    /// Whether a hotkey was pressed this frame.
    /// </summary>
    public static bool CheckHotkeyDown(string hotkey)
    {
        return CheckHotkey(hotkey, true);
    }

    /// <summary>
    /// The shift state must match too, so "P" and "SHIFT+P" never fire together.
    /// </summary>
    private static bool CheckHotkey(string hotkey, bool down)
    {
        bool shift;
        KeyCode key;
        if (!ParseHotkey(hotkey, out shift, out key))
        {
            return false;
        }
        bool shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        if (shift != shiftHeld)
        {
            return false;
        }
        return down ? Input.GetKeyDown(key) : Input.GetKey(key);
    }

    private static bool ParseHotkey(string hotkey, out bool shift, out KeyCode key)
    {
        shift = false;
        key = KeyCode.None;
        if (string.IsNullOrEmpty(hotkey))
        {
            return false;
        }
        string name = hotkey;
        if (name.StartsWith(GameGlobal.Hotkey_Shift, StringComparison.OrdinalIgnoreCase))
        {
            shift = true;
            name = name.Substring(GameGlobal.Hotkey_Shift.Length);
        }
        return Enum.TryParse(name, false, out key) && key != KeyCode.None;
    }

    /// <summary>
    /// Short label of a hotkey for a button, e.g. "SHIFT+PageUp" gives "Shift+PgUp".
    /// </summary>
    public static string GetHotkeyShortcut(string hotkey)
    {
        if (string.IsNullOrEmpty(hotkey))
        {
            return "";
        }
        string prefix = "";
        string name = hotkey;
        if (name.StartsWith(GameGlobal.Hotkey_Shift, StringComparison.OrdinalIgnoreCase))
        {
            prefix = "Shift+";
            name = name.Substring(GameGlobal.Hotkey_Shift.Length);
        }
        switch (name)
        {
            case "Backspace": name = "Bksp"; break;
            case "Return": name = "Enter"; break;
            case "Escape": name = "Esc"; break;
            case "Delete": name = "Del"; break;
            case "Insert": name = "Ins"; break;
            case "PageUp": name = "PgUp"; break;
            case "PageDown": name = "PgDn"; break;
            case "UpArrow": name = "Up"; break;
            case "DownArrow": name = "Down"; break;
            case "LeftArrow": name = "Left"; break;
            case "RightArrow": name = "Right"; break;
            case "KeypadPlus": name = "Num+"; break;
            case "KeypadMinus": name = "Num-"; break;
            case "KeypadMultiply": name = "Num*"; break;
            case "KeypadDivide": name = "Num/"; break;
            case "KeypadPeriod": name = "Num."; break;
            case "KeypadEquals": name = "Num="; break;
            case "KeypadEnter": name = "NumEnter"; break;
            default:
                if (name.StartsWith("Keypad", StringComparison.Ordinal))
                {
                    name = "Num" + name.Substring("Keypad".Length);
                }
                break;
        }
        return prefix + name;
    }

    /// <summary>
    /// Mouse-wheel scrolling of the ScrollRect on scrollView by a fixed distance per notch, while
    /// the mouse is over it.
    /// </summary>
    public static void CheckScroll(Transform scrollView, float step)
    {
        if (scrollView == null)
        {
            return;
        }
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel == 0f)
        {
            return;
        }
        ScrollRect scrollRect = scrollView.GetComponent<ScrollRect>();
        RectTransform viewRect = scrollView.GetComponent<RectTransform>();
        if (scrollRect == null || scrollRect.content == null || viewRect == null
            || !RectTransformUtility.RectangleContainsScreenPoint(viewRect, Input.mousePosition))
        {
            return;
        }
        float scrollable = scrollRect.content.rect.height - viewRect.rect.height;
        if (scrollable <= 0f)
        {
            return;
        }
        // Wheel up moves towards the top, which is normalized position 1.
        float delta = (wheel > 0f ? step : -step) / scrollable;
        scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition + delta, 0f, 1f);
    }

    /// <summary>
    /// Switches off the listeners wired in the scene, so setting a control's value does not run them.
    /// </summary>
    public static void MuteEvent(UnityEventBase unityEvent)
    {
        for (int i = 0; i < unityEvent.GetPersistentEventCount(); i++)
        {
            unityEvent.SetPersistentListenerState(i, UnityEventCallState.Off);
        }
    }

    public static void UnmuteEvent(UnityEventBase unityEvent)
    {
        for (int i = 0; i < unityEvent.GetPersistentEventCount(); i++)
        {
            unityEvent.SetPersistentListenerState(i, UnityEventCallState.RuntimeOnly);
        }
    }

    // World-space edges of a UI rect (scale ignored).
    public static float RectMinX(Transform transform)
    {
        RectTransform rt = transform.GetComponent<RectTransform>();
        return transform.position.x + (rt != null ? rt.rect.x : 0f);
    }

    public static float RectMaxX(Transform transform)
    {
        RectTransform rt = transform.GetComponent<RectTransform>();
        return transform.position.x + (rt != null ? rt.rect.x + rt.rect.width : 0f);
    }

    public static float RectMinY(Transform transform)
    {
        RectTransform rt = transform.GetComponent<RectTransform>();
        return transform.position.y + (rt != null ? rt.rect.y : 0f);
    }

    public static float RectMaxY(Transform transform)
    {
        RectTransform rt = transform.GetComponent<RectTransform>();
        return transform.position.y + (rt != null ? rt.rect.y + rt.rect.height : 0f);
    }

    #endregion

    #region Smoothing

    /// <summary>
    /// Critically damped move towards target over Time.deltaTime; once within snapDistance it lands
    /// on the target and stops.
    /// </summary>
    public static Vector3 SmoothDampSnapped(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime,
        float maxSpeed = float.MaxValue, float snapDistance = 0.001f)
    {
        float vx = velocity.x, vy = velocity.y, vz = velocity.z;
        Vector3 change = current - target;
        // The speed limit caps the whole vector, not each axis.
        float maxChange = maxSpeed * smoothTime;
        float length = change.magnitude;
        Vector3 limitedTarget = length > maxChange && length > 0f ? current - change * (maxChange / length) : target;
        Vector3 result = new Vector3(
            Mathf.SmoothDamp(current.x, limitedTarget.x, ref vx, smoothTime),
            Mathf.SmoothDamp(current.y, limitedTarget.y, ref vy, smoothTime),
            Mathf.SmoothDamp(current.z, limitedTarget.z, ref vz, smoothTime));
        velocity = new Vector3(vx, vy, vz);
        if ((result - target).magnitude < snapDistance)
        {
            velocity = Vector3.zero;
            return target;
        }
        return result;
    }

    /// <summary>
    /// Angle version (degrees, the short way round); snaps within 0.001 degrees.
    /// </summary>
    public static float SmoothDampAngleSnapped(float current, float target, ref float velocity, float smoothTime,
        float maxSpeed = float.MaxValue)
    {
        target = current + Mathf.DeltaAngle(current, target);
        float change = target - current;
        float maxChange = maxSpeed * smoothTime;
        float limitedTarget = Math.Abs(change) > maxChange ? current + Math.Sign(change) * maxChange : target;
        float result = Mathf.SmoothDamp(current, limitedTarget, ref velocity, smoothTime);
        if (Math.Abs(result - target) < 0.001f)
        {
            velocity = 0f;
            return target;
        }
        return result;
    }

    #endregion

    #region Strings, JSON and files

    /// <summary>
    /// Drops one line break ("\r\n", "\n" or "\r") from the end.
    /// </summary>
    public static string RemoveNewlineFromEnd(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        if (text.EndsWith("\r\n", StringComparison.Ordinal))
        {
            return text.Substring(0, text.Length - 2);
        }
        if (text.EndsWith("\n", StringComparison.Ordinal) || text.EndsWith("\r", StringComparison.Ordinal))
        {
            return text.Substring(0, text.Length - 1);
        }
        return text;
    }

    public static string Truncate(string text, int maxLength)
    {
        if (text == null || text.Length <= maxLength)
        {
            return text;
        }
        return text.Substring(0, maxLength);
    }

    /// <summary>
    /// Removes members whose value is "" or {} (also objects left empty by that), as the engine's
    /// JSON writer emits them for null strings and objects; a missing member keeps its default
    /// when read back. Lists stay, empty ones too: the load reads a saved list without a null
    /// check, and a missing one would read back null. Re-indented with 4 spaces.
    /// Text that is not JSON is returned unchanged.
    /// </summary>
    public static string JsonRemoveEmpty(string json)
    {
        try
        {
            int i = 0;
            object root = JsonRead(json, ref i);
            JsonSkipSpace(json, ref i);
            if (i != json.Length)
            {
                return json;
            }
            StringBuilder sb = new StringBuilder();
            JsonWrite(root, sb, 0);
            return sb.ToString();
        }
        catch (FormatException)
        {
            return json;
        }
    }

    // Objects are lists of key/value pairs (order kept), arrays lists of values, scalars raw text.
    private static object JsonRead(string s, ref int i)
    {
        JsonSkipSpace(s, ref i);
        if (i >= s.Length)
        {
            throw new FormatException("Unexpected end of JSON");
        }
        char c = s[i];
        if (c == '{')
        {
            List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();
            i++;
            JsonSkipSpace(s, ref i);
            if (i < s.Length && s[i] == '}')
            {
                i++;
                return members;
            }
            while (true)
            {
                JsonSkipSpace(s, ref i);
                string key = JsonReadString(s, ref i);
                JsonSkipSpace(s, ref i);
                JsonExpect(s, ref i, ':');
                object value = JsonRead(s, ref i);
                if (!JsonIsEmpty(value))
                {
                    members.Add(new KeyValuePair<string, object>(key, value));
                }
                JsonSkipSpace(s, ref i);
                if (i < s.Length && s[i] == ',')
                {
                    i++;
                    continue;
                }
                JsonExpect(s, ref i, '}');
                return members;
            }
        }
        if (c == '[')
        {
            List<object> items = new List<object>();
            i++;
            JsonSkipSpace(s, ref i);
            if (i < s.Length && s[i] == ']')
            {
                i++;
                return items;
            }
            while (true)
            {
                items.Add(JsonRead(s, ref i));
                JsonSkipSpace(s, ref i);
                if (i < s.Length && s[i] == ',')
                {
                    i++;
                    continue;
                }
                JsonExpect(s, ref i, ']');
                return items;
            }
        }
        if (c == '"')
        {
            int start = i;
            JsonReadString(s, ref i);
            return s.Substring(start, i - start);
        }
        int begin = i;
        while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0)
        {
            i++;
        }
        if (i == begin)
        {
            throw new FormatException("Unexpected character in JSON");
        }
        return s.Substring(begin, i - begin);
    }

    private static bool JsonIsEmpty(object value)
    {
        string raw = value as string;
        if (raw != null)
        {
            return raw == "\"\"";
        }
        if (value is List<object>)
        {
            return false;
        }
        return ((List<KeyValuePair<string, object>>)value).Count == 0;
    }

    private static string JsonReadString(string s, ref int i)
    {
        JsonExpect(s, ref i, '"');
        int start = i;
        while (i < s.Length && s[i] != '"')
        {
            i += s[i] == '\\' ? 2 : 1;
        }
        if (i >= s.Length)
        {
            throw new FormatException("Unterminated JSON string");
        }
        i++;
        return s.Substring(start, i - 1 - start);
    }

    private static void JsonExpect(string s, ref int i, char c)
    {
        if (i >= s.Length || s[i] != c)
        {
            throw new FormatException("Expected '" + c + "' in JSON");
        }
        i++;
    }

    private static void JsonSkipSpace(string s, ref int i)
    {
        while (i < s.Length && char.IsWhiteSpace(s[i]))
        {
            i++;
        }
    }

    private static void JsonWrite(object value, StringBuilder sb, int indent)
    {
        List<KeyValuePair<string, object>> members = value as List<KeyValuePair<string, object>>;
        List<object> items = value as List<object>;
        if (members != null)
        {
            if (members.Count == 0)
            {
                sb.Append("{}");
                return;
            }
            sb.Append("{\n");
            for (int m = 0; m < members.Count; m++)
            {
                sb.Append(' ', (indent + 1) * 4).Append('"').Append(members[m].Key).Append("\": ");
                JsonWrite(members[m].Value, sb, indent + 1);
                sb.Append(m < members.Count - 1 ? ",\n" : "\n");
            }
            sb.Append(' ', indent * 4).Append('}');
        }
        else if (items != null)
        {
            if (items.Count == 0)
            {
                sb.Append("[]");
                return;
            }
            sb.Append("[\n");
            for (int m = 0; m < items.Count; m++)
            {
                sb.Append(' ', (indent + 1) * 4);
                JsonWrite(items[m], sb, indent + 1);
                sb.Append(m < items.Count - 1 ? ",\n" : "\n");
            }
            sb.Append(' ', indent * 4).Append(']');
        }
        else
        {
            sb.Append((string)value);
        }
    }

    /// <summary>
    /// Names (not paths) of the folder's subfolders, sorted; none when the folder is missing.
    /// </summary>
    public static string[] GetDirectoryNames(string folder)
    {
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
        {
            return new string[0];
        }
        string[] names = Directory.GetDirectories(folder).Select(x => Path.GetFileName(x)).ToArray();
        Array.Sort(names, StringComparer.Ordinal);
        return names;
    }

    /// <summary>
    /// Appends a time-stamped line to CustomDebugLog.log in the data folder when the option is on.
    /// Never throws: it runs from the engine's log callback.
    /// </summary>
    public static void CustomLog(string text)
    {
        if (!GameGlobal.CustomLogActive)
        {
            return;
        }
        try
        {
            File.AppendAllText(DialogOptions.CustomLogPath,
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + text + Environment.NewLine);
        }
        catch (Exception)
        {
            // A log that cannot be written is dropped.
        }
    }

    #endregion

    #region Lists and random

    /// <summary>
    /// Same elements, in any order.
    /// </summary>
    public static bool IsListEqual<T>(List<T> list1, List<T> list2)
    {
        if (list1 == null || list2 == null)
        {
            return list1 == list2;
        }
        return list1.Count == list2.Count && list1.All(x => list2.Contains(x)) && list2.All(x => list1.Contains(x));
    }

    /// <summary>
    /// Every element of subset is in set.
    /// </summary>
    public static bool IsSubset<T>(List<T> subset, List<T> set)
    {
        if (subset == null || set == null)
        {
            return false;
        }
        return subset.All(x => set.Contains(x));
    }

    public static BattleMapsItemSave FindByItemId(List<BattleMapsItemSave> items, int itemId)
    {
        return items.FirstOrDefault(x => x.ItemId == itemId);
    }

    /// <summary>
    /// Seeds the engine's random numbers from the clock, so each session plays differently.
    /// </summary>
    public static void InitRandom()
    {
        UnityEngine.Random.InitState(unchecked((int)DateTime.Now.Ticks));
    }

    public static bool RandomBool()
    {
        return UnityEngine.Random.Range(0, 2) == 1;
    }

    /// <summary>
    /// A shuffled copy (Fisher-Yates on the engine's random numbers); the list itself is left as
    /// it is. Declared on List so that it is chosen over LINQ's Shuffle.
    /// </summary>
    public static List<T> Shuffle<T>(this List<T> list)
    {
        List<T> result = new List<T>(list);
        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = result[i];
            result[i] = result[j];
            result[j] = temp;
        }
        return result;
    }

    #endregion
}
