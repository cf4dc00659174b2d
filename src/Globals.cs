using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using AlphaMorph.Properties;
using GameLibrary.Audio;

namespace AlphaMorph
{
    public static class Globals
    {
        static public Viewport OriginalViewport;

        public static AlphaMorphGame alphaMorph;

        /// <summary>
        /// The three values match, in order, the three strings from GetDifficultyList.
        /// </summary>
        public enum difficultySettings { GlimmerOfHope, GrimDetermination, UtterDespair };
        public static difficultySettings difficultySetting = difficultySettings.GrimDetermination;
        public static int playerCount = 1;
        public enum GameType { SINGLE_PLAYER, CO_OP, BATTLE_MODE }
        public static GameType gameType = GameType.SINGLE_PLAYER;

        /// <summary>
        /// What joystick is connected to each player.  xAxes - Which joystick should be used to control
        /// x movement.  yAxis - which joystick should be used to control y movement.
        /// </summary>
        public static bool drawBoundingSpheres = false;

        /// <summary>
        /// Each array has one slot per player, four in all, and is indexed by player number.
        /// </summary>
        public static bool[] xAxes = new bool[4];
        public static bool[] yAxes = new bool[4];
        public static bool[] playerActive = new bool[4];

        public static bool tutorialsEnabled = false;

        public static List<String> GetDifficultyList()
        {
            return new List<String>() { Resources.DifficultySetting1, Resources.DifficultySetting2, Resources.DifficultySetting3 };
        }

        public static float musicVolume = .9f;
        public static AudioEngine.Volume sfxVolume = AudioEngine.Volume.Medium;

        /// <summary>
        /// Convert a Vecto3 to a quaternion, such that vector = Vector3.Forward * quaternion
        /// </summary>
        public static Quaternion Vector3ToQuaternion(Vector3 vector)
        {
            return Quaternion.CreateFromYawPitchRoll(YawFromVector(vector), PitchFromVector(vector), 0);
        }

        /// <summary>
        /// The turn about Up that brings Vector3.Forward over the vector's X and Z, from -π to π.
        /// </summary>
        public static float YawFromVector(Vector3 vector)
        {
            return (float)Math.Atan2(-vector.X, -vector.Z);
        }

        /// <summary>
        /// The climb of the vector above the X-Z plane, from -π/2 to π/2.
        /// </summary>
        public static float PitchFromVector(Vector3 vector)
        {
            // A zero-length vector divides by zero here and gives NaN.
            return (float)Math.Asin(vector.Y / vector.Length());
        }

        public static int yawSensitivity = 5;
        public static int pitchSensitivity = 5;
        public static int rollSensitivity = 5;
        public static int strafeSensitivity = 5;
        public static int thrustSensitivity = 5;

        public static int currentLevel = 0;
    }
}
