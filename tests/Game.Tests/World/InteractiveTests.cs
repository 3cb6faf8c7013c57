/*
 * Plays the hub's interactives the way a player would, feeding taps and touches through the frame
 * loop and asserting on the avatar, camera, objects and windows. Each test boots the hub offline,
 * or online against a local test server, then closes the first-login windows before acting. Online
 * tests read the commands the server recorded, and Dispose leaves the world, disconnects and
 * disposes that server after every test.
 */
using System;
using System.Collections.Generic;
using Game.Tests.Screens;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using static GameStart.Scenes;

namespace Game.Tests.World
{
    /// <summary>
    /// The hub's interactives from the start (ScreenWorld.Boot, or BootOnline where the server hears
    /// the move): the player taps the ground to walk there (or taps the thing itself) and spreads two
    /// fingers to zoom, as on a phone.
    /// </summary>
    public class InteractiveTests : IDisposable
    {
        /// <summary>
        /// Set only by BootOnline, so it stays null in offline tests.
        /// </summary>
        GameServer _server;

        public void Dispose()
        {
            ScreenWorld.Leave();
            if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
            _server?.Dispose();
        }

        /// <summary>A quick press and release of the finger (the mouse's left button) at a screen point.</summary>
        internal static void Tap(Vector3 inScreenPos)
        {
            // WorldToScreenPoint puts depth in z, and a screen position should not carry it.
            inScreenPos.z = 0f;
            Input.SetMouse(inScreenPos, 0, true);
            // Two frames after the press and two after the release, so each is seen in its own
            // frame.
            Player.Run(2);
            Input.SetMouse(inScreenPos, 0, false);
            Player.Run(2);
        }

        /// <summary>A tap where the player's camera sees this world point.</summary>
        internal static void TapAt(Vector3 inWorldPos)
        {
            Tap(PlayerCamera.instance.CachedCamera.WorldToScreenPoint(inWorldPos));
        }

        static Transform Avatar => Avatar_Local.instance.transform;

        /// <summary>Offline in the hub (ScreenWorld.Boot).</summary>
        static void Boot()
        {
            ScreenWorld.Boot();
            Ready();
        }

        void BootOnline()
        {
            // The returned server records every command it receives, which Sent searches.
            _server = ScreenWorld.BootOnline("walker");
            Ready();
        }

        /// <summary>
        /// The first login's windows open over the hub one after the other (each stops a walk): the
        /// news journal, then the daily gifts. The player closes them.
        /// </summary>
        static void Ready()
        {
            // The windows open one after the other, so they are waited for and closed in this
            // order.
            foreach (string id in new[] { "UI_Window_JamaaJournal", "UI_Window_DailyGifts" })
            {
                FENSANOR.NGUI.AJPWWindow window = ScreenWorld.WaitOpen<FENSANOR.NGUI.AJPWWindow>(id);
                window.Close();
                // Null covers a window that is destroyed on closing rather than just hidden; the
                // wait gives up after 600 frames.
                Assert.True(Player.RunUntil(() => window == null || !window.IsOpen, 600));
            }
            // Tests move the avatar only once its mesh has finished building.
            Assert.True(Avatar_Local.instance.Mesh.finishedBuilding);
        }

        /// <summary>
        /// Compares only x and z, so the avatar's height does not matter; the default tolerance is
        /// 0.1.
        /// </summary>
        static bool Near(Vector3 inPosition, float inDistance = 0.1f)
        {
            Vector3 at = Avatar.position;
            return new Vector2(at.x - inPosition.x, at.z - inPosition.z).magnitude < inDistance;
        }

        /// <summary>
        /// Keeps the recorded commands whose second field equals inCmd; it needs BootOnline, since
        /// _server is otherwise null.
        /// </summary>
        List<string[]> Sent(string inCmd)
        {
            return _server.Received.FindAll(r => r[1] == inCmd);
        }

        [Fact]
        public void ATapOnTheGroundWalksThereAndATapOnTheSkyDoesNothing()
        {
            Boot();
            // A point high on the screen, where the camera sees sky and no ground.
            Tap(new Vector3(960f, 1070f, 0f));
            Player.Run(120);
            // The avatar keeps the origin it started at after 120 frames.
            Assert.Equal(Vector3.zero, Avatar.position);

            Vector3 spot = new Vector3(-3f, 0f, 3f);
            TapAt(spot);
            Assert.True(Player.RunUntil(() => Near(spot), 1200), "at " + Avatar.position);
        }

        [Fact]
        public void TwoFingersSpreadApartZoomTheCameraAndHeldStillStopIt()
        {
            Boot();
            Input.SetTouches(new Touch(0, new Vector2(900f, 540f), TouchPhase.Began), new Touch(1, new Vector2(1020f, 540f), TouchPhase.Began));
            Player.Run(5);
            float before = PlayerCamera.instance.ZoomLevel;
            // The fingers move apart from 120 to 140 pixels, which must change the zoom within one
            // frame.
            Input.SetTouches(new Touch(0, new Vector2(890f, 540f), TouchPhase.Moved), new Touch(1, new Vector2(1030f, 540f), TouchPhase.Moved));
            Player.Run(1);
            float zoomed = PlayerCamera.instance.ZoomLevel;
            Assert.NotEqual(before, zoomed);
            // The touches stay where they are, so the distance no longer changes and the zoom must
            // hold.
            Player.Run(10);
            Assert.Equal(zoomed, PlayerCamera.instance.ZoomLevel);
            // Clears the touches so no fingers stay down after this test.
            Input.SetTouches();
        }

        [Fact]
        public void TouchingALampSwitchesItsLightOnAndOff()
        {
            Boot();
            GameObject light = GameObject.Find("Lamp").GetComponent<InteractiveToggleLight>().lightObject;
            Assert.False(light.activeSelf);
            TapAt(HubLamp);
            Assert.True(light.activeSelf);
            TapAt(HubLamp);
            Assert.False(light.activeSelf);
        }

        [Fact]
        public void AShopsTriggerShowsItsSignWhileThePlayerIsInside()
        {
            Boot();
            Transform sign = GameObject.Find("ShopSign").transform;
            TapAt(HubShop);
            Assert.True(Player.RunUntil(() => Near(HubShop), 1200), "at " + Avatar.position);
            // Half a second lets the sign's scale settle before it is compared.
            Player.RunSeconds(0.5f);
            Assert.Equal(Vector3.one, sign.localScale);

            // Out of its far side again.
            Vector3 outside = HubShop + new Vector3(0f, 0f, -4f);
            TapAt(outside);
            Assert.True(Player.RunUntil(() => Near(outside), 1200), "at " + Avatar.position);
            Player.RunSeconds(0.5f);
            Assert.Equal(Vector3.zero, sign.localScale);
        }

        [Fact]
        public void DancingOnTheDanceFloorStartsItsEffectAndRewardsTheDancer()
        {
            Boot();
            GameObject fireworks = GameObject.Find("DanceFloor").transform.Find("Fireworks").gameObject;
            TapAt(HubDanceFloor);
            Assert.True(Player.RunUntil(() => Near(HubDanceFloor), 1200), "at " + Avatar.position);
            Player.Run(30);
            Assert.False(fireworks.activeSelf);
            // The user variable starts at 0 before any dance.
            Assert.Equal(0, UserInfo.Me.GetUserVar("24702"));

            // The HUD's actions menu, its dance button.
            UI_HUD.instance.BtnClicked_Actions();
            ScreenWorld.Click(ScreenWorld.WaitOpen<UI_Window_Actions>("UI_Window_Actions"), "Dance");
            // The effect must start within 120 frames of the dance button, and the variable rises
            // to 1.
            Assert.True(Player.RunUntil(() => fireworks.activeSelf, 120));
            Assert.Equal(1, UserInfo.Me.GetUserVar("24702"));
        }

        [Fact]
        public void TheBallPitFillsOnItsTimerAndReplacesTheOldest()
        {
            Boot();
            Transform balls = null;
            // Waits until the pit's parent exists and holds four balls.
            Assert.True(Player.RunUntil(() => (balls = GameObject.Find("InteractiveParent")?.transform) != null && balls.childCount == 4, 600));
            Func<string[]> names = () => Array.ConvertAll(balls.GetComponentsInChildren<Interactive>(), i => i.name);
            string[] before = names();

            // Each tick removes the oldest once more than a batch is out, then adds up to the most.
            string[] after = null;
            // Waits for the first name to change, which happens when a tick removes the oldest
            // ball.
            Assert.True(Player.RunUntil(() => (after = names())[0] != before[0], 120));
            Assert.Equal(4, after.Length);
            // The oldest leaves the front and the rest move up by one, so before[1..] equals the
            // first three of after; the fourth is a new ball.
            Assert.Equal(before[1..], after[..3]);
            Assert.DoesNotContain(after[3], before);
            // A box 4 by 1 by 4 centred on the pit; every ball must lie inside it.
            Bounds pit = new Bounds(HubBallPit, new Vector3(4f, 1f, 4f));
            foreach (Transform ball in balls)
            {
                Assert.True(pit.Contains(ball.position), ball.name + " at " + ball.position);
            }
        }

        [Fact]
        public void ATrampolineBouncesThePlayerWhoWalksOntoIt()
        {
            Boot();
            ActorMesh mesh = Avatar_Local.instance.Mesh;
            Assert.Equal(0f, mesh.baseTransform.localPosition.y);
            TapAt(HubTrampoline);
            // The bounce shows as the mesh base rising more than 1 above its resting height of 0.
            Assert.True(Player.RunUntil(() => mesh.baseTransform.localPosition.y > 1f, 1200));
        }

        [Fact]
        public void ASlideSendsItsNodeAndThePlayerRidesItToTheEnd()
        {
            BootOnline();
            TapAt(HubSlide);
            // The server's loop is run until it has received an "au" command whose third field is
            // "4", for at most 15000 of its steps.
            Assert.True(Network.ServerStandIn.RunUntil(() => Sent("au").Exists(r => r[2] == "4"), 15000));
            // From the eighth field on, the command carries "-18", "0", "30", "0" and the node
            // name.
            Assert.Equal(new[] { "-18", "0", "30", "0", "Slide_A" }, Sent("au").Find(r => r[2] == "4")[7..]);
            Assert.True(Network.ServerStandIn.RunUntil(() => Avatar_Local.instance.Mover.State == ActorMoverState.Slide));
            // The ride has to pass through Slide and then return to MoveInWorld.
            Assert.True(Network.ServerStandIn.RunUntil(() => Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld));
            Assert.NotEqual("attach", Avatar.parent?.name);
            // It lands beside the slide's end, on the ground.
            Assert.True(Near(HubSlideEnd, 3f) && Avatar.position.y < 0.2f, "landed at " + Avatar.position);
            // The finished ride lets the player ride again.
            Avatar_Local.instance.BeginSlide("Slide_A");
            // A new slide enters SlideTransition at once, which shows the previous ride left no
            // state behind.
            Assert.Equal(ActorMoverState.SlideTransition, Avatar_Local.instance.Mover.State);
        }

        [Fact]
        public void ATeleporterPadSendsItsNodeAndPutsThePlayerAtItsTarget()
        {
            BootOnline();
            TapAt(HubTeleporter);
            Assert.True(Network.ServerStandIn.RunUntil(() => Sent("au").Exists(r => r[2] == "6"), 15000));
            Assert.Equal(new[] { "16", "0", "34", "0", "Teleporter_A" }, Sent("au").Find(r => r[2] == "6")[7..]);
            // Done only when the mover is back in MoveInWorld and the avatar stands near the
            // target.
            Assert.True(Network.ServerStandIn.RunUntil(() => Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld && Near(HubTeleporterTarget)));
        }

        [Fact]
        public void WalkingIntoTheBeachGateTravelsToTheBeach()
        {
            Boot();
            TapAt(HubBeachGate);
            // Travel is complete when the level ID has changed, loading has stopped and an avatar
            // exists again, for at most 3000 frames.
            Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1448" && !CoreLoadingManager.IsLoading && Avatar_Local.instance != null, 3000));
            Assert.NotNull(GameObject.Find("Beach"));
        }

        [Fact]
        public void ASecretAreaStopsAnAvatarItDoesNotAllowAndShowsTheAvatarsThatMayPass()
        {
            Boot();
            LevelGate gate = GameObject.Find("SecretGate_Carnival").GetComponent<LevelGate>();
            UI_InteractiveButtonSecretArea button = gate.GetComponentInChildren<UI_InteractiveButtonSecretArea>();
            // The enabled obstacle collider is what stops an avatar the gate does not allow.
            Assert.True(gate.obstacleCollider.enabled);

            // The wolf walks into it and stays in the hub; the gate's button shows.
            TapAt(HubSecretGate);
            Assert.True(Player.RunUntil(() => Near(HubSecretGate), 1200), "at " + Avatar.position);
            Player.Run(30);
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
            // The gate's button reports the avatar as in distance even though it was not let
            // through.
            Assert.True(button.IsInDistance);

            // Its button shows the avatars that may pass.
            UICamera.Click(button.button);
            UI_Popup_RequiredAvatar popup = ScreenWorld.WaitOpen<UI_Popup_RequiredAvatar>("UI_Popup_RequiredAvatar");
            // The popup lists exactly one avatar, and opening it does not change the level.
            Assert.Equal(1, popup.gridAnimals.transform.childCount);
            Assert.Equal("1446", RoomManager.instance.CurrentLevelID);
        }
    }
}
