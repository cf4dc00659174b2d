namespace GameLibrary.Audio
{
    /// <summary>
    /// Service that plays named music tracks and named sound effects.
    /// </summary>
    public interface IAudioEngine
    {
        /// <summary>Registers (or re-registers) a music track under a name.</summary>
        void AddSong(string name, string assetName);

        /// <summary>Plays the named track at the current music volume.</summary>
        void PlaySong(string name);

        /// <summary>Plays the named track at the given volume (0..1), which becomes the music volume.</summary>
        void PlaySong(string name, float volume);

        /// <summary>Stops the track that is playing.</summary>
        void StopSong();

        /// <summary>Turns looping of the music on or off.</summary>
        void RepeatSong(bool repeat);

        /// <summary>Sets the live music volume (0..1).</summary>
        void SetMusicVolume(float volume);

        /// <summary>Registers (or re-registers) a sound effect under a name.</summary>
        void AddSfx(string name, string assetName);

        /// <summary>Plays the named sound effect once at the given level; Off is silent.</summary>
        void PlaySfx(string name, AudioEngine.Volume volume);
    }
}
