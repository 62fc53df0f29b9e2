/*
 * The state kept between sessions: money, level and experience, the current location, a LastTime
 * stamp, each location's upgrade levels, and its saved athletes and fans. Everything is a public
 * field, as XmlSerializer in Utils.FileSystem reads and writes it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The saved game. Athletes and fans are kept per location, by location index.
/// </summary>
[Serializable]
public class GameData
{
    public float Money;
    public long Level;
    public float CurrentExp;
    public int CurrentLocation;
    public long LastTime;
    public LocationInfo[] locations;
    public List<AthleteData[]> athletes;
    public List<FanData[]> fans;
}

[Serializable]
public struct LocationInfo
{
    public long PriceLevel;
    public long SpeedLevel;
    public long AthleteLevel;
    public long FansLevel;
    public long AvailableLevel;
    public bool isOpen;
}

[Serializable]
public class AthleteData
{
    public float x, y, rx, ry, rz, rw;
    public int Skin;
    public int ChunkIndex;
    public int FollowIndex;
}

[Serializable]
public class FanData
{
    public int Skin;
    public int Cell;
}
