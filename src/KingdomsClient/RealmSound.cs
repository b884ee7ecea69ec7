/*
 * Drives the realm view's ambient audio through the Wwise sound engine: looping positional
 * emitters, left/right-panned 2D beds for sea, lake and forest, rate-limited one-shots, selection
 * feedback and the season state. The constructor posts the entry events, loads the realm banks and
 * builds the 2D sounds; Update is then called every frame and Release once at the end. Update
 * spreads the visible cells over a cycle of 15 calls, each call handling every fifteenth cell,
 * while the cells fill per-cycle state: emitter requests, panning sums and one-shot counters. On
 * the last call of a cycle the sums drive the 2D sounds and the requests are matched to existing
 * emitters, which are reused, created or stopped.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class RealmSound
    {
        /// <summary>
        /// Per-sound rate-limit state for one entry of mOneShotData. A one-shot plays only when
        /// both its own cooldown and its category's cooldown in mOneShotCooldownData have run out
        /// and both trigger countdowns have reached zero; see ShouldTriggerOneShot.
        /// </summary>
        private struct OneShotData
        {
            public string eventName;
            public float minTime;
            public float maxTime;
            public OneShotCooldownType cooldownType;

            /// <summary>
            /// cooldown is the seconds left before the sound may fire, reduced once per 15-call
            /// cycle in Update. counter tallies ShouldTriggerOneShot calls during a cycle.
            /// triggerCountdown is the number of further eligible calls to skip, drawn from that
            /// tally once the cooldown has expired.
            /// </summary>
            public float cooldown;
            public int counter;
            public int triggerCountdown;

            public OneShotData(string name, float min, float max, OneShotCooldownType cdType)
            {
                eventName = name;
                minTime = min;
                maxTime = max;
                cooldownType = cdType;
                // The first cooldown is also random, so every sound starts blocked for between
                // minTime and maxTime seconds; for the church entry (58, 62) that is about a
                // minute.
                cooldown = UnityEngine.Random.Range(minTime, maxTime);
                counter = 0;
                triggerCountdown = 0;
            }
        }

        /// <summary>
        /// Shared rate-limit state for a whole OneShotCooldownType category, indexed by that enum.
        /// Unlike OneShotData, its cooldown is reset to the fixed maxTime each time a sound of the
        /// category fires, so a category with maxTime 1 lets roughly one of its sounds through per
        /// second across all cells.
        /// </summary>
        private struct OneShotCooldownData
        {
            public float maxTime;
            public float cooldown;
            public int counter;
            public int triggerCountdown;

            public OneShotCooldownData(float max)
            {
                // A category starts on cooldown for its full maxTime; the None category, at 0,
                // never blocks on cooldown.
                cooldown = maxTime = max;
                counter = 0;
                triggerCountdown = 0;
            }
        }

        /// <summary>
        /// Indexes mOneShotData, so the order of these members must match the order of that array's
        /// entries; Count bounds the per-cycle cooldown loop.
        /// </summary>
        private enum OneShotSound
        {
            Constructing,       // Also used for upgrading
            Demolishing,
            ConstructingRoad,   // Also used for upgrading roads
            DemolishingRoad,
            Port,
            Farm,
            Cow,
            Sheep,
            Deer,
            Bear,
            Boar,
            Wolf,
            DecidForest,
            PineForest,
            WoodCutter,
            TreeChop,
            Blacksmith,
            Church,
            Market,
            Tavern,
            Workshop,
            Stables,
            CoastalWave,
            River,
            Thunder,
            Count
        }

        /// <summary>
        /// Indexes mOneShotCooldownData, which lists one entry per member in this order.
        /// </summary>
        private enum OneShotCooldownType
        {
            None,
            Town,
            Animal,
            Construction,
            Forest,
            Building,
            Count
        }

        /// <summary>
        /// Kinds of looping positional emitter. Each value indexes mSounds and mRequiredSounds and
        /// selects its Wwise events through TypeToPlayEvent and TypeToStopEvent.
        /// </summary>
        private enum SoundType
        {
            Town,
            TownPanic,
            Windmill,           // windmill on farms
            FarmCrickets,       // only add if theres more than 2 crops around
            WoodCutter,
            Port,
            FireVikingBarracks, // used on vikings
            FireWatchTower,
            FireCity,
            FireBell,
            Waterfall,
            Quarry,
            Count
        }
        /// <summary>
        /// A non-positional looping sound whose loudness and stereo placement come from parameters
        /// instead of a world position. Update starts it the first time it gets a positive amount
        /// and Stop ends it. Its game object sits under SoundEngine.SoundGroupNode and is destroyed
        /// by Release.
        /// </summary>
        private class Sound2D
        {
            private GameObject mGameObject;

            private uint mPlayEvent;
            private uint mStopEvent;

            private uint mAmountRTPC;
            private uint mPanningRTPC;
            private uint mCameraHeightRTPC;
            private uint mCrossfadeRTPC;

            /// <summary>
            /// -1 marks a value as not sent since the last start, so mAmount == -1 also means the
            /// sound is not playing.
            /// </summary>
            private float mAmount = -1f;
            private float mPanning = -1f;
            private float mCrossfade = -1f;
            private float mCameraHeight = -1f;
            
            /// <summary>
            /// Event and parameter names are turned into Wwise IDs once, here. When crossfadeRTPC
            /// is empty the crossfade ID stays 0, which Update reads as a sound with no crossfade
            /// gate.
            /// </summary>
            public Sound2D(string playEvent, string stopEvent, string amountRTPC, string panningRTPC, string crossfadeRTPC = "")
            {
                mGameObject = new GameObject("2D Sound: " + playEvent);
                mGameObject.transform.parent = SoundEngine.SoundGroupNode;
                
                mPlayEvent = AkSoundEngine.GetIDFromString(playEvent);
                mStopEvent = AkSoundEngine.GetIDFromString(stopEvent);
                mAmountRTPC = AkSoundEngine.GetIDFromString(amountRTPC);
                mPanningRTPC = AkSoundEngine.GetIDFromString(panningRTPC);
                mCameraHeightRTPC = AkSoundEngine.GetIDFromString("realm_camera_height");
                
                if (crossfadeRTPC.Length > 0)
                {
                    mCrossfadeRTPC = AkSoundEngine.GetIDFromString(crossfadeRTPC);
                }
            }

            public void Release()
            {
                Stop();
                UnityEngine.Object.Destroy(mGameObject);
            }

            /// <summary>
            /// amountLeft and amountRight are the panning-weighted cell sums from AddPannedAmount.
            /// Their total sets the amount parameter and their ratio the panning; for example left
            /// 3 and right 1 give amount 4 and panning 0.25 * 2 - 1 = -0.5, leaning left.
            /// </summary>
            public void Update(float cameraHeight, float amountLeft, float amountRight, float crossfade = 0f)
            {
                float amount = amountLeft + amountRight;

                // A sound with a crossfade ID also needs a positive crossfade, so a forest layer
                // whose share has fallen to 0 is stopped rather than left playing silently.
                if (amount > 0f && (mCrossfadeRTPC == 0u || crossfade > 0f))
                {
                    // [-1...1] panning from left to right (0) is centered
                    float panning = (amountRight / amount) * 2 - 1;

                    // The first value after a start is applied with no ramp so the sound begins at
                    // the right level; later changes glide over 600 ms.
                    if (mAmount != amount)
                    {
                        AkSoundEngine.SetRTPCValue(mAmountRTPC, amount, mGameObject, mAmount != -1 ? 600 : 0);
                    }
                    
                    if (mPanning != panning)
                    {
                        AkSoundEngine.SetRTPCValue(mPanningRTPC, panning, mGameObject, mPanning != -1 ? 600 : 0);
                    }
                    
                    if (mCrossfade != crossfade)
                    {
                        AkSoundEngine.SetRTPCValue(mCrossfadeRTPC, crossfade, mGameObject, mCrossfade != -1 ? 600 : 0);
                    }
                    
                    if (mCameraHeight != cameraHeight)
                    {
                        AkSoundEngine.SetRTPCValue(mCameraHeightRTPC, cameraHeight, mGameObject, mCameraHeight != -1 ? 600 : 0);
                    }

                    // The play event is posted after the parameters are set, and only while the
                    // sound is stopped, so repeated updates do not stack new instances.
                    if (mAmount == -1)
                    {
                        AkSoundEngine.PostEvent(mPlayEvent, mGameObject);
                    }

                    mAmount = amount;
                    mPanning = panning;
                    mCrossfade = crossfade;
                }
                else
                {
                    Stop();
                }
            }

            /// <summary>
            /// Posts the stop event only if the sound is playing, then resets every stored value to
            /// -1 so the next positive Update restarts it with unramped parameters.
            /// </summary>
            public void Stop()
            {
                if (mAmount != -1)
                {
                    AkSoundEngine.PostEvent(mStopEvent, mGameObject);

                    mAmount = -1;
                    mPanning = -1;
                    mCrossfade = -1;
                    mCameraHeight = -1;
                }
            }
        }

        /// <summary>
        /// Callback that findCells calls once for each cell it reaches.
        /// </summary>
        private delegate void AddCell(ClientGridCell cell);
        /// <summary>
        /// One emitter wanted this cycle at Position. Size is the cell count of a grouped fire or
        /// town area, and 0 for a single-cell request, meaning no size parameter is sent.
        /// </summary>
        private class RequiredSound
        {
            public RequiredSound(Vector3 position, uint size = 0)
            {
                Position = position;
                Size = size;
            }

            public Vector3 Position { get; private set; }
            public uint Size { get; private set; }
        }

        /// <summary>
        /// A looping Wwise emitter placed in the world. Active is the claim flag used by the
        /// reconciliation at the end of each Update cycle: PreUpdate clears it, Update or
        /// construction sets it, and sounds still unclaimed afterwards are stopped and removed.
        /// </summary>
        private class Sound
        {
            GameObject mGameObject;

            public Sound(SoundType type, Vector3 position, uint size)
            {
                // A new sound is claimed from the start, so the RemoveAll that follows its
                // creation in the same pass keeps it.
                Active = true;

                Type = type;
                Size = size;

                mGameObject = new GameObject(type.ToString() + " Sound");
                mGameObject.transform.parent = SoundEngine.SoundGroupNode;

                mGameObject.transform.position = position;
                // Adds the AkGameObj component and runs its Update once by hand so the emitter
                // position is set before the play event below is posted.
                mGameObject.AddComponent<AkGameObj>().Update();

                // The size parameter is set before the event is posted, ramped over 1000 ms; only
                // Town and FireCity have a parameter name in TypeToRTPC.
                if (size > 0)
                {
                    AkSoundEngine.SetRTPCValue(TypeToRTPC(Type), (float)Size, mGameObject, 1000);
                }
                AkSoundEngine.PostEvent(TypeToPlayEvent(Type), mGameObject);
            }

            public SoundType Type { get; private set; }
            public Vector3 Position { get { return mGameObject.transform.position; } }
            public uint Size { get; private set; }
            public bool Active { get; private set; }

            /// <summary>
            /// Called for every sound of a type before that type's requests are matched.
            /// </summary>
            public void PreUpdate()
            {
                Active = false;
            }

            /// <summary>
            /// Claims this sound for a request and moves it there. A size of 0 keeps the last size,
            /// and an unchanged size is not resent.
            /// </summary>
            public void Update(Vector3 position, uint size)
            {
                Active = true;

                mGameObject.transform.position = position;

                if (Size != size && size > 0)
                {
                    Size = size;
                    AkSoundEngine.SetRTPCValue(TypeToRTPC(Type), (float)Size, mGameObject, 1000);
                }
            }

            /// <summary>
            /// Ends the loop and destroys the game object, so the Sound cannot be used again;
            /// reconciliation drops it from mSounds in the same step.
            /// </summary>
            public void Stop()
            {
                AkSoundEngine.PostEvent(TypeToStopEvent(Type), mGameObject);
                UnityEngine.Object.Destroy(mGameObject);
            }
        }

        /// <summary>
        /// Predicates over cells: CanVisit bounds the flood fill in findCells, while the other two
        /// are the DelayedSound checks.
        /// </summary>
        private delegate bool CanVisit(ClientGridCell cell);
        private delegate bool SoundIsValid(ClientGridCell cell);
        private delegate bool SoundShouldTrigger(ClientGridCell cell);

        /// <summary>
        /// A one-shot waiting on a cell's state. Update polls CanRemove on call 0 of each cycle;
        /// once it returns true, OnRemove plays mEvent at the cell if mShouldTrigger still holds,
        /// and the entry is dropped either way.
        /// </summary>
        private class DelayedSound
        {
            public DelayedSound(ClientGridCell cell, SoundIsValid isValidCheck, SoundShouldTrigger shouldTrigger, string delayedEvent)
            {
                Cell = cell;
                mValidCheck = isValidCheck;
                mShouldTrigger = shouldTrigger;
                mEvent = delayedEvent;
            }

            public ClientGridCell Cell { get; private set; }

            /// <summary>
            /// True once the waited-for state has ended; for demolitions that is when the cell is
            /// no longer being demolished.
            /// </summary>
            public bool CanRemove()
            {
                return mValidCheck(Cell);
            }

            public void OnRemove()
            {
                if (mShouldTrigger(Cell))
                {
                    SoundEngine.TriggerOneShotSound(mEvent, Cell.Position);
                }
            }

            private SoundIsValid mValidCheck;
            private SoundShouldTrigger mShouldTrigger;
            private string mEvent;
        }

        /// <summary>
        /// The realm camera object, used as the Wwise listener and as the target of the global
        /// music, wind, rain and camera height events.
        /// </summary>
        private GameObject mCamera;
        private ClientRealmState mRealmState;
        private ClientRealm mRealm;

        /// <summary>
        /// Camera position at the last visible-cell refresh. Starting at the origin, the first
        /// refresh happens once the camera is at least 30 units from it.
        /// </summary>
        private Vector3 mLastCameraPosition = new Vector3();
        /// <summary>
        /// Ground point under the camera's centre ray with y forced to 0; written by
        /// UpdateVisibleCellsList and used by AddPannedAmount for the depth falloff.
        /// </summary>
        private Vector3 mLookAtPosition;
        /// <summary>
        /// Cells scanned by the per-cell pass. It is only rebuilt on the first call of a cycle, so
        /// the indices used by the stride loop stay stable across the 15 calls.
        /// </summary>
        private readonly List<ClientGridCell> mVisibleCells = new List<ClientGridCell>();

        /// <summary>
        /// mLastSelectedCell and mLastSelection tell a new cell apart from a fresh selection object
        /// for the same cell, which counts as a reselection.
        /// </summary>
        private ClientGridCell mLastSelectedCell = null;
        private SelectionItem mLastSelection = null;
        private int mReselectionCount = 0;

        /// <summary>
        /// Position 0 to 14 in the 15-call cycle; call n handles visible cells n, n + 15, n + 30
        /// and so on.
        /// </summary>
        private int mProcessingSteps = 0;
        /// <summary>
        /// Left and right panning weights summed over the visible cells of a cycle; reset on call 0
        /// and read on the last call.
        /// </summary>
        private float mNumSeaCellsLeft, mNumSeaCellsRight;
        private float mNumLakeCellsLeft, mNumLakeCellsRight;
        private float mNumForestCellsLeft, mNumForestCellsRight;
        /// <summary>
        /// Real time accumulated since the last cycle start, applied to all cooldowns at once on
        /// call 0 and then reset.
        /// </summary>
        private float mDeltaRealtime = 0;

        private Sound2D mSeaSound, mLakeSound;

        /// <summary>
        /// Camera position where the current forest crossfade began; both forest sounds use the
        /// same events and alternate as first and second layer.
        /// </summary>
        private Vector3 mForestPosition;
        private Sound2D mForestSoundFirst, mForestSoundSecond;

        private SoundBankLoader mSoundBankLoader = new SoundBankLoader();

        /// <summary>
        /// Season last pushed to Wwise, compared each frame against the realm state to detect
        /// changes.
        /// </summary>
        private SeasonType mSeason;

        /// <summary>
        /// One entry per OneShotSound member in the same order, holding the Wwise event name, the
        /// min and max cooldown in seconds and the category. The array is static, so its rate-limit
        /// state is shared by all RealmSound instances and persists between them.
        /// </summary>
        private static OneShotData[] mOneShotData = new[]
        {
            new OneShotData("realm_ambience_oneshot_constructing", 1, 5.5f, OneShotCooldownType.Construction),
            new OneShotData("realm_ambience_oneshot_demolishing", 1, 5.5f, OneShotCooldownType.Construction),
            new OneShotData("realm_ambience_oneshot_constructing_road", 1, 5.5f, OneShotCooldownType.Construction),
            new OneShotData("realm_ambience_oneshot_demolishing_road", 1, 5.5f, OneShotCooldownType.Construction),
            new OneShotData("realm_ambience_oneshot_port", 1, 3.5f, OneShotCooldownType.Town),
            new OneShotData("realm_ambience_oneshot_farm", 1, 5.5f, OneShotCooldownType.Building),
            new OneShotData("realm_ambience_oneshot_cow", 2.5f, 7.5f, OneShotCooldownType.Animal),
            new OneShotData("realm_ambience_oneshot_sheep", 2.5f, 7.5f, OneShotCooldownType.Animal),
            new OneShotData("realm_ambience_oneshot_deer", 2.5f, 7.5f, OneShotCooldownType.Animal),
            new OneShotData("realm_ambience_oneshot_bear", 2.5f, 7.5f, OneShotCooldownType.Animal),
            new OneShotData("realm_ambience_oneshot_boar", 2.5f, 7.5f, OneShotCooldownType.Animal),
            new OneShotData("realm_ambience_oneshot_wolf", 2.5f, 7.5f, OneShotCooldownType.Animal),
            new OneShotData("realm_ambience_oneshot_decid_tree", 2, 8, OneShotCooldownType.Forest),
            new OneShotData("realm_ambience_oneshot_pine_tree", 2, 8, OneShotCooldownType.Forest),
            new OneShotData("realm_ambience_oneshot_woodcutter", 1.5f, 5, OneShotCooldownType.Building),
            new OneShotData("realm_ambience_oneshot_tree_chop", 1, 2.5f, OneShotCooldownType.None),
            new OneShotData("realm_ambience_oneshot_blacksmith", 1.5f, 5, OneShotCooldownType.Town),
            new OneShotData("realm_ambience_oneshot_church", 58, 62, OneShotCooldownType.None),
            new OneShotData("realm_ambience_oneshot_market", 3.5f, 6.5f, OneShotCooldownType.Town),
            new OneShotData("realm_ambience_oneshot_tavern", 2, 6, OneShotCooldownType.Town),
            new OneShotData("realm_ambience_oneshot_workshop", 0, 4, OneShotCooldownType.Town),
            new OneShotData("realm_ambience_oneshot_stables", 1, 5.5f, OneShotCooldownType.Town),
            new OneShotData("realm_ambience_oneshot_coastal_wave", 1, 4, OneShotCooldownType.None),
            new OneShotData("realm_ambience_oneshot_riverside", 1, 4, OneShotCooldownType.Animal),
            new OneShotData("realm_element_distant_thunder", 6, 18, OneShotCooldownType.None)
        };

        /// <summary>
        /// One entry per OneShotCooldownType member except Count, in enum order; the argument is
        /// the category cooldown in seconds applied each time one of its sounds fires.
        /// </summary>
        private static OneShotCooldownData[] mOneShotCooldownData = new[]
        {
            new OneShotCooldownData(0),     // None
            new OneShotCooldownData(1),     // Town
            new OneShotCooldownData(1),     // Animal
            new OneShotCooldownData(1),     // Construction
            new OneShotCooldownData(2),     // Forest
            new OneShotCooldownData(1)      // Building
        };

        /// <summary>
        /// Called once per candidate cell per stride. Both counters are bumped first, so the tally
        /// for the next cycle includes calls blocked by cooldown. While either cooldown is positive
        /// the call fails; after that each call decrements both countdowns and succeeds only when
        /// both have reached 0. Success restarts the sound's cooldown at a random time in its range
        /// and the category's at its maxTime. Example: 5 cow cells seen last cycle give a countdown
        /// of 1 to 4, so the cow that sounds varies across the herd rather than always being the
        /// first cell.
        /// </summary>
        private bool ShouldTriggerOneShot(OneShotSound type)
        {
            OneShotCooldownType cdType = mOneShotData[(int)type].cooldownType;

            mOneShotData[(int)type].counter++;
            mOneShotCooldownData[(int)cdType].counter++;

            // note: this cooldown only exists here, its not passed to the game as event cooldowns
            if (mOneShotData[(int)type].cooldown > 0 || mOneShotCooldownData[(int)cdType].cooldown > 0)
            {
                return false;
            }

            mOneShotData[(int)type].triggerCountdown--;
            mOneShotCooldownData[(int)cdType].triggerCountdown--;

            // this is to reduce the number of sounds playing at once
            if (mOneShotData[(int)type].triggerCountdown > 0 || mOneShotCooldownData[(int)cdType].triggerCountdown > 0)
            {
                return false;
            }

            // generate a new cooldown and allow this sound to play
            mOneShotData[(int)type].cooldown = UnityEngine.Random.Range(mOneShotData[(int)type].minTime, mOneShotData[(int)type].maxTime);
            mOneShotCooldownData[(int)cdType].cooldown = mOneShotCooldownData[(int)cdType].maxTime;

            return true;
        }

        /// <summary>
        /// Plays the sound's event at the cell's position when ShouldTriggerOneShot allows it;
        /// every call counts toward the rate limiter whether or not it plays.
        /// </summary>
        private void TryTriggerOneShot(OneShotSound type, ClientGridCell cell)
        {
            if (ShouldTriggerOneShot(type))
            {
                SoundEngine.TriggerOneShotSound(mOneShotData[(int)type].eventName, cell.Position);
            }
        }

        /// <summary>
        /// Maps an emitter type to its Wwise play event; SoundType.Count and any unlisted value
        /// give an empty string.
        /// </summary>
        private static string TypeToPlayEvent(SoundType type)
        {
            switch (type)
            {
                case SoundType.Town:
                    return "realm_building_ambience_town_play";

                case SoundType.TownPanic:
                    return "realm_building_ambience_town_panic_play";

                case SoundType.Windmill:
                    return "realm_building_ambience_windmill_play";

                case SoundType.FarmCrickets:
                    return "realm_ambience_farm_crickets_play";

                case SoundType.WoodCutter:
                    return "realm_building_ambience_woodcutter_play";

                case SoundType.Port:
                    return "realm_building_ambience_port_play";

                case SoundType.FireVikingBarracks:
                    return "realm_element_fire_viking_barracks_play";

                case SoundType.FireWatchTower:
                    return "realm_element_fire_watch_tower_play";

                case SoundType.FireCity:
                    return "realm_element_fire_city_play";

                case SoundType.FireBell:
                    return "realm_building_ambience_fire_bell_play";

                case SoundType.Waterfall:
                    return "realm_element_waterfall_play";

                case SoundType.Quarry:
                    return "realm_building_ambience_quarry_play";
            }

            return string.Empty;
        }

        /// <summary>
        /// Stop events paired with TypeToPlayEvent; a new SoundType needs a case in both.
        /// </summary>
        private static string TypeToStopEvent(SoundType type)
        {
            switch (type)
            {
                case SoundType.Town:
                    return "realm_building_ambience_town_stop";

				case SoundType.TownPanic:
					return "realm_building_ambience_town_panic_stop";

				case SoundType.Windmill:
					return "realm_building_ambience_windmill_stop";
				
                case SoundType.FarmCrickets:
					return "realm_ambience_farm_crickets_stop";

				case SoundType.WoodCutter:
					return "realm_building_ambience_woodcutter_stop";

                case SoundType.Port:
                    return "realm_building_ambience_port_stop";

                case SoundType.FireVikingBarracks:
                    return "realm_element_fire_viking_barracks_stop";

				case SoundType.FireWatchTower:
					return "realm_element_fire_watch_tower_stop";

				case SoundType.FireCity:
					return "realm_element_fire_city_stop";

				case SoundType.FireBell:
					return "realm_building_ambience_fire_bell_stop";

				case SoundType.Waterfall:
                    return "realm_element_waterfall_stop";

				case SoundType.Quarry:
					return "realm_building_ambience_quarry_stop";
			}

            return string.Empty;
        }

        /// <summary>
        /// Name of the size parameter for the types whose grouped emitters carry a cell count;
        /// every other type gets an empty string.
        /// </summary>
        private static string TypeToRTPC(SoundType type)
        {
            switch (type)
            {
                case SoundType.Town:
                    return "realm_town_amount";

                case SoundType.FireCity:
                    return "realm_fire_amount";
            }

            return string.Empty;
        }

        /// <summary>
        /// The enter-realm transition is posted before the sound engine setup, and the listener is
        /// bound to the camera before any realm event that needs positioning. Both realm banks are
        /// queued on mSoundBankLoader, which Release unloads.
        /// </summary>
        public RealmSound(GameObject camera, ClientRealm clientRealm)
        {
            mCamera = camera;
            mRealm = clientRealm;
            mRealmState = clientRealm.ClientRealmState;

            // Set up enter realm music transition
            AkSoundEngine.PostEvent("global_join_realm", mCamera);

            SoundEngine.Initialise();
            SoundEngine.LoadGlobalBanks();
            SoundEngine.SetListener(mCamera, SoundEngine.CameraType.Realm);
            SoundEngine.StopMainMenuMusic();

            mSoundBankLoader.AddBank("Realm.bnk");
            mSoundBankLoader.AddBank("RealmLocalised.bnk");

            // The season seen here is stored so Update can stop or start the autumn rain when it
            // changes.
            mSeason = mRealmState.Season;
            AkSoundEngine.SetState("season", clientRealm.CurrentSeasonName);
            
            AkSoundEngine.PostEvent("realm_music_start", mCamera);
            AkSoundEngine.PostEvent("realm_element_wind_play", mCamera);
            if (mSeason == SeasonType.Autumn)
            {
                AkSoundEngine.PostEvent("realm_element_rain_play", mCamera); // Constant rain state
            }

            mSeaSound = new Sound2D("realm_element_sea_play", "realm_element_sea_stop", "realm_sea_amount", "realm_sea_panning");
            mLakeSound = new Sound2D("realm_element_lake_play", "realm_element_lake_stop", "realm_lake_amount", "realm_lake_panning");

            // The forest crossfade is anchored at the camera's starting position; the two forest
            // layers share events and parameter names and differ only in crossfade value.
            mForestPosition = mCamera.transform.position;
            mForestSoundFirst = new Sound2D("realm_building_ambience_forest_play", "realm_building_ambience_forest_stop", "realm_forest_amount", "realm_forest_panning", "realm_forest_crossfade");
            mForestSoundSecond = new Sound2D("realm_building_ambience_forest_play", "realm_building_ambience_forest_stop", "realm_forest_amount", "realm_forest_panning", "realm_forest_crossfade");

            // Every SoundType gets an empty list here; Update iterates all of them without null
            // checks.
            for (int i = 0; i < (int)SoundType.Count; i++)
            {
                mSounds[i] = new List<Sound>();
            }
        }

        /// <summary>
        /// Emitters wanted this cycle, one list per SoundType; a slot stays null while nothing of
        /// that type has been found and is cleared on call 0.
        /// </summary>
        List<RealmSound.RequiredSound>[] mRequiredSounds = new List<RequiredSound>[(int)SoundType.Count];
        /// <summary>
        /// Cells already absorbed into a group this cycle. FireCity and Town groups share
        /// mVisitedGroupedCells, which works because their visit predicates exclude each other.
        /// </summary>
        HashSet<ClientGridCell> mVisitedGroupedCells = new HashSet<ClientGridCell>();
        HashSet<ClientGridCell> mVisitedPanicCells = new HashSet<ClientGridCell>();

        /// <summary>
        /// Live emitters per SoundType, kept from cycle to cycle and reconciled against
        /// mRequiredSounds on the last call of each cycle.
        /// </summary>
        List<Sound>[] mSounds = new List<Sound>[(int)SoundType.Count];

        /// <summary>
        /// Pending delayed one-shots keyed by cell; the key also keeps a cell to one pending entry,
        /// so a demolition's follow-up sound is queued once.
        /// </summary>
        private Dictionary<ClientGridCell, DelayedSound> mDelayedSounds = new Dictionary<ClientGridCell, DelayedSound>();

        /// <summary>
        /// Stops the global music and wind, posts the leave-realm transition, then releases the
        /// four 2D sounds and unloads the banks added in the constructor.
        /// </summary>
        public void Release()
        {
            AkSoundEngine.PostEvent("realm_music_stop", mCamera);
            AkSoundEngine.PostEvent("realm_element_wind_stop", mCamera);
            AkSoundEngine.PostEvent("global_leave_realm", mCamera);
            
            mSeaSound.Release();
            mLakeSound.Release();
            
            mForestSoundFirst.Release();
            mForestSoundSecond.Release();

            mSoundBankLoader.Release();
        }

        /// <summary>
        /// Requests a single-cell emitter of the given type at the cell, creating the type's list
        /// on first use this cycle; the size stays 0.
        /// </summary>
        private void AddIndividualRequiredSound(List<RequiredSound>[] requiredSounds, ClientGridCell cell, SoundType type)
        {
            if (requiredSounds[(int)type] == null)
            {
                requiredSounds[(int)type] = new List<RealmSound.RequiredSound>();
            }
            requiredSounds[(int)type].Add(new RequiredSound(cell.Position));
        }

        /// <summary>
        /// Requests one emitter for the whole connected area containing the cell. A cell already in
        /// visitedCells was absorbed by an earlier group this cycle and adds nothing, so each
        /// connected area yields one request per cycle.
        /// </summary>
        private void AddGroupedRequiredSound(List<RequiredSound>[] requiredSounds, HashSet<ClientGridCell> visitedCells, ClientGridCell cell, SoundType type, CanVisit canVisit)
        {
            if (visitedCells.Contains(cell))
            {
                return;
            }

            if (requiredSounds[(int)type] == null)
            {
                requiredSounds[(int)type] = new List<RequiredSound>();
            }

            requiredSounds[(int)type].Add(createAverageGroupedSound(cell, visitedCells, canVisit));
        }

        /// <summary>
        /// Adds one cell's share to the left and right sums. The weight falls off linearly to 0 at
        /// 250 units sideways from the camera or 100 units in depth from the look-at point, and is
        /// split by the cell's side. Example: camera x 100, cell x 150 at the look-at depth:
        /// offsetX -0.2, weight 0.8, r 0.6, l 0.4, so left gains 0.32 and right 0.48.
        /// </summary>
        private void AddPannedAmount(ClientGridCell cell, ref float left, ref float right)
        {
            float offsetX = (Camera.main.transform.position.x - cell.Position.x) / (125 * 2);
            float panningX = Mathf.Clamp01(Mathf.Abs(offsetX));
            float panningZ = Mathf.Clamp01(Mathf.Abs((mLookAtPosition.z - cell.Position.z) / (100 * 1)));

            float lpanX = 1.0f - panningX;
            float lpanZ = 1.0f - panningZ;

            // r runs from 0 for cells 250 units to the left to 1 for cells 250 units to the right,
            // with 0.5 straight ahead.
            float r = Mathf.Clamp01((1 - offsetX) * 0.5f);
            float l = 1 - r;
            left += (l * lpanX * lpanZ);
            right += (r * lpanX * lpanZ);
        }

        /// <summary>
        /// Plays selection feedback for a cell. Whenever mReselectionCount % 30 is 29 the cell's
        /// reselect event plays; otherwise a new selection plays its selection event and a
        /// reselection plays nothing. Cattle and sheep take precedence over the cell type, and
        /// unlisted non-town types are silent.
        /// </summary>
        private void OnSelection(ClientGridCell selectedCell, bool reselected)
        {
            if (selectedCell == null)
            {
                return;
            }

            // The UI click is skipped on reselection and for enemy towers that have
            // IsPathOrEnemyTowerConnectedToCastle set.
            if (!reselected &&
                (selectedCell.CellType != GridCellType.EnemyTower || !selectedCell.IsPathOrEnemyTowerConnectedToCastle) // Watch towers are attached to a selectable path
            )
            {
                if (selectedCell.HasStructure)
                {
                    SoundEngine.TriggerUISound("realm_ui_select_building");
                }
                else
                {
                    SoundEngine.TriggerUISound("realm_ui_select_cell");
                }
            }

            if (selectedCell.HasCattle)
            {
                // From a reselection the count is the number of earlier reselections of this cell,
                // so 29 means the 30th, then the 60th, and so on.
                if ((mReselectionCount % 30) == 29)
                {
                    SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_cow", selectedCell.Position);
                }
                else if (!reselected)
                {
                    SoundEngine.TriggerOneShotSound("realm_ui_building_selection_cow", selectedCell.Position);
                }
                return;
            }

            if (selectedCell.HasSheep)
            {
                if ((mReselectionCount % 30) == 29)
                {
                    SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_sheep", selectedCell.Position);
                }
                else if (!reselected)
                {
                    SoundEngine.TriggerOneShotSound("realm_ui_building_selection_sheep", selectedCell.Position);
                }
                return;
            }

            // Ruined cells stop here, after the animal checks, so a ruined cell with cattle or
            // sheep still plays the animal sound.
            if (selectedCell.IsRuined)
            {
                return;
            }

            switch (selectedCell.CellType)
            {
                case GridCellType.HuntingBears:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_bear", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_bear", selectedCell.Position);
                    }
                    break;

                case GridCellType.HuntingBoars:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_boar", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_boar", selectedCell.Position);
                    }
                    break;

                case GridCellType.HuntingWolves:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_wolf", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_wolf", selectedCell.Position);
                    }
                    break;

                case GridCellType.NaturalSilver:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_merchant", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_merchant", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.NaturalFood:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_deer", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_deer", selectedCell.Position);
                    }
                    break;

                case GridCellType.Farm:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_farm_crop", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_farm_crop", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.CattleFarm:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_farm_cow", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_farm_cow", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.SheepFarm:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_farm_sheep", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_farm_sheep", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.WoodCutter:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_sawmill", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_sawmill", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.Blacksmith:
                case GridCellType.Workshop:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_workshop", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_workshop", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.Quarry:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_quarry", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_quarry", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.Stables:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_stables", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_stables", selectedCell.Position);
                    }
                    break;
                
                // Ports make no selection sound in winter.
                case GridCellType.Harbour:
                    if (mRealmState.Season != SeasonType.Winter)
                    {
                        if ((mReselectionCount % 30) == 29)
                        {
                            SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_port", selectedCell.Position);
                        }
                        else if (!reselected)
                        {
                            SoundEngine.TriggerOneShotSound("realm_ui_building_selection_port", selectedCell.Position);
                        }
                    }
                    break;
                
                case GridCellType.Market:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_Building_reselect_market", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_Building_selection_market", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.Tavern:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_Building_reselect_tavern", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_tavern", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.Church:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_Building_reselect_church", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_church", selectedCell.Position);
                    }
                    break;
                
                case GridCellType.Barracks:
                case GridCellType.ArcheryRange:
                case GridCellType.KnightsQuarters:
                case GridCellType.VikingOutpost:
                case GridCellType.VikingBarracks:
                    if ((mReselectionCount % 30) == 29)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_Building_reselect_military", selectedCell.Position);
                    }
                    else if (!reselected)
                    {
                        SoundEngine.TriggerOneShotSound("realm_ui_building_selection_military", selectedCell.Position);
                    }
                    break;
                
                // Other cell types sound only when they belong to a town.
                default:
                    if (selectedCell.IsTown)
                    {
                        if ((mReselectionCount % 30) == 29)
                        {
                            SoundEngine.TriggerOneShotSound("realm_ui_building_reselect_city", selectedCell.Position);
                        }
                        else if (!reselected)
                        {
                            SoundEngine.TriggerOneShotSound("realm_ui_building_selection_city", selectedCell.Position);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Called once per frame with the elapsed time. Selection, season and camera height are
        /// handled on every call; the cell pass advances one stride per call, and the 2D sounds and
        /// emitter reconciliation run when mProcessingSteps reaches 15 and wraps to 0.
        /// </summary>
        public void Update(float deltaRealtime)
        {
            mDeltaRealtime += deltaRealtime;

            // Process Selection Changes
            {
                // A null selection forgets the cell, so selecting the same cell again later counts
                // as new rather than as a reselection.
                if (mRealmState.CurrentSelection == null)
                {
                    mLastSelectedCell = null;
                }
                else if (mLastSelectedCell != mRealmState.CurrentSelection.Cell)
                {
                    // A different cell is a new selection: sound it, then restart the reselection
                    // count.
                    OnSelection(mRealmState.CurrentSelection.Cell, false);
                    mLastSelection = mRealmState.CurrentSelection;
                    mLastSelectedCell = mRealmState.CurrentSelection.Cell;
                    mReselectionCount = 0;
                }
                else if (mLastSelection != mRealmState.CurrentSelection)
                {
                    // Same cell but a new selection object is a reselection; the count is raised
                    // after OnSelection, so the first reselection sees 0.
                    OnSelection(mRealmState.CurrentSelection.Cell, true);
                    mLastSelection = mRealmState.CurrentSelection;
                    mReselectionCount++;
                }
            }

            // Seasonal Updates
            {
                // Only a change of season touches the rain and the Wwise season state; rain plays
                // only while the season is autumn.
                if (mSeason != mRealmState.Season)
                {
                    if (mSeason == SeasonType.Autumn)
                    {
                        // Stop rain if it was in fall state
                        AkSoundEngine.PostEvent("realm_element_rain_stop", mCamera);
                    }

                    mSeason = mRealmState.Season;
                    AkSoundEngine.SetState("season", mRealm.CurrentSeasonName);

                    if (mSeason == SeasonType.Autumn)
                    {
                        // Constant rain state
                        AkSoundEngine.PostEvent("realm_element_rain_play", mCamera);
                    }
                }
                AkSoundEngine.SetRTPCValue("realm_camera_height", mRealmState.CameraNormalisedZoom * 100, mCamera, 500); // Pass it down to WWise mixer on every frame
            }

            // Oneshots
            {
                // Call 0 of a cycle: age the cooldowns, refresh the cell list if needed, and clear
                // last cycle's requests and sums before this call adds to them.
                if (mProcessingSteps == 0)
                {
                    // Update Cooldowns and Counters
                    for (uint i = 0; i < (int)OneShotSound.Count; i++)
                    {
                        // Cooldowns drop by the time of the whole previous cycle at once; for
                        // example 15 frames of 1/60 s subtract 0.25 s.
                        mOneShotData[i].cooldown -= mDeltaRealtime;

                        if (mOneShotData[i].triggerCountdown < 1 && mOneShotData[i].cooldown <= 0)
                        {
                            // Once the cooldown has run out and no countdown is pending, a
                            // countdown is drawn from last cycle's call tally; the integer
                            // Random.Range excludes its upper bound, so a tally of 5 yields 1 to
                            // 4.
                            mOneShotData[i].triggerCountdown = UnityEngine.Random.Range(1, mOneShotData[i].counter);
                        }
                        // The tally restarts every cycle, whether or not a countdown was drawn.
                        mOneShotData[i].counter = 0;
                    }

                    for (uint i = 0; i < (int)OneShotCooldownType.Count; i++)
                    {
                        mOneShotCooldownData[i].cooldown -= mDeltaRealtime;

                        if (mOneShotCooldownData[i].triggerCountdown < 1 && mOneShotCooldownData[i].cooldown <= 0)
                        {
                            mOneShotCooldownData[i].triggerCountdown = UnityEngine.Random.Range(1, mOneShotCooldownData[i].counter);
                        }
                        mOneShotCooldownData[i].counter = 0;
                    }

                    // The visible list is rebuilt only after the camera has moved 30 units since
                    // the last rebuild, and only on call 0, so the stride loop never sees it
                    // change mid-cycle.
                    if (Vector3.Distance(mLastCameraPosition, Camera.main.transform.position) >= 30)
                    {
                        mLastCameraPosition = Camera.main.transform.position;
                        UpdateVisibleCellsList();
                    }

                    // Grouping and requests start empty each cycle; emitters stay alive until
                    // reconciliation finds them unclaimed.
                    mVisitedGroupedCells.Clear();
                    mVisitedPanicCells.Clear();
                    for (int i = 0; i < mRequiredSounds.Length; ++i)
                    {
                        mRequiredSounds[i] = null;
                    }

                    // Extra
                    if (mSeason == SeasonType.Autumn)
                    {
                        // Thunder has no cell, so it is checked once per cycle on call 0 while in
                        // autumn.
                        if (ShouldTriggerOneShot(OneShotSound.Thunder))
                        {
                            Vector3 position = mRealmState.RealmCamera.LookAtPos;

                            // The thunder's z is the larger of the look-at z and 750, plus 100 to
                            // 400, with a random sideways offset of up to 500; a look-at z of 300
                            // gives z 850 to 1150.
                            if (position.z < 750)
                            {
                                position.z = 750;
                            }
                            position.z += UnityEngine.Random.Range(100f, 400f);
                            position.x += UnityEngine.Random.Range(-500f, 500f);

                            SoundEngine.TriggerOneShotSound("realm_element_distant_thunder", position);
                        }
                    }

                    // Handle delayed SFX
                    List<ClientGridCell> removes = new List<ClientGridCell>();
                    // Delayed sounds whose wait has ended play if their trigger check passes and
                    // are collected for removal after the loop, because the dictionary cannot be
                    // changed while it is being enumerated.
                    foreach (var pair in mDelayedSounds)
                    {
                        if (pair.Value.CanRemove())
                        {
                            pair.Value.OnRemove();
                            removes.Add(pair.Key);
                        }
                    }
                    foreach (ClientGridCell removeKey in removes)
                    {
                        mDelayedSounds.Remove(removeKey);
                    }

                    // Reset after the cooldown pass above has used the accumulated time.
                    mDeltaRealtime = 0;
                    mNumSeaCellsLeft = 0;
                    mNumSeaCellsRight = 0;
                    mNumLakeCellsLeft = 0;
                    mNumLakeCellsRight = 0;
                    mNumForestCellsLeft = 0;
                    mNumForestCellsRight = 0;
                }

                // This call handles every fifteenth visible cell starting at mProcessingSteps, so
                // over one cycle each visible cell is processed once. With 270 cells, call 3
                // handles indices 3, 18, ..., 258.
                for (int i = mProcessingSteps; i < mVisibleCells.Count; i += 15)
                {
                    ClientGridCell cell = mVisibleCells[i];

                    // Process cell happenings
                    if (cell.IsForestType && (cell.IsBeingCleared || cell.IsBeingCollected))
                    {
                        // For forest cells being cleared or collected, tree chopping takes
                        // precedence over demolition and construction; a non-forest cell being
                        // cleared falls to the construction branch.
                        TryTriggerOneShot(OneShotSound.TreeChop, cell);
                    }
                    else if (cell.IsBeingDemolished)
                    {
                        // Demolition plays the rate-limited road or building demolish one-shot on
                        // each pass while it lasts.
                        TryTriggerOneShot(cell.IsPath ? OneShotSound.DemolishingRoad : OneShotSound.Demolishing, cell);

                        // Demolished -> play sound only once!
                        if (!mDelayedSounds.ContainsKey(cell))
                        {
                            // The follow-up sound waits until demolition ends, checked on call 0
                            // of later cycles; the dictionary key keeps it to one pending entry
                            // per cell.
                            mDelayedSounds.Add(cell, new DelayedSound(cell,
                                (ClientGridCell c) =>
                                {
                                    return !c.IsBeingDemolished;
                                },
                                (ClientGridCell c) =>
                                {
                                    return c.IsClearType; // Will not trigger if something else took place of it (quarry, farm, etc)
                                },
                                "realm_ambience_oneshot_demolished"
                            ));
                        }
                    }
                    else
                    {
                        bool upgradeFlag;
                        // Construction, clearing and upgrading share the constructing one-shots;
                        // upgradeFlag is only filled because the call's signature requires it.
                        if (cell.IsBeingConstructed || cell.IsBeingCleared || cell.IsBeingUpgraded(out upgradeFlag)) // Assuming upgrading structures use the same SFX
                        {
                            TryTriggerOneShot(cell.IsPath ? OneShotSound.ConstructingRoad : OneShotSound.Constructing, cell);
                        }
                    }
                    
                    // Process burning
                    if (cell.IsBeingBurnt)
                    {
                        // Burning cells form one grouped FireCity emitter per connected burning
                        // area, placed at the area's average position with its cell count as size.
                        AddGroupedRequiredSound(
                            mRequiredSounds,
                            mVisitedGroupedCells,
                            cell,
                            SoundType.FireCity,
                            (ClientGridCell c) =>
                            {
                                return c.IsBeingBurnt;
                            });

                        // A burning cell has already been marked visited by the FireCity group
                        // above, so TownPanic groups keep their own visited set.
                        if (cell.IsTown && !cell.IsRuined)
                        {
                            AddGroupedRequiredSound(
                                mRequiredSounds,
                                mVisitedPanicCells,
                                cell,
                                SoundType.TownPanic,
                                (ClientGridCell c) =>
                                {
                                    return c.IsTown && !c.IsRuined && c.IsBeingBurnt;
                                });
                        }
                    }
                    else if (cell.IsTown && !cell.IsRuined)
                    {
                        // Non-burning town cells form grouped Town emitters; the predicate leaves
                        // out burning cells, so they never join a Town group.
                        AddGroupedRequiredSound(
                            mRequiredSounds,
                            mVisitedGroupedCells,
                            cell,
                            SoundType.Town,
                            (ClientGridCell c) =>
                            {
                                return c.IsTown && !c.IsRuined && !c.IsBeingBurnt;
                            });
                    }
                    
                    // Castles play the church one-shot and, when any of their town building cells
                    // is burning, request a FireBell emitter at the castle itself.
                    if (cell.IsCastle)
                    {
                        TryTriggerOneShot(OneShotSound.Church, cell);

                        System.Collections.Generic.List<GridCell> bellCells = cell.FindCastlesTownBuildingCells(false);
                        foreach (var bellCell in bellCells)
                        {
                            if (bellCell.IsBeingBurnt)
                            {
                                // The break limits this to one FireBell request per castle per
                                // cycle.
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.FireBell);
                                break;
                            }
                        }
                    }
                    
                    // Water cells feed the waterfall, river, coast, sea and lake sounds from their
                    // neighbour tallies; forest cells count toward the forest bed only when they
                    // hold no water.
                    if (cell.HasWater)
                    {
                        bool hasSeaNeighbours = false;
                        bool hasSandNeighbours = false; // signals the shore
                        int waterNeighboursCount = 0;

                        foreach (ClientGridCell neighbourCell in cell.Neighbours)
                        {
                            if (neighbourCell.HasWater)
                            {
                                waterNeighboursCount++;
                            }
                            
                            if (neighbourCell.HasWater && neighbourCell.Level == 0)
                            {
                                hasSeaNeighbours = true;
                            }

                            if (neighbourCell.IsSand)
                            {
                                hasSandNeighbours = true;
                            }

                            // A neighbour with a higher aligned water level marks a waterfall,
                            // except in winter. The break ends the neighbour scan, so the tallies
                            // tested below then cover only the neighbours seen before it.
                            if (neighbourCell.HasWater && neighbourCell.GlobalWaterLevelAlign > cell.GlobalWaterLevelAlign && mSeason != SeasonType.Winter)
                            {
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.Waterfall);
                                break;
                            }
                        }
                        
                        // Exactly two water neighbours and no sea among them is treated as a river
                        // channel.
                        if (!hasSeaNeighbours && waterNeighboursCount == 2)
                        {
                            TryTriggerOneShot(OneShotSound.River, cell);
                        }

                        if (cell.Level == 0 && hasSandNeighbours)
                        {
                            TryTriggerOneShot(OneShotSound.CoastalWave, cell);
                        }                        
                        
                        // Sea-level cells, and cells holding more than one water next to the sea,
                        // count toward the sea bed; other water cells count as lake outside
                        // winter.
                        if (cell.Level == 0 || (cell.WaterCount > 1 && hasSeaNeighbours))
                        {
                            AddPannedAmount(cell, ref mNumSeaCellsLeft, ref mNumSeaCellsRight);
                        }
                        else if (cell.WaterCount > 0 && mSeason != SeasonType.Winter) // No lakes in the winter
                        {
                            AddPannedAmount(cell, ref mNumLakeCellsLeft, ref mNumLakeCellsRight);
                        }
                    }
                    else if (cell.IsForestType)
                    {
                        AddPannedAmount(cell, ref mNumForestCellsLeft, ref mNumForestCellsRight);
                    }
                    
                    // Cattle and sheep on a cell sound whatever the cell type; a cattle or sheep
                    // farm can reach the same limiter again through its case below.
                    if (cell.HasCattle)
                    {
                        TryTriggerOneShot(OneShotSound.Cow, cell);
                    }
                    else if (cell.HasSheep)
                    {
                        TryTriggerOneShot(OneShotSound.Sheep, cell);
                    }

                    // Handle unit oneshots if not burning
                    if (!cell.IsBeingBurnt)
                    {
                        // Burning cells skip their animal and building sounds, since the fire
                        // emitters cover them. Fish and EnemyTowerBase make no sound, like
                        // unlisted types.
                        switch (cell.CellType)
                        {
                            case GridCellType.Fish: break;
                            case GridCellType.EnemyTowerBase: break;
                            case GridCellType.NaturalFood:
                                TryTriggerOneShot(OneShotSound.Deer, cell);
                                break;
                            case GridCellType.HuntingBears:
                                TryTriggerOneShot(OneShotSound.Bear, cell);
                                break;
                            case GridCellType.HuntingBoars:
                                TryTriggerOneShot(OneShotSound.Boar, cell);
                                break;
                            case GridCellType.HuntingWolves:
                                TryTriggerOneShot(OneShotSound.Wolf, cell);
                                break;
                            case GridCellType.DecidForest:
                                TryTriggerOneShot(OneShotSound.DecidForest, cell);
                                break;
                            case GridCellType.PineForest:
                                TryTriggerOneShot(OneShotSound.PineForest, cell);
                                break;
                            case GridCellType.CattleFarm:
                                TryTriggerOneShot(OneShotSound.Cow, cell);
                                break;
                            case GridCellType.SheepFarm:
                                TryTriggerOneShot(OneShotSound.Sheep, cell);
                                break;
                            case GridCellType.Farm:
                                TryTriggerOneShot(OneShotSound.Farm, cell);

                                // A farm always requests a windmill emitter; crickets are
                                // requested when the third crop neighbour is found, and the break
                                // keeps that to one request.
                                uint requiredCrops = 0;
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.Windmill);
                                
                                // Only add if theres 3 or more crops around
                                foreach (var c in cell.Neighbours)
                                {
                                    if (c.CellType == GridCellType.Crop)
                                    {
                                        requiredCrops++;
                                        if (requiredCrops > 2)
                                        {
                                            AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.FarmCrickets);
                                            break;
                                        }
                                    }
                                }
                                break;
                            case GridCellType.WoodCutter:
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.WoodCutter);
                                TryTriggerOneShot(OneShotSound.WoodCutter, cell);
                                break;
                            case GridCellType.Harbour:
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.Port);
                                TryTriggerOneShot(OneShotSound.Port, cell);
                                break;
                            case GridCellType.Quarry:
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.Quarry);
                                break;
                            case GridCellType.Stables:
                                TryTriggerOneShot(OneShotSound.Stables, cell);
                                break;
                            case GridCellType.Blacksmith:
                                TryTriggerOneShot(OneShotSound.Blacksmith, cell);
                                break;
                            case GridCellType.Church:
                                TryTriggerOneShot(OneShotSound.Church, cell);
                                break;
                            case GridCellType.Market:
                                TryTriggerOneShot(OneShotSound.Market, cell);
                                break;
                            case GridCellType.Tavern:
                                TryTriggerOneShot(OneShotSound.Tavern, cell);
                                break;
                            case GridCellType.Workshop:
                                TryTriggerOneShot(OneShotSound.Workshop, cell);
                                break;
                            // Enemy towers, viking outposts and viking barracks request their
                            // fire-named emitters whenever the cell is not burning.
                            case GridCellType.EnemyTower:
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.FireWatchTower);
                                break;
                            case GridCellType.VikingOutpost:
                            case GridCellType.VikingBarracks:
                                AddIndividualRequiredSound(mRequiredSounds, cell, SoundType.FireVikingBarracks);
                                break;
                        }
                    }
                }
            }

            // The step counter advances on every call, including calls whose stride found no
            // cells.
            mProcessingSteps++;

            // Process non per-cell updates
            if (mProcessingSteps == 15)
            {
                // Last call of the cycle: every visible cell has been seen, so the sums and
                // requests are complete.
                mProcessingSteps = 0;

                // Update Frequently Called 2D Sounds
                {
                    // The sea and lake beds take this cycle's panning sums and the camera height
                    // as zoom times 100.
                    mSeaSound.Update(mRealmState.CameraNormalisedZoom * 100, mNumSeaCellsLeft, mNumSeaCellsRight);
                    mLakeSound.Update(mRealmState.CameraNormalisedZoom * 100, mNumLakeCellsLeft, mNumLakeCellsRight);

                    // Update a forest crossfade sound
                    float movedX = Math.Max(0, (mForestPosition - mCamera.transform.position).magnitude - 50f);
                    // Each 200 units of travel beyond the first 50 from the anchor swaps the
                    // layers, stops the outgoing one and moves the anchor to the camera. Example:
                    // travel 150 gives movedX 100 and crossfade 0.5; travel 260 gives one swap
                    // with movedX 10, so the old second layer continues at 0.95 and the stopped
                    // one restarts at 0.05.
                    while (movedX >= 200)
                    {
                        movedX -= 200;

                        // Swap
                        var swap = mForestSoundFirst;
                        mForestSoundFirst = mForestSoundSecond;
                        mForestSoundSecond = swap;
                        mForestSoundSecond.Stop();
                        mForestPosition = mCamera.transform.position;
                    }

                    // Within 50 units of the anchor the crossfade is 0, so the second layer is
                    // stopped by its own Update and the first plays alone at full share.
                    float crossfade = movedX / 200.0f;
                    mForestSoundFirst.Update(mRealmState.CameraNormalisedZoom * 100, mNumForestCellsLeft, mNumForestCellsRight, 1 - crossfade);
                    mForestSoundSecond.Update(mRealmState.CameraNormalisedZoom * 100, mNumForestCellsLeft, mNumForestCellsRight, crossfade);
                }

                // Reconciliation per type: unclaim every live emitter, let each request claim the
                // first unclaimed one within 100 units or create a new one, then stop whatever is
                // still unclaimed.
                for (int i = 0; i < (int)SoundType.Count; i++)
                {
                    SoundType type = (SoundType)i;

                    foreach (var sound in mSounds[(int)type])
                    {
                        sound.PreUpdate();
                    }

                    if (mRequiredSounds[(int)type] != null)
                    {
                        foreach (var requiredSound in mRequiredSounds[(int)type])
                        {
                            // Reuse an unclaimed sound if its close
                            bool foundSound = false;
                            foreach (var sound in mSounds[(int)type])
                            {
                                // A claimed sound moves to the request's position and takes the
                                // request's size if it is positive.
                                if (sound.Active == false && Vector2.Distance(requiredSound.Position, sound.Position) < 100)
                                {
                                    sound.Update(requiredSound.Position, requiredSound.Size);
                                    foundSound = true;
                                    break;
                                }
                            }

                            if (foundSound == false)
                            {
                                // A new Sound starts playing at once and is marked active, so the
                                // cleanup below keeps it.
                                mSounds[(int)type].Add(new Sound(type, requiredSound.Position, requiredSound.Size));
                            }
                        }
                    }

                    // Unclaimed emitters are stopped before removal so their Wwise loops end with
                    // them.
                    mSounds[(int)type].RemoveAll(s =>
                    {
                        if (s.Active == false)
                        {
                            s.Stop();
                            return true;
                        }
                        return false;
                    });
                }
            }
        }

        /// <summary>
        /// Flood-fills the connected area from startingCell and returns one request at the mean
        /// cell position with the cell count as size. Example: cells at x 0, 10 and 20 give x 10
        /// and size 3.
        /// </summary>
        private RequiredSound createAverageGroupedSound(ClientGridCell startingCell, HashSet<ClientGridCell> visitedCells, CanVisit canVisit)
        {
            var position = new Vector3();
            uint size = 0;

            findCells(startingCell, visitedCells, canVisit,
                (ClientGridCell cell) =>
                {
                    size++;
                    position += cell.Position;
                });

            // size is at least 1 because findCells reports the starting cell unconditionally, so
            // this never divides by zero.
            position = position / (float)size;

            return new RequiredSound(position, size);
        }

        /// <summary>
        /// Depth-first recursion: the current cell is reported and marked, then each neighbour that
        /// passes canVisit and is not yet visited is entered. The starting cell is reported without
        /// a canVisit test; the callers here start only from cells that match. Recursion depth
        /// grows with the size of the area.
        /// </summary>
        private void findCells(ClientGridCell currentCell, HashSet<ClientGridCell> visitedCells, CanVisit canVisit, AddCell addCell)
        {
            addCell(currentCell);

            // Marking before the neighbours are visited keeps a cell from being reached again
            // through a loop of neighbours.
            visitedCells.Add(currentCell);

            foreach (ClientGridCell cell in currentCell.Neighbours)
            {
                if (canVisit(cell) && !visitedCells.Contains(cell))
                {
                    findCells(cell, visitedCells, canVisit, addCell);
                }
            }
        }

        /// <summary>
        /// Rebuilds mVisibleCells as a fixed window of grid coordinates around the cell under the
        /// camera's centre ray, and records the ground look-at point.
        /// </summary>
        private void UpdateVisibleCellsList()
        {
            mVisibleCells.Clear();

            // Find LookAt position (could be cached by using camera to query)
            Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
            Plane plane = new Plane(Vector3.up, Vector3.zero); // ground plane

            float distToPlane;
            // The ground is the plane y = 0; the return value is ignored and the distance is used
            // as given.
            plane.Raycast(ray, out distToPlane);

            Vector3 hit = ray.GetPoint(distToPlane);
            mLookAtPosition = new Vector3(hit.x, 0, hit.z);

            // Find LookAt cell
            ClientGridCell cell = mRealmState.ClientHexGrid.GetCell(ray);

            // With no cell under the ray the list stays empty, so no per-cell sounds run until the
            // camera moves another 30 units and a refresh finds a cell.
            if (cell == null)
            {
                return;
            }

            // The window spans rows Y-10 to Y+4 and columns X-9 to X+8, 15 by 18 coordinates, up
            // to 270 cells; it reaches further in -y than in +y.
            for (int y = cell.Y - 10; y < cell.Y + 5; y++)
            {
                for (int x = cell.X - 9; x < cell.X + 9; x++)
                {
                    // Null results are skipped, so the list can hold fewer than 270 cells.
                    ClientGridCell visibleCell = (ClientGridCell)mRealmState.HexGrid.GetCell(x, y);
                    if (visibleCell != null)
                    {
                        mVisibleCells.Add(visibleCell);
                    }
                }
            }
        }
    }
}
