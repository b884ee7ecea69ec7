/*
 * Plays all battle audio for one battlefield view. The constructor starts ambience, weather, music
 * and bank loading on the camera and builds a list of looping group-sound trackers over wrapped
 * unit and army state. Release stops the ambience, weather and music and frees the banks.
 * FramestepUpdate, called once per frame, refreshes the unit wrappers and lets each tracker start,
 * move, resize or stop its loop. It also keeps one VolleySound per entry in the battlefield's
 * volley table, moves a capped set of AnimationSound components onto the soldiers nearest the
 * camera, and posts timed vocal lines on a random one of them, switching to win or loss lines
 * after BattleEnded. The other public handlers post one-off UI and musician sounds, and clip tag
 * data is parsed into a static cache shared by all instances whenever the battlefield reports a
 * loaded clip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using KingdomsBattle;

namespace KingdomsClient
{
    public class BattleSound
    {
        /// <summary>
        /// Expects the camera GameObject that will act as the battle listener. The clip-loaded
        /// handler is subscribed before anything else, so every clip the battlefield reports from
        /// now on has its sound tags looked up and cached for the AnimationSound components that
        /// FramestepUpdate creates later.
        /// </summary>
        public BattleSound(GameObject camera, BattlefieldView battlefieldView)
        {
            mCamera = camera;
            mBattlefieldView = battlefieldView;
            battlefieldView.OnSoldierAnimationClipLoaded += OnSoldierAnimationLoaded;

            // Reuses the camera's AkAmbientSoundSettings or adds a fresh one, so FramestepUpdate
            // can read groundType from it without a null check. The Unity bool tests below and in
            // Release then only fail if the component has been destroyed.
            mAmbientSoundSettings = camera.GetComponent<AkAmbientSoundSettings>();

            if (mAmbientSoundSettings == null)
            {
                mAmbientSoundSettings = camera.AddComponent<AkAmbientSoundSettings>();
            }

            // The engine is initialised, the global banks loaded and the camera registered as the
            // battle listener before the first event is posted on the camera. The join event
            // posted here is paired with the leave event that Release posts.
            SoundEngine.Initialise();
            SoundEngine.LoadGlobalBanks();
            SoundEngine.SetListener(mCamera, SoundEngine.CameraType.Battle);
            AkSoundEngine.PostEvent("global_join_battle", mCamera);

            // Both battle banks are queued on this instance's SoundBankLoader, and Release frees
            // them through the same loader after all of its stop events.
            mSoundBankLoader.AddBank("Battle.bnk");
            mSoundBankLoader.AddBank("BattleLocalised.bnk");

            AkSoundEngine.PostEvent("battle_music_start", mCamera);

            if (mAmbientSoundSettings)
            {
                // Wind always plays once settings exist. Warm selects the warm loop and every
                // other WindType value selects the cold one. Release picks the matching stop event
                // with the same test.
                AkSoundEngine.PostEvent(mAmbientSoundSettings.windType == AkAmbientSoundSettings.WindType.Warm ? "battle_element_wind_warm_play" : "battle_element_wind_cold_play", mCamera);

                if (mAmbientSoundSettings.playRain)
                {
                    AkSoundEngine.PostEvent("battle_element_rain_play", mCamera);
                }

                if (mAmbientSoundSettings.playThunder)
                {
                    AkSoundEngine.PostEvent("battle_element_distant_thunder_play", mCamera);
                }

                // Ambience is chosen by ambience, then by season. Any season other than Spring,
                // Autumn or Winter falls through to the summer event. An Ambience value other than
                // Default or Beach posts nothing here, and the identical switch in Release then
                // posts no stop either.
                switch (mAmbientSoundSettings.ambience)
                {
                    case AkAmbientSoundSettings.Ambience.Default:
                        switch (mAmbientSoundSettings.season)
                        {
                            case AkAmbientSoundSettings.Season.Spring:
                                AkSoundEngine.PostEvent("battle_ambience_spring_play", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Autumn:
                                AkSoundEngine.PostEvent("battle_ambience_autumn_play", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Winter:
                                AkSoundEngine.PostEvent("battle_ambience_winter_play", mCamera);
                                break;
                            default:
                                AkSoundEngine.PostEvent("battle_ambience_summer_play", mCamera);
                                break;
                        }
                        
                        break;

                    case AkAmbientSoundSettings.Ambience.Beach:
                        switch (mAmbientSoundSettings.season)
                        {
                            case AkAmbientSoundSettings.Season.Spring:
                                AkSoundEngine.PostEvent("battle_ambience_beach_spring_play", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Autumn:
                                AkSoundEngine.PostEvent("battle_ambience_beach_autumn_play", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Winter:
                                AkSoundEngine.PostEvent("battle_ambience_beach_winter_play", mCamera);
                                break;
                            default:
                                AkSoundEngine.PostEvent("battle_ambience_beach_summer_play", mCamera);
                                break;
                        }
                        break;
                }

                // The optional ambience prefab is instantiated and parented under
                // SoundEngine.SoundGroupNode alongside the other sound objects created in this
                // class.
                if (mAmbientSoundSettings.ambiencePrefab)
                {
                    mAmbientPrefab = GameObject.Instantiate(mAmbientSoundSettings.ambiencePrefab);
                    mAmbientPrefab.transform.parent = SoundEngine.SoundGroupNode;
                }
            }

            // Wraps both armies once. SoundArmy copies each army's unit list at this point, so the
            // per-unit trackers built below and every loop over mArmies cover only the units
            // present now.
            mArmies = new SoundArmies(battlefieldView);

            // Marching loops get one tracker per army and per footstep kind. A unit counts while
            // it is in March and not in a slot change, and IsCavalry splits units so each one
            // feeds exactly one of the two loops for its side.
            mGroupSounds.Add(new ArmyGroupSound("Human Walk", mArmies.LeftArmy, "battle_group_movement_human_walk_start", "battle_group_movement_human_walk_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.March && !u.Model.CurrentState.InSlotChange && !u.Model.IsCavalry; }));

            mGroupSounds.Add(new ArmyGroupSound("Human Walk", mArmies.RightArmy, "battle_group_movement_human_walk_start", "battle_group_movement_human_walk_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.March && !u.Model.CurrentState.InSlotChange && !u.Model.IsCavalry; }));

            mGroupSounds.Add(new ArmyGroupSound("Horse Walk", mArmies.LeftArmy, "battle_group_movement_horse_walk_start", "battle_group_movement_horse_walk_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.March && !u.Model.CurrentState.InSlotChange && u.Model.IsCavalry; }));

            mGroupSounds.Add(new ArmyGroupSound("Horse Walk", mArmies.RightArmy, "battle_group_movement_horse_walk_start", "battle_group_movement_horse_walk_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.March && !u.Model.CurrentState.InSlotChange && u.Model.IsCavalry; }));

            // Melee loops span both armies and are built once per row, Y = 0, 1 and 2, so up to
            // three copies of each event can play at once, each at the mean centre of its row's
            // units. A unit counts only when it and its current enemy are both in MeleeFight and
            // the enemy is alive. HasSpears splits spears from swords, and vocals take both kinds.
            // A unit whose Y is outside 0 to 2 matches no melee tracker.
            mGroupSounds.Add(new ArmiesGroupSound("Melee Vocals", mArmies, "battle_group_vocals_melee_start", "battle_group_vocals_melee_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && u.Model.CurrentState.Y == 0; }));
            mGroupSounds.Add(new ArmiesGroupSound("Melee Spears", mArmies, "battle_group_melee_spears_start", "battle_group_melee_spears_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && HasSpears(u) && u.Model.CurrentState.Y == 0; }));
            mGroupSounds.Add(new ArmiesGroupSound("Melee Swords", mArmies, "battle_group_melee_swords_start", "battle_group_melee_swords_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && !HasSpears(u) && u.Model.CurrentState.Y == 0; }));

            mGroupSounds.Add(new ArmiesGroupSound("Melee Vocals", mArmies, "battle_group_vocals_melee_start", "battle_group_vocals_melee_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && u.Model.CurrentState.Y == 1; }));
            mGroupSounds.Add(new ArmiesGroupSound("Melee Spears", mArmies, "battle_group_melee_spears_start", "battle_group_melee_spears_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && HasSpears(u) && u.Model.CurrentState.Y == 1; }));
            mGroupSounds.Add(new ArmiesGroupSound("Melee Swords", mArmies, "battle_group_melee_swords_start", "battle_group_melee_swords_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && !HasSpears(u) && u.Model.CurrentState.Y == 1; }));

            mGroupSounds.Add(new ArmiesGroupSound("Melee Vocals", mArmies, "battle_group_vocals_melee_start", "battle_group_vocals_melee_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && u.Model.CurrentState.Y == 2; }));
            mGroupSounds.Add(new ArmiesGroupSound("Melee Spears", mArmies, "battle_group_melee_spears_start", "battle_group_melee_spears_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && HasSpears(u) && u.Model.CurrentState.Y == 2; }));
            mGroupSounds.Add(new ArmiesGroupSound("Melee Swords", mArmies, "battle_group_melee_swords_start", "battle_group_melee_swords_stop",
                (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy != null && u.Model.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && u.Model.CurrentState.Enemy.IsAlive && !HasSpears(u) && u.Model.CurrentState.Y == 2; }));

            // Taunt loops play while units wait in melee, again once per row. The IsVikings test
            // routes Vikings units to the separate _barb start and stop events and all other units
            // to the plain ones, so a unit never feeds both.
            mGroupSounds.Add(new ArmiesGroupSound("Taunt", mArmies, "battle_group_vocal_taunt_play", "battle_group_vocal_taunt_stop",
                (SoundUnit u) => { return UnitTypeInfo.IsVikings(u.Model.Type) == false && u.Model.CurrentState.State == UnitModel.StateType.MeleeWait && u.Model.CurrentState.Y == 0; }));
            mGroupSounds.Add(new ArmiesGroupSound("Taunt", mArmies, "battle_group_vocal_taunt_play", "battle_group_vocal_taunt_stop",
                (SoundUnit u) => { return UnitTypeInfo.IsVikings(u.Model.Type) == false && u.Model.CurrentState.State == UnitModel.StateType.MeleeWait && u.Model.CurrentState.Y == 1; }));
            mGroupSounds.Add(new ArmiesGroupSound("Taunt", mArmies, "battle_group_vocal_taunt_play", "battle_group_vocal_taunt_stop",
                (SoundUnit u) => { return UnitTypeInfo.IsVikings(u.Model.Type) == false && u.Model.CurrentState.State == UnitModel.StateType.MeleeWait && u.Model.CurrentState.Y == 2; }));

            mGroupSounds.Add(new ArmiesGroupSound("Taunt", mArmies, "battle_group_vocal_taunt_play_barb", "battle_group_vocal_taunt_stop_barb",
                (SoundUnit u) => { return UnitTypeInfo.IsVikings(u.Model.Type) && u.Model.CurrentState.State == UnitModel.StateType.MeleeWait && u.Model.CurrentState.Y == 0; }));
            mGroupSounds.Add(new ArmiesGroupSound("Taunt", mArmies, "battle_group_vocal_taunt_play_barb", "battle_group_vocal_taunt_stop_barb",
                (SoundUnit u) => { return UnitTypeInfo.IsVikings(u.Model.Type) && u.Model.CurrentState.State == UnitModel.StateType.MeleeWait && u.Model.CurrentState.Y == 1; }));
            mGroupSounds.Add(new ArmiesGroupSound("Taunt", mArmies, "battle_group_vocal_taunt_play_barb", "battle_group_vocal_taunt_stop_barb",
                (SoundUnit u) => { return UnitTypeInfo.IsVikings(u.Model.Type) && u.Model.CurrentState.State == UnitModel.StateType.MeleeWait && u.Model.CurrentState.Y == 2; }));

            // Per-unit trackers are added for every unit of both armies. The run loop is chosen
            // once here by IsCavalry and plays during a charge or a slot change; a unit that
            // changes cavalry status later keeps the loop chosen here.
            foreach (SoundArmy army in mArmies.Armies)
            {
                foreach (SoundUnit unit in army.Units)
                {
                    if (unit.Model.IsCavalry)
                    {
                        mGroupSounds.Add(new UnitGroupSound("Horse Run", unit, "battle_group_movement_horse_run_start", "battle_group_movement_horse_run_stop",
                            (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.Charge || u.Model.CurrentState.InSlotChange; }));
                    }
                    else
                    {
                        mGroupSounds.Add(new UnitGroupSound("Human Run", unit, "battle_group_movement_human_run_start", "battle_group_movement_human_run_stop",
                            (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.Charge || u.Model.CurrentState.InSlotChange; }));
                    }

                    // The charge vocal skips ChargePhase.Start and passes an empty stop event.
                    // UnitGroupSound then stores stop ID 0, and when the condition ends it only
                    // destroys the object, letting the vocal run out by itself.
                    mGroupSounds.Add(new UnitGroupSound("Charge", unit, "battle_group_vocal_charge", string.Empty,
                        (SoundUnit u) => { return u.Model.CurrentState.State == UnitModel.StateType.Charge && u.Model.CurrentState.ChargePhase != KingdomsBattle.UnitModel.ChargePhase.Start; }));
                }
            }

            // The idle, fighting and taunting countdowns start at their full intervals.
            // mVocalChargeHumanTimer is not set here and keeps its default of 0.
            ResetVocalIdleHumanTimer();
            ResetVocalIdleHorseTimer();
            ResetVOFightingTimer();
            ResetVOTauntingTimer();
        }

        /// <summary>
        /// Each reset reloads one countdown from its SoundEngine setting. FramestepUpdate calls the
        /// matching reset after a timer fires, whether or not a soldier was found to speak.
        /// </summary>
        private void ResetVocalIdleHumanTimer()
        {
            mVocalIdleHumanTimer = SoundEngine.BattleVocalIdleHumanTime;
        }

        private void ResetVocalIdleHorseTimer()
        {
            mVocalIdleHorseTimer = SoundEngine.BattleVocalIdleHorseTime;
        }

        private void ResetVocalChargeHumanTimer()
        {
            mVocalChargeHumanTimer = SoundEngine.BattleVocalChargeHumanTime;
        }

        private void ResetVOFightingTimer()
        {
            mVOFightingTimer = SoundEngine.BattleVOFightingTime;
        }

        private void ResetVOTauntingTimer()
        {
            mVOTauntingTimer = SoundEngine.BattleVOTauntingTime;
        }



        /// <summary>
        /// A mutable two-value holder. FramestepUpdate depends on Second being settable, because it
        /// overwrites the distance in chosen pairs to mark soldiers that already carry an
        /// AnimationSound.
        /// </summary>
        public class Pair<T, U>
        {
            public Pair()
            {
            }

            public Pair(T first, U second)
            {
                this.First = first;
                this.Second = second;
            }

            public T First { get; set; }
            public U Second { get; set; }
        }

        delegate bool CanPlayForSoldier(SoldierView soldier);

        /// <summary>
        /// Picks one soldier uniformly at random among mAnimationSoldiers that pass soldierCheck
        /// and posts soundEvent on that soldier's AnimationSound object. The first pass counts
        /// matches, rand is drawn from [0, count), and the second pass counts rand down over
        /// matches only. Example: with matches A, B and C and rand 1, A lowers rand to 0 and the
        /// event goes to B. soldierCheck runs twice per soldier, so it must give the same answer in
        /// both passes.
        /// </summary>
        private void TryTriggerSoldierSound(string soundEvent, CanPlayForSoldier soldierCheck)
        {
            int count = 0;
            foreach (Pair<SoldierView, AnimationSound> soldierSoundPair in mAnimationSoldiers)
            {
                if (soldierCheck(soldierSoundPair.First))
                {
                    count++;
                }
            }

            // With no matching soldier nothing is posted, and Random.Range is never called with an
            // empty range.
            if (count == 0)
            {
                return;
            }

            // The integer overload of Random.Range excludes its upper bound, so rand always names
            // one of the counted matches and the second loop reaches it before running out.
            int rand = UnityEngine.Random.Range(0, count);
            foreach (Pair<SoldierView, AnimationSound> soldierSoundPair in mAnimationSoldiers)
            {
                if (!soldierCheck(soldierSoundPair.First))
                {
                    continue;
                }

                if (rand == 0)
                {
                    AkSoundEngine.PostEvent(soundEvent, soldierSoundPair.Second.gameObject);

                    break;
                }
                else
                {
                    rand--;
                }
            }
        }

        /// <summary>
        /// Staff counts as a spear when choosing the melee loop. Every other ContactWeaponType
        /// value returns false and sends the unit to the swords loop instead.
        /// </summary>
        private bool HasSpears(SoundUnit unit)
        {
            switch (unit.Model.ContactWeapon)
            {
                case ContactWeaponType.Staff:
                case ContactWeaponType.Spear:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A mark-and-sweep sync of m_volleys against mBattlefieldView.Volleys by integer key.
        /// Every tracker is first marked inactive. Each volley still listed then creates a tracker
        /// or updates the existing one, and VolleySound.Update sets IsActive back to true. Trackers
        /// left inactive are stopped and dropped. Keys are gathered into a list first, because a
        /// Dictionary cannot be changed while it is being enumerated.
        /// </summary>
        private void UpdateVolleys()
        {
            // Invalidate existing volleys first
            foreach (KeyValuePair<int, VolleySound> pair in m_volleys)
            {
                pair.Value.IsActive = false;
            }

            // Update or Add new volleys
            foreach (KeyValuePair<int, BattlefieldView.Volley> pair in mBattlefieldView.Volleys)
            {
                if (m_volleys.ContainsKey(pair.Key) == false)
                {
                    // A new VolleySound posts its in-flight loop and, for artillery, a fire
                    // one-shot in its own constructor, so those sounds start once per volley key.
                    m_volleys.Add(pair.Key, new VolleySound(pair.Key, pair.Value, mBattlefieldView));
                }
                else
                {
                    m_volleys[pair.Key].Update(pair.Value);
                }
            }

            // Remove missing volleys
            List<int> remove_list = new List<int>();
            foreach (KeyValuePair<int, VolleySound> pair in m_volleys)
            {
                if (pair.Value.IsActive == false)
                {
                    // Stop plays the impact if it has not played yet, posts the in-flight stop and
                    // destroys the tracker's object, so the entry must be removed afterwards and
                    // never reused.
                    pair.Value.Stop();
                    remove_list.Add(pair.Key);
                }
            }

            foreach (int remove in remove_list)
            {
                m_volleys.Remove(remove);
            }
        }

        /// <summary>
        /// Stops what the constructor started, using the same settings tests, in the order
        /// ambience, thunder, rain, wind, then music. The leave event is posted after that, and the
        /// battle banks are released last, once every stop has been posted. Group loops and volley
        /// trackers are not touched here.
        /// </summary>
        public void Release()
        {
            if (mAmbientSoundSettings)
            {
                switch (mAmbientSoundSettings.ambience)
                {
                    case AkAmbientSoundSettings.Ambience.Default:
                        switch (mAmbientSoundSettings.season)
                        {
                            case AkAmbientSoundSettings.Season.Spring:
                                AkSoundEngine.PostEvent("battle_ambience_spring_stop", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Autumn:
                                AkSoundEngine.PostEvent("battle_ambience_autumn_stop", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Winter:
                                AkSoundEngine.PostEvent("battle_ambience_winter_stop", mCamera);
                                break;
                            default:
                                AkSoundEngine.PostEvent("battle_ambience_summer_stop", mCamera);
                                break;
                        }

                        break;

                    case AkAmbientSoundSettings.Ambience.Beach:
                        switch (mAmbientSoundSettings.season)
                        {
                            case AkAmbientSoundSettings.Season.Spring:
                                AkSoundEngine.PostEvent("battle_ambience_beach_spring_stop", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Autumn:
                                AkSoundEngine.PostEvent("battle_ambience_beach_autumn_stop", mCamera);
                                break;
                            case AkAmbientSoundSettings.Season.Winter:
                                AkSoundEngine.PostEvent("battle_ambience_beach_winter_stop", mCamera);
                                break;
                            default:
                                AkSoundEngine.PostEvent("battle_ambience_beach_summer_stop", mCamera);
                                break;
                        }
                        break;
                }

                if (mAmbientSoundSettings.playThunder)
                {
                    AkSoundEngine.PostEvent("battle_element_distant_thunder_stop", mCamera);
                }

                if (mAmbientSoundSettings.playRain)
                {
                    AkSoundEngine.PostEvent("battle_element_rain_stop", mCamera);
                }

                AkSoundEngine.PostEvent(mAmbientSoundSettings.windType == AkAmbientSoundSettings.WindType.Warm ? "battle_element_wind_warm_stop" : "battle_element_wind_cold_stop", mCamera);
            }

            // Sends the paused state back to false so it does not stay true after leaving a paused
            // battle. mIsPaused itself is left unchanged.
            AkSoundEngine.SetState("paused", "false");
            AkSoundEngine.PostEvent("battle_music_stop", mCamera);
            AkSoundEngine.PostEvent("global_leave_battle", mCamera);

            mSoundBankLoader.Release();
        }

        /// <summary>
        /// Runs in a fixed sequence: the camera-height parameter, the unit wrappers (collision and
        /// volley-fire one-shots), the looping group trackers, the volley trackers, then the
        /// per-soldier animation sound budget and the timed vocals that use it. deltaRealtime only
        /// advances the vocal countdowns and the AnimationSound components. The group loops and
        /// volleys follow simulation state directly.
        /// </summary>
        public void FramestepUpdate(float deltaRealtime)
        {
            // Update gameobjects that are important for sound event triggering.

            AkSoundEngine.SetRTPCValue("battle_camera_height", mCamera.transform.position.y, mCamera, 400);

            // Fires collision and volley-fire one-shots from changes since the previous call, and
            // recounts alive soldiers for each army and for both together.
            mArmies.Update();

            // Each tracker starts, moves, resizes or stops its loop depending on whether any unit
            // matches its condition in this frame.
            foreach (GroupSoundInterface soundObject in mGroupSounds)
            {
                soundObject.Update();
            }

            UpdateVolleys();

            // Budgeted animation sounds.

            // Find up to NumberOfAnimationSoldiers soldier objects that are the most important to be updated.
            List<Pair<SoldierView, float>> soldiersToPlayAnimationSoundsOn = new List<Pair<SoldierView, float>>();
            // Starts at the configured maximum range. Once the list is over budget it shrinks to
            // the distance of the farthest soldier still kept, so later soldiers are rejected by
            // the cheap range test before any list work.
            float distanceThreshold = SoundEngine.BattleMaxAnimationDistance;
            foreach (SoundArmy army in mArmies.Armies)
            {
                foreach (SoundUnit unit in army.Units)
                {
                    foreach (SoldierView soldier in unit.View.Soldiers)
                    {
                        if (soldier.Model.IsDead)
                        {
                            // Time since death in seconds, from simulation timesteps. Example: 30
                            // timesteps at 20 per second gives 1.5 s, so the soldier is still
                            // considered. From 2 s onward it is skipped.
                            float secondsSinceDeath = (soldier.Model.Simulation.TimestepIndex - soldier.Model.CurrentState.TimestepOfDeath) / (float)soldier.Model.Simulation.GlobalSettings.TimestepsPerSecond;
                            if (secondsSinceDeath >= 2.0f)
                            {
                                continue; // fading out, skip it
                            }
                        }

                        // A straight-line distance, not a squared one. The same value serves as
                        // the range test and as the sort key stored in the pair.
                        float distanceToSoldier = Vector3.Distance(soldier.Transform.position, mCamera.transform.position);
                        // Check it's in a range.
                        if (distanceToSoldier > distanceThreshold)
                        {
                            continue;
                        }

                        // Check it's in front of the camera.
                        Vector3 cameraToSoldier = soldier.Transform.position - mCamera.transform.position;
                        // cameraToSoldier is not normalised, and a camera's forward vector has
                        // unit length, so the dot product is the soldier's distance along the view
                        // axis. Soldiers behind the camera, or less than 0.7 units ahead along
                        // that axis, are skipped.
                        float dotWithCamera = Vector3.Dot(mCamera.transform.forward, cameraToSoldier);
                        if (dotWithCamera < 0.7f)
                        {
                            continue;
                        }

                        soldiersToPlayAnimationSoundsOn.Add(new Pair<SoldierView, float>(soldier, distanceToSoldier));

                        // While the list holds no more than BattleNumberOfAnimationSoldiers
                        // entries, nothing is dropped. At one over the limit the farthest entry is
                        // removed below, which brings the size back to the limit.
                        if (soldiersToPlayAnimationSoundsOn.Count <= SoundEngine.BattleNumberOfAnimationSoldiers)
                        {
                            continue;
                        }

                        // Only keep N the closest soldiers to the camera.
                        float maxDistanceSquared = 0.0f;
                        // A single pass tracks the largest stored distance, its index and a
                        // runner-up. Example with a limit of 2 and distances 10, 30, 20: index 0
                        // sets the max to 10; index 1 moves 10 to runner-up and sets the max to 30
                        // at index 1; index 2 raises the runner-up to 20. Entry 1 is removed, and
                        // the threshold becomes 20.
                        float nextMaxDistanceSquared = 0.0f;
                        int maxIndex = 0;
                        for (int i = 0; i < soldiersToPlayAnimationSoundsOn.Count; i++)
                        {
                            if (soldiersToPlayAnimationSoundsOn[i].Second > maxDistanceSquared)
                            {
                                nextMaxDistanceSquared = maxDistanceSquared;
                                maxIndex = i;
                                maxDistanceSquared = soldiersToPlayAnimationSoundsOn[i].Second;
                            }
                            else if (soldiersToPlayAnimationSoundsOn[i].Second > nextMaxDistanceSquared)
                            {
                                nextMaxDistanceSquared = soldiersToPlayAnimationSoundsOn[i].Second;
                            }
                        }

                        soldiersToPlayAnimationSoundsOn.RemoveAt(maxIndex);
                        // From here on, later soldiers must be no farther than the runner-up
                        // distance to be considered at all.
                        distanceThreshold = nextMaxDistanceSquared;
                    }
                }
            }

            // Update current animation sound objects.
            for (int i = mAnimationSoldiers.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift entries that are still to be visited.
                // An existing AnimationSound survives only if its soldier was chosen again in this
                // frame.
                bool stillValid = false;
                for (int j = 0; j < soldiersToPlayAnimationSoundsOn.Count; j++)
                {
                    if (soldiersToPlayAnimationSoundsOn[j].First == mAnimationSoldiers[i].First)
                    {
                        // Don't need to add, it's already there.
                        soldiersToPlayAnimationSoundsOn[j].Second = -12345.6789f;
                        // -12345.6789f is a marker that no real distance can equal, since
                        // Vector3.Distance is never negative. The add loop below skips every pair
                        // carrying it, so a soldier never gets a second component.
                        stillValid = true;
                        break;
                    }
                }

                if (!stillValid)
                {
                    // Stop sound events and then remove animation sound component.
                    mAnimationSoldiers[i].Second.StopSounds();
                    // The component's sounds are stopped before it is destroyed and its pair
                    // removed, so a soldier leaving the budget falls silent rather than being cut
                    // off with events still playing.
                    GameObject.Destroy(mAnimationSoldiers[i].Second);
                    mAnimationSoldiers.RemoveAt(i);
                }
                else
                {
                    // Update sounds by frame.
                    mAnimationSoldiers[i].Second.FramestepUpdate(deltaRealtime);
                }
            }

            // Add new animation sound components.
            foreach (Pair<SoldierView, float> soldierSoundPair in soldiersToPlayAnimationSoundsOn)
            {
                // Skips the marked soldiers. Every other chosen soldier gets a new AnimationSound
                // on its own GameObject, set up with the shared clip tag cache and the ambient
                // ground type.
                if (soldierSoundPair.Second == -12345.6789f)
                {
                    continue; // already there, dont re-add
                }

                AnimationSound animationSound = soldierSoundPair.First.Transform.gameObject.AddComponent<AnimationSound>();
                animationSound.Initialise(soldierSoundPair.First, mAnimationData, mAmbientSoundSettings.groundType);

                mAnimationSoldiers.Add(new Pair<SoldierView, AnimationSound>(soldierSoundPair.First, animationSound));
            }

            // The vocal countdowns only run while at least one soldier carries an AnimationSound,
            // so they hold still when no soldier is in view. A fired timer is reset even when
            // TryTriggerSoldierSound finds no matching soldier, so the next attempt comes a full
            // interval later.
            if (mAnimationSoldiers.Count > 0)
            {
                mVocalIdleHumanTimer -= deltaRealtime;
                if (mVocalIdleHumanTimer <= 0.0f)
                {
                    TryTriggerSoldierSound("battle_vocalisation_human_idle",
                        (SoldierView s) => { return s.Model.Unit.CurrentState.State == UnitModel.StateType.Wait || s.Model.Unit.CurrentState.State == UnitModel.StateType.March; });
                    ResetVocalIdleHumanTimer();
                }

                mVocalIdleHorseTimer -= deltaRealtime;
                if (mVocalIdleHorseTimer <= 0.0f)
                {
                    // Uses the same states as the human idle line, limited to cavalry units. The
                    // human idle check has no cavalry filter, so riders can be picked for it as
                    // well.
                    TryTriggerSoldierSound("battle_vocalisation_horse_idle",
                        (SoldierView s) => { return (s.Model.Unit.CurrentState.State == UnitModel.StateType.Wait || s.Model.Unit.CurrentState.State == UnitModel.StateType.March) && s.Model.Unit.IsCavalry; });
                    ResetVocalIdleHorseTimer();
                }

                // Because this timer starts at 0, its first attempt comes on the first frame that
                // has any animation soldiers. Later attempts are spaced by
                // BattleVocalChargeHumanTime.
                mVocalChargeHumanTimer -= deltaRealtime;
                if (mVocalChargeHumanTimer <= 0.0f)
                {
                    TryTriggerSoldierSound("battle_vocalisation_human_charge",
                        (SoldierView s) => { return s.Model.Unit.CurrentState.State == UnitModel.StateType.Charge && s.Model.Unit.CurrentState.ChargePhase != KingdomsBattle.UnitModel.ChargePhase.Start; });
                    ResetVocalChargeHumanTimer();
                }

                mVOFightingTimer -= deltaRealtime;
                if (mVOFightingTimer <= 0.0f)
                {
                    // A soldier qualifies when its unit and that unit's enemy are both in
                    // MeleeFight and the enemy is alive. This is the same test the melee group
                    // loops use, without the row split.
                    TryTriggerSoldierSound("battle_vo_fighting",
                        (SoldierView s) => { return s.Model.Unit.CurrentState.State == UnitModel.StateType.MeleeFight && s.Model.Unit.CurrentState.Enemy != null && s.Model.Unit.CurrentState.Enemy.CurrentState.State == UnitModel.StateType.MeleeFight && s.Model.Unit.CurrentState.Enemy.IsAlive; });
                    ResetVOFightingTimer();
                }

                mVOTauntingTimer -= deltaRealtime;
                if (mVOTauntingTimer <= 0.0f)
                {
                    // Before BattleEnded this timer drives taunts. After it, the same timer plays
                    // win or loss lines chosen by mIsVictory, over the same Wait, MeleeWait and
                    // MeleeTaunt states.
                    if (!mHasEnded)
                    {
                        // Taunting
                        TryTriggerSoldierSound("battle_vo_taunting",
                            (SoldierView s) => { return s.Model.Unit.CurrentState.State == UnitModel.StateType.Wait || s.Model.Unit.CurrentState.State == UnitModel.StateType.MeleeWait || s.Model.Unit.CurrentState.State == UnitModel.StateType.MeleeTaunt; });
                    }
                    else
                    {
                        // Rejoice!
                        if (mIsVictory)
                        {
                            TryTriggerSoldierSound("battle_vo_won",
                                (SoldierView s) => { return s.Model.Unit.CurrentState.State == UnitModel.StateType.Wait || s.Model.Unit.CurrentState.State == UnitModel.StateType.MeleeWait || s.Model.Unit.CurrentState.State == UnitModel.StateType.MeleeTaunt; });
                        }
                        else
                        {
                            TryTriggerSoldierSound("battle_vo_lost",
                                (SoldierView s) => { return s.Model.Unit.CurrentState.State == UnitModel.StateType.Wait || s.Model.Unit.CurrentState.State == UnitModel.StateType.MeleeWait || s.Model.Unit.CurrentState.State == UnitModel.StateType.MeleeTaunt; });
                        }
                    }

                    ResetVOTauntingTimer();
                }
            }
        }

        /// <summary>
        /// A per-unit wrapper holding the unit's view and model. Group-sound conditions are
        /// evaluated against it, and its own Update fires the collision and volley-fire one-shots.
        /// </summary>
        private class SoundUnit
        {
            public SoundUnit(UnitView unit)
            {
                View = unit;
                Model = unit.Model;
            }

            public UnitModel Model { get; private set; }
            public UnitView View { get; private set; }

            /// <summary>
            /// A unit counts as alive while any soldier is alive. Every tracker tests this before
            /// its condition, so a destroyed unit drops out of every loop.
            /// </summary>
            public bool IsAlive
            {
                get
                {
                    return NumSoldiers != 0;
                }
            }

            public uint NumSoldiers
            {
                get
                {
                    return (uint)Model.AliveSoldiers.Count;
                }
            }

            /// <summary>
            /// Only the four small-arms projectile types get a group fire sound; any other
            /// RangeProjectileType returns before an object is created. The object is placed at the
            /// unit centre, given the alive soldier count as group size and handed to an
            /// AkOneShotSound. Nothing here keeps a reference to it or destroys it.
            /// </summary>
            private void TriggerVolleySound()
            {
                switch (Model.RangeProjectileType)
                {
                    case ProjectileType.Arrow:
                    case ProjectileType.FlamingArrow:
                    case ProjectileType.Javelin:
                    case ProjectileType.CrossbowBolt:
                        break;
                    default:
                        return;
                }

                GameObject go = new GameObject("Projectile Volley Fire Sound " + Model.RangeProjectileType.ToString());
                go.transform.parent = SoundEngine.SoundGroupNode;
                go.transform.position = View.CentrePosition;
                AkSoundEngine.SetRTPCValue("battle_group_size", NumSoldiers, go);

                switch (Model.RangeProjectileType)
                {
                    case ProjectileType.Arrow:
                        go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_arrow_fire");
                        break;
                    case ProjectileType.FlamingArrow:
                        go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_arrow_flaming_fire");
                        break;
                    case ProjectileType.CrossbowBolt:
                        go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_crossbow_fire");
                        break;
                    case ProjectileType.Javelin:
                        go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_javelin_fire");
                        break;
                }
            }

            /// <summary>
            /// The collision one-shot is sized by the unit's alive soldiers at the moment of impact
            /// and placed at the unit's centre.
            /// </summary>
            private void TriggerCollisionSound()
            {
                GameObject go = new GameObject("Unit Sound Collision");
                go.transform.parent = SoundEngine.SoundGroupNode;
                go.transform.position = View.CentrePosition;
                AkSoundEngine.SetRTPCValue("battle_group_size", NumSoldiers, go);
                go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_group_collision");
            }

            /// <summary>
            /// The collision sound plays once, on the call where the state changes straight from
            /// Charge to MeleeFight. A charge that passes through any other state first, as seen
            /// between two calls, does not trigger it.
            /// </summary>
            public void Update()
            {
                if (mPreviousState != Model.CurrentState.State)
                {
                    if (this.mPreviousState == UnitModel.StateType.Charge &&
                        Model.CurrentState.State == UnitModel.StateType.MeleeFight)
                    {
                        TriggerCollisionSound();
                    }

                    mPreviousState = Model.CurrentState.State;
                }

                if (Model.HasRangeAttack)
                {
                    // Play small volley sound if parts of current unit are bombing.
                    foreach (SoldierView soldier in View.Soldiers)
                    {
                        // mVolleyCount is the highest ProjectileCounter seen in this unit, so a
                        // fire sound plays each time some soldier's counter passes it. Example:
                        // counters 3 and 3 with mVolleyCount 2 give one sound and set mVolleyCount
                        // to 3; the second soldier's 3 is not greater.
                        if (soldier.ProjectileCounter > mVolleyCount)
                        {
                            TriggerVolleySound();
                            mVolleyCount = soldier.ProjectileCounter;
                        }
                    }
                }
            }

            /// <summary>
            /// Starts at 0, so the first projectile fired by any soldier with a counter above 0
            /// triggers a sound.
            /// </summary>
            private int mVolleyCount;
            private UnitModel.StateType mPreviousState;
        }

        private class SoundArmy
        {
            public SoundArmy(ArmyView army)
            {
                View = army;
                Model = army.Model;

                // Units is sized from army.Units and filled from View.Units, which is the same
                // object, so the array matches the army's units at construction and never changes
                // afterwards.
                Units = new SoundUnit[army.Units.Length];
                uint i = 0U;
                foreach (var unit in View.Units)
                {
                    Units[i++] = new SoundUnit(unit);
                }
            }

            public ArmyModel Model { get; private set; }
            public ArmyView View { get; private set; }

            public SoundUnit[] Units { get; private set; }

            public uint NumSoldiers
            {
                get;
                private set;
            }

            /// <summary>
            /// Updates every unit, then recounts alive soldiers from zero. Dead units would add 0
            /// anyway, so the IsAlive test only skips the addition.
            /// </summary>
            public void Update()
            {
                NumSoldiers = 0U;
                foreach (SoundUnit units in Units)
                {
                    units.Update();

                    if (units.IsAlive)
                    {
                        NumSoldiers += units.NumSoldiers;
                    }
                }
            }
        }

        /// <summary>
        /// Armies holds LeftArmy at index 0 and RightArmy at index 1, so every loop over Armies
        /// visits the left side first.
        /// </summary>
        private class SoundArmies
        {
            public SoundArmies(BattlefieldView battlefieldView)
            {
                LeftArmy = new SoundArmy(battlefieldView.LeftArmy);
                RightArmy = new SoundArmy(battlefieldView.RightArmy);

                Armies = new SoundArmy[2];
                Armies[0] = LeftArmy;
                Armies[1] = RightArmy;
            }

            public SoundArmy LeftArmy { get; private set; }

            public SoundArmy RightArmy { get; private set; }

            public SoundArmy[] Armies { get; private set; }

            public uint NumSoldiers { get; private set; }

            /// <summary>
            /// Both armies are updated before the total is summed, so NumSoldiers reflects this
            /// frame's counts.
            /// </summary>
            public void Update()
            {
                LeftArmy.Update();
                RightArmy.Update();

                NumSoldiers = 0U;
                foreach (SoundArmy army in Armies)
                {
                    NumSoldiers += army.NumSoldiers;
                }
            }
        }

        /// <summary>
        /// A common per-frame hook that lets FramestepUpdate drive unit, army and both-army
        /// trackers through one list.
        /// </summary>
        interface GroupSoundInterface
        {
            void Update();
        }

        /// <summary>
        /// A condition deciding whether a unit currently contributes to a loop. Trackers call it
        /// every frame for each alive unit they cover.
        /// </summary>
        private delegate bool IsValidUnit(SoundUnit unit);

        /// <summary>
        /// A loop bound to one unit. mSize is both the last soldier count sent and the playing
        /// flag: 0 means no object exists, and any other value means the start event was posted on
        /// mGameObject.
        /// </summary>
        private class UnitGroupSound : GroupSoundInterface
        {
            public UnitGroupSound(string name, SoundUnit unit, string startEvent, string stopEvent, IsValidUnit validCheck)
            {
                mName = name;
                mUnit = unit;
                mValidCheck = validCheck;

                mStartEventID = AkSoundEngine.GetIDFromString(startEvent);

                // An empty stop event is stored as ID 0, and Update then skips posting a stop and
                // only destroys the object.
                if (stopEvent.Length == 0)
                {
                    mStopEventID = 0;
                }
                else
                {
                    mStopEventID = AkSoundEngine.GetIDFromString(stopEvent);
                }
                mSize = 0U;
            }

            public void Update()
            {
                // To start, a new object is created under SoundGroupNode at the unit's centre, its
                // AkGameObj component's Update is run once by hand, the group size parameter is
                // set and the start event is posted, in that order. Setting mSize to the soldier
                // count marks the loop as playing.
                if (mUnit.IsAlive && mValidCheck(mUnit))
                {
                    if (mSize == 0U)
                    {
                        mGameObject = new GameObject("Unit Sound " + mName);
                        mGameObject.transform.parent = SoundEngine.SoundGroupNode;
                        mGameObject.transform.position = mUnit.View.CentrePosition;

                        AkGameObj gameObj = mGameObject.AddComponent<AkGameObj>();
                        gameObj.Update();

                        AkSoundEngine.SetRTPCValue("battle_group_size", mUnit.NumSoldiers, mGameObject);

                        mSize = mUnit.NumSoldiers;

                        AkSoundEngine.PostEvent(mStartEventID, mGameObject);
                    }
                    else
                    {
                        // While the loop plays, the size parameter is re-sent only when the
                        // soldier count changes, and the object follows the unit's centre every
                        // frame.
                        if (mSize != mUnit.NumSoldiers)
                        {
                            AkSoundEngine.SetRTPCValue("group_sound_size", mUnit.NumSoldiers, mGameObject, 1000);
                            mSize = mUnit.NumSoldiers;
                        }

                        mGameObject.transform.position = mUnit.View.CentrePosition;
                    }
                }
                else
                {
                    // When the condition fails or the unit dies, a playing loop gets its stop
                    // event, if it has one, and its object is destroyed. Resetting mSize to 0 lets
                    // the next true frame start on a fresh object.
                    if (mSize != 0U)
                    {
                        if (mStopEventID != 0)
                        {
                            AkSoundEngine.PostEvent(mStopEventID, mGameObject);
                        }
                        GameObject.Destroy(mGameObject);
                        mSize = 0U;
                    }
                }
            }

            private string mName;
            private SoundUnit mUnit;
            private IsValidUnit mValidCheck;

            private uint mStartEventID;
            private uint mStopEventID;

            private uint mSize;

            private GameObject mGameObject;
        }

        /// <summary>
        /// A loop shared by all matching units of one army. It sits at the plain average of their
        /// centres, and its size is their total alive soldiers; start, resize and stop work as in
        /// UnitGroupSound.
        /// </summary>
        private class ArmyGroupSound : GroupSoundInterface
        {
            public ArmyGroupSound(string name, SoundArmy army, string startEvent, string stopEvent, IsValidUnit validUnitCheck)
            {
                mName = name;
                mArmy = army;
                mValidUnitCheck = validUnitCheck;

                mStartEventID = AkSoundEngine.GetIDFromString(startEvent);
                mStopEventID = AkSoundEngine.GetIDFromString(stopEvent);
                mSize = 0U;
            }

            public void Update()
            {
                uint count = 0U, sizeCount = 0U;
                Vector3 average = new Vector3();
                foreach (SoundUnit unit in mArmy.Units)
                {
                    // count is the number of matching units and sizeCount their alive soldiers.
                    // IsAlive means at least one soldier, so sizeCount is above 0 exactly when
                    // count is, and the division below never divides by zero.
                    if (unit.IsAlive && mValidUnitCheck(unit))
                    {
                        count++;
                        sizeCount += unit.NumSoldiers;
                        average += unit.View.CentrePosition;
                    }
                }

                if (sizeCount > 0U)
                {
                    // An unweighted mean of unit centres. Example: a unit at x = 0 with 40
                    // soldiers and one at x = 10 with 10 soldiers put the sound at x = 5.
                    average /= count;

                    if (mSize == 0U)
                    {
                        mGameObject = new GameObject("Army Sound " + mName);
                        mGameObject.transform.parent = SoundEngine.SoundGroupNode;
                        mGameObject.transform.position = average;

                        AkGameObj gameObj = mGameObject.AddComponent<AkGameObj>();
                        gameObj.Update();

                        AkSoundEngine.SetRTPCValue("battle_group_size", sizeCount, mGameObject);

                        mSize = sizeCount;

                        AkSoundEngine.PostEvent(mStartEventID, mGameObject);
                    }
                    else
                    {
                        if (mSize != sizeCount)
                        {
                            AkSoundEngine.SetRTPCValue("group_sound_size", sizeCount, mGameObject, 1000);
                            mSize = sizeCount;
                        }

                        mGameObject.transform.position = average;
                    }
                }
                else
                {
                    // The stop is posted without an ID check. Every ArmyGroupSound built in the
                    // constructor passes a non-empty stop event.
                    if (mSize > 0U)
                    {
                        AkSoundEngine.PostEvent(mStopEventID, mGameObject);
                        GameObject.Destroy(mGameObject);
                        mSize = 0U;
                    }
                }
            }

            private string mName;
            private SoundArmy mArmy;
            private IsValidUnit mValidUnitCheck;

            private uint mStartEventID;
            private uint mStopEventID;

            private uint mSize;

            private GameObject mGameObject;
        }

        /// <summary>
        /// Works like ArmyGroupSound but gathers matching units from both armies, so each melee and
        /// taunt loop plays once for the whole battlefield per row, at the mean centre of all
        /// contributing units.
        /// </summary>
        private class ArmiesGroupSound : GroupSoundInterface
        {
            public ArmiesGroupSound(string name, SoundArmies armies, string startEvent, string stopEvent, IsValidUnit validUnitCheck)
            {
                mName = name;
                mArmies = armies;
                mValidUnitCheck = validUnitCheck;

                mStartEventID = AkSoundEngine.GetIDFromString(startEvent);
                mStopEventID = AkSoundEngine.GetIDFromString(stopEvent);
                mSize = 0U;
            }

            public void Update()
            {
                uint count = 0U, sizeCount = 0U;
                Vector3 average = new Vector3();
                foreach (SoundArmy arm in mArmies.Armies)
                {
                    foreach (SoundUnit unit in arm.Units)
                    {
                        if (unit.IsAlive && mValidUnitCheck(unit))
                        {
                            count++;
                            sizeCount += unit.NumSoldiers;
                            average += unit.View.CentrePosition;
                        }
                    }
                }

                if (sizeCount > 0U)
                {
                    average /= count;

                    if (mSize == 0U)
                    {
                        mGameObject = new GameObject("Group Sound " + mName);
                        mGameObject.transform.parent = SoundEngine.SoundGroupNode;
                        mGameObject.transform.position = average;

                        AkGameObj gameObj = mGameObject.AddComponent<AkGameObj>();
                        gameObj.Update();

                        AkSoundEngine.SetRTPCValue("battle_group_size", sizeCount, mGameObject);

                        mSize = sizeCount;

                        AkSoundEngine.PostEvent(mStartEventID, mGameObject);
                    }
                    else
                    {
                        if (mSize != sizeCount)
                        {
                            AkSoundEngine.SetRTPCValue("group_sound_size", sizeCount, mGameObject, 1000);
                            mSize = sizeCount;
                        }

                        mGameObject.transform.position = average;
                    }
                }
                else
                {
                    if (mSize > 0U)
                    {
                        AkSoundEngine.PostEvent(mStopEventID, mGameObject);
                        GameObject.Destroy(mGameObject);
                        mSize = 0U;
                    }
                }
            }

            private string mName;
            private SoundArmies mArmies;
            private IsValidUnit mValidUnitCheck;

            private uint mStartEventID;
            private uint mStopEventID;

            private uint mSize;

            private GameObject mGameObject;
        }

        /// <summary>
        /// Tracks one in-flight volley from BattlefieldView.Volleys. It keeps an in-flight loop on
        /// an object that follows the volley, and plays one impact, either on the first drop in
        /// projectile count or when the volley disappears. Trebuchet and mangonel volleys also get
        /// one incoming cue near arrival, and artillery gets a fire one-shot at launch.
        /// </summary>
        private class VolleySound
        {
            public VolleySound(int ID, BattlefieldView.Volley volley, BattlefieldView battlefieldView)
            {
                mType = volley.ProjectileType;

                mGameObject = new GameObject((ProjectileTypeInfo.IsArtilleryProjectile(mType) ? "Projectile" : "Projectile Volley") + " Inflight Sound " + mType.ToString());
                mGameObject.transform.parent = SoundEngine.SoundGroupNode;
                mGameObject.transform.position = volley.Position;

                AkGameObj gameObj = mGameObject.AddComponent<AkGameObj>();
                gameObj.Update();

                // Update runs before mPlayIncomingSound is set. This first call sets IsActive, the
                // position, the armour type and mSize, which goes up from 0 and so plays no
                // impact, but it never reaches the incoming cue.
                Update(volley);

                // Projectile types not listed here get no in-flight loop, and the matching switch
                // in Stop posts no stop for them.
                switch (mType)
                {
                    case ProjectileType.Arrow:
                        AkSoundEngine.PostEvent("battle_projectile_group_arrow_inflight_play", mGameObject);
                        break;
                    case ProjectileType.FlamingArrow:
                        AkSoundEngine.PostEvent("battle_projectile_group_arrow_flaming_inflight_play", mGameObject);
                        break;
                    case ProjectileType.Javelin:
                        AkSoundEngine.PostEvent("battle_projectile_group_javelin_inflight_play", mGameObject);
                        break;
                    case ProjectileType.CrossbowBolt:
                        AkSoundEngine.PostEvent("battle_projectile_group_crossbow_inflight_play", mGameObject);
                        break;
                    case ProjectileType.BallistaBolt:
                        AkSoundEngine.PostEvent("battle_projectile_ballista_bolt_inflight_play", mGameObject);
                        break;
                    case ProjectileType.TrebuchetRock:
                    {
                        mPlayIncomingSound = true;
                        AkSoundEngine.PostEvent("battle_projectile_trebuchet_rock_inflight_play", mGameObject);
                        break;
                    }
                    case ProjectileType.MangonelJar:
                    {
                        mPlayIncomingSound = true;
                        AkSoundEngine.PostEvent("battle_projectile_mangonel_jar_inflight_play", mGameObject);
                        break;
                    }
                }

                if (mPlayIncomingSound)
                {
                    // secondsToTarget is the flight time left after the start delay. Example:
                    // StartTimestep 0, EndTimestep 100, 20 timesteps per second and a 0.5 s delay
                    // give 10 delay timesteps and (100 - 10) / 20 = 4.5 s, so mIncomingSoundTime
                    // becomes 3.5 / 4.5, about 0.78.
                    float startDelayTimesteps = ClientBattle.BattleSettings.GetProjectileStartDelay(volley.FirstProjectileModel.CurrentState.Type) * battlefieldView.Model.Simulation.GlobalSettings.TimestepsPerSecond;
                    float secondsToTarget = ((float)volley.FirstProjectileModel.CurrentState.EndTimestep - ((float)volley.FirstProjectileModel.CurrentState.StartTimestep + startDelayTimesteps)) / (float)battlefieldView.Model.Simulation.GlobalSettings.TimestepsPerSecond;
                    // Flights of 2 s or less get no incoming cue. Longer ones set the cue at the
                    // progress fraction that falls one second before arrival, if progress advances
                    // evenly over the flight.
                    if (secondsToTarget <= 2.0f)
                    {
                        mPlayIncomingSound = false;
                    }
                    else
                    {
                        mIncomingSoundTime = (secondsToTarget - 1.0f) / secondsToTarget;
                    }
                }

                // Artillery also gets a one-shot fire sound, placed where the volley object
                // starts, with the event chosen by projectile type.
                if (ProjectileTypeInfo.IsArtilleryProjectile(mType))
                {
                    GameObject go = new GameObject("Artillery Fire Sound " + mType.ToString());
                    go.transform.parent = SoundEngine.SoundGroupNode;
                    go.transform.position = mGameObject.transform.position;

                    switch (mType)
                    {
                        case ProjectileType.BallistaBolt:
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_animation_fire_ballista");
                            break;
                        case ProjectileType.TrebuchetRock:
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_animation_fire_trebuchet");
                            break;
                        case ProjectileType.MangonelJar:
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_animation_fire_mangonel");
                            break;
                    }
                }
            }

            public bool IsActive
            {
                get;
                set;
            }

            /// <summary>
            /// Called on every frame that the volley is still listed. Setting IsActive keeps
            /// UpdateVolleys from stopping this tracker.
            /// </summary>
            public void Update(BattlefieldView.Volley volley)
            {
                IsActive = true;
                mGameObject.transform.position = volley.Position;
                mArmourType = volley.TargetArmourType;

                if (mSize != volley.ProjectileCount)
                {
                    // A drop in projectile count means some projectiles have landed. The impact
                    // plays once, on the first drop, and is sized by the count before the drop,
                    // because mSize is updated afterwards. Example: 20 then 15 gives an impact at
                    // size 20, and a later drop to 5 plays nothing. Increases only re-send the
                    // size.
                    if (mTriggeredImpact == false && mSize > volley.ProjectileCount)
                    {
                        TriggerImpactSound();
                    }

                    AkSoundEngine.SetRTPCValue("battle_group_size", volley.ProjectileCount, mGameObject);
                    mSize = volley.ProjectileCount;
                }

                if (mPlayIncomingSound)
                {
                    // Progress is given the start delay and compared with mIncomingSoundTime. Once
                    // the threshold is reached the cue posts once and the flag is cleared, so
                    // later calls skip this block.
                    float fractionToTarget = (float)volley.FirstProjectileModel.Progress((Fixed32)ClientBattle.BattleSettings.GetProjectileStartDelay(volley.FirstProjectileModel.CurrentState.Type));
                    if (fractionToTarget >= mIncomingSoundTime)
                    {
                        mPlayIncomingSound = false;
                        switch (mType)
                        {
                            case ProjectileType.TrebuchetRock:
                                AkSoundEngine.PostEvent("battle_projectile_trebuchet_rock_incoming", mGameObject);
                                break;
                            case ProjectileType.MangonelJar:
                                AkSoundEngine.PostEvent("battle_projectile_mangonel_jar_incoming", mGameObject);
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// UpdateVolleys calls this once the volley is no longer listed. A volley whose count
            /// never dropped plays its impact now, at its last position and size.
            /// </summary>
            public void Stop()
            {
                if (mTriggeredImpact == false)
                {
                    TriggerImpactSound();
                }

                switch (mType)
                {
                    case ProjectileType.Arrow:
                        AkSoundEngine.PostEvent("battle_projectile_group_arrow_inflight_stop", mGameObject);
                        break;
                    case ProjectileType.FlamingArrow:
                        AkSoundEngine.PostEvent("battle_projectile_group_arrow_flaming_inflight_stop", mGameObject);
                        break;
                    case ProjectileType.Javelin:
                        AkSoundEngine.PostEvent("battle_projectile_group_javelin_inflight_stop", mGameObject);
                        break;
                    case ProjectileType.CrossbowBolt:
                        AkSoundEngine.PostEvent("battle_projectile_group_crossbow_inflight_stop", mGameObject);
                        break;
                    case ProjectileType.BallistaBolt:
                        AkSoundEngine.PostEvent("battle_projectile_ballista_bolt_inflight_stop", mGameObject);
                        break;
                    case ProjectileType.TrebuchetRock:
                        AkSoundEngine.PostEvent("battle_projectile_trebuchet_rock_inflight_stop", mGameObject);
                        break;
                    case ProjectileType.MangonelJar:
                        AkSoundEngine.PostEvent("battle_projectile_mangonel_jar_inflight_stop", mGameObject);
                        break;
                }

                GameObject.Destroy(mGameObject);
            }

            /// <summary>
            /// mTriggeredImpact is set first, so Update and Stop together play at most one impact
            /// per volley. Artillery impacts skip the group size parameter. Small-arms impacts
            /// choose a metal or flesh event from the target armour type last seen in Update.
            /// </summary>
            private void TriggerImpactSound()
            {
                mTriggeredImpact = true;

                GameObject go = new GameObject((ProjectileTypeInfo.IsArtilleryProjectile(mType) ? "Projectile" : "Projectile Volley") + " Impact Sound " + mType.ToString());
                go.transform.parent = SoundEngine.SoundGroupNode;
                go.transform.position = mGameObject.transform.position;

                if (!ProjectileTypeInfo.IsArtilleryProjectile(mType))
                {
                    AkSoundEngine.SetRTPCValue("battle_group_size", mSize, go);
                }

                switch (mType)
                {
                    case ProjectileType.Arrow:
                        if (ArmourTypeInfo.IsMetalArmour(mArmourType))
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_arrow_impact_metal");
                        }
                        else
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_arrow_impact_flesh");
                        }
                        break;
                    case ProjectileType.FlamingArrow:
                        if (ArmourTypeInfo.IsMetalArmour(mArmourType))
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_arrow_flaming_impact_metal");
                        }
                        else
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_arrow_flaming_impact_flesh");
                        }
                        break;
                    case ProjectileType.Javelin:
                        if (ArmourTypeInfo.IsMetalArmour(mArmourType))
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_javelin_impact_metal");
                        }
                        else
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_javelin_impact_flesh");
                        }
                        break;
                    case ProjectileType.CrossbowBolt:
                        if (ArmourTypeInfo.IsMetalArmour(mArmourType))
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_crossbow_impact_metal");
                        }
                        else
                        {
                            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_group_crossbow_impact_flesh");
                        }
                        break;
                    case ProjectileType.BallistaBolt:
                        go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_ballista_bolt_impact");
                        break;
                    case ProjectileType.TrebuchetRock:
                        go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_trebuchet_rock_impact");
                        break;
                    case ProjectileType.MangonelJar:
                        go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_projectile_mangonel_jar_impact");
                        break;
                }
            }

            private ProjectileType mType;
            private int mSize;

            private GameObject mGameObject;

            private bool mTriggeredImpact;
            private ArmourType mArmourType;

            private bool mPlayIncomingSound;
            private float mIncomingSoundTime;
        }

        /// <summary>
        /// Builds and caches the animation sound tags for each clip name in the static
        /// mAnimationData, which every BattleSound instance shares. The text resource at
        /// Battle/AnimationSounds/ plus the clip name is read line by line. A line with exactly two
        /// comma-separated fields gives a tag time, parsed as an invariant-culture float such as
        /// 0.25, and a TagType parsed ignoring case. A malformed number or an unknown type name
        /// throws before the clip is added, so that clip stays uncached.
        /// </summary>
        private static void OnSoldierAnimationLoaded(AnimationClip clip)
        {
            // A clip that is already cached is not reloaded. A clip with no resource is never
            // cached, so its resource lookup repeats on every load event for it.
            if (!mAnimationData.ContainsKey(clip.name))
            {
                TextAsset data = (TextAsset)Resources.Load("Battle/AnimationSounds/" + clip.name, typeof(TextAsset));

                if (data != null)
                {
                    List<AnimationSound.Data.Tag> tags = new List<AnimationSound.Data.Tag>();

                    StringReader reader = new StringReader(data.text);

                    while (true)
                    {
                        string line = reader.ReadLine();
                        if (line == null)
                        {
                            break;
                        }

                        string[] split = line.Split(',');
                        // Lines with any other number of fields, blank lines included, are skipped
                        // without error.
                        if (split.Length == 2)
                        {
                            AnimationSound.Data.Tag tag = new AnimationSound.Data.Tag();
                            tag.time = float.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture);
                            tag.type = (AnimationSound.TagType)Enum.Parse(typeof(AnimationSound.TagType), split[1], true);
                            tags.Add(tag);
                        }
                    }

                    // The loop flag comes from the clip's WrapMode and the length from the clip
                    // itself, stored with the tags in file order.
                    mAnimationData.Add(clip.name, new AnimationSound.Data(clip.wrapMode == WrapMode.Loop, clip.length, tags.ToArray()));
                }
            }
        }

        private AkAmbientSoundSettings mAmbientSoundSettings;
        private GameObject mCamera;
        private GameObject mAmbientPrefab;
        private BattlefieldView mBattlefieldView;
        /// <summary>
        /// The last pause state that was sent. SetPauseState posts only when this value changes.
        /// </summary>
        private bool mIsPaused;
        /// <summary>
        /// Set once by BattleEnded. It switches the taunt countdown to win or loss lines.
        /// </summary>
        private bool mHasEnded;
        private bool mIsVictory;

        private SoundArmies mArmies;

        private SoundBankLoader mSoundBankLoader = new SoundBankLoader();
        private List<GroupSoundInterface> mGroupSounds = new List<GroupSoundInterface>();
        /// <summary>
        /// Soldiers that currently carry an AnimationSound, rebuilt each frame from the distance
        /// and view budget.
        /// </summary>
        private List<Pair<SoldierView, AnimationSound>> mAnimationSoldiers = new List<Pair<SoldierView, AnimationSound>>();
        /// <summary>
        /// A static tag cache keyed by clip name. The clip-loaded handler fills it, and nothing in
        /// this class clears it.
        /// </summary>
        private static Dictionary<string, AnimationSound.Data> mAnimationData = new Dictionary<string, AnimationSound.Data>();
        /// <summary>
        /// Active volley trackers, keyed by the same integer key used in BattlefieldView.Volleys.
        /// </summary>
        private Dictionary<int, VolleySound> m_volleys = new Dictionary<int, VolleySound>();

        // Idle Timer
        private float mVocalIdleHumanTimer;
        /// <summary>
        /// Seconds left before the next attempt of each random vocal. FramestepUpdate counts them
        /// down only while some soldier carries an AnimationSound.
        /// </summary>
        private float mVocalIdleHorseTimer;
        private float mVocalChargeHumanTimer;
        private float mVOFightingTimer;
        private float mVOTauntingTimer;


        public void OnSelectPower()
        {
            AkSoundEngine.PostEvent("battle_ui_select_power", mCamera);
        }

        public void OnApplyPower(PowerType powerType)
        {
            // The event name is built from the lowercased enum name, so renaming a PowerType value
            // changes which event is posted.
            AkSoundEngine.PostEvent("battle_ui_power_" + powerType.ToString().ToLower(), mCamera);
        }

        public void OnSelectArtillery(UnitType unitType)
        {
            // The event name is built from the lowercased UnitType name in the same way as the
            // power and fire events.
            AkSoundEngine.PostEvent("battle_ui_select_artillery_" + unitType.ToString().ToLower(), mCamera);
        }

        public void OnApplyFireArtillery(UnitType unitType)
        {
            AkSoundEngine.PostEvent("battle_ui_fire_artillery_" + unitType.ToString().ToLower(), mCamera);
        }

        /// <summary>
        /// Plays the UI confirmation on the camera and a musician one-shot at the unit's centre,
        /// horse or human by IsCavalry. The object's AkGameObj is updated by hand before the
        /// one-shot component is added.
        /// </summary>
        public void OnApplyCharge(UnitView unit)
        {
            AkSoundEngine.PostEvent("battle_ui_charge", mCamera);

            GameObject chargeMusician = new GameObject("Musician Charge");
            chargeMusician.transform.parent = SoundEngine.SoundGroupNode;
            chargeMusician.transform.position = unit.CentrePosition;
            AkGameObj chargeGameObject = chargeMusician.AddComponent<AkGameObj>();
            chargeGameObject.Update();

            if (unit.Model.IsCavalry)
            {
                chargeMusician.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_musician_horse_charge");
            }
            else
            {
                chargeMusician.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_musician_human_charge");
            }
        }

        /// <summary>
        /// Plays the UI confirmation on the camera and a single human musician fire one-shot at the
        /// unit's centre, with no cavalry variant.
        /// </summary>
        public void OnApplyRangedAttackOrder(UnitView unit)
        {
            AkSoundEngine.PostEvent("battle_ui_attack", mCamera);

            GameObject fireMusician = new GameObject("Musician Fire");
            fireMusician.transform.parent = SoundEngine.SoundGroupNode;
            fireMusician.transform.position = unit.CentrePosition;
            AkGameObj gameObj = fireMusician.AddComponent<AkGameObj>();
            gameObj.Update();

            fireMusician.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_musician_human_fire");
        }

        public void OnApplyTauntOrder(UnitView unit)
        {
            AkSoundEngine.PostEvent("battle_ui_taunt", mCamera);

            GameObject go = new GameObject("Group Taunt");
            go.transform.parent = SoundEngine.SoundGroupNode;
            go.transform.position = unit.CentrePosition;
            // The taunt one-shot is sized by the unit's alive soldiers at the moment of the order,
            // with Vikings units using the _barb event.
            AkSoundEngine.SetRTPCValue("battle_group_size", unit.Model.AliveSoldiers.Count, go);

            go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString(UnitTypeInfo.IsVikings(unit.Type) ? "battle_group_vocal_taunt_barb" : "battle_group_vocal_taunt");
        }

        /// <summary>
        /// Works like OnApplyCharge, with move events in place of charge events.
        /// </summary>
        public void OnApplySlotChange(UnitView unit)
        {
            AkSoundEngine.PostEvent("battle_ui_move", mCamera);
            
            GameObject chargeMusician = new GameObject("Musician Move");
            chargeMusician.transform.parent = SoundEngine.SoundGroupNode;
            chargeMusician.transform.position = unit.CentrePosition;
            AkGameObj chargeGameObject = chargeMusician.AddComponent<AkGameObj>();
            chargeGameObject.Update();

            if (unit.Model.IsCavalry)
            {
                chargeMusician.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_musician_horse_move");
            }
            else
            {
                chargeMusician.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_musician_human_move");
            }
        }

        /// <summary>
        /// The select or deselect click always plays. The group response and the selection VO
        /// follow only for a non-null troop that belongs to ClientBattle.Instance.ClientArmyView
        /// and is a UnitView.
        /// </summary>
        public void OnSelectUnit(TroopView troop)
        {
            AkSoundEngine.PostEvent(troop == null ? "battle_ui_deselect" : "battle_ui_select", mCamera);

            if (troop == null || troop.Army != ClientBattle.Instance.ClientArmyView)
            {
                return;
            }

            UnitView unit = troop as UnitView;
            if (unit != null)
            {
                GameObject go = new GameObject("Group Response");
                go.transform.parent = SoundEngine.SoundGroupNode;
                go.transform.position = unit.CentrePosition;
                AkSoundEngine.SetRTPCValue("battle_group_size", unit.Model.AliveSoldiers.Count, go);

                go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString(UnitTypeInfo.IsVikings(unit.Type) ? "battle_group_vocal_response_barb" : "battle_group_vocal_response");
            }

            if (unit != null)
            {
                GameObject go = new GameObject("Selection VO");
                go.transform.parent = SoundEngine.SoundGroupNode;
                go.transform.position = unit.CentrePosition;

                // The voice actor switch comes from the unit ID modulo 5. Example: ID 12 selects
                // Battle_Actor_2, so a unit keeps the same voice every time it is selected.
                AkSoundEngine.SetSwitch("Battle_Actor", "Battle_Actor_" + unit.ID % 5, go);

                // This VO event uses the UnitType name as written, not lowercased as in the UI
                // events.
                go.AddComponent<AkOneShotSound>().soundEvent = AkSoundEngine.GetIDFromString("battle_vo_selection_" + unit.Type.ToString());
            }
        }

        /// <summary>
        /// The engine state is posted only when the value changes, so repeated calls with the same
        /// flag send nothing.
        /// </summary>
        public void SetPauseState(bool paused)
        {
            if (mIsPaused != paused)
            {
                AkSoundEngine.SetState("paused", paused ? "true" : "false");
            }

            mIsPaused = paused;
        }

        /// <summary>
        /// Only the first call has an effect. It posts the music transition and records the
        /// outcome, and later calls with either value are ignored.
        /// </summary>
        public void BattleEnded(bool victory)
        {
            if (!mHasEnded)
            {
                AkSoundEngine.PostEvent(victory ? "battle_music_transition_win" : "battle_music_transition_lose", mCamera);
                mHasEnded = true;
                mIsVictory = victory;
            }
        }
    }
}
