/*
 * Wraps the XACT audio engine, wave bank and sound bank in one game component that is reached
 * through the static Instance property. CreateInstance must run once before Instance is read.
 * Initialize then loads the three XACT files, and Update pumps the engine every frame. Play starts
 * a fresh cue and records it by name so Stop can reach it. GetCue hands an untracked cue to the
 * caller, and SetVolume changes a whole category.
 */
namespace Ixmetix {
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;

    internal class AudioManager : GameComponent {

        /// <summary>
        /// Set only by CreateInstance, so Instance returns null until that call has run.
        /// </summary>
        private static AudioManager instance;

        AudioEngine audioEngine;
        WaveBank waveBank;
        SoundBank soundBank;

        /// <summary>
        /// The cue last started by Play under each name, so Stop can reach it.
        /// </summary>
        Dictionary<string, Cue> played = new Dictionary<string, Cue>();

        private AudioManager(Game game) : base(game) {
        }

        public static void CreateInstance(Game game) {
            if (AudioManager.instance != null) {
                // A second call throws, so at most one manager ever exists.
                throw new Exception("Instance already created");
            }
            instance = new AudioManager(game);
        }

        public static AudioManager Instance {
            get {
                return instance;
            }
        }

        public override void Initialize() {
            base.Initialize();

            // The engine must be created first because both banks take it in their constructors.
            this.audioEngine = new AudioEngine(@"Content\Audio\Audio.xgs");
            this.waveBank = new WaveBank(this.audioEngine, @"Content\Audio\Wave Bank.xwb");
            this.soundBank = new SoundBank(this.audioEngine, @"Content\Audio\Sound Bank.xsb");
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            // XACT cues only progress, and report finishing, while the engine is updated
            // regularly.
            this.audioEngine.Update();
        }

        /// <summary>
        /// The cue is not recorded in played, so the caller must play, stop and dispose it itself.
        /// </summary>
        public Cue GetCue(string cueName) {
            return this.soundBank.GetCue(cueName);
        }

        public void Play(string cueName) {
            Cue cue = this.soundBank.GetCue(cueName);
            cue.Play();
            // Replacing an entry does not stop the earlier cue, so after two plays of one name
            // only the later cue can be stopped.
            this.played[cueName] = cue;
        }

        /// <summary>
        /// Stops the cue last started by Play under this name; a name never played is ignored.
        /// </summary>
        public void Stop(string cueName) {
            Cue cue;
            if(this.played.TryGetValue(cueName, out cue)) {
                cue.Stop(AudioStopOptions.Immediate);
            }
        }

        public void SetVolume(string categoryName, float volume) {
            this.audioEngine.GetCategory(categoryName).SetVolume(volume);
        }
    }
}
