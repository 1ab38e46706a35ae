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
	/// Runs queued steps from the head. A step that finishes removes itself and continues, so any
	/// number of instant steps run in one call. A step still in progress falls through to the final
	/// break and resumes next frame. Each entry is {int[] params, object[] refs}, with params[0]
	/// the id and params[1] the frame counter.
	/// </summary>
	public void ExecFieldScript() {
		while(script_.Size() > 0) {
			// This is 1 only while a step runs; the finally block sets it back to -1 even when a
			// step breaks out or throws.
			insertScriptIndex_ = 1;
			/* Exec script. */
			try {
				object[] scriptInfo = (object[])script_.FirstElement();
				int[] sp = (int[])scriptInfo[0];
				object[] sl = (object[])scriptInfo[1];
				int scriptId = sp[0];
				int step = sp[1];
				// The counter advances before dispatch, so each branch sees 0 on its first frame.
				// The entry keeps its own count for as long as it stays queued.
				sp[1]++;
				if(scriptId == 0) { // Move unit by integer.
					bool he = sp[7] == 1;
					if(step == 0) {
						sp[4] = unitX_;
						sp[5] = unitY_;
						/* Avoid cell event. */
						int[] cc = Field.GetCellLocation(sp[2], sp[3]);
						// This only applies in immediate mode, on the first frame, and when no
						// further move step follows. If the target cell holds event 1 and lies
						// below the unit, the target shifts by (+4, -8) so the unit stops short of
						// that cell.
						if(field_.mapchips_[cc[1]][cc[0]].eventId_ == 1 && sp[6] == -1) {
							if(script_.Size() == 1 || ((int[])((object[])script_.ElementAt(1))[0])[0] != 0) {
								if(unitY_ < sp[3]) {
									sp[2] += 4;
									sp[3] += -8;
								}
							}
						}
					}
					if(sp[6] == -1) { // Immediate.
						bool move = false;
						if(1 < script_.Size()) {
							int[] spNext = (int[])((object[])script_.ElementAt(1))[0];
							if(spNext[0] == 0) {
								move = true;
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
						// Strides are doubled: a move down in the same column becomes (-4, +4) per
						// frame, and a horizontal move becomes ±4.
						dx *= 2;
						dy *= 2;
						// Vertical moves only set direction 0 when dx is positive, that is, when
						// moving up. Moving down keeps the previous direction.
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
						int sm = sp[2] - unitX_;
						int sn = sp[3] - unitY_;
						SetUnitPosition(unitX_ + dx, unitY_ + dy, he);
						int so = sp[2] - unitX_;
						int sq = sp[3] - unitY_;
						
						/* Check checkpoint. */
						if((dy == 0 && sm * so <= 0) || (dy != 0 && sn * sq <= 0)) {
							script_.RemoveElementAt(0);
							// When another move follows, the loop breaks after this so the next
							// move starts next frame, keeping one stride per frame. Otherwise the
							// rest of the queue runs in this call.
							if(!move) {
								continue;
							}
						}
					}
					else {
						// Easing gets step + 1 so the last frame lands on the target. The final
						// frame also sets the exact target position.
						int tmpx = Graph.Easing(sp[4], sp[2],
								sp[6], step + 1, 0);
						int tmpy = Graph.Easing(sp[5], sp[3],
								sp[6], step + 1, 0);

						// Decide direction.
						int sr = tmpx - unitX_;
						int ss = tmpy - unitY_;
						if(ss == 0) {
							if(sr > 0) {
								unitDir_ = 0;
							}
							else if(sr < 0) {
								unitDir_ = 1;
							}
						}
						SetUnitPosition(unitX_ + sr, unitY_ + ss, he);
						if(step >= sp[6] - 1) {
							SetUnitPosition(sp[2], sp[3], he);
							script_.RemoveElementAt(0);
							continue;
						}
					}
				}
				else if(scriptId == 2) { // Wait.
					// Removed on the call where step reaches sp[2], after sp[2] full frames; the
					// queue then continues in that same call.
					if(step >= sp[2]) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == 1) { // Enter event.
					// Exec cell event.
					int[] st = Field.GetCellLocation(unitX_, unitY_);
					FieldChip su = field_.mapchips_[st[1]][st[0]];
					// The entry is removed first, so a skipped event leaves nothing behind. Ids -1
					// and 3 have no event. Ids 100 and up index mapEventData_ with an offset of
					// 100. Id 8 is a drop, and its opt_[4] of 0 marks it defeated.
					script_.RemoveElementAt(0);
					int sv = su.GetEventId();
					if(sv == -1 || sv == 3) {
						// No event.
						continue;
					}
					else if(sv >= 100) {
						if(apdat_.mapEventData_[sv - 100].state_ == 2) {
							// Cleared event.
							continue;
						}
					}
					else if(sv == 8) {
						if(su.fieldDropItem_.opt_[4] == 0) {
							// Defeated event.
							continue;
						}
					}
					
					// Save.
					eventBackupScript_ = script_;
					script_ = new Vector();

					eventChip_ = su;
					eventMode_ = 0;
					ChangeState(5);
					break;
				}
				else if(scriptId == 4) { // Add message line.
					cmdBox_.AddScriptMessage((string)sl[0], sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 5) { // Clear all message lines.
					cmdBox_.AddScriptClearMessage();
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 7) { // Wait for pushing A.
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
						// This is dropped without waiting when a push-wait step follows, since
						// that step holds the queue until the box empties.
						int[] nextsp = (int[])((object[])script_.ElementAt(1))[0];
						if(nextsp[0] == 7) {
							script_.RemoveElementAt(0);
							continue;
						}
					}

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
					Fighter su = (Fighter)sl[0];
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 9) { // Open levelup.
					Fighter sv = (Fighter)sl[0];
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 10) { // Add fighter to member list.
					apdat_.objects_.AddElement((int[])sl[0]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 11) { // Play se.
					apdat_.PlaySe(sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 3) { // Change result form.
					ChangeResult(0);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 12) { // Callback to advance.
					cmdBox_.AddScriptMode(2);
					cmdBox_.AddScriptVisible(true);
					if(card_ != null) {
						cmdBox_.AddScriptCardUse(card_);
					}
					ChangeState(1);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_CAMERA) { // Set viewpoint.
					int[] sx = GetCameraPosition(sp[2] + VIEW_W / 4, sp[3] - 20);
					if(step == 0) {
						sp[4] = camX_;
						sp[5] = camY_;

						/* Uniform speed. */
						int sy = sx[0] - camX_;
						int sz = sx[1] - camY_;
						// The frame count grows with distance and shrinks with sp[7], with a
						// minimum of 2. A distance of 200 with sp[7] at 100 gives 200*100/100/20 =
						// 10 frames.
						sp[6] = AppData.ClampMin((int)FastMath.Sqrt((float)(sy * sy + sz * sz)) * 100 / sp[7] / 20, 2);
					}
					camX_ = Graph.Easing(sp[4], sx[0], sp[6], step + 1, 80);
					camY_ = Graph.Easing(sp[5], sx[1], sp[6], step + 1, 80);
					if(step + 1 >= sp[6]) { // Last.
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ALTITUDE) { // Set unit altitude.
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
					if(step == 0) {
						int[] sr = Field.GetCellLocation(unitX_, unitY_);
						FieldChip ss = field_.mapchips_[sr[1]][sr[0]];
						eventChip_ = ss;
						apdat_.PlaySe(8);
					}
					if(step >= sp[2]) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_NOTICE) { /* Notice */
					if(step == 0) {
						SetNoticeMessage((string)sl[0], sp[2] == 1, (DataPack)sl[1], sp[3]);
					}
					else if(noticeText_ == null) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_GETITEM) { /* Get item */
					DataPack ep = (DataPack)sl[0];
					int eq = sp[2];
					// Nothing happens for the first 10 frames. The notice opens at step 10, and
					// the stock is added only after the notice has closed.
					int em = step - 10;
					if(em >= 0) {
						if(em == 0) {
							string en = string.Empty;
							if(ep.type_ == 10
									&& ep.GetItem().GetCategoryId() == 5) {
								// Money items (type 10, category 5) show the amount. Other entries
								// show the name, plus a count when there is more than one.
								en = "『金 " + YEN(eq) + "』取得";
							}
							else {
								en = "『" + ep.GetName() + "』";
								if(eq <= 1) {
									en += "入手";
								}
								else {
									if(ep.type_ == 10) {
										en += " " + ep.GetItem().GetNumText(eq) + "入手";
									}
									else {
										en += " " + eq + "个入手";
									}
								}
							}
							SetNoticeMessage(en, false, ep, 6, eq);
						}
						else if(noticeText_ == null) {
							if(ep.type_ == 10) {
								ep.GetItem().AddStock(eq);
							}
							else if(ep.type_ == 0) {
								// Parts are stocked once, whatever eq holds.
								apdat_.AddStockParts(ep.GetParts());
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
					Offscreen.Render(apdat_.imgOffScreen_,
							new Offscreen.RenderMethod((g, offscreen) => {
								try {
									Draw(g);
								}
								catch(System.Exception) {
								}
								return true;
							}));

					// バトルフォームに射程範囲を消す情報を渡す
					battleChip_ = (FieldChip)sl[0];

					FieldGroup ew = (FieldGroup)sl[1];
					// A chip's group takes precedence over the passed group. If both are null, a
					// new enemy group is made, and the result is written back to sl[1].
					if(battleChip_ != null) { // グループで攻撃
						ew = battleChip_.group_;
					}
					if(ew == null) {
						ew = field_.MakeEnemyGroup();
					}
					sl[1] = ew;

					// Move to battle form.
					script_.RemoveElementAt(0);
					// The step is already removed, and the card passes to the battle form and is
					// cleared here. The break leaves the rest of the queue in script_.
					encountUp_ = true;
					apdat_.frmBattle_.groups_ = new FieldGroup[] { myGroup_, ew };
					apdat_.frmBattle_.card_ = card_;
					card_ = null;
					formMan_.ChangeCurrentForm(apdat_.frmBattle_);
					break;
				}
				else if(scriptId == 20) { 
					// Field form is cut if used this script except scenario end.
					FieldChip ex = field_.GetMapChipFromPosition(unitX_, unitY_);
					if(ex.CheckEventFalg(2)) {
						ex.overwritable_ = false;
						ex.eventId_ = -1;
						ex.group_ = null;
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_MAPEVENT_STATE) {
					FieldChip ey = field_.GetMapChipFromPosition(unitX_, unitY_);
					if(ey.eventId_ >= 100) {
						apdat_.mapEventData_[ey.eventId_ - 100].ChangeState(sp[2]);
					}
					else if(sp[2] == 2 && ey.eventId_ == 8) {
						// This is the opt_[4] of 0 that the enter-event step reads as a defeated
						// drop.
						ey.fieldDropItem_.opt_[4] = 0;
					}
					ey.group_ = null; // 敵グループ断ち切る
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_COMMAND_BOX) { // Set command box mode.
					// A value of -1 in sp[2], sp[3] or sp[4] leaves that setting unchanged.
					if(sp[2] != -1) {
						cmdBox_.SetMode((int)sp[2], sp[5] == 1);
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
					FieldUnit ka = (FieldUnit)sl[0];
					Fighter kb = ka.fighter_;
					StatusBox kc = ka.GetStatusBox();
					int kd = sp[4];
					RandomEventData ke = apdat_.randomEventData_[sp[3]];
					string kf = null;
					if(ke.id_ == 11) { // Recover AP.
						if(kd > 0) {
							// kd is a percentage of the maximum, with a minimum of 1. A maximum of
							// 250 at 10 gives 25, and a maximum of 50 at 1 gives 1.
							kd = AppData.ClampMin(kb.GetStatusLimit(0)[1] * kd / 100, 1);
							kb.AddStatus(0, kd);
							kf = "<co=0,112,192><0></co>AP回复！！ <co=0,112,192>+<1></co>";
						}
					}
					else if(ke.id_ == 12) { // Recover FP.
						if(kd > 0) {
							kd = AppData.ClampMin(kb.GetStatusLimit(1)[1] * kd / 100, 1);
							kb.AddStatus(1, kd);
							kf = "<co=0,112,192><0></co>FP回复！！ <co=0,112,192>+<1></co>";
						}
					}
					else if(ke.Check(16)) { // Accident attack.
						kd = kb.GetStatusLimit(0)[1] * kd / 100;
						kd = kb.GetAccidentDamage(ke.attribute_, kd);
						if(kd > 0) {
							kb.SubStatus(0, kd);
							kf = "对<co=0,112,192><0></co>造成伤害！！ <co=255,0,0><1></co>";
						}
						else {
							kf = "<co=0,112,192><0></co>没有受到伤害";
						}
						kb.unit_.accumulatedDamage_ += kd; // It's not correct damage. 
					}
					else if(ke.enchant_ != -1) {
						if(kb.CheckEnchantPossible(ke.enchant_, null)) {
							AddScriptAddEnchant(null, kb, ke.enchant_, 1, null);
							kf = "<co=0,112,192><0></co>　<0><co=0,112,192>"
								+ apdat_.skillData_[ke.enchant_].name_ + "</co>发生";
							// kd is forced to 1 so the status box effect below plays. When the
							// enchant cannot apply, kf stays null and no message is shown.
							kd = 1;
						}
						else {
							kd = 0;
						}
					}
					// A nonempty comments_[1] replaces the built message whenever the event took
					// effect.
					if(kd > 0) {
						kc.Effect(ke.statusBoxType_, ke, ke.statusBoxEffect_);
						if(StringEx.Length(ke.comments_[1]) > 0) {
							kf = ke.comments_[1];
						}
					}
					else {
						if(kf != null) {
							kf = "对<co=0,112,192><0></co>没有效果";
						}
					}
					if(kf != null) {
						// The placeholders <0> and <1> take the fighter name and kd, passed tab
						// separated.
						AddScriptMessage(Replace(kf, kb.GetNameP() + "\t" + kd));
						AddScriptMessageWait(5);
					}
					// A fall is queued after the message when an accident leaves no durability.
					if(ke.Check(16) && kb.GetDurability() <= 0) {
						AddScriptFighterState(kb, 3);
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_FIGHTER_STATE) { // Fighter state.
					Fighter ki = (Fighter)sl[0];
					ki.ChangeState(sp[2]);
					if(sp[2] == 3) { // Fall
						AddScriptMessage(Replace("<co=0,112,192><0></co><co=255,0,0>坠落</co>了…", ki.GetNameP()));
						AddScriptMessageWait();
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_SCREEN_EFFECT) { // Screen effect.
					screenEffectType_ = sp[2];
					screenEffectFrame_ = 0;
					if(sp[3] == 0 || screenEffectType_ == -1) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ADD_ENCHANT) { // Add enchant.
					Fighter kj = (Fighter)sl[0];
					Fighter kk = (Fighter)sl[1];
					ItemData kl = (ItemData)sl[2];
					kk.AddEnchant(kj, sp[2], sp[3], -1, kl);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_DEL_ENCHANT) { // Del enchant.
					Fighter km = (Fighter)sl[0];
					ItemData kn = (ItemData)sl[1];
					apdat_.DelEnchant(km, sp[2]);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_OPEN_MAPCHIP) { // Open mapchip.
					FieldChip[] ko = (FieldChip[])sl[0];
					// With no chips given, this waits until no cell has a blind_ value between 1
					// and 99.
					if(ko.Length == 0) {
						bool kp = true;
						for(int ju = 0; ju < field_.cellList_.Length; ju++) {
							if(0 < field_.cellList_[ju].blind_ && field_.cellList_[ju].blind_ < 100) {
								kp = false;
							}
						}
						if(kp) {
							script_.RemoveElementAt(0);
							continue;
						}
					}
					else {
						if(step == 0) {
							for(int jw = 0; jw < ko.Length; jw++) {
								ko[jw].Open();
							}
						}
						// An sp[2] of 0 means the step does not wait for the opened chips to reach
						// a blind_ of 0.
						bool ky = sp[2] == 0;
						if(!ky) {
							ky = true;
							for(int ck = 0; ck < ko.Length; ck++) {
								if(ko[ck].blind_ != 0) {
									ky = false;
								}
							}
						}
						if(ky) {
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
					// The group is made once and kept in sl[0], so the same group reaches the
					// battle.
					if(sl[0] == null) {
						sl[0] = field_.MakeEnemyGroup();
					}
					if(step == 0) {
						int[] al = Field.GetCellLocation(unitX_, unitY_);
						int cl = al[0];
						int bo = al[1];
						int dn = -1;
						// This takes the first neighbour in DIRECT1 order that is a cell or a way.
						// The enemy starts 10 offsets out from the cell centre in that direction
						// and ends 1 offset out.
						for(int ga = 0; ga < 4; ga++) {
							int kq = ga % 4;
							FieldChip kr = field_.GetMapChip(cl + AppData.DIRECT1[kq][0], bo + AppData.DIRECT1[kq][1]);
							if(kr != null) {
								if(kr.IsCell() || kr.IsWay()) {
									dn = kq;
									break;
								}
							}
						}
						int[] ks = Field.GetCellCenter(cl, bo);
						int[][] kt = new int[][] { new int[] { 1, -2 }, new int[] { 2, 0 }, new int[] { -1, 2 }, new int[] { -2, 0 } };
						int[] ku = kt[dn];
						sp[2] = ks[0] + ku[0] * 10;
						sp[3] = ks[1] + ku[1] * 10;
						sp[4] = ks[0] + ku[0] * 1;
						sp[5] = ks[1] + ku[1] * 1;
						if(dn == 0 || dn == 1) {
							sp[6] = 1;
						}
						else {
							sp[6] = 0;
						}
					}
					// After 20 frames, the notice and the battle are queued in that order.
					if(step >= 20) {
						AddScriptNotice("敌袭！！", true, 32);
						AddScriptBattle((FieldChip)null, (FieldGroup)sl[0]);
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ENCHANT) { // Exec fggter enchant.
					for(int dk = 0; dk < myGroup_.units_.Length; dk++) {
						FieldUnit gj = myGroup_.units_[dk];
						if(gj == null || !gj.IsExistFront()) {
							continue;
						}
						Fighter gk = gj.fighter_;
						for(int gr = 0; gr < gk.enchants_.Size(); gr++) {
							Fighter.Enchant gs = (Fighter.Enchant)gk.enchants_.ElementAt(gr);
							int gt = gs.level_;
							// A turn_ of -1 never expires. Any other value drops by one per pass,
							// and the enchant is deleted at 0. The gr-- keeps the index on the
							// element that slid into its place.
							if(gs.turn_ != -1) {
								if((gs.turn_ -= 1) <= 0) {
									apdat_.DelEnchant(gk, gs);
									gr--;
									continue;
								}
							}
							if(gs.skillId_ != -1) {
								StatusBox gu = gj.GetStatusBox();
								SkillData gv = gs.GetSkill();
								ItemData gw = gs.GetItem();
								int[][] gx = gk.ExecuteSkill(gs.from_ != null
										? gs.from_.unit_ : null, gs.iq_, gv, gt,
										gs.useAuraLevel_, true, gw);
								if(gx != null) {
									for(int gy = 0; gy < gx.Length; gy++) {
										// Each result row is {kind, amount}. Negative amounts
										// default to box 3 and positive ones to box 1, unless the
										// skill sets its own box. Kind 0 with a negative amount
										// uses box 0 and shakes.
										int gz = gx[gy][0];
										if(gz == 12
												|| gz == SCR_CHECKPOINT) {
											apdat_.PlaySe(gv.enchantSeApply_);
											gu.Effect(gv.enchantStatusBoxApply_ != -1 ? gv.enchantStatusBoxApply_ : 0,
													null, gv.enchantEffectApply_);
											gu.Shock();
										}
										else if(gz == 10
												|| gz == 11
												|| gz == 0 || gz == 1) {
											if(gz == 0 && gx[gy][1] < 0) {
												apdat_.PlaySe(gv.enchantSeApply_);
												gu.Effect(gv.enchantStatusBoxApply_ != -1 ? gv.enchantStatusBoxApply_ : 0,
														null, gv.enchantEffectApply_);
												gu.Shock();
											}
											else if(gx[gy][1] < 0) {
												apdat_.PlaySe(gv.enchantSeApply_);
												gu.Effect(gv.enchantStatusBoxApply_ != -1 ? gv.enchantStatusBoxApply_ : 3,
														null, gv.enchantEffectApply_);
											}
											else if(gx[gy][1] > 0) {
												apdat_.PlaySe(gv.enchantSeApply_);
												gu.Effect(gv.enchantStatusBoxApply_ != -1 ? gv.enchantStatusBoxApply_ : 1,
														null, gv.enchantEffectApply_);
											}
										}
									}
									if(gk.GetDurability() <= 0) {
										AddScriptFighterState(gk, 3);
									}
								}
							}
						}
						// Auto heal runs after all enchants of each front unit.
						gk.AutoHeal();
					}
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == 32) { // Pay cost when move end.
					for(int dr = 0; dr < myGroup_.units_.Length; dr++) {
						FieldUnit gz = myGroup_.units_[dr];
						if(gz == null || !gz.IsExistFront()) {
							continue;
						}
						Fighter ha = gz.fighter_;
						ha.SubFuel(ha.GetFuelConsumeMove());
						if(ha.airplane_ != null && ha.pilot_.id_ != 1) {
							try {
								// Events 146 and 147 fire once each. 146 fires when FP is above 0
								// but under 30% of the maximum, e.g. under 60 for a maximum of
								// 200. 147 fires when FP is gone. Errors are swallowed so fuel
								// payment goes on for the other units.
								if(!apdat_.CheckAlreadyEvent(146) && ha.GetStatus(1) > 0
										&& ha.GetStatus(1) < ha.GetStatusLimit(1)[1] * 30 / 100) {
									apdat_.ExecEvent(146, ha.GetNameP());
								}
								if(!apdat_.CheckAlreadyEvent(147) && ha.status_[1] <= 0) {
									apdat_.ExecEvent(147, ha.GetNameP());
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
					FieldChip hb = field_.GetMapChipFromPosition(unitX_, unitY_);
					// Only frames 1 and 3 act: the sparkle plays at frame 1, above the cell
					// centre, before the item is taken at frame 3.
					if(step == 1) {
						int[] hc = Field.GetCellCenter(hb.xi_, hb.yi_);
						int hd = hc[0];
						int he = hc[1] + 2;
						apdat_.AddEffectKirakira(null, null, hd, he, 4, he * 200 + 10);
					}
					if(step == 3) {
						if(hb.fieldDropItem_ != null) {
							DataPack hf = hb.fieldDropItem_;
							// The drop is removed from both the stage list and the chip, so it
							// cannot be picked up twice.
							field_.stage_.fieldDropItems_.RemoveElement(hf);
							Item hg = hf.GetItem();
							hg.AddStock(hf.opt_[0]);
							AddScriptWait(5);
							string hh = "『" + hg.GetName() + "』";
							if(hf.opt_[0] > 1) {
								hh += hg.GetNumText(hf.opt_[0]);
							}
							AddScriptNotice(hh + "捡到了！", false, hf, 6);
							hb.fieldDropItem_ = null;
						}
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_ADV_EVENT) { // Execute adv script.
					// This runs only on the first frame, and the step is removed at step 1. Save
					// slot 6 gets the quest's character, or its client when chara_ is -1.
					if(step == 0 && field_.quest_ != null) {
						try {
							Quest hi = field_.quest_;
							apdat_.save_.ints[6] = 
									(SecureInt)(hi.data_.chara_ != -1 ? hi.data_.chara_ : hi.client_);
							apdat_.ExecuteScript(hi.data_.advEventScript_, false,
									hi.GetScriptArgument(), null, 0);
						}
						catch(System.Exception ignore) {
						}
					}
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
					apdat_.AddAuraGauge((float)sp[2] / 100);
					script_.RemoveElementAt(0);
					continue;
				}
				else if(scriptId == SCR_BIND_EVENT) { // Bind event script.
					if(step == 0) {
						apdat_.save_.ints[6] = (SecureInt)sp[3];
						try {
							apdat_.ExecEvent(sp[2], (string)sl[0]);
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
					if(step == 0) {
						try {
							FieldChip hj = (FieldChip)sl[0];
							hj.ExecuteScript((int[][])sl[1]);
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
					if(cmdBox_.GetFirstScriptId() == -1) {
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_PASSAGE_TURN) { // Advance one turn.
					if(step == 0) {
						// A false result ends the field with result 4, after the command box
						// empties and 10 more frames. A true result queues the enchant pass.
						// Either way this step holds for 10 frames.
						bool hp = field_.PassageTurn();
						if(!hp) {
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
					// The step is removed before the result changes, so it does not run again.
					script_.RemoveElementAt(0);
					ChangeResult((int)sp[2]);
					continue;
				}
				else if(scriptId == SCR_RESCUE) {
					Quest hq = (Quest)sl[0];
					apdat_.save_.ints[75] = (SecureInt)hq.id_;
					script_.RemoveElementAt(0);
					ChangeResult(5);
					continue;
				}
				else if(scriptId == SCR_CELL_JUMP) { // Cell jump the unit.
					if(step == 0) {
						int hr = sp[2] - unitX_;
						int hs = sp[3] - unitY_;
						sp[4] = unitX_;
						sp[5] = unitY_;

						/* Uniform speed. */
						sp[6] = AppData.ClampMin((int)FastMath.Sqrt((float)(hr * hr + hs * hs)) * 100 / sp[7] / 20, 4);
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
					MapEventData ht = (MapEventData)sl[0];
					if(step == 0) {
						sp[2] = unitH_;
					}
					if(step < 10) {
						unitH_ = Graph.Easing(sp[2], 5, 10, step, SCR_WAIT_CMDBOX);
					}
					if(step == 20) {
						apdat_.save_.ints[131] = (SecureInt)ht.id_;
						ht.ChangeState(2);
						AddScriptNotice("启动了检查点！", false, (DataPack)null);
						// Re-appending the same entry keeps its counter, so after the notice
						// queued above has run, this step resumes at step 21 from the end of the
						// queue. It then eases the altitude back down to the saved sp[2] and ends
						// at step 30.
						script_.Add(script_.FirstElement());
						script_.RemoveElementAt(0);
						continue;
					}
					if(step >= 20) {
						unitH_ = Graph.Easing(5, sp[2], 10, step - 20, SCR_WAIT_CMDBOX);
					}
					if(step >= 30) { // Last.
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CONTACT) { // Hit other team.
					OtherTeam hu = null;
					if(step == 0) {
						int[] hv = Field.GetCellLocation(unitX_, unitY_);
						int hw = hv[0];
						int hx = hv[1];
						for(int hz = 0; hz < otherTeams_.Count; hz++) {
							OtherTeam ia = (OtherTeam)otherTeams_[hz];
							// Only teams in state 0 or 1 can be met, and the first one on the
							// unit's cell is taken. With none, the step ends at once.
							if(!(ia.state_ == 0 || ia.state_ == 1)) { // Skip.
								continue;
							}
							hv = Field.GetCellLocation(ia.unitX_, ia.unitY_);
							if(hw == hv[0] && hx == hv[1]) {
								hu = ia;
								break;
							}
						}
						if(hu == null) {
							script_.RemoveElementAt(0);
							continue;
						}
						sl = new object[] { hu };
						// The team is stored in the entry so later frames, which skip the search,
						// read the same team.
						scriptInfo[1] = sl;
						apdat_.PlaySe(8);
						apdat_.challengeContact_ = hu;
					}
					hu = (OtherTeam)sl[0];
					hu.contactFrame_++;
					// The dialog opens at contact frame 20 and the step ends at 30. The counter
					// goes back to 0 for the next meeting.
					if(hu.contactFrame_ == 20) {
						dialog_ = new SubForm(167);
						dialog_.object_ = hu;
						Push(dialog_);
					}
					if(hu.contactFrame_ >= 30) {
						hu.contactFrame_ = 0;
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CONTACT_MAP) {
					if(step == 0) {
						apdat_.ExecEvent(522);
					}
					if(step == 1) {
						int[][] id = (int[][])sl[0];
						for(int ie = 0; ie < id.Length; ie++) {
							// Each row holds the column first and then the row.
							field_.mapchips_[id[ie][1]][id[ie][0]].Open();
						}
						apdat_.PlaySe(SCR_COMMAND_BOX);
					}
					if(step >= 20) {
						apdat_.ExecEvent(524);
						apdat_.challengeContact_.ChangeState(2);
						script_.RemoveElementAt(0);
						continue;
					}
				}
				else if(scriptId == SCR_CONTACT_GIFT) { // Get stock.
					if(step == 0) {
						apdat_.ExecEvent(521);
					}
					if(step == 1) {
						SubForm ig = new SubForm(126);
						DataPack ih = apdat_.MakeRandomItem(-12,
								1, field_.stage_.GetAttribute(), false, field_.stage_);
						ig.data_ = ih;
						ig.chara_ = apdat_.challengeContact_.unit_.fighter_.pilot_;
						ig.arg1_ = 1;
						Push(ig);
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
			break;
		}
	}
	}
}
