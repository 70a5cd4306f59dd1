using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's settings: the ball's speed range, the tile materials, the level count, the paint palette, the
/// countdown ticks and the ad pacing.
/// </summary>
public class GameConfig
{
    public static GameConfig instance { get; } = new GameConfig();

    public Data data = new Data();

    public class Data
    {
        public float ballMinSpeed = 2;
        public float ballMaxSpeed = 8;
        public Material moveableMat = new Material { name = "Moveable" };
        public Material unmoveableMat = new Material { name = "Unmoveable" };
        public Material splatMaterial = new Material { name = "Splat" };
        public int maxLevel = 100;
        public List<Color> colors = new List<Color>
        {
            new Color(0.9f, 0.2f, 0.3f),
            new Color(1, 0.6f, 0.1f),
            new Color(0.3f, 0.8f, 0.3f),
            new Color(0.2f, 0.6f, 1),
            new Color(0.6f, 0.3f, 0.9f)
        };
        public int soundCountAt = 5;
        public int adsFrequency = 3;
    }
}
