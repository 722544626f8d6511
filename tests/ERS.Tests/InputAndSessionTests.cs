/*
 * Checks the per-key state machine that screens read input through, and the session component's
 * player slots. Session tests build a component with no game and drive it through the static
 * signed-in gamer list, which all tests share. Dispose empties that list after each test, and the
 * assembly setting runs tests one at a time, so that list and the harnessed games never overlap.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using ERS.Components;
using ERS.Components.Input;
using ERS.Components.Structure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ERS.Tests
{
    /// <summary>
    /// The key steps every screen reads its input through, and the session's player slots.
    /// </summary>
    public class InputAndSessionTests : IDisposable
    {
        public void Dispose()
        {
            Gamer.SignedInGamers.Clear();
        }

        [Fact]
        public void KeyStepsFromPushToPressToReleaseAndIsPushSeesOnlyThePushFrame()
        {
            InputState held = new InputState();
            InputState idle = new InputState();
            // Each Update here stands for one frame. Held goes to Push, then to Press while still
            // held, to Release on the first frame after letting go, then to Free.
            held.SetPress(true);
            held.Update();
            Assert.Equal(VirtualKeyState.Push, held.State);
            // idle is never updated, so IsPush over both states follows held alone. It is true on
            // held's Push frame and false once held is Free.
            Assert.True(InputState.IsPush(idle, held));
            held.Update();
            Assert.Equal(VirtualKeyState.Press, held.State);
            Assert.False(InputState.IsPush(held));
            held.SetPress(false);
            held.Update();
            Assert.Equal(VirtualKeyState.Release, held.State);
            held.Update();
            Assert.Equal(VirtualKeyState.Free, held.State);
            Assert.False(InputState.IsPush(idle, held));
        }

        /// <summary>
        /// Built with no game and initialized by hand before any slot is read, so the tests reach
        /// Players without a running game loop.
        /// </summary>
        static SessionComponent NewSession()
        {
            SessionComponent session = new SessionComponent(null);
            session.Initialize();
            return session;
        }

        [Fact]
        public void HumanSlotTakesTheSignedInGamerOrKeepsItsDefaultName()
        {
            SessionComponent session = NewSession();
            // The stale tag shows that updating a slot with no gamer signed in for it writes the
            // default name back rather than keeping the old one.
            session.Players[PlayerIndex.Two].Gamertag = "Stale";
            session.UpdatePlayerInfo(PlayerIndex.Two, true);
            Assert.Equal("Player 2", session.Players[PlayerIndex.Two].Gamertag);
            Assert.False(session.Players[PlayerIndex.Two].SignedIn);
            Assert.NotNull(session.Players[PlayerIndex.Two].AvatarDescription);

            Gamer.SignedInGamers.Add(new SignedInGamer("Sam", PlayerIndex.One));
            // Updating One twice checks that a repeated update adds no second entry. ActiveIndexes
            // keeps the order in which slots were first updated, Two then One.
            session.UpdatePlayerInfo(PlayerIndex.One, true);
            session.UpdatePlayerInfo(PlayerIndex.One, true);
            Assert.Equal("Sam", session.Players[PlayerIndex.One].Gamertag);
            Assert.True(session.Players[PlayerIndex.One].SignedIn);
            Assert.Equal(ControlType.Player, session.Players[PlayerIndex.One].Controller);
            Assert.Equal(new[] { PlayerIndex.Two, PlayerIndex.One }, session.ActiveIndexes);
        }

        [Fact]
        public void SignOutWhileTheSessionIsOpenClosesIt()
        {
            SessionComponent session = NewSession();
            Gamer.SignedInGamers.Add(new SignedInGamer("Sam", PlayerIndex.One));
            session.UpdatePlayerInfo(PlayerIndex.One, true);
            session.SessionOpen = true;
            // With the gamer still signed in, an update leaves the session open. Only once the
            // list is emptied does the next Update raise CloseSession, and Reset lowers it again.
            session.Update(new GameTime());
            Assert.False(session.CloseSession);

            Gamer.SignedInGamers.Clear();
            session.Update(new GameTime());
            Assert.True(session.CloseSession);
            session.Reset();
            Assert.False(session.CloseSession);
        }

        [Fact]
        public void GameWinnerIsTheLastWinningSlotOrAnEmptyPlaceholder()
        {
            SessionComponent session = NewSession();
            // With no slot marked Winner, GameWinner gives a placeholder rather than null, with an
            // empty tag and Player Two.
            PlayerDTO none = session.GameWinner();
            Assert.Equal(string.Empty, none.Gamertag);
            Assert.Equal(PlayerIndex.Two, none.Player);

            session.Players[PlayerIndex.One].Winner = true;
            // With One and Three both winners, the later slot in index order is returned.
            session.Players[PlayerIndex.Three].Winner = true;
            Assert.Same(session.Players[PlayerIndex.Three], session.GameWinner());
        }
    }
}
