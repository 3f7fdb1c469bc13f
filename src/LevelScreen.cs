/*
 * Runs one puzzle level. It builds the board for levelid, plays a start jingle followed by looping
 * music, and on each update handles Escape, Back for undo, Tab to switch character, and the arrow
 * keys for moves. A clone of the board is taken before the move check and pushed to history only
 * if the move succeeded. When no characters remain on the board, the level is marked finished in
 * saved progress, a story screen is added and this screen exits.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Ixmetix
{
    class LevelScreen : GameScreen
    {
        Board board;
        /// <summary>
        /// Index from 0 to 2 into board.characters, naming the character that the arrow keys move.
        /// </summary>
        public int activechar;
        public int levelid;

        /// <summary>
        /// Board snapshots. A clone of the board from before each successful move is pushed, and
        /// Back pops the most recent one.
        /// </summary>
        Stack<Board> history = new Stack<Board>();

        Cue levelStart;
        bool soundplayed;

        Cue levelMusic;
        bool musicstarted;

        public LevelScreen(int levelid)
        {
            Exiting += new EventHandler(LevelScreen_Exiting);

            this.levelid = levelid;

            // A levelid outside 1–7 leaves board null.
            switch (levelid)
            {
                case 1:  board = Levels.Level1(); break;
                case 2:  board = Levels.Level2(); break;
                case 3:  board = Levels.Level3(); break;
                case 4:  board = Levels.Level4(); break;
                case 5:  board = Levels.Level5(); break;
                case 6:  board = Levels.Level6(); break;
                case 7:  board = Levels.Level7(); break;
            }
        }

        /// <summary>
        /// The flags make sure each cue is stopped only if it was actually started.
        /// </summary>
        void LevelScreen_Exiting(object sender, EventArgs e)
        {
            if(soundplayed && levelStart.IsPlaying)
                levelStart.Stop(AudioStopOptions.Immediate);
            if (musicstarted && levelMusic.IsPlaying)
                levelMusic.Stop(AudioStopOptions.Immediate);
        }

        public override void LoadContent()
        {
            levelStart = AudioManager.Instance.GetCue("LevelStart");
            levelMusic = AudioManager.Instance.GetCue("IngameMusic");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Loops the level music by playing a new cue of it whenever the last one stops after
            // it has started, as a played cue cannot be played again.
            if (musicstarted && !levelMusic.IsPlaying)
            {
                levelMusic.Dispose();
                levelMusic = AudioManager.Instance.GetCue("IngameMusic");
                levelMusic.Play();
            }

            // The jingle plays once, on the first update; the music starts only after the jingle
            // has stopped playing.
            if (!soundplayed)
            {
                soundplayed = true;
                levelStart.Play();
            }

            if (!musicstarted && !levelStart.IsPlaying)
            {
                musicstarted = true;
                levelMusic.Play();
            }

            if (InputManager.IsKeyTriggered(Keys.Escape))
            {
                ExitScreen();
            }
            
            if (InputManager.IsKeyTriggered(Keys.Back))
            {
                if (history.Count > 0)
                    board = history.Pop();
            }

            if (InputManager.IsKeyTriggered(Keys.Tab))
            {
                // Cycles 0, 1, 2, 0 and skips empty slots. For example, from 0 with slot 1 null,
                // the next character is 2.
                do
                {
                    activechar++;
                    if (activechar > 2) activechar = 0;
                } while (board.characters[activechar] == null);
            }

            // The clone is taken on every update, even without input, so it holds the board as it
            // was before this update's move.
            Board before = (Board)board.Clone();
            bool moved = false;

            if (InputManager.IsKeyTriggered(Keys.Up))
            {
                moved = board.MoveChar(activechar, Direction.Up);
            }
            else if (InputManager.IsKeyTriggered(Keys.Down))
            {
                moved = board.MoveChar(activechar, Direction.Down);
            }
            else if (InputManager.IsKeyTriggered(Keys.Left))
            {
                moved = board.MoveChar(activechar, Direction.Left);
            }
            else if (InputManager.IsKeyTriggered(Keys.Right))
            {
                moved = board.MoveChar(activechar, Direction.Right);
            }

            bool anychar = false;
            for (int i = 0; i < board.characters.Length; i++)
            {
                if (board.characters[i] != null)
                {
                    anychar = true;
                    break;
                }
            }

            // An all-null characters array means the level is done. Progress is stored at index
            // levelid - 1, so level 1 writes slot 0.
            if (!anychar)
            {
                LevelStatus ls = Storage.LoadLS();
                ls.levelsFinished[levelid - 1] = true;
                Storage.SaveLS(ls);

                ScreenManager.AddScreen(new StoryScreen());
                ExitScreen();
                return;
            }

            // If the move removed the active character, this advances to the next occupied slot.
            // anychar guarantees one exists, so the loop ends.
            while (board.characters[activechar] == null)
            {
                do
                {
                    activechar++;
                    if (activechar > 2) activechar = 0;
                } while (board.characters[activechar] == null);
            }


            // Only successful moves become undoable; Back restores the clone taken before the most
            // recent one.
            if (moved)
                history.Push(before);
        }

        public override void Draw(GameTime gameTime)
        {
            board.Draw(ScreenManager.SpriteBatch, this);
        }
    }
}
