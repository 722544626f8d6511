using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace ERS.Components {
    /// <summary>
    /// Sound component that handles playing music and sound effects.
    /// The constants at the top correspond to various songs and sounds that
    /// currently exist in the game.
    /// </summary>
    public class SoundComponent : GameComponent {
        public const string DEFAULT_BGM_ASSET = "TitleST";

        public const string SFX_BOUNCE = "Bounce";
        public const string SFX_CARD_SHUFFLE = "CardShuffle";
        public const string SFX_CARD_PILE_WIN = "CardPileWin";
        public const string SFX_CHEER = "Cheer";
        public const string SFX_COLLISION1 = "Collision1";
        public const string SFX_COLLISION2 = "Collision2";
        public const string SFX_COUNTDOWN = "Countdown";
        public const string SFX_CURSOR_MOVE1 = "CursorMove1";
        public const string SFX_CURSOR_MOVE2 = "CursorMove2";
        public const string SFX_DASH = "Dash";
        public const string SFX_DEEP_BASS = "DeepBass";
        public const string SFX_GAME_OVER = "GameOver";
        public const string SFX_NEGATIVE_SELECTION = "NegativeSelection";
        public const string SFX_POSITIVE_SELECTION = "PositiveSelection";
        public const string SFX_FACECARD = "FaceCard";
        public const string SFX_WHISTLE_FALL = "WhistleFall";
        public const string SFX_WHISTLE_SMASH = "WhistleSmash";

        public const string SFX_AUDIO_CATEGORY = "Global";

        private const string AUDIO_ENGINE_ASSET = "Content/Audio/ersSounds.xgs";
        private const string SFX_SOUND_BANK_ASSET = "Content/Audio/SFXSoundBank.xsb";
        private const string SFX_WAVE_BANK_ASSET = "Content/Audio/SFXWaveBank.xwb";

        private const string VolumeVariableName = "Volume";
        private const string PitchVariableName = "Pitch";

        private AudioEngine audioEngine;
        private WaveBank sfxWaveBank;
        private SoundBank sfxSoundBank;

        public AudioEngine AudioEngine { get { return audioEngine; } }
        public WaveBank SFXWaveBank { get { return sfxWaveBank; } }
        public SoundBank SFXSoundBank { get { return sfxSoundBank; } }

        /// <summary>
        /// Initializes a new instance of the sound component with the specified game.
        /// </summary>
        /// <param name="game">The game.</param>
        public SoundComponent(Game game)
            : base(game) {
        }

        /// <summary>
        /// Initializes the sound component.
        /// </summary>
        public override void Initialize() {
            // The engine must exist before the banks, which are created against it.
            audioEngine = new AudioEngine(AUDIO_ENGINE_ASSET);
            sfxWaveBank = new WaveBank(audioEngine, SFX_WAVE_BANK_ASSET);
            sfxSoundBank = new SoundBank(audioEngine, SFX_SOUND_BANK_ASSET);
            // One update right after loading lets the engine process the new banks before the
            // first cue plays.
            audioEngine.Update();

            base.Initialize();
        }

        protected override void Dispose(bool disposing) {
            // Banks are disposed before the engine that owns them.
            if (sfxSoundBank != null && !sfxSoundBank.IsDisposed) sfxSoundBank.Dispose();
            if (sfxWaveBank != null && !sfxWaveBank.IsDisposed) sfxWaveBank.Dispose();
            if (audioEngine != null && !audioEngine.IsDisposed) audioEngine.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Updates the sound component.
        /// </summary>
        /// <param name="gameTime">Time passed.</param>
        public override void Update(GameTime gameTime) {

            // Skipped after disposal so a late update does not touch a released engine.
            if (audioEngine != null && !audioEngine.IsDisposed) {
                audioEngine.Update();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Retrieves SFX by cue name.
        /// </summary>
        /// <param name="cueName">Name of the sound to retrieve.</param>
        /// <returns>The cue associated with the given name.</returns>
        public Cue GetSFXCue(string cueName) {
            // Unlike PlaySoundEffect, this has no guard, so it must not be called before
            // Initialize.
            return sfxSoundBank.GetCue(cueName);
        }

        /// <summary>
        /// Change the background music.
        /// </summary>
        /// <param name="song">The new song.</param>
        public void ChangeBackgroundMusic(Song song) {
            MediaPlayer.Stop();
            MediaPlayer.Play(song);
        }

        /// <summary>
        /// Plays sound effect by cue name.
        /// </summary>
        /// <param name="cueName">Name of the sound effect.</param>
        public void PlaySoundEffect(string cueName) {
            // Sounds requested before Initialize or after disposal are silently dropped.
            if (sfxSoundBank != null && !sfxSoundBank.IsDisposed) sfxSoundBank.PlayCue(cueName);
        }

        /// <summary>
        /// Set the specified cue variable.
        /// </summary>
        /// <param name="cue">Cue in which to apply change.</param>
        /// <param name="name">Name of the variable.</param>
        /// <param name="value">New value.</param>
        public static void SetVariable(Cue cue, string name, float value) {
            // A null or disposed cue is ignored rather than raising an error.
            if (cue == null || cue.IsDisposed) return;
            cue.SetVariable(name, value);
        }

        /// <summary>
        /// Set the volume.
        /// </summary>
        /// <param name="cue">Cue in which to apply change.</param>
        /// <param name="value">New volume.</param>
        public static void SetVolume(Cue cue, float value) {
            // Input is a 0 to 1 fraction scaled to 0 to 100 for the cue variable; 0.5 gives 50,
            // and 1.7 is clamped to 100.
            float volume = 100.0f * MathHelper.Clamp(value, 0.0f, 1.0f);
            SetVariable(cue, VolumeVariableName, volume);
        }

        /// <summary>
        /// Set the pitch.
        /// </summary>
        /// <param name="cue">Cue in which to apply change.</param>
        /// <param name="value">New pitch.</param>
        public static void SetPitch(Cue cue, float value) {
            // Input of -1 to 1 maps to -12 to 12, one octave either way; 0.25 gives 3.
            float pitch = 12.0f * MathHelper.Clamp(value, -1.0f, 1.0f);
            SetVariable(cue, PitchVariableName, pitch);
        }

        /// <summary>
        /// Stop the given cue.
        /// </summary>
        /// <param name="cue">Cue to stop.</param>
        public static void Stop(Cue cue) {
            // Only a live, playing cue is stopped, and it stops at once with no release fade.
            if (cue != null && !cue.IsDisposed && cue.IsPlaying) cue.Stop(AudioStopOptions.Immediate);
        }
    }
}
