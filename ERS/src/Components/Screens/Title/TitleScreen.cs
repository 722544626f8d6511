/*
 * Runs the title menu: the constructor ensures GameData.SaveData exists, and LoadContent starts
 * the title music and adds a TitleScreenManager component that holds the transition state and is
 * told the current selection through UpdateSelection. Update reads that state each frame, handling
 * player input while it is Ready and switching screens once it is Done. Input moves the selection
 * left or right across Start, Options, Records, Tutorial and Credits, or starts the transition
 * with A or B. The chosen selection then decides which screen replaces this one.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using ERS.Components.Entity;
using ERS.Components.Input;
using ObneRa;

namespace ERS.Components.Screens.Title {
	/// <summary>
	/// Title screen for the game.
	/// </summary>
	public class TitleScreen : DrawableGameComponent {
		
		private const string backgroundAsset = "Textures/Title/png/TitleScreenBackground";
		
		private SpriteBatch batch;
		/// <summary>
		/// Current menu choice; Exit is reachable only through the B button, never through cursor
		/// movement.
		/// </summary>
		private SelectionType selection = SelectionType.Start;
		private TitleScreenManager titleScreenManager;

		/// <summary>
		/// Null until LoadContent creates the batch, which is then handed to the manager.
		/// </summary>
		public SpriteBatch Batch{
			get {return this.batch;}
		}

		public TitleScreen(Game game) : base(game){
			// Creates empty save data only when none exists yet, so later screens such as the
			// records screen can read GameData.SaveData.
			if(GameData.SaveData == null) {
				GameData.SaveData = new SaveData();
			}
		}

		public override void Initialize() {
			base.Initialize();
		}

		protected override void LoadContent() {
			Song song = this.Game.Content.Load<Song>("Audio\\BGM\\MP3\\TitleST");
			GameData.Sound.ChangeBackgroundMusic(song);
			this.batch = new SpriteBatch(GraphicsDevice);
			
			this.titleScreenManager = new TitleScreenManager(
				this.Game,
				this.Game.Content,
				this.Batch,
				backgroundAsset
			);
			// The manager is a separate game component; each branch of UpdateToNextScreen removes
			// it along with this screen.
			Game.Components.Add(this.titleScreenManager);
			base.LoadContent();
		}
		
		public override void Update(GameTime gameTime) {
			// Input is ignored in every other transition state, so once A or B sets the state to
			// On, further presses are not handled.
			if(titleScreenManager.TransitionState == TransitionStateType.Ready) {
				UpdateMain(gameTime);
			}
			else if(titleScreenManager.TransitionState == TransitionStateType.Done) {
				UpdateToNextScreen(gameTime);
			}

			base.Update(gameTime);
		}
		private void UpdateMain(GameTime gameTime) {
			// Every active player index is polled, so any active controller can drive the menu.
			for(int i = 0; i < GameData.Session.ActiveIndexes.Count; ++i) {
				UpdateInput(GameData.Session.ActiveIndexes[i]);
			}
		}

		private void UpdateInput(PlayerIndex playerIndex) {
			VirtualPadState state = GameData.Input.VirtualPadStates[playerIndex];
			VirtualPadButtons buttons = state.Buttons;
			VirtualPadDPad thumbStick = state.ThumbSticks.Left;
			VirtualPadDPad dPad = state.DPad;

			// A confirms the current selection; only the transition state changes here, and the
			// screen switch happens later in UpdateToNextScreen.
			if(InputState.IsPush(buttons.A)) {
				GameData.Sound.PlaySoundEffect("PositiveSelection");
				this.titleScreenManager.TransitionState = TransitionStateType.On;
			}
			else if(InputState.IsPush(buttons.B)) {
				// B also starts the transition but forces the selection to Exit, which closes the
				// game once the transition is Done.
				GameData.Sound.PlaySoundEffect("PositiveSelection");
				this.titleScreenManager.TransitionState = TransitionStateType.On;
				this.selection = SelectionType.Exit;
			}
			else if(InputState.IsPush(dPad.Right, thumbStick.Right)) {
				if(this.selection == SelectionType.Start) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Options;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else if(this.selection == SelectionType.Options) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Records;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else if(this.selection == SelectionType.Records) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Tutorial;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else if(this.selection == SelectionType.Tutorial) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Credits;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else {
					GameData.Sound.PlaySoundEffect("CursorMove1");
				}
			}
			else if(InputState.IsPush(dPad.Left, thumbStick.Left)) {
				if(this.selection == SelectionType.Credits) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Tutorial;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else if(this.selection == SelectionType.Tutorial) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Records;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else if(this.selection == SelectionType.Records) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Options;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else if(this.selection == SelectionType.Options) {
					GameData.Sound.PlaySoundEffect("CursorMove2");
					this.selection = SelectionType.Start;
					this.titleScreenManager.UpdateSelection(selection);
				}
				else {
					GameData.Sound.PlaySoundEffect("CursorMove1");
				}
			}
		}
		
		private void UpdateToNextScreen(GameTime gameTime) {
			// Each branch resets the manager's components, adds the next screen if any, then
			// removes the manager and this screen from Game.Components; Start also resets the
			// session first.
			if(this.selection == SelectionType.Start) {
				GameData.Session.Reset();
				this.titleScreenManager.ResetComponents();
				this.Game.Components.Add(new Screens.PlayerSelect.PlayerSelectScreen(this.Game));
				this.Game.Components.Remove(this.titleScreenManager);
				this.Game.Components.Remove(this);
			}
			else if(this.selection == SelectionType.Options) {
				this.titleScreenManager.ResetComponents();
				this.Game.Components.Add(new Screens.Options.OptionsScreen(this.Game));
				this.Game.Components.Remove(this.titleScreenManager);
				this.Game.Components.Remove(this);
			}
			else if(this.selection == SelectionType.Records) {
				this.titleScreenManager.ResetComponents();
				this.Game.Components.Add(new Screens.Records.RecordsScreen(this.Game));
				this.Game.Components.Remove(this);
				this.Game.Components.Remove(this.titleScreenManager);
			}
			else if(this.selection == SelectionType.Tutorial) {
				this.titleScreenManager.ResetComponents();
				this.Game.Components.Add(new Screens.Tutorial.TutorialScreen(this.Game));
				this.Game.Components.Remove(this.titleScreenManager);
				this.Game.Components.Remove(this);
			}
			else if(this.selection == SelectionType.Credits) {
				this.titleScreenManager.ResetComponents();
				this.Game.Components.Add(new Screens.Credits.CreditsScreen(this.Game));
				this.Game.Components.Remove(this.titleScreenManager);
				this.Game.Components.Remove(this);
			}
			else if(this.selection == SelectionType.Exit) {
				this.titleScreenManager.ResetComponents();
				this.Game.Components.Remove(this);
				this.Game.Components.Remove(this.titleScreenManager);
				// Exit adds no screen and asks the game to close after both components are
				// removed.
				this.Game.Exit();
			}
		}
		public override void Draw(GameTime gameTime) {
			base.Draw(gameTime);
		}
	}
}
