/*
 * The tests load a race whose track scene also builds a one-bomb pickup pool, then drive surprise
 * boxes, a dropped bomb and coins on the player's bike. They send trigger messages straight to the
 * pickups and publish sub-action events on the bike's own aggregator, and advance the engine loop
 * by frame counts to reach timed outcomes. The frame counts read as 0.02 s a step: 25 frames are
 * the half-second cooldown and 500 the bomb's ten seconds. The constructor leaves the race started
 * and its start boost spent before any test body runs.
 */
using QuaraVio.Core;
using QuaraVio.Core.EventAggregator.Events;
using QuaraVio.Core.PreAllocatedObjects;
using QuaraVio.Core.SubActions;
using QuaraVio.NitroChimpWTCore.ComponentAction.PickupActions;
using QuaraVio.NitroChimpWTCore.ComponentAction.Character;
using QuaraVio.NitroChimpWTCore.ComponentAction.Vehicle;
using QuaraVio.NitroChimpWTCore.Controllers;
using QuaraVio.NitroChimpWTCore.Events;
using QuaraVio.NitroChimpWTCore.Model;
using QuaraVio.Tests.Core;
using UnityEngine;
using Xunit;

namespace QuaraVio.Tests.Game
{
    /// <summary>G14: surprise boxes on the track hand the riders power-ups, held and then fired.</summary>
    public class RacePickupTests
    {
        readonly RaceRig.Race race;
        readonly Motorcycle bike;
        /// <summary>
        /// The bike's pickup action, found among the actions the game joined to it; tests read its
        /// held queue and selected effect from here.
        /// </summary>
        readonly PickupEffectsAction pickups;

        public RacePickupTests()
        {
            // PickupPool is handed over as the track-scene hook, so it runs when that scene
            // reports loaded, before the racers are spawned.
            race = RaceRig.Race.Load(PickupPool);
            bike = race.Player;
            pickups = RaceRig.Action<PickupEffectsAction>(bike);
            race.Go();
        }

        /// <summary>
        /// The track scene's pickup pool factory, with a bomb as its prefab holds it: the pooled
        /// object, and under it the bomb, a trigger sphere on a rigidbody on the projectile layer.
        /// </summary>
        static void PickupPool()
        {
            var pooled = new GameObject("Bomb_PREF");
            pooled.SetActive(false);
            var bomb = new GameObject("Bomb");
            bomb.transform.SetParent(pooled.transform);
            bomb.layer = Layers.Projectile;
            bomb.AddComponent<Rigidbody>();
            var sphere = bomb.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            var trigger = bomb.AddComponent<BombTrigger>();
            Inspector.Set(trigger, "bombCollider", sphere);
            pooled.AddComponent<PreAllocatedObject>().dataPayload = trigger;

            var go = new GameObject("PickupPool");
            // The holder stays inactive until the pool list and the factory's pool reference are
            // set, so components woken on activation find both already in place.
            go.SetActive(false);
            var pools = go.AddComponent<PreAllocatedObjectManager>();
            // The pool's name is the Bomb effect type's name, and it holds one object, so one bomb
            // at a time can be out.
            pools.objectPools = new[] { new ObjectPool { poolName = PickupEffectType.Bomb.ToString(), prefab = pooled, poolSize = 1 } };
            Inspector.Set(go.AddComponent<PickupItemFactory>(), "pickupPool", pools);
            go.SetActive(true);
        }

        /// <summary>A surprise box as the track prefab holds it: a trigger collider and its preset effect.</summary>
        static SurpriseBoxTrigger Box(PickupEffectType effect, bool autoActivate = false)
        {
            var go = new GameObject("SurpriseBox");
            go.SetActive(false);
            go.AddComponent<BoxCollider>().isTrigger = true;
            var box = go.AddComponent<SurpriseBoxTrigger>();
            // With isRandom off, the box hands the effect set below rather than a random one,
            // which the assertions on the effect depend on.
            Inspector.Set(box, "isRandom", false);
            Inspector.Set(box, "autoActivate", autoActivate);
            box.PickupEffectType = effect;
            go.SetActive(true);
            // One frame runs so the box's start-up has run before a test touches it.
            EngineLoop.Step();
            return box;
        }

        void RunInto(SurpriseBoxTrigger box)
        {
            // The trigger message goes straight to the box with the bike's body collider, so no
            // physics contact is needed.
            box.SendMessage("OnTriggerEnter", bike.GetComponent<BoxCollider>());
        }

        [Fact]
        public void G14_ASurpriseBoxGivesItsPowerUpWhichFiresWhenTheRiderUsesIt()
        {
            PickupDetailArguments shown = null;
            Quavarel.EventAggregator.GetEvent<SurpriseBoxPickedEvent>().Subscribe(args => shown = args, true);
            var box = Box(PickupEffectType.SuperChilli);
            float turbo = bike.TurboTimer;

            RunInto(box);

            // The box is gone, the roulette shows the super chilli, the rider gets turbo and holds the power-up.
            Assert.False(box.GetComponent<BoxCollider>().enabled);
            Assert.Equal((int)PickupEffectType.SuperChilli, shown.ItemIndex);
            // Taking a box adds ItemBoxPickupBoost to the turbo timer, compared to three decimals.
            Assert.Equal(turbo + RaceActionRewards.ItemBoxPickupBoost, bike.TurboTimer, 3);
            Assert.True(pickups.SelectedEffect);
            Assert.Equal(1, pickups.CurrentSubActionActiveRemainingCount);
            Assert.False(bike.IsSuperChillOn);

            // The rider fires it: six seconds of super chilli, on the chilli layer.
            bike.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionActivatedEvent>().Publish();
            Assert.True(bike.IsSuperChillOn);
            Assert.True(bike.ChilliTurboTimer >= 6f);
            Assert.False(pickups.IsQueueWithActions);
            EngineLoop.Step();
            // The layer change shows only after one more frame.
            Assert.Equal(14, bike.gameObject.layer);

            // 310 frames (6.2 s) outlast the six seconds of super chilli.
            EngineLoop.Run(310);
            Assert.False(bike.IsSuperChillOn);
            Assert.Equal(Layers.Vehicle, bike.gameObject.layer);

            // The box comes back eight seconds after it was taken.
            EngineLoop.Run(100);
            Assert.True(box.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void ABombDroppedNearARivalBlowsUpAfterTenSecondsAndCrashesIt()
        {
            CrashDetail crash = null;
            Quavarel.EventAggregator.GetEvent<VehicleCrashedEvent>().Subscribe(detail => crash = detail, true);
            var rival = race.Rival;
            bike.transform.position = new Vector3(0f, 1f, 50f);
            rival.transform.position = new Vector3(1.5f, 1f, 60f);

            // The rider gets a bomb as a box hands it (its clip loads a little later), drops it and rides on.
            bike.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionFiredEvent>().Publish(new SubActionFiredArgument { SubActionId = (int)PickupEffectType.Bomb });
            EngineLoop.Run(70);
            bike.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionActivatedEvent>().Publish();
            // The rider moves 40 units on, so the blast finds the rival and not the bike that
            // dropped it.
            bike.transform.position = new Vector3(0f, 1f, 90f);

            // 490 frames pass with no crash and 20 more bring it, so the blast falls between 9.8
            // and 10.2 s after the drop.
            EngineLoop.Run(490);
            Assert.Null(crash);
            EngineLoop.Run(20);
            Assert.Equal(rival.GetInstanceID(), crash.VehicleID);
            Assert.Equal(CrashResponsible.Bomb, crash.CrashResponsible);
            Assert.Equal(bike.GetInstanceID(), crash.VehicleResponsibleID);
        }

        [Fact]
        public void WhileAPowerUpIsHeldAnotherBoxsIsLostAndAnAutoFiringOneWaitsForTheCooldown()
        {
            RunInto(Box(PickupEffectType.Chilli));
            RunInto(Box(PickupEffectType.SuperChilli));
            // The second box is lost while the first is held: the queue keeps only the Chilli
            // entry.
            Assert.Single(pickups.ActionFiredQueue);
            Assert.Equal((int)PickupEffectType.Chilli, pickups.ActionFiredQueue.Peek().SubActionId);

            bike.ActionProcessor.ActionObjectEventAggregator.GetEvent<SubActionActivatedEvent>().Publish();
            Assert.True(bike.IsChilliTurboOn);
            Assert.False(bike.IsSuperChillOn);

            // Half a second must pass between two power-ups.
            RunInto(Box(PickupEffectType.SuperChilli, autoActivate: true));
            Assert.False(bike.IsSuperChillOn);
            EngineLoop.Run(25);
            Assert.True(bike.IsSuperChillOn);
        }

        [Fact]
        public void CoinsAddTurboAndTenOfThemRaiseTheRidersMultiplier()
        {
            var go = new GameObject("Coins");
            go.SetActive(false);
            go.AddComponent<BoxCollider>().isTrigger = true;
            var coins = go.AddComponent<CoinPickupTrigger>();
            coins.coinsToAward = 5;
            coins.extraBoostToAward = 0.2f;
            go.SetActive(true);
            EngineLoop.Step();
            float turbo = bike.TurboTimer;

            coins.SendMessage("OnTriggerEnter", bike.GetComponent<BoxCollider>());
            Assert.Equal(5, bike.PickedUpCoins);
            Assert.Equal(1f, bike.PickedUpCoinMultiplier);
            // Turbo gains CoinPickupBoost plus the 0.2 extra boost set above.
            Assert.Equal(turbo + RaceActionRewards.CoinPickupBoost + 0.2f, bike.TurboTimer, 3);

            // The coins are taken until they come back.
            Assert.False(go.GetComponent<BoxCollider>().enabled);
            // 400 frames (8 s) let the coins come back.
            EngineLoop.Run(400);
            Assert.True(go.GetComponent<BoxCollider>().enabled);
            coins.SendMessage("OnTriggerEnter", bike.GetComponent<BoxCollider>());
            Assert.Equal(10, bike.PickedUpCoins);
            // Reaching ten coins raises the multiplier from 1 to 1.5.
            Assert.Equal(1.5f, bike.PickedUpCoinMultiplier);
        }
    }
}
