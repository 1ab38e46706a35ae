/*
 * Runs the field form's script queue. script_ is a Vector of entries, and each entry is an
 * object[] holding an int[] of parameters (id, step counter, arguments) and an object[] of
 * references. Each call works from the head of the queue. A handler that finishes removes its
 * entry and the loop goes straight on to the next one. A handler that needs more frames leaves its
 * entry at the head and the call ends, so timed actions move one step per call. Starting a cell
 * event or a battle also ends the call, and the event path parks the rest of the queue in
 * eventBackupScript_.
 */
namespace form {

using data;
using game;
using game.field;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using kairo.unity.util;
using main;
	
/**
 * Exec field script.
 */
public partial class FieldForm : MyFormBase {
	/// <summary>
	/// Timed entries advance once per call, so every duration below is counted in calls. The loop
	/// stops when the queue is empty, when a handler leaves its entry at the head, or when a
	/// handler breaks out to an event or a battle.
	/// </summary>
	public void ExecFieldScript() {
		while(script_.Size() > 0) {
			// insertScriptIndex_ is 1 only while a handler runs, so the AddScript helpers that
			// handlers call see that value. The finally block resets it to -1, even after a
			// continue, a break or an exception.
			insertScriptIndex_ = 1;
			/* Exec script. */
			try {
				// Entry layout is scriptInfo[0] = int[] sp and scriptInfo[1] = object[] refs.
				// sp[0] is the id, sp[1] is the step counter, and sp[2] onward are arguments whose
				// meaning depends on the id.
				object[] scriptInfo = (object[])script_.FirstElement();
				int[] sp = (int[])scriptInfo[0];
				object[] refs = (object[])scriptInfo[1];
				int scriptId = sp[0];
				int step = sp[1];
				// step keeps the value from before the increment, so a handler sees 0 on its first
				// call, 1 on its second, and so on. sp is shared with the queued entry, so the
				// count survives across calls.
				sp[1]++;
				// For a move, sp[2],sp[3] is the target, sp[4],sp[5] the start (recorded on step
				// 0), sp[6] the frame count or -1 for cell-by-cell stepping, and sp[7] == 1 lets
				// SetUnitPosition move the camera.
				if(scriptId == 0) { // Move unit by integer.
					bool moveCamera = sp[7] == 1;
					if(step == 0) {
						sp[4] = unitX_;
						sp[5] = unitY_;
						/* Avoid cell event. */
						int[] cc = Field.GetCellLocation(sp[2], sp[3]);
						// When an immediate move ends on a cell whose eventId_ is 1, is not
						// followed by another move, and approaches from a smaller Y, the target is
						// shifted by (+4, -8) before any stepping.
						if(field_.mapchips_[cc[1]][cc[0]].eventId_ == 1 && sp[6] == -1) {
							if(script_.Size() == 1 || ((int[])((object[])script_.ElementAt(1))[0])[0] != 0) {
								if(unitY_ < sp[3]) {
									sp[2] += 4;
									sp[3] += -8;
								}
							}
						}
					}
					// Immediate mode moves a fixed stride each call toward the target's cell. It
					// does not interpolate over sp[6] frames.
					if(sp[6] == -1) { // Immediate.
						bool nextIsMove = false;
						// Looks one entry ahead. nextIsMove later decides whether a finished move
						// lets the loop continue in the same call.
						if(1 < script_.Size()) {
							int[] spNext = (int[])((object[])script_.ElementAt(1))[0];
							if(spNext[0] == 0) {
								nextIsMove = true;
							}
						}
						
						/* Decide direction. */
						int[] dc1 = Field.GetCellLocation(sp[4], sp[5]);
						int from_x = dc1[0];
						int from_y = dc1[1];
						int[] dc2 = Field.GetCellLocation(sp[2], sp[3]);
						int to_x = dc2[0];
						int to_y = dc2[1];
						int dx = 0;
						int dy = 0;
						// Steps before doubling are (-1, 2) downward in cells, (1, -2) upward, and
						// (±2, 0) sideways. After doubling they become, for example, (-2, 4) or
						// (4, 0). When both cells are the same, both values stay 0 and the unit
						// does not move.
						if(from_x == to_x) {
							if(from_y < to_y) {
								dx = -1;
								dy = 2;
							}
							if(from_y > to_y) {
								dx = 1;
								dy = -2;
							}
						}
						else {
							if(from_x < to_x) {
								dx = 2;
							}
							if(from_x > to_x) {
								dx = -2;
							}
						}
						dx *= 2;
						dy *= 2;
						// Horizontal strides set unitDir_ to 0 for +X and 1 for -X. Of the
						// vertical strides, only the one with positive dx, (2, -4), sets unitDir_
						// to 0. The one with (-2, 4) leaves unitDir_ as it was.
						if(dy == 0) {
							if(dx > 0) {
								unitDir_ = 0;
							}
							else if(dx < 0) {
								unitDir_ = 1;
							}
						}
						else {
							if(dx > 0) {
								unitDir_ = 0;
							}
						}
						
						/* Set camera. */
						int restX = sp[2] - unitX_;
						int restY = sp[3] - unitY_;
						SetUnitPosition(unitX_ + dx, unitY_ + dy, moveCamera);
						int restXAfter = sp[2] - unitX_;
						int restYAfter = sp[3] - unitY_;
						
						/* Check checkpoint. */
						if((dy == 0 && restX * restXAfter <= 0) || (dy != 0 && restY * restYAfter <= 0)) {
							script_.RemoveElementAt(0);
							// When another move follows, the call ends here, so the next move
							// starts on the following call instead of in the same frame.
							if(!nextIsMove) {
								continue;
							}
						}
					}
					else {
						// Timed mode eases from the start recorded on step 0 toward the target.
						// step + 1 is passed, so the first call already uses frame 1 of sp[6].
						int tmpx = Graph.Easing(sp[4], sp[2],
								sp[6], step + 1, Graph.LINEAR);
						int tmpy = Graph.Easing(sp[5], sp[3],
								sp[6], step + 1, Graph.LINEAR);

						// Decide direction.
						int stepX = tmpx - unitX_;
						int stepY = tmpy - unitY_;
						if(stepY == 0) {
							if(stepX > 0) {
								unitDir_ = 0;
							}
							else if(stepX < 0) {
								unitDir_ = 1;
							}
						}
						SetUnitPosition(unitX_ + stepX, unitY_ + stepY, moveCamera);
						// On the last frame the unit is placed exactly on the target, which drops
						// any remainder from the eased integer positions.
						if(step >= sp[6] - 1) {
							SetUnitPosition(sp[2], sp[3], moveCamera);
							script_.RemoveElementAt(0);
							continue;
						}
					}
				}
				else if(scriptId == 2) { // Wait.
					// The entry waits through sp[2] calls and is removed on the next one. With
					// sp[2] = 5, steps 0 to 4 end the call and step 5 removes the entry.
					if(step >= sp[2]) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == 1) { // Enter event.
					// Exec cell event.
					int[] cell = Field.GetCellLocation(unitX_, unitY_);
					FieldChip chip = field_.mapchips_[cell[1]][cell[0]];
					script_.RemoveElementAt(0);
					int eventId = chip.GetEventId();
					if(eventId == -1 || eventId == 3) {
						// No event.
						continue;
					}
					else if(eventId >= 100) {
						// Map events are numbered from 100 and index mapEventData_ at eventId -
						// 100. Once SCR_MAPEVENT_STATE has set such an event to STATE_FINISH, it
						// no longer starts here.
						if(apdat_.mapEventData_[eventId - 100].state_ == MapEventData.STATE_FINISH) {
							// Cleared event.
							continue;
						}
					}
					else if(eventId == 8) {
						// SCR_MAPEVENT_STATE writes 0 into opt_[4] when it finishes an event-8
						// chip, and that value makes this check skip the chip.
						if(chip.fieldDropItem_.opt_[4] == 0) {
							// Defeated event.
							continue;
						}
					}
					
					// Save.
					eventBackupScript_ = script_;
					script_ = new Vector();

					eventChip_ = chip;
					eventMode_ = 0;
					ChangeState(STATE_EVENT);
					// Leaves the loop at once. The finally block still resets insertScriptIndex_.
					break;
				}
				else if(scriptId == 4) { // Add message line.
					// refs[0] is the message text and sp[2] is passed as the second argument.
					cmdBox_.AddScriptMessage((string)refs[0], sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 5) { // Clear all message lines.
					cmdBox_.AddScriptClearMessage();
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 7) { // Wait for pushing A.
					// The push request goes to the command box only on the first call. The entry
					// then waits until the command box's own script queue is empty.
					if(step == 0) {
						cmdBox_.AddScriptMessagePush();
					}
					if(cmdBox_.IsEmptyScript()) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == 6) { // Add wait for message.
					// Don't use when A or B pushing waiting.
					if(1 < script_.Size()) {
						// When a wait-for-A entry (id 7) follows, this message wait is dropped
						// without waiting.
						int[] nextsp = (int[])((object[])script_.ElementAt(1))[0];
						if(nextsp[0] == 7) {
							script_.RemoveElementAt(0);
							continue;
						}
					}

					// sp[2] == -1 uses the command box's default wait. Any other value is passed
					// on.
					if(step == 0) {
						if(sp[2] == -1) {
							cmdBox_.AddScriptMessageWait();
						}
						else {
							cmdBox_.AddScriptMessageWait(sp[2]);
						}
					}
					if(cmdBox_.IsEmptyScript()) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == 8) { // Open result and save points.
					// Ids 8 and 9 are removed without any other action.
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 9) { // Open levelup.
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 10) { // Add fighter to member list.
					// refs[0] must be an int[]. It is added to apdat_.objects_ as is.
					apdat_.objects_.AddElement((int[])refs[0]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 11) { // Play se.
					apdat_.PlaySe(sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 3) { // Change result form.
					// ChangeResult runs while this entry is still at the head. SCR_CHANGE_RESULT
					// does the opposite order.
					ChangeResult(RESULT_WIN);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 12) { // Callback to advance.
					// Returns control to commands. The command box is given command mode and made
					// visible, and a pending card_ is re-offered when one is set.
					cmdBox_.AddScriptMode(CommandBox.MODE_COMMAND);
					cmdBox_.AddScriptVisible(true);
					if(card_ != null) {
						cmdBox_.AddScriptCardUse(card_);
					}
					ChangeState(STATE_COMMAND);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_CAMERA) { // Set viewpoint.
					// The target comes from GetCameraPosition, shifted by VIEW_W / 4 in X and -20
					// in Y, and is recomputed on every call. The start is recorded on step 0.
					int[] camTarget = GetCameraPosition(sp[2] + VIEW_W / 4, sp[3] - 20);
					if(step == 0) {
						sp[4] = camX_;
						sp[5] = camY_;

						/* Uniform speed. */
						int distX = camTarget[0] - camX_;
						int distY = camTarget[1] - camY_;
						// The frame count grows with distance and shrinks as sp[7] grows, with a
						// minimum of 2. A distance of 200 with sp[7] = 100 gives 200 * 100 / 100 /
						// 20 = 10 frames. A distance of 30 gives 1, which is raised to 2. sp[7]
						// must not be 0.
						sp[6] = AppData.ClampMin((int)FastMath.Sqrt((float)(distX * distX + distY * distY)) * 100 / sp[7] / 20, 2);
					}
					// The entry ends on the call that reaches frame sp[6], so the camera lands on
					// the eased end point.
					camX_ = Graph.Easing(sp[4], camTarget[0], sp[6], step + 1, 80);
					camY_ = Graph.Easing(sp[5], camTarget[1], sp[6], step + 1, 80);
					if(step + 1 >= sp[6]) { // Last.
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ALTITUDE) { // Set unit altitude.
					// Height moves by one unit per call and the entry ends on the call where it
					// matches. From 0 to 3, the third call reaches 3 and removes the entry.
					if(sp[2] < unitH_) {
						unitH_--;
					}
					if(sp[2] > unitH_) {
						unitH_++;
					}
					if(sp[2] == unitH_) { // Last.
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_EVENTMODE) { // Change event mode.
					ChangeEventMode(sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 16) { // Burst cell event.
					// On the first call, eventChip_ is set to the chip under the unit and a sound
					// plays. The entry then waits sp[2] calls like a plain wait.
					if(step == 0) {
						int[] cell = Field.GetCellLocation(unitX_, unitY_);
						eventChip_ = field_.mapchips_[cell[1]][cell[0]];
						apdat_.PlaySe(8);
					}
					if(step >= sp[2]) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_NOTICE) { /* Notice */
					// The notice is shown on step 0 only. From step 1 on, the entry waits until
					// noticeText_ becomes null.
					if(step == 0) {
						SetNoticeMessage((string)refs[0], sp[2] == 1, (DataPack)refs[1], sp[3]);
					}
					else if(noticeText_ == null) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_GETITEM) { /* Get item */
					DataPack item = (DataPack)refs[0];
					int itemNum = sp[2];
					// Steps 0 to 9 only wait. The notice is built at step 10, and stock is added
					// only after the notice is gone.
					int noticeStep = step - 10;
					if(noticeStep >= 0) {
						if(noticeStep == 0) {
							string text = string.Empty;
							if(item.type_ == DataPack.TYPE_ITEM
									&& item.GetItem().GetCategoryId() == 5) {
								// Money items (TYPE_ITEM, category 5) show the amount. Other entries
								// show the name, plus a count when there is more than one.
								text = "『金 " + YEN(itemNum) + "』取得";
							}
							else {
								text = "『" + item.GetName() + "』";
								if(itemNum <= 1) {
									text += "入手";
								}
								else {
									if(item.type_ == DataPack.TYPE_ITEM) {
										text += " " + item.GetItem().GetNumText(itemNum) + "入手";
									}
									else {
										text += " " + itemNum + "个入手";
									}
								}
							}
							SetNoticeMessage(text, false, item, 6, itemNum);
						}
						else if(noticeText_ == null) {
							// Items gain itemNum in stock. Entries that are neither items nor
							// parts add nothing.
							if(item.type_ == DataPack.TYPE_ITEM) {
								item.GetItem().AddStock(itemNum);
							}
							else if(item.type_ == DataPack.TYPE_PARTS) {
								// Parts are stocked once, whatever itemNum holds.
								apdat_.AddStockParts(item.GetParts());
							}
							script_.RemoveElementAt(0);
							continue;
						}
					}
				}
				else if(scriptId == SCR_BATTLE) { // Battle
					// 戦闘時の背景用にオフスクリーンイメージを作る
					// バトルフォームを直接表示しても上下にレターボックスがある画面になるので不可
					apdat_.imgOffScreen_ = Image.CreateImage(
							view_.GetGameWidth(), view_.GetGameHeight(), Image.Format.ARGB_8888, Image.Filter.FILTER_LINEAR);
					// A snapshot of the field at game size is drawn into imgOffScreen_ before
					// switching forms.
					Offscreen.Render(apdat_.imgOffScreen_,
							new Offscreen.RenderMethod((g, offscreen) => {
								// An exception from Draw is ignored and rendering still reports
								// true, so the switch to battle always goes ahead.
								try {
									Draw(g);
								}
								catch(System.Exception) {
								}
								return true;
							}));

					// バトルフォームに射程範囲を消す情報を渡す
					battleChip_ = (FieldChip)refs[0];

					FieldGroup group = (FieldGroup)refs[1];
					// A chip's group takes precedence over the passed group. If both are null, a
					// new enemy group is made, and the result is written back to refs[1].
					if(battleChip_ != null) { // グループで攻撃
						group = battleChip_.group_;
					}
					if(group == null) {
						group = field_.MakeEnemyGroup();
					}
					refs[1] = group;

					// Move to battle form.
					script_.RemoveElementAt(0);
					// The battle form gets both groups and takes over card_. card_ is cleared here
					// so it is not offered again on the field.
					encountUp_ = true;
					apdat_.frmBattle_.groups_ = new FieldGroup[] { myGroup_, group };
					apdat_.frmBattle_.card_ = card_;
					card_ = null;
					formMan_.ChangeCurrentForm(apdat_.frmBattle_);
					// The rest of script_ stays queued for later calls.
					break;
				}
				else if(scriptId == 20) { 
					// Field form is cut if used this script except scenario end.
					FieldChip chip = field_.GetMapChipFromPosition(unitX_, unitY_);
					// Only chips for which CheckEventFalg(2) returns true lose their event, their
					// group and the overwritable_ flag.
					if(chip.CheckEventFalg(2)) {
						chip.overwritable_ = false;
						chip.eventId_ = -1;
						chip.group_ = null;
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_MAPEVENT_STATE) {
					FieldChip chip = field_.GetMapChipFromPosition(unitX_, unitY_);
					// Chips numbered from 100 change their map event to state sp[2]. An event-8
					// chip given STATE_FINISH has opt_[4] set to 0, which the enter-event handler
					// checks.
					if(chip.eventId_ >= 100) {
						apdat_.mapEventData_[chip.eventId_ - 100].ChangeState(sp[2]);
					}
					else if(sp[2] == MapEventData.STATE_FINISH && chip.eventId_ == 8) {
						chip.fieldDropItem_.opt_[4] = 0;
					}
					// The group link is cleared for every chip reached here, whatever its event.
					chip.group_ = null; // 敵グループ断ち切る
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_COMMAND_BOX) { // Set command box mode.
					// For sp[2], sp[3] and sp[4], a value of -1 leaves that setting unchanged.
					// sp[5] == 1 is passed along with the mode.
					if(sp[2] != -1) {
						cmdBox_.SetMode(sp[2], sp[5] == 1);
					}
					if(sp[3] != -1) {
						cmdBox_.SetActive(sp[3] == 1);
					}
					if(sp[4] != -1) {
						cmdBox_.SetVisible(sp[4] == 1);
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_RANDOMEVENT_UNIT) { // Random event to unit.
					// refs[0] is the unit. sp[3] indexes randomEventData_, and sp[4] is the
					// starting value, whose meaning depends on the branch taken.
					FieldUnit unit = (FieldUnit)refs[0];
					Fighter fighter = unit.fighter_;
					StatusBox statusBox = unit.GetStatusBox();
					int value = sp[4];
					RandomEventData randomEvent = apdat_.randomEventData_[sp[3]];
					string text = null;
					if(randomEvent.id_ == RandomEventData.ID_HP) { // Recover AP.
						if(value > 0) {
							// value is a percentage of the maximum, with a minimum of 1. A maximum of
							// 250 at 10 gives 25, and a maximum of 50 at 1 gives 1.
							value = AppData.ClampMin(fighter.GetStatusLimit(0)[1] * value / 100, 1);
							fighter.AddStatus(0, value);
							text = "<co=0,112,192><0></co>AP回复！！ <co=0,112,192>+<1></co>";
						}
					}
					else if(randomEvent.id_ == RandomEventData.ID_FUEL) { // Recover FP.
						if(value > 0) {
							value = AppData.ClampMin(fighter.GetStatusLimit(1)[1] * value / 100, 1);
							fighter.AddStatus(1, value);
							text = "<co=0,112,192><0></co>FP回复！！ <co=0,112,192>+<1></co>";
						}
					}
					else if(randomEvent.Check(RandomEventData.FLAG_DAMAGE)) { // Accident attack.
						// For damage, value is a percentage of status 0's limit before
						// GetAccidentDamage adjusts it. A limit of 200 with 15 gives 30.
						value = fighter.GetStatusLimit(0)[1] * value / 100;
						value = fighter.GetAccidentDamage(randomEvent.attribute_, value);
						if(value > 0) {
							fighter.SubStatus(0, value);
							text = "对<co=0,112,192><0></co>造成伤害！！ <co=255,0,0><1></co>";
						}
						else {
							text = "<co=0,112,192><0></co>没有受到伤害";
						}
						// The final value is added even when it is not positive.
						fighter.unit_.accumulatedDamage_ += value; // It's not correct damage. 
					}
					else if(randomEvent.enchant_ != -1) {
						if(fighter.CheckEnchantPossible(randomEvent.enchant_, null)) {
							AddScriptAddEnchant(null, fighter, randomEvent.enchant_, 1, null);
							text = "<co=0,112,192><0></co>　<0><co=0,112,192>"
								+ apdat_.skillData_[randomEvent.enchant_].name_ + "</co>发生";
							// value is forced to 1 so the status box effect below plays. When the
							// enchant cannot apply, text stays null and no message is shown.
							value = 1;
						}
						else {
							value = 0;
						}
					}
					// A positive value plays the status box effect. A non-empty comments_[1]
					// replaces the branch's text. When no branch matched and sp[4] is positive,
					// this path still runs, and text may come only from comments_[1].
					if(value > 0) {
						statusBox.Effect(randomEvent.statusBoxType_, randomEvent, randomEvent.statusBoxEffect_);
						if(StringEx.Length(randomEvent.comments_[1]) > 0) {
							text = randomEvent.comments_[1];
						}
					}
					else {
						// A non-positive value replaces existing text with the no-effect message.
						// Branches that left text null stay silent.
						if(text != null) {
							text = "对<co=0,112,192><0></co>没有效果";
						}
					}
					if(text != null) {
						// The placeholders <0> and <1> take the fighter name and value, passed tab
						// separated.
						AddScriptMessage(Replace(text, fighter.GetNameP() + "\t" + value));
						AddScriptMessageWait(5);
					}
					// Only damage events queue a fall, and only when durability reaches 0 or
					// below.
					if(randomEvent.Check(RandomEventData.FLAG_DAMAGE) && fighter.GetDurability() <= 0) {
						AddScriptFighterState(fighter, Fighter.STATE_FALL);
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_FIGHTER_STATE) { // Fighter state.
					Fighter fighter = (Fighter)refs[0];
					// Besides the state change, a fall queues a message and a default wait.
					fighter.ChangeState(sp[2]);
					if(sp[2] == Fighter.STATE_FALL) {
						AddScriptMessage(Replace("<co=0,112,192><0></co><co=255,0,0>坠落</co>了…", fighter.GetNameP()));
						AddScriptMessageWait();
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_SCREEN_EFFECT) { // Screen effect.
					screenEffectType_ = sp[2];
					screenEffectFrame_ = 0;
					// The effect type is set and its frame restarts at 0. With sp[3] == 0 or type
					// -1, the entry ends at once. Otherwise it stays at the head and the call
					// ends.
					if(sp[3] == 0 || screenEffectType_ == -1) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ADD_ENCHANT) { // Add enchant.
					Fighter from = (Fighter)refs[0];
					Fighter target = (Fighter)refs[1];
					ItemData item = (ItemData)refs[2];
					// Adds enchant sp[2] at level sp[3] from refs[0] to refs[1], with refs[2] as
					// the item. -1 is passed for the third argument.
					target.AddEnchant(from, sp[2], sp[3], -1, item);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_DEL_ENCHANT) { // Del enchant.
					Fighter fighter = (Fighter)refs[0];
					apdat_.DelEnchant(fighter, sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_OPEN_MAPCHIP) { // Open mapchip.
					FieldChip[] chips = (FieldChip[])refs[0];
					// An empty chip array means the entry waits for the whole field. It ends once
					// no cell has blind_ from 1 to 99.
					if(chips.Length == 0) {
						bool done = true;
						for(int i = 0; i < field_.cellList_.Length; i++) {
							if(0 < field_.cellList_[i].blind_ && field_.cellList_[i].blind_ < 100) {
								done = false;
							}
						}
						if(done) {
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else {
						if(step == 0) {
							for(int i = 0; i < chips.Length; i++) {
								chips[i].Open();
							}
						}
						// The chips are opened on step 0. sp[2] == 0 ends the entry right away.
						// Any other value waits until every chip's blind_ is 0.
						bool done = sp[2] == 0;
						if(!done) {
							done = true;
							for(int i = 0; i < chips.Length; i++) {
								if(chips[i].blind_ != 0) {
									done = false;
								}
							}
						}
						if(done) {
							script_.RemoveElementAt(0);
							continue;
						}
					}
				}
				else if(scriptId == SCR_ENCOUNT_GAUGE_UP) { // Add encount gauge.
					encountGauge_ += sp[2];
					// A maximum of -1 means the gauge never triggers a raid.
					if(GetEncountGaugeMax() != -1 && encountGauge_ >= GetEncountGaugeMax()) {
						AddScriptRaidEnemy();
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_RAID_ENEMY) { // Raid enemy.
					// The group is made once and kept in refs[0], so the same group reaches the
					// battle.
					if(refs[0] == null) {
						refs[0] = field_.MakeEnemyGroup();
					}
					// Step 0 picks the first of the four DIRECT1 neighbours that is a cell or a
					// way. It expects at least one. With none, dir stays -1 and indexing
					// ARROW_OFFSET with it throws.
					if(step == 0) {
						int[] cell = Field.GetCellLocation(unitX_, unitY_);
						int cellX = cell[0];
						int cellY = cell[1];
						int dir = -1;
						for(int i = 0; i < 4; i++) {
							int d = i % 4;
							FieldChip chip = field_.GetMapChip(cellX + AppData.DIRECT1[d][0], cellY + AppData.DIRECT1[d][1]);
							if(chip != null) {
								if(chip.IsCell() || chip.IsWay()) {
									dir = d;
									break;
								}
							}
						}
						// Two points along that direction's offset are stored back into sp: ten
						// times the offset from the cell centre in sp[2],sp[3], and one times in
						// sp[4],sp[5]. sp[6] is 1 for directions 0 and 1, and 0 otherwise.
						int[] center = Field.GetCellCenter(cellX, cellY);
						int[] offset = ARROW_OFFSET[dir];
						sp[2] = center[0] + offset[0] * 10;
						sp[3] = center[1] + offset[1] * 10;
						sp[4] = center[0] + offset[0] * 1;
						sp[5] = center[1] + offset[1] * 1;
						if(dir == 0 || dir == 1) {
							sp[6] = 1;
						}
						else {
							sp[6] = 0;
						}
					}
					// After 20 calls, a notice and a battle against the group kept in refs[0] are
					// queued, and the entry ends.
					if(step >= 20) {
						AddScriptNotice("敌袭！！", true, 32);
						AddScriptBattle(null, (FieldGroup)refs[0]);
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ENCHANT) { // Exec fggter enchant.
					// Units that are missing or not at the front are skipped. Each remaining
					// unit's enchants tick once, and AutoHeal runs for that unit afterwards.
					for(int i = 0; i < myGroup_.units_.Length; i++) {
						FieldUnit unit = myGroup_.units_[i];
						if(unit == null || !unit.IsExistFront()) {
							continue;
						}
						Fighter fighter = unit.fighter_;
						for(int j = 0; j < fighter.enchants_.Size(); j++) {
							Fighter.Enchant enchant = (Fighter.Enchant)fighter.enchants_.ElementAt(j);
							int level = enchant.level_;
							// A turn_ of -1 never expires. Any other value drops by one per pass,
							// and the enchant is deleted at 0. The j-- keeps the index on the
							// element that slid into its place.
							if(enchant.turn_ != -1) {
								if((enchant.turn_ -= 1) <= 0) {
									apdat_.DelEnchant(fighter, enchant);
									j--;
									continue;
								}
							}
							// Only enchants with a skill run. They execute it and react to each
							// result row, whose first element is a kind and whose second element
							// is a signed amount.
							if(enchant.skillId_ != -1) {
								StatusBox statusBox = unit.GetStatusBox();
								SkillData skill = enchant.GetSkill();
								ItemData item = enchant.GetItem();
								int[][] results = fighter.ExecuteSkill(enchant.from_ != null
										? enchant.from_.unit_ : null, enchant.iq_, skill, level,
										enchant.useAuraLevel_, true, item);
								if(results != null) {
									for(int k = 0; k < results.Length; k++) {
										// Kinds 12 and 45 always play the apply effect with a
										// shock. For kinds 0, 1, 10 and 11, a negative amount
										// plays it with default box 3, and kind 0 uses box 0 with
										// a shock instead. A positive amount uses box 1, and 0
										// does nothing. An enchantStatusBoxApply_ other than -1
										// overrides the default box.
										int kind = results[k][0];
										if(kind == 12
												|| kind == 45) {
											apdat_.PlaySe(skill.enchantSeApply_);
											statusBox.Effect(skill.enchantStatusBoxApply_ != -1 ? skill.enchantStatusBoxApply_ : 0,
													null, skill.enchantEffectApply_);
											statusBox.Shock();
										}
										else if(kind == 10
												|| kind == 11
												|| kind == 0 || kind == 1) {
											if(kind == 0 && results[k][1] < 0) {
												apdat_.PlaySe(skill.enchantSeApply_);
												statusBox.Effect(skill.enchantStatusBoxApply_ != -1 ? skill.enchantStatusBoxApply_ : 0,
														null, skill.enchantEffectApply_);
												statusBox.Shock();
											}
											else if(results[k][1] < 0) {
												apdat_.PlaySe(skill.enchantSeApply_);
												statusBox.Effect(skill.enchantStatusBoxApply_ != -1 ? skill.enchantStatusBoxApply_ : 3,
														null, skill.enchantEffectApply_);
											}
											else if(results[k][1] > 0) {
												apdat_.PlaySe(skill.enchantSeApply_);
												statusBox.Effect(skill.enchantStatusBoxApply_ != -1 ? skill.enchantStatusBoxApply_ : 1,
														null, skill.enchantEffectApply_);
											}
										}
									}
									// Checked after each enchant's results, so a fighter whose
									// durability drops to 0 or below gets a fall queued.
									if(fighter.GetDurability() <= 0) {
										AddScriptFighterState(fighter, Fighter.STATE_FALL);
									}
								}
							}
						}
						// Runs for every front unit, including units with no enchants.
						fighter.AutoHeal();
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 32) { // Pay cost when move end.
					// Every front unit pays its move fuel cost. Units with an airplane_ and a
					// pilot whose id_ is not 1 may then trigger one-time events.
					for(int i = 0; i < myGroup_.units_.Length; i++) {
						FieldUnit unit = myGroup_.units_[i];
						if(unit == null || !unit.IsExistFront()) {
							continue;
						}
						Fighter fighter = unit.fighter_;
						fighter.SubFuel(fighter.GetFuelConsumeMove());
						if(fighter.airplane_ != null && fighter.pilot_.id_ != 1) {
							try {
								// Event 146 fires when fuel is above 0 and below 30% of its limit.
								// Event 147 fires when fuel is at 0 or below. With a limit of 300,
								// the threshold is 90, so fuel of 50 triggers 146. Each event runs
								// only if CheckAlreadyEvent reports it has not run yet. Exceptions
								// are ignored.
								if(!apdat_.CheckAlreadyEvent(146) && fighter.GetStatus(1) > 0
										&& fighter.GetStatus(1) < fighter.GetStatusLimit(1)[1] * 30 / 100) {
									apdat_.ExecEvent(146, fighter.GetNameP());
								}
								if(!apdat_.CheckAlreadyEvent(147) && fighter.status_[1] <= 0) {
									apdat_.ExecEvent(147, fighter.GetNameP());
								}
							}
							catch(System.Exception ignore) {
							}
						}
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_PICK_ITEM) { // Pick item.
					FieldChip chip = field_.GetMapChipFromPosition(unitX_, unitY_);
					// Step 1 starts a sparkle effect at the chip's centre. Step 3 collects the
					// drop. Steps 0 and 2 only wait.
					if(step == 1) {
						int[] center = Field.GetCellCenter(chip.xi_, chip.yi_);
						int y = center[1] + 2;
						apdat_.AddEffectKirakira(null, null, center[0], y, 4, y * 200 + 10);
					}
					// The drop leaves the stage list, its opt_[0] count goes into stock, and a
					// wait and a notice are queued. The entry ends at step 3 even when the chip
					// holds no drop.
					if(step == 3) {
						if(chip.fieldDropItem_ != null) {
							DataPack drop = chip.fieldDropItem_;
							field_.stage_.fieldDropItems_.RemoveElement(drop);
							Item item = drop.GetItem();
							item.AddStock(drop.opt_[0]);
							AddScriptWait(5);
							string text = "『" + item.GetName() + "』";
							if(drop.opt_[0] > 1) {
								text += item.GetNumText(drop.opt_[0]);
							}
							AddScriptNotice(text + "捡到了！", false, drop, 6);
							chip.fieldDropItem_ = null;
						}
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ADV_EVENT) { // Execute adv script.
					// When a quest is present, save slot 6 is set to the quest's chara_, or to
					// client_ when chara_ is -1, before its adv script runs. Exceptions are
					// ignored.
					if(step == 0 && field_.quest_ != null) {
						try {
							Quest quest = field_.quest_;
							apdat_.save_.ints[6] = 
									(SecureInt)(quest.data_.chara_ != -1 ? quest.data_.chara_ : quest.client_);
							apdat_.ExecuteScript(quest.data_.advEventScript_, false,
									quest.GetScriptArgument(), null, 0);
						}
						catch(System.Exception ignore) {
						}
					}
					// The entry always holds the head for exactly one call.
					if(step >= 1) { // Non wait.
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_STATE) { // Change state.
					ChangeState(sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_ADD_AURAGAUGE) { // Add aura gauge.
					// sp[2] is in hundredths, so 150 adds 1.5.
					apdat_.AddAuraGauge((float)sp[2] / 100);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_BIND_EVENT) { // Bind event script.
					// Stores sp[3] in save slot 6, then runs event sp[2] with refs[0] as its text
					// argument. The entry is removed on the next call.
					if(step == 0) {
						apdat_.save_.ints[6] = (SecureInt)sp[3];
						try {
							apdat_.ExecEvent(sp[2], (string)refs[0]);
						}
						catch(System.Exception ignore) {
						}
					}
					else {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CHIP_SCRIPT) { // Execute chip script.
					// Runs the chip script in refs[1] on the chip in refs[0] once and ignores
					// exceptions. The entry is removed on the following call.
					if(step == 0) {
						try {
							((FieldChip)refs[0]).ExecuteScript((int[][])refs[1]);
						}
						catch(System.Exception ignore) {
						}
					}
					else {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_WAIT_CMDBOX) { // Wait command box.
					// Waits until GetFirstScriptId returns -1.
					if(cmdBox_.GetFirstScriptId() == -1) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_PASSAGE_TURN) { // Advance one turn.
					// On step 0 the turn passes. A false result queues a command box wait, a
					// 10-call wait and result 4. A true result queues an enchant tick. The entry
					// itself ends at step 10.
					if(step == 0) {
						if(!field_.PassageTurn()) {
							AddScriptWaitCommandBox();
							AddScriptWait(10);
							AddScriptChangeResult(4);
						}
						else {
							AddScriptEnchant();
						}
					}
					else if(step >= 10) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CHANGE_RESULT) { // Change result.
					// The entry is removed before ChangeResult runs, unlike id 3.
					script_.RemoveElementAt(0);
					ChangeResult(sp[2]);
					continue;
				}
				else if(scriptId == SCR_RESCUE) {
					// Save slot 75 is set to the quest's id before result 5 is applied.
					apdat_.save_.ints[75] = (SecureInt)((Quest)refs[0]).id_;
					script_.RemoveElementAt(0);
					ChangeResult(5);
					continue;
				}
				else if(scriptId == SCR_CELL_JUMP) { // Cell jump the unit.
					// Works like the camera move, with a minimum of 4 frames. The unit follows the
					// eased path without moving the camera. sp[7] must not be 0.
					if(step == 0) {
						int distX = sp[2] - unitX_;
						int distY = sp[3] - unitY_;
						sp[4] = unitX_;
						sp[5] = unitY_;

						/* Uniform speed. */
						sp[6] = AppData.ClampMin((int)FastMath.Sqrt((float)(distX * distX + distY * distY)) * 100 / sp[7] / 20, 4);
					}
					unitX_ = Graph.Easing(sp[4], sp[2], sp[6], step + 1, 80);
					unitY_ = Graph.Easing(sp[5], sp[3], sp[6], step + 1, 80);
					SetUnitPosition(unitX_, unitY_, false);
					if(step + 1 >= sp[6]) { // Last.
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CHECKPOINT) { // Progress on checkpoint.
					MapEventData mapEvent = (MapEventData)refs[0];
					if(step == 0) {
						sp[2] = unitH_;
					}
					if(step < 10) {
						// Steps 0 to 9 ease the height from the value saved in sp[2] toward 5.
						// Steps 10 to 19 hold.
						unitH_ = Graph.Easing(sp[2], 5, 10, step, 40);
					}
					// At step 20 the checkpoint is recorded and finished, and a notice is queued.
					// The same entry is appended to the back and removed from the front. Because
					// sp is shared, it resumes at step 21 when it reaches the head again.
					if(step == 20) {
						apdat_.save_.ints[131] = (SecureInt)mapEvent.id_;
						mapEvent.ChangeState(MapEventData.STATE_FINISH);
						AddScriptNotice("启动了检查点！", false, null);
						script_.Add(script_.FirstElement());
						script_.RemoveElementAt(0);
						continue;
					}
					// From step 21 on, the height eases back to the saved value, and the entry
					// ends at step 30.
					if(step >= 20) {
						unitH_ = Graph.Easing(5, sp[2], 10, step - 20, 40);
					}
					if(step >= 30) { // Last.
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CONTACT) { // Hit other team.
					OtherTeam team = null;
					// Step 0 looks for another team in state 0 or 1 on the unit's cell. With none,
					// the entry ends at once.
					if(step == 0) {
						int[] cell = Field.GetCellLocation(unitX_, unitY_);
						int cellX = cell[0];
						int cellY = cell[1];
						for(int i = 0; i < otherTeams_.Count; i++) {
							OtherTeam other = (OtherTeam)otherTeams_[i];
							if(!(other.state_ == 0 || other.state_ == 1)) { // Skip.
								continue;
							}
							cell = Field.GetCellLocation(other.unitX_, other.unitY_);
							if(cellX == cell[0] && cellY == cell[1]) {
								team = other;
								break;
							}
						}
						if(team == null) {
							script_.RemoveElementAt(0);
							continue;
						}
						// The found team is written back into the entry, so later calls read it
						// from refs[0].
						refs = new object[] { team };
						scriptInfo[1] = refs;
						apdat_.PlaySe(8);
						apdat_.challengeContact_ = team;
					}
					team = (OtherTeam)refs[0];
					// Timing uses the team's contactFrame_ rather than the step counter. The
					// dialog opens at 20, and the counter is reset to 0 when the entry ends at 30.
					team.contactFrame_++;
					if(team.contactFrame_ == 20) {
						dialog_ = new SubForm(167);
						dialog_.object_ = team;
						Push(dialog_);
					}
					if(team.contactFrame_ >= 30) {
						team.contactFrame_ = 0;
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CONTACT_MAP) {
					// Step 0 runs event 522 and step 1 opens the listed cells. At step 20 the
					// entry runs event 524, sets challengeContact_ to state 2 and ends.
					if(step == 0) {
						apdat_.ExecEvent(522);
					}
					if(step == 1) {
						// Each row of refs[0] is an (x, y) pair, so mapchips_ is indexed with the
						// y value first.
						int[][] cells = (int[][])refs[0];
						for(int i = 0; i < cells.Length; i++) {
							field_.mapchips_[cells[i][1]][cells[i][0]].Open();
						}
						apdat_.PlaySe(22);
					}
					if(step >= 20) {
						apdat_.ExecEvent(524);
						apdat_.challengeContact_.ChangeState(2);
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CONTACT_GIFT) { // Get stock.
					// Step 0 runs event 521 and step 1 pushes a gift dialog. From step 2 the entry
					// runs event 524, sets challengeContact_ to state 2 and ends.
					if(step == 0) {
						apdat_.ExecEvent(521);
					}
					if(step == 1) {
						// The dialog carries a random item built for the stage's attribute, and
						// the contacted team's pilot as its character.
						SubForm dialog = new SubForm(126);
						dialog.data_ = apdat_.MakeRandomItem(-12,
								1, field_.stage_.GetAttribute(), false, field_.stage_);
						dialog.chara_ = apdat_.challengeContact_.unit_.fighter_.pilot_;
						dialog.arg1_ = 1;
						Push(dialog);
					}
					if(step >= 2) { // Last.
						apdat_.ExecEvent(524);
						apdat_.challengeContact_.ChangeState(2);
						script_.RemoveElementAt(0);
						continue;
					}
				}
			}
			finally {
				insertScriptIndex_ = -1;
			}
			// Reached only when the head entry still needs more calls. The rest of the queue waits
			// for the next call.
			break;
		}
	}
	}
}
