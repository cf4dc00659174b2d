using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace GameLibrary.Audio
{
    /// <summary>
    /// Plays music through MediaPlayer and one-shot sound effects through SoundEffect, each looked
    /// up by the name it was added under. Registers itself as the IAudioEngine service.
    /// </summary>
    public class AudioEngine : IAudioEngine
    {
        /// <summary>
        /// Sound effect levels. The values are consecutive so callers can step through them.
        /// </summary>
        public enum Volume
        {
            Off,
            Low,
            Medium,
            High
        }

        private readonly Game game;
        private readonly Dictionary<string, Song> songs = new Dictionary<string, Song>();
        private readonly Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();
        private float musicVolume = 1.0f;

        public AudioEngine(Game game)
        {
            this.game = game;
            game.Services.AddService(typeof(IAudioEngine), this);
        }

        /// <summary>
        /// Loads the track and stores it under the name; adding a name again replaces it.
        /// </summary>
        public void AddSong(string name, string assetName)
        {
            songs[name] = game.Content.Load<Song>(assetName);
        }

        /// <summary>Plays the named track at the current music volume.</summary>
        public void PlaySong(string name)
        {
            MediaPlayer.Volume = musicVolume;
            MediaPlayer.Play(songs[name]);
        }

        /// <summary>Plays the named track at the given volume, which becomes the music volume.</summary>
        public void PlaySong(string name, float volume)
        {
            musicVolume = MathHelper.Clamp(volume, 0.0f, 1.0f);
            PlaySong(name);
        }

        public void StopSong()
        {
            MediaPlayer.Stop();
        }

        /// <summary>Turns looping on or off, for the current track and the next ones.</summary>
        public void RepeatSong(bool repeat)
        {
            MediaPlayer.IsRepeating = repeat;
        }

        /// <summary>Sets the music volume (0 to 1) and applies it to the playing track at once.</summary>
        public void SetMusicVolume(float volume)
        {
            musicVolume = MathHelper.Clamp(volume, 0.0f, 1.0f);
            MediaPlayer.Volume = musicVolume;
        }

        /// <summary>
        /// Loads the sound effect and stores it under the name; adding a name again replaces it.
        /// </summary>
        public void AddSfx(string name, string assetName)
        {
            soundEffects[name] = game.Content.Load<SoundEffect>(assetName);
        }

        /// <summary>
        /// Plays the named sound effect once: Off is silent, Low, Medium and High play at a third,
        /// two thirds and full volume.
        /// </summary>
        public void PlaySfx(string name, Volume volume)
        {
            SoundEffect soundEffect = soundEffects[name];
            if (volume != Volume.Off)
                soundEffect.Play((float)volume / (float)Volume.High, 0.0f, 0.0f);
        }
    }
}
