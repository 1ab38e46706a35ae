/*
 * Drives the field screen's play loop. It builds the random-event dice table and target gauge,
 * animates and resolves the event dice, computes walking distances and every movement path from
 * the active unit, applies skills and their enchants to targets, sweeps the radar for flagged
 * chips, and routes touches to the command box or the camera. InitEventDice must fill
 * eventDiceTable_ before InitEventTarget reads the row at diceNumber_, which UpdateDice settles.
 * MoveSelectMode sets moveDist_ and moveBeginPosition_ and then MakeRoute fills routeMap_.
 * UpdateRader reads distMap_, which UpdateDistMap fills for its last start chip.
 */
namespace form {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using kairo.surface;
    using kairo.unity;
    using kairo.unity.form;
    using kairo.unity.m3d4.util3d;
    using kairo.unity.math;
    using kairo.unity.surface;
    using kairo.unity.ui;
    using UnityEngine;
    using java.lang;
    using java.util;
    using data;
    using main;
    using game;
    using game.field;

    public partial class FieldForm : MyFormBase {

        /// <summary>
        /// Fills eventTargetGauge_, a 40-slot strip of target counts, for the event at diceNumber_.
        /// Each unit present in front adds a rising entry (1, 2, 3...) with a falling weight.
        /// Entries for 3, 2 and 1 with weights 1, 1 and 4 then follow as far as the unit count
        /// reaches, so the strip ramps up and back down. The filled block ends five slots before
        /// the end, and every other slot keeps the default 0. Example with three units: weights sum
        /// to 15, so slots 20 to 34 read 1,1,1,1,2,2,2,3,3,3,2,1,1,1,1.
        /// </summary>
        void InitEventTarget() {
            // The event is the first column of the dice table row that the dice landed on.
            RandomEventData randomEvent = apdat_.randomEventData_[eventDiceTable_[diceNumber_][0]];
            //ターゲットの数
            int unitNum = 0;
            // Only units present in front are counted; null slots in the list are skipped.
            for (int i = 0; i < myGroup_.unitList_.Size(); i++) {
                FieldUnit unit = (FieldUnit)myGroup_.unitList_.ElementAt(i);
                if (unit != null && unit.IsExistFront()) {
                    unitNum++;
                }
            }
            // Index i gives the weight for a count of i targets; index 0 is never read because the
            // loop starts at 1.
            int[] targetWeights = new int[] { 0, 4, 3, 2, 1 };
            int gaugeMax = 40;
            //ターゲット配分
            Vector table = new Vector();
            for (int i = 1; i <= unitNum; i++) {
                table.AddElement(new int[] { i, targetWeights[i] });
            }
            if (unitNum >= 3) {
                table.AddElement(new int[] { 3, 1 });
            }
            if (unitNum >= 2) {
                table.AddElement(new int[] { 2, 1 });
            }
            if (unitNum >= 1) {
                table.AddElement(new int[] { 1, 4 });
            }
            int sumPer = 0;
            for (int i = 0; i < table.Size(); i++) {
                int[] entry = (int[])table.ElementAt(i);
                sumPer += entry[1];
            }
            // Start slot chosen so the run of sumPer filled slots stops five short of gaugeMax;
            // with no units sumPer is 0 and nothing is written.
            int tablei = gaugeMax - sumPer - 5;
            //テーブル化
            eventTargetGauge_ = new int[gaugeMax];
            for (int i = 0; i < table.Size(); i++) {
                int[] entry = (int[])table.ElementAt(i);
                for (int j = 0; j < entry[1]; j++) {
                    eventTargetGauge_[tablei] = entry[0];
                    tablei++;
                }
            }
            //反転
            if (randomEvent.Check(RandomEventData.FLAG_BAD)) {
                // A bad event turns each slot into unitNum minus its value, so empty slots become
                // the full unit count and peaks become low; with three units 0 becomes 3 and 3
                // becomes 0.
                for (int i = 0; i < eventTargetGauge_.Length; i++) {
                    eventTargetGauge_[i] = unitNum - eventTargetGauge_[i];
                }
            }
        }

        /// <summary>
        /// Resets the dice for a new throw. diceObject_ holds three positions at [0] to [2] and
        /// their per-frame velocities at [3] to [5], since UpdateDice adds each velocity to its
        /// position. [2] is the height, starting at 20, which the bounce check tests against 0.
        /// diceNumber_ starts at a random face index, and every state counter returns to 0, which
        /// puts UpdateDice in its waiting state.
        /// </summary>
        void InitDice() {
            diceObject_ = new float[6];
            diceObject_[2] = 20;
            diceNumber_ = Util.Random(6);
            diceBound_ = 0;
            diceFrame_ = 0;
            diceState_ = 0;
            diceRolling_ = 0;
            diceRevise_ = 0;
        }

        /// <summary>
        /// Builds eventDiceTable_, six rows of {event id, value} indexed by dice face. Event chips
        /// with ids 6, 5 and 4 each take their own list from the field data. When that list is
        /// empty, a built-in table for the chip is used. Otherwise the listed events overwrite
        /// default ID_NONE rows from the last face downward.
        /// </summary>
        void InitEventDice() {
            int[][] listedEvents = null;
            if (eventChip_.GetEventId() == 6) {
                listedEvents = field_.data_.randomEvents_[0];
            }
            if (eventChip_.GetEventId() == 5) {
                listedEvents = field_.data_.randomEvents_[1];
            }
            if (eventChip_.GetEventId() == 4) {
                listedEvents = field_.data_.randomEvents_[2];
            }

            //デフォルトテーブル
            eventDiceTable_ = JTool.MakeArray<int[][]>(new int[] { 6, 2 });
            // Column 0 of each row is the event id and column 1 its value; every id starts as
            // ID_NONE.
            for (int i = 0; i < eventDiceTable_.Length; i++) {
                eventDiceTable_[i][0] = RandomEventData.ID_NONE;
            }
            if (listedEvents.Length == 0) {
                if (eventChip_.GetEventId() == 6) {
                    // Fuel events; the value rises with the face, up to 80 on the last face.
                    eventDiceTable_ = new int[][] {
                        new int[] { RandomEventData.ID_FUEL, 10 },
                        new int[] { RandomEventData.ID_FUEL, 20 },
                        new int[] { RandomEventData.ID_FUEL, 30 },
                        new int[] { RandomEventData.ID_FUEL, 40 },
                        new int[] { RandomEventData.ID_FUEL, 50 },
                        new int[] { RandomEventData.ID_FUEL, 80 },
                    };
                } else if (eventChip_.GetEventId() == 5) {
                    eventDiceTable_ = new int[][] {
                        new int[] { RandomEventData.ID_ENG_TROUBLE, 0 },
                        new int[] { RandomEventData.ID_FUEL_LEAK, 0 },
                        new int[] { RandomEventData.ID_SPEED_UP, 0 },
                        new int[] { RandomEventData.ID_EVADE_UP, 0 },
                        new int[] { RandomEventData.ID_HIT_UP, 0 },
                        new int[] { RandomEventData.ID_OFFENSE_UP, 0 },
                    };

                    // The stage attribute may replace only face 0: burn for 1, blind for 3 and 4,
                    // short for 2. tblplus stays -1 for any other attribute, leaving engine
                    // trouble there.
                    int tblplus = -1;
                    int attribute = field_.stage_.GetAttribute();
                    if (attribute == 1) {
                        tblplus = RandomEventData.ID_BURN;
                    }
                    if (attribute == 4) {
                        tblplus = RandomEventData.ID_BLIND;
                    }
                    if (attribute == 3) {
                        tblplus = RandomEventData.ID_BLIND;
                    }
                    if (attribute == 2) {
                        tblplus = RandomEventData.ID_SHORT;
                    }
                    if (tblplus != -1) {
                        eventDiceTable_[0][0] = tblplus;
                    }
                } else if (eventChip_.GetEventId() == 4) {
                    eventDiceTable_ = new int[][] {
                        new int[] { RandomEventData.ID_BIRDSTRIKE, 5 },
                        new int[] { RandomEventData.ID_BIRDSTRIKE, 10 },
                        new int[] { RandomEventData.ID_BIRDSTRIKE, 15 },
                        new int[] { RandomEventData.ID_BIRDSTRIKE, 20 },
                        new int[] { RandomEventData.ID_BIRDSTRIKE, 25 },
                        new int[] { RandomEventData.ID_BIRDSTRIKE, 30 },
                    };

                    int tblplus = -1;
                    int attribute = field_.stage_.GetAttribute();
                    if (attribute == 1) {
                        tblplus = RandomEventData.ID_VOLCANIC_BOMB;
                    }
                    if (attribute == 4) {
                        tblplus = RandomEventData.ID_SANDSTORM;
                    }
                    if (attribute == 3) {
                        tblplus = RandomEventData.ID_HEAVY_RAIN;
                    }
                    if (attribute == 2) {
                        tblplus = RandomEventData.ID_THUNDER;
                    }
                    if (attribute == 5) {
                        tblplus = RandomEventData.ID_TORNADO;
                    }
                    // Each face gets its own coin flip from Util.Random(2) for the stage weather
                    // event, so anywhere from none to all six faces may change. An attribute
                    // without a matching event changes none.
                    for (int i = 0; i < eventDiceTable_.Length; i++) {
                        if (tblplus != -1 && Util.Random(2) == 0) {
                            eventDiceTable_[i][0] = tblplus;
                        }
                    }
                }
            }
            // Listed events fill faces from the top: entry 0 goes to face index 5, entry 1 to
            // index 4. A value of -1 stores the face index itself, so entry 1 with -1 stores 4.
            // The id written is read back from the RandomEventData found by the listed id.
            for (int i = 0; i < listedEvents.Length; i++) {
                int tablei = 6 - i - 1;
                RandomEventData randomEvent = apdat_.randomEventData_[listedEvents[i][0]];
                int eventValue = tablei;
                if (listedEvents[i][1] != -1) {
                    eventValue = listedEvents[i][1];
                }
                eventDiceTable_[tablei][0] = randomEvent.id_;
                eventDiceTable_[tablei][1] = eventValue;
            }
        }

        /// <summary>
        /// Advances the dice one frame through diceState_. State 0 waits and spins the face, 1
        /// flies and bounces, 2 holds briefly after landing, 4 plays extra pick steps and 5 forces
        /// a success. State 3 is settled, with only diceFrame_ still counting. The face changes
        /// only in these steps, so what diceNumber_ holds on reaching state 3 is the rolled face.
        /// </summary>
        void UpdateDice() {            
            if (diceState_ == 0) {
                // While waiting, the face cycles once per frame, so the face at the moment of the
                // throw depends on timing.
                diceNumber_ = (diceNumber_ + 1) % 6;
                diceFrame_++;
                // The confirm key throws the dice with an upward speed of 2 on [5].
                if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
                    diceFrame_ = 0;
                    diceState_ = 1;
                    diceObject_[5] = 2;
                    // A forced success precomputes diceRevise_, the extra face steps the bounce
                    // phase will spend. Starting three faces past the current one, it counts steps
                    // until face + 1 reaches judgeDiceTerms_. Example: diceNumber_ 0 and
                    // judgeDiceTerms_ 5 give face 3 and one step to 4, so diceRevise_ is 1.
                    if (judgeDiceForceSuccess_) {
                        judgeDiceForceSuccess_ = false;
                        diceRevise_ = 0;
                        int face = (diceNumber_ + 3) % 6;
                        while (face + 1 < judgeDiceTerms_) {
                            face = (face + 1) % 6;
                            diceRevise_++;
                        }
                    }
                }
                else if (canvas_.CheckKeyPulse(Canvas.KEY_SOFT2)) {
                    // The second soft key offers a paid unlock, priced by stage and
                    // judgeDiceTerms_.
                    int price = apdat_.GetPickMedalCost(field_.stage_, judgeDiceTerms_);
                    Push(dialog_ = SubForm.MakeMedalDialogYesNo("要使用青空币\n打开锁吗？", price, PICK_DIALOG_TAG));
                }
            } else if (diceState_ == 1) {
                // Gravity of 0.5 per frame acts on the vertical speed only while the height is
                // above 0.1.
                if (diceObject_[2] > 0.1) {
                    diceObject_[5] -= 0.5f;
                }
                int maxBound = 5;
                diceFrame_++;
                // Before the first bounce the face changes every frame. After bounce n, for n from
                // 1 to 3, it changes every n frames, and only the frames in between spend a
                // diceRevise_ step. From bounce 4 on, only diceRevise_ moves the face.
                if (diceBound_ == 0) {
                    diceNumber_ = (diceNumber_ + 1) % 6;
                } else if (diceBound_ >= 1) {
                    int rollingMax = -1;
                    if (diceBound_ == 1) {
                        rollingMax = 1;
                    }
                    if (diceBound_ == 2) {
                        rollingMax = 2;
                    }
                    if (diceBound_ == 3) {
                        rollingMax = 3;
                    }
                    diceRolling_++;
                    if (rollingMax != -1 && diceRolling_ >= rollingMax) {
                        diceRolling_ = 0;
                        diceNumber_ = (diceNumber_ + 1) % 6;
                    }
                    else if (diceRevise_ > 0) {
                        diceNumber_ = (diceNumber_ + 1) % 6;
                        diceRevise_--;
                    }
                }
                float timeRefine = 1;
                if (diceBound_ < maxBound) {
                    // A fall that would cross height 0 is split. timeRefine is the fraction of the
                    // frame before contact; the dice moves that far, and the vertical speed flips
                    // and halves. The shared step after this block applies the remaining fraction.
                    // Example: height 1 and speed -3 give 1/3 to contact and speed 1.5, then 2/3
                    // of 1.5 lifts the dice back to 1.
                    if (diceObject_[2] + diceObject_[5] <= 0 && diceObject_[5] < 0) {
                        timeRefine = diceObject_[2] / JMath.Abs(diceObject_[5]);
                        diceObject_[0] += diceObject_[3] * timeRefine;
                        diceObject_[1] += diceObject_[4] * timeRefine;
                        diceObject_[2] += diceObject_[5] * timeRefine;
                        diceObject_[5] *= -0.5f;
                        timeRefine = 1 - timeRefine;
                        // The first bounce starts sideways motion on [4] at -5; each later bounce
                        // slows it by 0.8.
                        if (diceBound_ == 0) {
                            diceObject_[4] = -5;
                        } else {
                            diceObject_[4] *= 0.8f;
                        }
                        diceBound_++;
                        // On the fifth bounce the dice is pinned to the ground with no vertical
                        // speed, so only the sideways slide remains.
                        if (diceBound_ == maxBound) {
                            diceObject_[2] = 0;
                            diceObject_[5] = 0;
                        }
                    }
                } else {
                    // After the last bounce [4] shrinks by 0.6 per frame, and the dice comes to
                    // rest once its magnitude is below 0.1.
                    diceObject_[4] *= 0.6f;
                    if (JMath.Abs(diceObject_[4]) < 0.1f) {
                        bool activePick = false;
                        // While the dice rolls (EVTMODE_DICE_ROLLING), picks are capped at the steps still needed for
                        // diceNumber_ + 1 to reach judgeDiceTerms_ and floored at 0; any left send
                        // the dice to state 4 instead of state 2.
                        if (eventMode_ == EVTMODE_DICE_ROLLING) {
                            //ピック状態か
                            if (judgeDicePicking_ > 0) {
                                //最大リバース値
                                judgeDicePicking_ = AppData.ClampMax(judgeDicePicking_, judgeDiceTerms_ - (diceNumber_ + 1));
                                judgeDicePicking_ = AppData.ClampMin(judgeDicePicking_, 0);
                                if (judgeDicePicking_ > 0) {
                                    activePick = true;
                                }
                            }
                        }
                        if (activePick) {
                            diceState_ = 4;
                        } else {
                            diceState_ = 2;
                        }
                        diceFrame_ = 0;
                    }
                }
                // Shared movement step; timeRefine is 1 except on a bounce frame, where it is the
                // part of the frame left after contact.
                diceObject_[0] += diceObject_[3] * timeRefine;
                diceObject_[1] += diceObject_[4] * timeRefine;
                diceObject_[2] += diceObject_[5] * timeRefine;
            } else if (diceState_ == 2) {
                diceFrame_++;
                // State 2 lasts six frames, because diceFrame_ must exceed 5, before handing over
                // to state 3.
                if (diceFrame_ > 5) {
                    diceState_ = 3;
                    diceFrame_ = 0;
                }
            } else if (diceState_ == 3) {
                diceFrame_++;
            } else if (diceState_ == 4) {
                diceFrame_++;
                // Each pick advances the face once at frame 10. Rewinding to 9 at frame 16 repeats
                // this every seven frames while picks remain. The face is not wrapped here; the
                // cap set in state 1 keeps diceNumber_ + 1 at or below judgeDiceTerms_.
                if (diceFrame_ == 10) {
                    if (judgeDicePicking_ > 0) {
                        diceNumber_++;
                        judgeDicePicking_--;
                    }
                }
                if (diceFrame_ >= 16) {
                    if (judgeDicePicking_ > 0) {
                        diceFrame_ = 9;
                    }
                }
                // Leaves for state 3 once no picks remain and diceFrame_ has reached 40.
                if (diceFrame_ >= 40 && judgeDicePicking_ <= 0) {
                    diceState_ = 3;
                    diceFrame_ = 0;                    
                }
            } else if (diceState_ == 5) {
                diceFrame_++;
                if (diceFrame_ >= 15) {
                    diceState_ = 3;
                    diceFrame_ = 0;
                    // The face is set straight to judgeDiceTerms_ (index judgeDiceTerms_ - 1) and
                    // the event is marked as succeeded.
                    diceNumber_ = judgeDiceTerms_ - 1;
                    succeedEvent_ = true;
                    ChangeEventMode(EVTMODE_JUDGE_SUCCESS);
                }
            }
        }

        /// <summary>
        /// Fills distMap_ with walking distances from chip (xi, yi), counted in cell chips entered.
        /// Way chips add nothing, and unreached or non-walkable chips stay -1. Chips leave list
        /// first in, first out, and each keeps the value it got when first reached. A call with the
        /// same start returns at once, so the map is rebuilt only when the start changes. Example:
        /// start cell 0, an adjacent way 0, the cell past that way 1.
        /// </summary>
        void UpdateDistMap(int xi, int yi) {
            if (distMapBeginX_ == xi && distMapBeginY_ == yi) {
                return;
            }
            distMapBeginX_ = xi;
            distMapBeginY_ = yi;
            // Every entry returns to -1 first, since -1 is what marks a chip as not yet reached.
            Util.ArrayInit(distMap_, -1);
            int maxDist = -1;
            Vector list = new Vector();
            list.AddElement(field_.mapchips_[yi][xi]);
            distMap_[yi][xi] = 0;
            while (list.Size() > 0) {
                FieldChip chip = (FieldChip)list.FirstElement();
                list.RemoveElementAt(0);
                for (int d = 0; d < AppData.DIRECT1.Length; d++) {
                    int nx = chip.xi_ + AppData.DIRECT1[d][0];
                    int ny = chip.yi_ + AppData.DIRECT1[d][1];
                    if (nx < 0 || field_.GetWidth() <= nx || ny < 0 ||
                        field_.GetHeight() <= ny) {
                        continue;
                    }
                    if (distMap_[ny][nx] != -1) {
                        continue;
                    }
                    FieldChip nextChip = field_.mapchips_[ny][nx];
                    if (!nextChip.IsCell() && !nextChip.IsWay()) {
                        continue;
                    }
                    int nextDist = distMap_[chip.yi_][chip.xi_];
                    if (nextChip.IsCell()) {
                        nextDist++;
                    }
                    distMap_[ny][nx] = nextDist;
                    if (maxDist == -1 || nextDist < maxDist) {
                        list.AddElement(field_.mapchips_[ny][nx]);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes routeMap_ for a move of dist cells from the unit's current cell. Each chip's
        /// list is created on first use and emptied otherwise, so no paths from an earlier move
        /// remain. routeMap_ itself must already be sized to the map.
        /// </summary>
        public void MakeRoute(int dist) {
            for (int yi = 0; yi < routeMap_.Length; yi++) {
                for (int xi = 0; xi < routeMap_[yi].Length; xi++) {
                    if (routeMap_[yi][xi] == null) {
                        routeMap_[yi][xi] = new List<FieldChip[]>();
                    }
                    if (routeMap_[yi][xi].Count > 0) {
                        routeMap_[yi][xi].Clear();
                    }
                }
            }
            int[] cell = Field.GetCellLocation(unitX_, unitY_);
            List<FieldChip> route = new List<FieldChip>();
            MakeRoute(route, cell[0], cell[1], dist);
        }
        
        /// <summary>
        /// Walks every path depth first from (xi, yi) and records a copy of the path ending here
        /// when dist has run out, when the chip has event flag 4, or always under skill 123.
        /// Entering a cell spends one from dist; entering a way spends nothing. Only a direct step
        /// back to the previous chip is skipped, so a chip can appear on many paths and more than
        /// once on one. Example with dist 1: from A, a neighbouring cell B stores [A, B]; a way W
        /// then cell C stores [A, W, C].
        /// </summary>
        void MakeRoute(List<FieldChip> route, int xi, int yi, int dist) {
            FieldChip cellFrom = null;
            if (route.Count > 0) {
                cellFrom = route.Last();
            }
            route.Add(field_.mapchips_[yi][xi]);
            FieldChip cell = field_.mapchips_[yi][xi];
            // Elsewhere only paths that use the whole distance are stored.
            bool record = dist <= 0 || cell.CheckEventFalg(4);
            // With skill 123 in skill mode, every chip on every path is recorded.
            if (cmdBox_.mode_ == CommandBox.MODE_SKILL && cmdBox_.skill_.id_ == 123) {
                //モノクロリズム(視界に入るキャラのカードは移動範囲が拡大)
                record = true;
            }
            if(record){
                routeMap_[yi][xi].Add(route.ToArray());
            }
            if (dist <= 0) {
                return;
            }
            for (int d = 0; d < AppData.DIRECT1.Length; d++) {
                int nx = xi + AppData.DIRECT1[d][0];
                int ny = yi + AppData.DIRECT1[d][1];
                if (nx < 0 || field_.GetWidth() <= nx || ny < 0 ||
                    field_.GetHeight() <= ny) {
                    continue;
                }
                if (cellFrom != null) {
                    if (nx == cellFrom.xi_ && ny == cellFrom.yi_) {
                        continue;
                    }
                }
                FieldChip next = field_.mapchips_[ny][nx];
                if (!next.IsCell() && !next.IsWay()) {
                    continue;
                }
                int nextDist = dist;
                if (next.IsCell()) {
                    nextDist--;
                }
                // Each branch copies the path so far, so sibling paths never share or alter one
                // list.
                List<FieldChip> branchRoute = new List<FieldChip>(route);
                MakeRoute(branchRoute, nx, ny, nextDist);
            }
        }
        
        /// <summary>
        /// Returns the encounter gauge limit for the current encounter count. Counts beyond the
        /// stage table reuse its last entry, -1 is passed through unchanged, and other values are
        /// scaled by 100. Example: entries {3, 5} with encountNum_ 4 read entry 1 and return 500.
        /// </summary>
        int GetEncountGaugeMax() {
            StageData stage = field_.stage_;
            int encount = stage.encount_[AppData.ClampMax(encountNum_, stage.encount_.Length - 1)];
            if (encount == -1) {
                return -1;
            }
            return encount * 100;
        }

        /// <summary>
        /// Records the time of the first select press while the target event is in state 1. A value
        /// of -1 means no press yet, so later presses leave the first time untouched.
        /// </summary>
        public void OnKeyDown(int key) {
            if (state_ == STATE_EVENT && eventMode_ == EVTMODE_TARGET && eventState_ == 1 && eventTargetOnKeyTime_ == -1) {
                if (key == Canvas.KEY_SELECT) {
                    eventTargetOnKeyTime_ = java.lang.JSystem.CurrentTimeMillis();
                }
            }
        }

        /// <summary>
        /// Applies a skill or item from a user to each target unit, then queues the notice and the
        /// command box script. Costs apply only when no item is given and from is set. Fuel is
        /// taken through SubStatus(1, ...) if the skill uses fuel, and the use count falls only
        /// while above 0. from may be null, which means pilot level 1 and no effects on the user.
        /// </summary>
        public void ExecuteSkill(FieldUnit from, SkillData skill, PartsData parts,
                                 BattleTarget target, ItemData item = null) {
            //コスト消費
            if (item == null && from != null) {
                if (skill.fuels_[0] > 0) {
                    from.fighter_.SubStatus(1,
                        from.fighter_.GetFuelConsumeSkill(skill));
                }
                if (from.skillUseNum_[skill.id_] > 0) {
                    from.skillUseNum_[skill.id_]--;
                }
            }
            //パイロットレベル
            int pilotLevel = 1;
            if (from != null && from.fighter_.pilot_ != null) {
                pilotLevel = from.fighter_.pilot_.skillLevel_[skill.id_];
            }
            //アイテムならアイテム名
            string nameItem = skill.name_;
            if (item != null) {
                nameItem = item.name_;
            }
            bool cmdBoxApp = false;
            string strInfo = LT("使用了<1>", "\t" + nameItem);
            //攻撃者への効果
            if (skill.target_ == -1 && from != null) {
                StatusBox fromStatus = from.GetStatusBox();
                if (fromStatus != null) {
                    fromStatus.Effect(StatusBox.EFFTYPE_SKILL,
                        skill, -1);
                }
                if (skill.IsEnchant()) {
                    field_.AddEnchant(from.fighter_, skill.id_, item);
                }
                if (!skill.cardSelect_) {
                    cmdBoxApp = true;
                }
            }
            //相手ごとの効果
            if (target != null && target.units_ != null) {
                // Each target's fighter computes the result rows. null skips the target with no
                // display, and an empty array shows a miss at the middle of its status box.
                // Otherwise the rows are applied.
                for (int i = 0; i < target.units_.Size(); i++) {
                    FieldUnit targetUnit = (FieldUnit)target.units_.ElementAt(i);
                    int[][] effects = targetUnit.fighter_.ExecuteSkill(from, skill, pilotLevel, -1, false, item);
                    if (effects == null) {
                        continue;
                    }
                    StatusBox toStatus = targetUnit.GetStatusBox();
                    int missX = toStatus.x_ + toStatus.GetWidth() / 2;
                    int missY = toStatus.GetHeight() / 2;
                    int missType = 0;
                    int missDepth = 200000;
                    if (effects.Length == 0) {
                        apdat_.AddEffectMiss2(null, null, missX, missY, missType, missDepth);
                    } else {
                        //もし撃破されたら撃破状態へ
                        if (targetUnit.fighter_.GetDurability() <= 0) {
                            targetUnit.fighter_.ChangeState(Fighter.STATE_FALL);
                        }
                        if (targetUnit.IsExistField()) {
                            Vector enchantRows = new Vector();
                            Vector items = new Vector();
                            if (skill.statusBoxType_ != -1) {
                                toStatus.Effect(skill.statusBoxType_,
                                    skill, skill.statusBoxEffect_);
                            }
                            //エフェクトを上に持ってくる
                            for (int j = 0; j < effects.Length - 1; j++) {
                                for (int k = effects.Length - 1; k > j; k--) {
                                    if (effects[k - 1][0] > effects[k][0]) {
                                        Util.ArrayChange(effects, k - 1, k);
                                    }
                                }
                            }
                            // int.MaxValue marks that no refill row was seen. If both 55 and 71
                            // appear, the message for 71 replaces the one for 55. strInfo is
                            // shared across targets, so the last target with such a row sets the
                            // message.
                            int powerMax = int.MaxValue;
                            int powerWideMax = int.MaxValue;
                            for (int j = 0; j < effects.Length; j++) {
                                int[] e = effects[j];
                                int type = e[0];
                                if (type == Fighter.ENCHANT_ROW) {
                                    enchantRows.AddElement(effects[j]);
                                }
                                if (type == 18) {
                                    items.AddElement(effects[j]);
                                }
                                if (type == 55) {
                                    powerMax = effects[j][1];
                                }
                                if (type == 71) {
                                    powerWideMax = effects[j][1];
                                }
                            }
                            //弾/WB満杯のみ
                            if (powerMax != int.MaxValue) {
                                strInfo = LT("<co=0,112,192><0></co>兵器补充了！！",
                                             targetUnit.GetNameP());
                            }
                            if (powerWideMax != int.MaxValue) {
                                strInfo = LT("<co=0,112,192><0></co>机枪补充了！！",
                                             targetUnit.GetNameP());
                            }
                            // Each enchant row carries the skill id at [1], a value passed on to
                            // AddEnchant at [2] and an optional percentage at [3]. The sound and
                            // status box effect come from that enchant skill's data.
                            while (enchantRows.Size() > 0) {
                                int[] row = (int[])enchantRows.FirstElement();
                                enchantRows.RemoveElementAt(0);
                                SkillData enchantSkill = apdat_.skillData_[row[1]];
                                Fighter.Enchant enchant = targetUnit.fighter_.AddEnchant(
                                    from == null ? null : from.fighter_, row[1], row[2],
                                    from == null ? -1 : from.fighter_.GetUseAuraLevel(2),
                                    item);
                                // Scaling applies only when the row has a fourth value and the
                                // enchant has a turn count other than -1.
                                if (enchant != null && 3 < row.Length) {
                                    if (enchant.turn_ != -1) {
                                        // row[3] scales turns in percent, and the fraction becomes
                                        // a chance of one more turn. Example: 3 turns at 150 gives
                                        // 450, so 4 turns, or 5 with a 50 in 100 chance.
                                        int turnsX100 = enchant.turn_ * row[3];
                                        if (Util.Random(100) < turnsX100 % 100) {
                                            turnsX100 += 100;
                                        }
                                        enchant.turn_ = turnsX100 / 100;
                                    }
                                }
                                if (enchantSkill.enchantSeGive_ != -1) {
                                    apdat_.PlaySe(enchantSkill.enchantSeGive_);
                                }
                                toStatus.Effect(enchantSkill.enchantStatusBoxGive_,
                                    skill, enchantSkill.enchantEffectGive_);
                            }
                        }
                    }
                }
                // The notice and command box script are queued whenever a target list exists, even
                // if every target was skipped.
                cmdBoxApp = true;
            }
            if (cmdBoxApp) {
                AddScriptNotice(strInfo, false);
                //スクリプトにする
                AddScriptCommandBox(CommandBox.MODE_COMMAND, 1, 1, false);
            }
        }
        
        public void OnPutPotence(FieldUnit unit, Vector skills) {
            
        }
        
        /// <summary>
        /// レーダー前更新
        /// </summary>
        public void UpdateRader() {
            // Advances the radar sweep by 45 degrees per call, eight steps per turn. A blip is
            // added for each qualifying chip whose direction lies in the sector just swept. Blips
            // store {sweep step, index into raderChips_, angle, distance, 0}. They are removed
            // when the sweep returns to their step, so each lasts one full turn. During a move the
            // sweep is centred on where the move began.
            int raderRange = GetRaderRange();
            int raderUnitX = unitX_;
            int raderUnitY = unitY_;
            if (state_ == STATE_UNIT_MOVED) {
                raderUnitX = moveBeginPosition_[0];
                raderUnitY = moveBeginPosition_[1];
            }
            int preRotation = rader_ * 45;
            rader_ = (rader_ + 1) % (360 / 45);
            int rotation = rader_ * 45;
            //終わった点滅を削除
            for (int i = raderObjects_.Size() - 1; i >= 0; i--) {
                int[] obj = (int[])raderObjects_.ElementAt(i);
                if (obj[0] == rader_) {
                    raderObjects_.RemoveElementAt(i);
                }
            }
            // In the idle state old blips are still cleared, but nothing new is detected and the
            // notice values keep their last values.
            if (state_ == STATE_IDLE) {
                return;
            }
            //検出検索
            int num = 0;
            int distMin = int.MaxValue;
            for (int i = 0; i < raderChips_.Length; i++) {
                FieldChip chip = raderChips_[i];
                // Only chips with blind_ of 100 are candidates, and the same flag or drop item
                // test as in ResetRaderChips is checked again here.
                if (chip.blind_ == 100) {
                    //宝箱など
                    if (chip.CheckEventFalg(8) ||
                        (chip.fieldDropItem_ != null && chip.fieldDropItem_.opt_[4] == 1)) {
                        int[] p = Field.GetCellCenter(chip.xi_, chip.yi_);
                        int dx = p[0] - raderUnitX;
                        int dy = p[1] - raderUnitY;
                        int dist2 = dx * dx + dy * dy;
                        // Squared distances avoid a root for the range test; a chip at zero
                        // distance, under the sweep centre, is skipped.
                        if (dist2 > raderRange * raderRange) {
                            continue;
                        }
                        if (dist2 <= 0) {
                            continue;
                        }
                        //遠すぎはダメ
                        int distmap = distMap_[chip.yi_][chip.xi_];
                        // Besides the straight-line range, the chip must be at most two cells away
                        // by walking distance in distMap_.
                        if (distmap > 2) {
                            continue;
                        }
                        num++;
                        if (distmap < distMin) {
                            distMin = distmap;
                        }
                        int vrot = (int)KairoMath.VecToAngle(dx, -dy);
                        bool raderIn = false;
                        // Sector test for the step just swept, normally from preRotation up to
                        // rotation. When the sweep wraps to 0, preRotation is 315, and the test
                        // accepts any angle outside 0 to under 315.
                        if (preRotation < rotation) {
                            raderIn = (preRotation <= vrot && vrot < rotation);
                        } else {
                            raderIn = !(rotation <= vrot && vrot < preRotation);
                        }
                        if (raderIn) {
                            raderObjects_.AddElement(new int[] { rader_, i, vrot, (int)FastMath.Sqrt(dist2), 0 });
                        }
                    }
                }
            }
            // The count is only reported in the command and moved states.
            if (state_ != STATE_COMMAND && state_ != STATE_UNIT_MOVED) {
                num = 0;
            }
            //表示数が変わったら警告タイマーを再開
            if (num != raderNoticeNum_) {
                // The notice timer restarts only when the count rises from zero, not on every
                // change. raderNoticeDist_ ends as int.MaxValue when nothing was found.
                if (raderNoticeNum_ == 0) {
                    raderNoticeFrame_ = 0;
                }
                raderNoticeNum_ = num;
            }
            raderNoticeDist_ = distMin;
        }
        
        public int GetRaderSpeed() {
            return 3;
        }
        
        /// <summary>
        /// Range in the same units as cell centres and unit positions; UpdateRader compares its
        /// square against squared distances.
        /// </summary>
        public int GetRaderRange() {
            return 120;
        }
        
        /// <summary>
        /// Collects the cells the radar can report into raderChips_. Blips keep indices into this
        /// array, so rebuilding it changes which chip an existing blip index refers to.
        /// </summary>
        public void ResetRaderChips() {
            Vector raderChipsList = new Vector();
            for (int i = 0; i < field_.cellList_.Length; i++) {
                FieldChip chip = field_.cellList_[i];
                if (chip.CheckEventFalg(8) ||
                    (chip.fieldDropItem_ != null && chip.fieldDropItem_.opt_[4] == 1)) {
                    raderChipsList.AddElement(chip);
                }
            }
            raderChips_ = new FieldChip[raderChipsList.Size()];
            for (int i = 0; i < raderChipsList.Size(); i++) {
                raderChips_[i] = (FieldChip)raderChipsList.ElementAt(i);
            }
        }
        
        /// <summary>
        /// Enters movement selection for a card. The distance is the card value scaled by the
        /// skill's movementPer_ percent and never below 1: value 3 at 50 gives 1, and value 1 at 50
        /// gives 0, raised to 1. moveBeginPosition_ stores position, cell and facing, which
        /// UpdateRader uses while moving. The state changes before MakeRoute, which reads the
        /// command box mode and skill.
        /// </summary>
        public void MoveSelectMode(Card card, SkillData skill) {
            int[] cell = (Field.GetCellLocation(unitX_, unitY_));
            card_ = card;
            moveDist_ = card.value_;
            if (skill != null && skill.movementPer_ != -1) {
                moveDist_ = AppData.ClampMin(moveDist_ * skill.movementPer_ / 100, 1);
            }
            cmdBox_.SetVisible(false);
            moveRoute_.RemoveAllElements();
            moveBeginPosition_ = new int[] { unitX_, unitY_, cell[0], cell[1], unitDir_ };
            ChangeState(STATE_UNIT_MOVED);
            MakeRoute(moveDist_);
        }
        
        /// <summary>
        /// The command box is blocked while a notice is shown. Outside command mode it is otherwise
        /// always enabled.
        /// </summary>
        bool IsCmdBoxEnable() {
            if (noticeText_ != null) {
                return false;
            }
            // In command mode, the box works only with no pending script, in the command state,
            // and while passageTurn_ is false.
            if (cmdBox_ != null && cmdBox_.mode_ == CommandBox.MODE_COMMAND) {
                return (script_ == null || script_.Size() == 0) && state_ == STATE_COMMAND && !passageTurn_;
            }
            return true;
        }
        
        /// <summary>
        /// Returns true only while the form is active, no notice text is set, and state_ is idle,
        /// command, moved, event or 3.
        /// </summary>
        bool CheckFukidashiVisible() {
            if (Active() && noticeText_ == null) {
                if (state_ == STATE_IDLE || state_ == STATE_COMMAND || state_ == STATE_UNIT_MOVED || state_ == 3 ||
                    state_ == STATE_EVENT) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Drops the form's references. moveRoute_ and script_ are emptied but kept,
        /// eventBackupScript_ is emptied and then released, and the rest are set to null.
        /// </summary>
        public void Dispose() {
            menu_ = null;
            field_ = null;
            cmdBox_ = null;
            activeUnit_ = null;
            viewScreen_ = null;
            unit_ = null;
            card_ = null;
            myGroup_ = null;
            battleChip_ = null;
            moveBeginPosition_ = null;
            moveDirection_ = null;
            if (moveRoute_ != null) {
                moveRoute_.RemoveAllElements();
            }
            distMap_ = null;
            routeMap_ = null;
            if (script_ != null) {
                script_.RemoveAllElements();
            }
            eventChip_ = null;
            diceObject_ = null;
            if (eventBackupScript_ != null) {
                eventBackupScript_.RemoveAllElements();
            }
            eventBackupScript_ = null;
            eventDiceTable_ = null;
            eventTargetGauge_ = null;
            resultFireworks_ = null;
            noticeText_ = null;
            raderObjects_ = null;
            raderChips_ = null;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// The command box gets the first look when active and visible; int.MinValue means it had
        /// no value. Otherwise the low 16 bits of type are cleared before the base lookup, so
        /// 0x00030005 becomes 0x00030000.
        /// </summary>
        public override int GetTouchValue(int type, int index) {
            if (cmdBox_.IsActive() && cmdBox_.IsVisible()) {
                int value = cmdBox_.GetTouchValue(type, index);
                if (value != int.MinValue) {
                    return value;
                }
            }

            type &= -65536;

            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// Same order as GetTouchValue. A true return from the command box means it took the value;
        /// otherwise the base gets type with its low 16 bits cleared.
        /// </summary>
        public override void SetTouchValue(int type, int value) {
            if (cmdBox_.IsActive() && cmdBox_.IsVisible()) {
                if (cmdBox_.SetTouchValue(type, value)) {
                    return;
                }
            }

            type &= -65536;

            base.SetTouchValue(type, value);
            return;
        }

        /// <summary>
        /// Returns false once the command box rejects the event or the camera area takes it, and
        /// true otherwise.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e) {
            if (cmdBox_.IsActive() && cmdBox_.IsVisible()) {
                if (!cmdBox_.OnTouchEvent(e)) {
                    return false;
                }
            }

            // Touches on the camera-drag area move the camera and are not passed on.
            if (e.component.id == TOUCH_CAMERA) {
                OnTouchCamera(e.type, e.component.value, e);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies camera inertia each call. The speed is added to a fractional accumulator, then
        /// divided by 1.75, and axes below 0.5 snap to 0. Only the whole part of the accumulator
        /// moves the camera, X to camX_ and Z to camY_, and the fraction carries over. Example:
        /// accumulator x 0.3 and speed 3.5 give 3.8 and speed 2, so the camera moves 3 and 0.8 is
        /// kept. Once both speeds are 0 nothing runs, and any leftover fraction waits for the next
        /// motion.
        /// </summary>
        public void inertialCameraMove() {
            // 移動先が決定済みでカメラ移動中
            if (this.touchCameraSpeed_.GetX() != 0 || this.touchCameraSpeed_.GetZ() != 0) {
                // カメラの速度分の距離を小数部分に足す
                this.touchCameraDecimal_.Add(this.touchCameraSpeed_);
                // カメラの速度を減衰させる
                this.touchCameraSpeed_.Set(
                    this.touchCameraSpeed_.GetX() / 1.75f,
                    this.touchCameraSpeed_.GetY() / 1.75f,
                    this.touchCameraSpeed_.GetZ() / 1.75f
                    );
                // カメラの速度が少ないなら終了（処理内部で加算計算に移る）
                if (Math.Abs(this.touchCameraSpeed_.GetX()) < 0.5f)
                    this.touchCameraSpeed_.SetX(0);
                if (Math.Abs(this.touchCameraSpeed_.GetZ()) < 0.5f)
                    this.touchCameraSpeed_.SetZ(0);

                // 整数部分
                int dx = (int)this.touchCameraDecimal_.GetX();
                int dy = (int)this.touchCameraDecimal_.GetZ();
                // 小数部分から整数部分の値を減算
                this.touchCameraDecimal_.Add(-dx, 0f, -dy);
                // カメラ移動
                this.SetCameraPosition(this.camX_ + dx, this.camY_ + dy);
            }
        }
    }
}
