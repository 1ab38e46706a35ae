/*
 * Draws the field screen for one frame and keeps the queue of scripted steps that drive field
 * sequences. DrawField works out which map cells the camera can see and queues their units, event
 * characters and balloons as depth-sorted objects in layer 0. It then adds the raid enemy, the
 * other teams, the player's party and the move arrows, and finally sorts and draws everything. The
 * AddScript* wrappers each encode one step as an int array of step id, a 0 in slot 1 and
 * parameters, plus an optional object array, and hand it to AddScript. DrawField reads the head of
 * that queue to decide on the raid enemy and on hiding balloons. The camera helpers clamp
 * positions into the field's view rectangle, and ChangeResult applies pending map-event state
 * steps before switching to the result state.
 */
namespace form {
	using System;

	using field = game.field;
	using graph = kairo.unity.graph;
	using util3d = kairo.unity.m3d4.util3d;

	/// <summary>
	/// フィールド画面 </summary>
	public partial class FieldForm : MyFormBase {

		/// <summary>
		/// 背景を描画 </summary>
		/// <param name="g"> </param>
		public void DrawField(kairo.unity.ui.Graphics g, int x, int y) {
			// The prebuilt background image covers the whole game area first; everything after
			// this is queued for depth sorting. ofsX and ofsY turn field coordinates into screen
			// coordinates as field + VIEW - camera.
			g.DrawImage(offField_.Image, 0, 0, 0,0,view_.GetGameWidth(), view_.GetGameHeight());
			int ofsX = VIEW_X - camX_;
			int ofsY = VIEW_Y - camY_;
			// While the unit is mid-move, the distance map is rebuilt from the cell where the move
			// began (moveBeginPosition_ slots 2 and 3). Other non-idle states use the cell under
			// the unit, and idle skips the rebuild.
			if (state_ == STATE_UNIT_MOVED) {
				UpdateDistMap(moveBeginPosition_[2], moveBeginPosition_[3]);
			} else if (state_ != STATE_IDLE) {
				int[] cell = field.Field.GetCellLocation(unitX_, unitY_);
				UpdateDistMap(cell[0], cell[1]);
			}

			// マップチップ描画
			apdat_.ClearZSortObjects(0);
			// The visible cell range is the camera rectangle widened by 20 on each side, so
			// sprites that overhang a cell edge are still drawn. Both corners are clamped to the
			// field, so a camera at 0 gives -20, which clamps to cell 0.
			int[] pos = field.Field.GetCellLocation(camX_ - 20, camY_ - 20);
			int sx = main.AppData.Clamp(pos[0], 0, field_.GetWidth() - 1);
			int sy = main.AppData.Clamp(pos[1], 0, field_.GetHeight() - 1);
			// With the command box shown, the bottom edge uses VIEW_H. Without it, the range
			// reaches down to the game height minus VIEW_Y.
			if (cmdBox_.IsVisible()) {
				pos = field.Field.GetCellLocation(camX_ + VIEW_W + 20, camY_ + VIEW_H + 20);
			} else {
				pos = field.Field.GetCellLocation(camX_ + VIEW_W + 20, camY_ + view_.GetGameHeight() - VIEW_Y + 20);
			}
			int ex = main.AppData.Clamp(pos[0], 0, field_.GetWidth() - 1);
			int ey = main.AppData.Clamp(pos[1], 0, field_.GetHeight() - 1);
			// Columns run in the outer loop and rows in the inner one, both with inclusive end
			// cells.
			for (int xi = sx; xi <= ex; xi++) {
				for (int yi = sy; yi <= ey; yi++) {
					field.FieldChip mc = field_.mapchips_[yi][xi];
					int scrDepth = mc.y_ * 200;
					// Balloons appear only once fukidashiVisibleFrame_ reaches 2, and during
					// STATE_EVENT only on eventChip_.
					bool drawFukidashi = fukidashiVisibleFrame_ >= 2;
					if (drawFukidashi && state_ == STATE_EVENT) {
						if (eventChip_ != mc) {
							drawFukidashi = false;
						}
					}

					// An event id of -1 means the chip has no event. Ids from 100 up index
					// apdat_.mapEventData_ minus 100, so id 105 reads entry 5. A finished event is
					// dropped here unless it is a random fighter, so its character is no longer
					// drawn.
					int eventId = mc.GetEventId();
					if (eventId != -1) {
						data.MapEventData eventData = null;
						if (eventId >= 100) {
							eventData = apdat_.mapEventData_[eventId - 100];
						}
						if (eventData != null) {
							if (eventData.state_ == data.MapEventData.STATE_FINISH) {
								if (eventData.type_ != data.MapEventData.TYPE_RANDOM_FIGHTER) {
									eventData = null;
								}
							}
						}
						// The anchor point is the cell center moved by (+1, -2), with a base
						// height of 4. Alpha eases from 255 to 0 as mc.blind_ runs over 100 steps.
						// When alpha is 0 or below, units and characters are skipped, but the
						// balloon checks below still run.
						int[] pos2 = field.Field.GetCellCenter(mc.xi_, mc.yi_);
						int scrX = pos2[0] + 1;
						int scrY = pos2[1] - 2;
						int scrH = 4;
						int alpha = graph.Graph.Easing(255, 0, 100, mc.blind_, graph.Graph.LINEAR);
						if (alpha > 0) {
							// 敵味方ユニット描画
							if (mc.group_ != null) {
								field.FieldUnit unit = mc.group_.GetMainUnit();
								if (unit != null) {
									int scrX2 = scrX;
									int scrY2 = scrY;
									int scrH2 = scrH;
									// Flying units are lifted to height 22 and bob by 1 pixel:
									// (loopCounter_ / 10) % 2 is 0 for counts 0 to 9 and 1 for 10
									// to 19. Ground units are nudged by (-1, +2) instead.
									if (unit.token_.IsFlying()) {
										scrH2 = 22;
										scrH2 += (loopCounter_ / 10) % 2;
									} else {
										scrX2 += -1;
										scrY2 += 2;
									}
									// When an event character shares the chip, the unit moves 10
									// right and 4 up and sways left by up to 5 over a 16-count
									// cycle. The character below sways right by the same amounts,
									// so the two part and meet again. Phases 0 to 7 ease out and 8
									// to 15 ease back.
									if (eventData != null) {
										if (eventData.chara_ != -1) {
											scrY2 -= 4;
											scrX2 += 10;
											int c = 0;
											int phase = loopCounter_ % 16;
											if (phase < 8) {
												c = graph.Graph.Easing(0, -5, 8, phase, graph.Graph.ACCEL3);
											} else if (phase < 16) {
												c = graph.Graph.Easing(-5, 0, 8, phase - 8, graph.Graph.DEACCEL3);
											}
											scrX2 += c;
										}
									}
									RenderUnit(ofsX, ofsY, unit, scrX2, scrY2, scrH2, 1, alpha);
								}
							}
							// キャラクター描画
							if (eventData != null && eventData.chara_ != -1) {
								data.Character chara = apdat_.characters_[eventData.chara_];
								if (mc.charaUnit_ != null) {
									int c = 0;
									int phase = loopCounter_ % 16;
									if (phase < 8) {
										c = graph.Graph.Easing(0, 5, 8, phase, graph.Graph.ACCEL3);
									} else if (phase < 16) {
										c = graph.Graph.Easing(5, 0, 8, phase - 8, graph.Graph.DEACCEL3);
									}
									int scrX2 = scrX - 10 + c;
									int scrY2 = scrY - 2;
									int scrH2 = 18 + ((loopCounter_ / 10) % 2);
									RenderUnit(ofsX, ofsY, mc.charaUnit_, scrX2, scrY2, scrH2, 0, alpha);
								} else {
									if (chara.talk_ != -1) {
										apdat_.InsertGameObject(0, 5, chara.id_, scrY * 200, 0, (loopCounter_ / 11) % 2, scrX + ofsX, scrY - scrH + ofsY, 0, -1, 75, 75, 0f, 0, 0, alpha, 0);
									} else {
										apdat_.InsertGameObject(0, 2, chara.id_, scrY * 200, 3, (loopCounter_ / 11) % 2, scrX + ofsX, scrY - scrH + ofsY, 0, -1, 75, 75, 0f, 0, 0, alpha, 0);
									}
								}
							}
							// 合流クエストのキャラクター表示
							if (eventId == 9) {
								if (mc.quest_ != null && mc.quest_.GetChara() != -1) {
									data.Character chara = apdat_.characters_[mc.quest_.GetChara()];
									if (chara.talk_ != -1) {
										apdat_.InsertGameObject(0, 5, chara.id_, scrY * 200, 0, (loopCounter_ / 11) % 2, scrX + ofsX, scrY - scrH + ofsY, 0, -1, 75, 75, 0f, 0, 0, alpha, 0);
									} else {
										apdat_.InsertGameObject(0, 2, chara.id_, scrY * 200, 3, (loopCounter_ / 11) % 2, scrX + ofsX, scrY - scrH + ofsY, 0, -1, 75, 75, 0f, 0, 0, alpha, 0);
									}
									if (drawFukidashi) {
										apdat_.InsertGameObject(0, 0, -1, scrY * 200 + 10, 4, main.AppData.FUKIDASHI_HELP, scrX + ofsX, scrY - scrH + ofsY - 25 - (loopCounter_ / 10) % 2);
									}
								}
							}

						}

						//対象が表示されていた場合吹き出し表示しない
						if (eventChip_ == mc && GetFirstScriptId() == 16) {
							continue;
						}

						// ゴール吹き出し
						if (eventId == field.FieldChip.EVENT_GOAL) {
							scrH += 20 + ((loopCounter_ / 10) % 2);
							if (mc.group_ != null) {
								field.FieldUnit unit = mc.group_.GetMainUnit();
								if (unit != null) {
									if (unit.token_.IsFlying()) {
										scrH += 20;
									}
								}
							}
							if (field_.quest_ != null) {
								if (field_.quest_.data_.chara_ != -1) {
									data.Character chara = apdat_.characters_[field_.quest_.data_.chara_];
									int scrX2 = scrX + 2;
									int scrY2 = scrY + 7;
									int scrH2 = 4;
									apdat_.InsertGameObject(0, 5, chara.id_, scrY2 * 200, 0, (loopCounter_ / 11) % 2, scrX2 + ofsX, scrY2 - scrH2 + ofsY, 0, -1, 75, 75, 0f, 0, 0, alpha, 0);
									scrY -= 1;
								}
							}
							if (drawFukidashi) {
								apdat_.InsertGameObject(0, 0, -1, scrY * 200 + 10, 4, main.AppData.FUKIDASHI_GOAL, scrX + ofsX, scrY - scrH + ofsY);
							}
						} else if (eventId == field.FieldChip.EVENT_FIGHT) {
							// Fight chips lift the balloon only 5 plus the bob, and reuse the
							// FUKIDASHI_GOAL balloon.
							scrH += 5 + ((loopCounter_ / 10) % 2);
							if (drawFukidashi) {
								apdat_.InsertGameObject(0, 0, -1, scrY * 200 + 10, 4, main.AppData.FUKIDASHI_GOAL, scrX + ofsX, scrY - scrH + ofsY);
							}
						}

					}
				}
			}

			// レイド敵襲来吹き出し
			if (GetFirstScriptId() == SCR_RAID_ENEMY) {
				// A queue element is {int[] step, object[] args}. For the raid step, slot 1 is the
				// frame count, slots 2 and 3 the start point, slots 4 and 5 the end point and slot
				// 6 the direction, and args[0] is the group.
				object[] obj = (object[]) script_.FirstElement();
				int[] scr = (int[]) obj[0];
				field.FieldGroup group = (field.FieldGroup) ((object[])obj[1])[0];
				int frame = scr[1];
				if (group != null) {
					if (group.GetMainUnit() != null) {
						if (frame > 0) {
							field.FieldUnit unit = group.GetMainUnit();
							int scrX = scr[2];
							int scrY = scr[3];
							int scrH = 0;
							// Alpha fades in over the first 5 frames. The slide from start to end
							// uses progress frame - 15 over 5 steps, so its timing is counted from
							// frame 15.
							int alpha = graph.Graph.Easing(0, 255, 5, frame, graph.Graph.LINEAR);
							int scrX2 = graph.Graph.Easing(scrX, scr[4], 5, frame - 15, graph.Graph.LINEAR);
							int scrY2 = graph.Graph.Easing(scrY, scr[5], 5, frame - 15, graph.Graph.LINEAR);
							if (unit.fighter_.IsFlying()) {
								scrH = 30;
							}
							RenderUnit(ofsX, ofsY, unit, scrX2, scrY2, scrH, scr[6], alpha);
							// The marker object (type 4, id 140) is queued only while frame is
							// below 10, rising by up to 10 as it eases.
							if (frame < 10) {
								scrH += 20 + graph.Graph.Easing(0, 10, 5, frame, graph.Graph.DEACCEL3);
								apdat_.InsertGameObject(0, 4, -1, scrY2 * 200 + 10, 140, 0, scrX2 + ofsX, scrY2 - scrH + ofsY);
							}
						}
					}
				}
			}

			// その他の敵味方ユニット描画
			for (int i = 0; i < otherTeams_.Count; i++) {
				otherTeams_[i].Draw(ofsX, ofsY);
			}

			// プレイヤーユニット描画
			if (unitVisible_) {
				if (unit_ != null) {
					if (!unit_.IsExistFront()) {
						// 前に出ているユニットが戦闘不能だった場合、
						// メインユニットを前に出す
						unit_ = myGroup_.GetMainUnit();
					}
					// State 2 means the unit's current cell differs from the cell where the move
					// began. The unit then stays drawn at moveBeginPosition_ slots 0 and 1, facing
					// slot 4, and cursor sprites 28 and 27 mark the current point.
					int state = 1;
					if (state_ == STATE_UNIT_MOVED) {
						int[] cell = field.Field.GetCellLocation(unitX_, unitY_);
						if (cell[0] != moveBeginPosition_[2] || cell[1] != moveBeginPosition_[3]) {
							state = 2;
						}
					}
					if (state == 1) {
						RenderUnit(ofsX, ofsY, unit_, unitX_, unitY_, unitH_ + (unit_.token_.upDownAngle_/10) % 2, unitDir_,255);
					} else {
						RenderUnit(ofsX, ofsY, unit_, moveBeginPosition_[0], moveBeginPosition_[1], unitH_ + (unit_.token_.upDownAngle_ / 10) % 2, moveBeginPosition_[4],255);
						int[] cell = field.Field.GetCellLocation(unitX_, unitY_);
						field.FieldChip chip = field_.mapchips_[cell[1]][cell[0]];
						int scrH2 = 0;
						// The cursor bobs by up to 4 pixels of sine only when no step is queued
						// and either the route has used all of moveDist_ or the cell holds a goal
						// or fight event. Otherwise it stays still.
						if (script_.Size() == 0) {
							if (moveDist_ == moveRoute_.Size() || chip.eventId_ == field.FieldChip.EVENT_GOAL || chip.eventId_ == field.FieldChip.EVENT_FIGHT) {
								scrH2 = -(int)(util3d.FastMath.Sin(loopCounter_ * 35) * 4);
							}
						}
						int scrY2 = unitY_ - 2;
						apdat_.InsertGameObject(0, 7, -1, (scrY2 - 5) * 200, 28, 0, unitX_ + ofsX, scrY2 - 4 + ofsY, 0, -1, 100, 100, 0f, 0, 0, 128, 0);
						// Sprite 27's frame advances every 3 counts and wraps at its GetMaxFrame.
						apdat_.InsertGameObject(0, 7, -1, (unitY_ + 1) * 200, 27, (loopCounter_ / 3) % apdat_.resField_.seb[27].GetMaxFrame(), unitX_ + ofsX, scrY2 - (9 + scrH2) + ofsY);
					}
					// 残りメンバー描画
					if (state_ == STATE_IDLE) {
						int ratio = 100;
						if (frame_ > 50) {
							ratio = graph.Graph.Easing(ratio, 0, 16, frame_ - 50, graph.Graph.ACCEL3);
						}
						if (ratio > 10) {
							int counter = 0;
							for (int i = 0; i < myGroup_.units_.Length; i++) {
								field.FieldUnit unit = myGroup_.units_[i];
								if (unit == null || unit == unit_) {
									continue;
								}
								int x1 = 0;
								int y1 = 0;
								if (counter == 0) {
									x1 = -20;
									y1 = -15;
								}
								if (counter == 1) {
									x1 = -20;
									y1 = 15;
								}
								if (counter == 2) {
									x1 = -40;
									y1 = -30;
								}
								int x2 = unitX_ + x1 * ratio / 100;
								int y2 = unitY_ + y1 * ratio / 100;
								// Every member bobs with unit_'s upDownAngle_, so the party moves
								// up and down in step with the lead.
								int h = unitH_ + ((unit_.token_.upDownAngle_/10) % 2);
								RenderUnit(ofsX, ofsY, unit, x2, y2, h, unitDir_,255);
								counter++;
							}
						}
					}
				}
			}

			// 移動範囲、進路矢印描画
			if (state_ == STATE_UNIT_MOVED) {
				// Arrows are drawn only while no step is queued, one for each link of the current
				// chip. Their length alternates between 5 and 6 every 8 frames, direction 0 adds
				// 4, and directions 1 and 3 sit 5 higher.
				if (script_.Size() == 0) {
					int[] cell = field.Field.GetCellLocation(unitX_, unitY_);
					field.FieldChip chip = field_.mapchips_[cell[1]][cell[0]];
					for (int i = 0; i < chip.link_.Length; i++) {
						int dir = chip.link_[i];
						int len = 5 + (frame_ / 8) % 2;
						if (dir == 0) {
							len += 4;
						}
						int arrowX = unitX_ + ARROW_OFFSET[dir][0] * len;
						int arrowY = unitY_ + ARROW_OFFSET[dir][1] * len;
						int arrowH = 4;
						if (dir == 3 || dir == 1) {
							arrowH += 5;
						}
						bool draw = true;
						// Once the route size reaches moveDist_, only the arrow whose opposite
						// (dir + 2) % 4 equals the last route entry is drawn. For example, a last
						// entry of 1 leaves only direction 3.
						if (moveRoute_.Size() >= moveDist_) {
							if ((dir + 2) % 4 != ((java.lang.JInteger) moveRoute_.LastElement()).IntValue()) {
								draw = false;
							}
						}
						// Direction 2 arrows get 5000 extra depth, so they sort apart from objects
						// on nearby rows.
						int depth = arrowY * 200;
						if (dir == 2) {
							depth += 5000;
						}
						if (draw) {
							int arrowScrX = arrowX + ofsX;
							int arrowScrY = arrowY - arrowH + ofsY;
							apdat_.InsertGameObject(0, 7, 0, depth, 10, dir, arrowScrX, arrowScrY);
							int scrDir = 0;
							if (dir == 0) {
								scrDir = 17;
							} else if (dir == 1) {
								scrDir = 18;
							} else if (dir == 2) {
								scrDir = 19;
							} else if (dir == 3) {
								scrDir = 16;
							}
							short[] rect = apdat_.resField_.seb[10].GetBoundingRect(dir);
						}
					}
				}
			}

			// エフェクト描画
			apdat_.DrawEffect3D(null, ofsX, ofsY);

			// マップチップ描画
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0, false);
		}

		/// <summary>
		/// ユニット描画 </summary>
		/// <param name="ofsX"> 描画オフセットX </param>
		/// <param name="ofsY"> 描画オフセットY </param>
		/// <param name="unit"> ユニット </param>
		/// <param name="x"> マップチップ単位X </param>
		/// <param name="y"> マップチップ単位Y </param>
		/// <param name="h"> マップチップ単位H </param>
		/// <param name="dir"> 方向 </param>
		public static void RenderUnit(int ofsX, int ofsY, field.FieldUnit unit, float x, float y, float h, int dir = 0, int alpha = 255) {
			// Forwards to the token overload, so both entry points share the save and restore
			// logic.
			RenderUnit(ofsX, ofsY, unit.token_, x, y, h, dir, alpha);
		}

		/// <summary>
		/// ユニット描画 </summary>
		/// <param name="ofsX"> 描画オフセットX </param>
		/// <param name="ofsY"> 描画オフセットY </param>
		/// <param name="token"> コマ </param>
		/// <param name="x"> マップチップ単位X </param>
		/// <param name="y"> マップチップ単位Y </param>
		/// <param name="h"> マップチップ単位H </param>
		/// <param name="dir"> 方向 </param>
		public static void RenderUnit(int ofsX, int ofsY, game.Fighter token, float x, float y, float h, int dir, int alpha) {
			// The token's position, height, scale, alpha, shadow altitude and direction are
			// overwritten for one Render call. All are put back in finally, even if Render throws,
			// so the token's own state is untouched for its other uses. shadowAltitude_ is reset
			// to 0 rather than to a saved value.
			float fx = token.x_;
			float fy = token.y_;
			float fh = token.h_;
			int fd = token.dir_;
			int fa = token.alpha_;
			int fs = token.scale_;
			try {
				token.scale_ = GetUnitScale(token);
				token.x_ = x;
				token.y_ = y;
				token.h_ = h;
				token.shadowAltitude_ = 4;
				token.alpha_ = alpha;//；戦闘系レンダリング時に使っているので、事前に退避（1.3.72）。
				token.SetDirection(dir);
				token.Render(ofsX, ofsY);
			} finally {
				token.x_ = fx;
				token.y_ = fy;
				token.h_ = fh;
				token.scale_ = fs;
				token.alpha_ = fa;
				token.shadowAltitude_ = 0;
				token.SetDirection(fd);
			}
		}

		public int GetUnitScale(field.FieldUnit unit) {
			return GetUnitScale(unit.token_);
		}

		/// <summary>
		/// The target height is 20 plus one fifth of how far the full-size render height exceeds
		/// CMDBOX_HEIGHT, and the scale is target * 100 / height, capped at 100. If rect[2] is 60
		/// and exceeds CMDBOX_HEIGHT by 50, the target is 30 and the scale is 50. A height of 15 at
		/// or below CMDBOX_HEIGHT gives 133, which is capped at 100.
		/// </summary>
		public static int GetUnitScale(game.Fighter token) {
			int[] rect = token.GetRenderRect(100);
			int targetH = 20 + main.AppData.ClampMin(rect[2] - CMDBOX_HEIGHT, 0) / 5;
			return main.AppData.ClampMax(targetH * 100 / rect[2], 100);
		}

		/// <summary>
		/// 処理を初期化 </summary>
		public void ClearScript() {
			// A fresh vector replaces the queue. Insert mode restarts at index 0, while append
			// mode (-1) stays as it is.
			script_ = new java.util.Vector();
			if (insertScriptIndex_ != -1) {
				insertScriptIndex_ = 0;
			}
		}

		/// <summary>
		/// 処理を追加
		/// 0:移動 </summary>
		/// <param name="x"> </param>
		/// <param name="y"> </param>
		public void AddScriptMove(int x, int y, bool moveCamera) {
			// The move step layout is {0, 0, x, y, 0, 0, length, camera flag}. This overload fixes
			// the length at 3.
			AddScript(new int[]{0,0,x,y,0,0,3,moveCamera ? 1 : 0}, null);
		}

		public void AddScriptMove(int x, int y, int len = 3, bool moveCamera = true) {
			AddScript(new int[]{0,0,x,y,0,0,len,moveCamera ? 1 : 0}, null);
		}

		/// <summary>
		/// 1:マップイベント </summary>
		public void AddScriptEvent() {
			AddScript(new int[]{1,0}, null);
		}

		/// <summary>
		/// 2:待機 </summary>
		/// <param name="wait"> </param>
		public void AddScriptWait(int wait) {
			AddScript(new int[]{2,0,wait}, null);
		}

		/// <summary>
		/// 3:クリア </summary>
		public void AddScriptGoal() {
			AddScript(new int[]{3,0}, null);
		}

		/// <summary>
		/// 4:メッセージ表示 </summary>
		/// <param name="text"> </param>
		public void AddScriptMessage(string text) {
			AddScriptMessage(text, 0);
		}

		public void AddScriptMessage(string text, int anchor) {
			// The text travels in the argument array. Slot 2 holds the anchor, which is 0 for the
			// single-argument overload.
			AddScript(new int[]{4,0,anchor}, new object[]{text});
		}

		/// <summary>
		/// 5:メッセージ消去 </summary>
		public void AddScriptClearMessage() {
			AddScript(new int[]{5,0}, null);
		}

		/// <summary>
		/// 6:メッセージ待機 </summary>
		public void AddScriptMessageWait() {
			// Queues -1 as the wait value, where the overload below queues the caller's wait.
			AddScript(new int[]{6,0,-1}, null);
		}

		public void AddScriptMessageWait(int wait) {
			AddScript(new int[]{6,0,wait}, null);
		}

		/// <summary>
		/// 7:メッセージ送り </summary>
		public void AddScriptMessagePush() {
			AddScript(new int[]{7,0}, null);
		}

		/// <summary>
		/// 8:ダメージ表示 </summary>
		/// <param name="damage"> </param>
		public void AddScriptDamage(game.Fighter fighter, int damage) {
			// Damage (id 8) and repair (id 9) share one layout: the amount in slot 2 and the
			// fighter in args[0].
			AddScript(new int[]{8,0,damage}, new object[]{fighter});
		}

		public void AddScriptRepair(game.Fighter fighter, int repair) {
			AddScript(new int[]{9,0,repair}, new object[]{fighter});
		}

		/// <summary>
		/// 12:着艦 </summary>
		public void AddScriptLanding() {
			AddScript(new int[]{12,0}, null);
		}

		/// <summary>
		/// イベントモード </summary>
		/// <param name="eventMode"> </param>
		public void AddScriptEventMode(int eventMode) {
			AddScript(new int[]{SCR_EVENTMODE,0,eventMode}, null);
		}

		/// <summary>
		/// ファイター移動 </summary>
		/// <param name="fighter"> </param>
		/// <param name="state"> </param>
		public void AddScriptFighterState(game.Fighter fighter, int state) {
			AddScript(new int[]{SCR_FIGHTER_STATE,0,state}, new object[]{fighter});
		}

		/// <summary>
		/// 画面演出 </summary>
		/// <param name="type"> </param>
		/// <param name="wait"> </param>
		public void AddScriptScreenEffect(int type, bool wait) {
			AddScript(new int[]{SCR_SCREEN_EFFECT,0,type,wait?1:0}, null);
		}

		/// <summary>
		/// 10:エフェクト </summary>
		/// <param name="fighter"> </param>
        /// <param name="effId"> エフェクトID </param>
		/// <param name="x"> </param>
		/// <param name="y"> </param>
		/// <param name="h"> </param>
		/// <param name="depth"> </param>
		public void AddScriptEffect(game.Fighter fighter, int effId, int x, int y, int h, int depth) {
			// Slot 10 holds the depth. With a fighter, x, y, h and depth are stored relative to it: x 50 with
			// fighter.x_ 30 stores 20, and depth uses the map's scale of 200 per row.
			int[] eff = new int[17];
			// Slot 1 is -1 and slot 2 holds the fighter's id, or -1 when there is none. Unset
			// slots of the 17 stay 0, and the whole array travels as a single argument.
			eff[1] = -1;
			eff[2] = fighter != null ? fighter.id_ : -1;
			eff[0] = effId;
			eff[3] = x;
			eff[4] = y;
			eff[5] = h;
			eff[10] = depth;
			if (fighter != null) {
				eff[3] = (int)(x - fighter.x_);
				eff[4] = (int)(y - fighter.y_);
				eff[5] = (int)(h - fighter.h_);
				eff[10] = (int)(depth - fighter.y_ * 200);
			}
			AddScript(new int[]{10,0}, new object[]{eff});
		}

		/// <summary>
		/// 11:効果音 </summary>
		/// <param name="se"> </param>
		public void AddScriptSe(int se) {
			AddScript(new int[]{11,0,se}, null);
		}

		/// <summary>
		/// カメラ移動 </summary>
		/// <param name="x"> </param>
		/// <param name="y"> </param>
		public void AddScriptCamera(int x, int y) {
			AddScriptCamera(x, y, 100);
		}

		public void AddScriptCamera(int x, int y, int speed) {
			// The camera step uses {id, 0, x, y, 0, 0, 0, speed}, and the two-argument overload
			// passes speed 100. AddScriptCellJump builds the same layout under SCR_CELL_JUMP.
			AddScript(new int[]{SCR_CAMERA,0,x,y,0,0,0,speed}, null);
		}

		/// <summary>
		/// 高度変更 </summary>
		/// <param name="h"> </param>
		public void AddScriptAltitude(int h) {
			AddScript(new int[]{SCR_ALTITUDE,0,h}, null);
		}

		/// <summary>
		/// 16:奇襲演出 </summary>
		public void AddScriptEventSurprise() {
			AddScript(new int[]{16,0,20}, null);
		}

		/// <summary>
		/// 通告バナー表示 </summary>
		/// <param name="text"> </param>
		/// <param name="warn"> </param>
		public void AddScriptNotice(string text, bool warn) {
			AddScriptNotice(text, warn, null, 42);
		}

		public void AddScriptNotice(string text, bool warn, game.DataPack data) {
			AddScriptNotice(text, warn, data, 42);
		}

		public void AddScriptNotice(string text, bool warn, int se) {
			AddScriptNotice(text, warn, null, se);
		}

		public void AddScriptNotice(string text, bool warn, game.DataPack data, int se) {
			// The shorter overloads use 42 as the sound effect and null as the data, the same as
			// SetNoticeMessage.
			AddScript(new int[]{SCR_NOTICE,0,warn?1:0,se}, new object[]{text,data});
		}

		/// <summary>
		/// アイテム入手画面 </summary>
		/// <param name="item"> </param>
		/// <param name="itemNum"> </param>
		public void AddScriptGetItem(game.DataPack item, int itemNum, field.FieldChip mc) {
			AddScript(new int[]{SCR_GETITEM,0,itemNum}, new object[]{item, mc});
		}

		/// <summary>
		/// 戦闘 </summary>
		public void AddScriptBattle() {
			AddScriptBattle(null, null);
		}

		public void AddScriptBattle(field.FieldChip mc, field.FieldGroup group) {
			AddScript(new int[]{SCR_BATTLE,0}, new object[]{mc, group});
		}

		/// <summary>
		/// 20:マップ移動時イベント消去 </summary>
		public void AddScriptEraseEvent() {
			AddScript(new int[]{20,0}, null);
		}

		public void AddScriptMapEventState(int state) {
			AddScript(new int[]{SCR_MAPEVENT_STATE,0,state}, null);
		}

		/// <summary>
		/// コマンドボックスの表示状態変更 </summary>
		public void AddScriptCommandBox(int mode, int active, int visible) {
			AddScriptCommandBox(mode, active, visible, true);
		}

		public void AddScriptCommandBox(int mode, int active, int visible, bool init) {
			AddScript(new int[]{SCR_COMMAND_BOX,0,mode,active,visible,init ? 1 : 0}, null);
		}

		/// <summary>
		/// ユニット移動後ランダムイベント抽選 </summary>
		/// <param name="unit"> 移動させるユニット </param>
		/// <param name="eventId"> この処理が発動している出来事の種別 </param>
		/// <param name="eventValue">この処理が発動している出来事の値。例えばロストワールドだったら
		/// 捕まってる人物のIDなど</param>
		public void AddScriptRandomEventUnit(field.FieldUnit unit, int eventId, int eventValue) {
			AddScript(new int[]{SCR_RANDOMEVENT_UNIT,0,0,eventId,eventValue}, new object[]{unit});
		}

		/// <summary>
		/// エンチャント付与 </summary>
		/// <param name="from"> 呪文発動者 </param>
		/// <param name="target"> 対象者 </param>
		/// <param name="skillId"> スキルID </param>
		/// <param name="level"> スキルレベル </param>
		/// <param name="item"> 使用アイテムデータ　nullならアイテム使用時と判定 </param>
		public void AddScriptAddEnchant(game.Fighter from, game.Fighter target, int skillId, int level, data.ItemData item) {
			AddScript(new int[]{SCR_ADD_ENCHANT,0,skillId,level}, new object[]{from,target,item});
		}

		/// <summary>
		/// エンチャント削除 </summary>
		/// <param name="fighter"> </param>
		/// <param name="skillId"> </param>
		public void AddScriptDelEnchant(game.Fighter fighter, int skillId) {
			AddScript(new int[]{SCR_DEL_ENCHANT,0,skillId}, new object[]{fighter});
		}

		/// <summary>
		/// マップチップ表示 </summary>
		public void AddScriptOpenMapChip() {
			AddScriptOpenMapChip(-1, -1, true);
		}

		public void AddScriptOpenMapChip(int xi, int yi, bool wait) {
			// Either coordinate at -1 queues an empty chip array. Otherwise the single chip at
			// mapchips_[yi][xi] is queued, which is indexed row first.
			if (xi == -1 || yi == -1) {
				AddScript(new int[]{SCR_OPEN_MAPCHIP,0,wait?1:0}, new object[]{new field.FieldChip[0]});
			} else {
				AddScript(new int[]{SCR_OPEN_MAPCHIP,0,wait?1:0}, new object[]{new field.FieldChip[]{field_.mapchips_[yi][xi]}});
			}
		}

		public void AddScriptOpenMapChip(field.FieldChip[] chips, bool wait) {
			AddScript(new int[]{SCR_OPEN_MAPCHIP,0,wait?1:0}, new object[]{chips});
		}

		public void AddScriptEncountGaugeUp(int add) {
			AddScript(new int[]{SCR_ENCOUNT_GAUGE_UP,0,add}, null);
		}

		public void AddScriptRaidEnemy() {
			AddScriptRaidEnemy(null);
		}

		public void AddScriptRaidEnemy(field.FieldGroup group) {
			// Slots 2 to 6 start at 0; DrawField reads them as the start point, end point and
			// direction of the raid enemy.
			AddScript(new int[]{SCR_RAID_ENEMY,0,0,0,0,0,0}, new object[]{group});
		}

		public void AddScriptEnchant() {
			AddScript(new int[]{SCR_ENCHANT,0}, null);
		}

		public void AddScriptConsumeFuelMove() {
			AddScript(new int[]{32,0}, null);
		}

		public void AddScriptPickItem() {
			AddScript(new int[]{SCR_PICK_ITEM,0}, null);
		}

		public void AddScriptFocus(field.FieldChip mc) {
			AddScript(new int[]{SCR_FOCUS,0,0,0}, new object[]{mc});
		}

		public void AddScriptAdvEvent() {
			AddScript(new int[]{SCR_ADV_EVENT,0}, null);
		}

		/// <summary>
		/// イベントモードの変更 </summary>
		/// <param name="state"> </param>
		public void AddScriptState(int state) {
			AddScript(new int[]{SCR_STATE,0,state}, null);
		}

		/// <summary>
		/// イベント中オーラゲージ増加 </summary>
		/// <param name="add"> </param>
		public void AddScriptAddAuraGauge(float add) {
			// The float is stored as hundredths and truncated, so 0.257 becomes 25.
			AddScript(new int[]{SCR_ADD_AURAGAUGE,0,(int)(add * 100)}, null);
		}

		/// <summary>
		/// イベントを紐付ける </summary>
		/// <param name="eventId"> イベントの種別 </param>
		/// <param name="chara"> 登場させるキャラ </param>
		/// <param name="arg"> 詳細な設定
		/// 
		/// </param>
		public void AddScriptBindEvent(int eventId, int chara, string arg) {
			AddScript(new int[]{SCR_BIND_EVENT,0,eventId,chara}, new object[]{arg});
		}

		/// <summary>
		/// イベント実行を伴わないスクリプトを実行する </summary>
		/// <param name="chip"> 地図情報を持っているField.chip </param>
		/// <param name="script"> 実行させるスクリプト
		/// 
		/// </param>
		public void AddScriptChipScript(field.FieldChip mc, int[][] script) {
			AddScript(new int[]{SCR_CHIP_SCRIPT,0}, new object[]{mc,script});
		}

		/// <summary>
		/// 外的要因でコマンドボックスが有効になるのを待つスクリプトを実行する
		/// ex.移動イベントの直後にユニットチェンジ有効イベント
		/// ただし、ユーザー操作でユニットチェンジされてしまった場合は中断されるので注意
		/// 
		/// </summary>
		public void AddScriptWaitCommandBox() {
			AddScript(new int[]{SCR_WAIT_CMDBOX,0}, null);
		}

		/// <summary>
		/// 乱数シードを進める </summary>
		public void AddScriptPassgeTurn() {
			AddScript(new int[]{SCR_PASSAGE_TURN,0}, null);
		}

		public void AddScriptChangeResult(int resultMode)
		{
			AddScript(new int[]{SCR_CHANGE_RESULT, 0, resultMode}, null);
		}

		/// <summary>
		/// 救出対象ユニットの出現位置を設定する </summary>
		public void AddScriptRescue(game.Quest quest) {
			AddScript(new int[]{SCR_RESCUE, 0}, new object[]{quest});
		}

		/// <summary>
		/// 指定座標にセルをジャンプさせる </summary>
		public void AddScriptCellJump(int x, int y) {
			AddScript(new int[]{SCR_CELL_JUMP,0,x,y,0,0,0,100}, null);
		}

		public void AddScriptCheckPoint(data.MapEventData evt) {
			AddScript(new int[]{SCR_CHECKPOINT,0,0,0,0,0,0,0}, new object[]{evt});
		}

		public void AddScriptContact() {
			AddScript(new int[]{SCR_CONTACT,0,0,0}, null);
		}

		public void AddScriptContactMap(int[][] mapchips) {
			AddScript(new int[]{SCR_CONTACT_MAP,0,0,0}, new object[]{mapchips});
		}

		public void AddScriptContactGift() {
			AddScript(new int[]{SCR_CONTACT_GIFT,0,0,0}, null);
		}

		/// <summary>
		/// With insertScriptIndex_ at -1, steps are appended. Otherwise each step goes in at the
		/// index, which then advances so consecutive calls keep their order: from index 2, A lands
		/// at 2 and B at 3.
		/// </summary>
		public void  AddScript(int[] script, object[] arg) {
			if (insertScriptIndex_ == -1) {
				script_.AddElement(new object[]{script, arg});
			} else {
				script_.InsertElementAt(new object[]{script, arg}, insertScriptIndex_);
				insertScriptIndex_++;
			}
		}

		public int[] GetFirstScript() {
			// Returns null on an empty queue, which GetFirstScriptId turns into -1.
			if (script_.Size() == 0) {
				return null;
			}
			object[] obj = (object[]) script_.FirstElement();
			return (int[]) obj[0];
		}

		public int GetFirstScriptId() {
			int[] script = GetFirstScript();
			if (script == null) {
				return -1;
			}
			return script[0];
		}

		public void RemoveScript(int scrId) {
			// Scanning from the back lets removals happen without shifting the elements still to
			// be checked. Every step with the given id is removed, not only the first.
			for (int i = script_.Size() - 1; i >= 0; i--) {
				object[] obj = (object[]) script_.ElementAt(i);
				if (((int[]) obj[0])[0] == scrId) {
					script_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// メインウィンドウ移管チェック。 </summary>
		/// <returns> true:メインウィンドウ移管する。 </returns>
		public override bool CheckMainWindow() {
			return true;
		}

		/// <summary>
		/// 結果を決める。 </summary>
		/// <param name="result"> 0=成功, 1=失敗 </param>
		public void ChangeResult(int result) {
			// A win stores 1 in save slot 29; any other result stores 0.
			if (result == RESULT_WIN) {
				apdat_.save_.ints[29] = 1;
			} else {
				apdat_.save_.ints[29] = 0;
			}
			// Each queued SCR_MAPEVENT_STATE step applies its slot 2 state to the event under the
			// unit. Ids from 100 up change that map event's data. Otherwise a finish on an id 8
			// chip sets fieldDropItem_.opt_[4] to 0. The chip's group is cleared, and the steps
			// stay in the queue.
			for (int i = 0; i < script_.Size(); i++) {
				object[] obj = (object[]) script_.ElementAt(i);
				int[] script = (int[]) obj[0];
				if (script[0] != SCR_MAPEVENT_STATE) {
					continue;
				}
				field.FieldChip mc = field_.GetMapChipFromPosition(unitX_, unitY_);
				if (mc.eventId_ >= 100) {
					apdat_.mapEventData_[mc.eventId_ - 100].ChangeState(script[2]);
				} else {
					if (script[2] == data.MapEventData.STATE_FINISH) {
						if (mc.eventId_ == 8) {
							mc.fieldDropItem_.opt_[4] = 0;
						}
					}
				}
				mc.group_ = null;
			}
			// Each shot-down fighter in the party has its airplane detached, with the field, stage
			// and time of the fall recorded.
			for (int i = 0; i < myGroup_.units_.Length; i++) {
				if (myGroup_.units_[i] == null) {
					continue;
				}
				game.Fighter f = myGroup_.units_[i].fighter_;
				if (f.IsShootDown()) {
					game.Airplane a = f.airplane_;
					a.ChangeState(game.Airplane.DETACHE);
					a.fallField_ = field_.data_.id_;
					a.fallStage_ = field_.stage_.id_;
					a.fallTime_ = main.AppData.GetTimeMillis();
				}
			}
			// The result, its frame counter and a fresh fireworks list are set before
			// ChangeState(STATE_RESULT) is called.
			result_ = result;
			resultFrame_ = 0;
			resultFireworks_ = new java.util.Vector();
			ChangeState(STATE_RESULT);

			if (result == RESULT_WIN) {
				// クエストクリアスクリプト
				if (field_.quest_ != null) {
					if (field_.quest_.data_.goalScript_.Length > 0) {
						// A failing goal script is logged only when Config.PRINT is on. The result
						// stands either way.
						try {
							field_.goal_.ExecuteScript(field_.quest_.data_.goalScript_);
						} catch (Exception e) {
							if (kairo.common.cfg.Config.PRINT) {
								kairo.unity.util.Log.Info(e);
							}
						}
					}
				}
				// グレートムーンの魔法 (ガメツ)
				for (int i = 0; i < field_.creaturesDefeat_.Length; i++) {
					if (field_.creaturesDefeat_[i] <= 0) {
						continue;
					}
					data.CreatureData c = apdat_.creatureData_[i];
					if (c != null && c.Check(data.CreatureData.CHECK_GREAT_MOON)) {
						c.lockRandomAppear_ = false;
					}
				}
			}
		}

		/// <summary>
		/// ユニットの位置を設定する。 </summary>
		/// <param name="x"> </param>
		/// <param name="y"> </param>
		/// <param name="moveCamera"> true:カメラも移動する。 </param>
		public void SetUnitPosition(int x, int y, bool moveCamera = true) {
			unitX_ = x;
			unitY_ = y;
			if (moveCamera) {
				SetCursor();
			}
		}

		/// <summary>
		/// カメラをユニットをターゲットするJに移動する。 </summary>
		public void SetCursor() {
			// The camera target is a quarter view width to the right of the unit and 20 above it.
			SetCursor(unitX_ + VIEW_W / 4, unitY_ - 20);
		}

		/// <summary>
		/// カメラを指定座標にもっていく。 </summary>
		/// <param name="x"> </param>
		/// <param name="y"> </param>
		public void SetCursor(int x, int y) {
			int[] pos = GetCameraPosition(x, y);
			camX_ = pos[0];
			camY_ = pos[1];
		}
		
		public int[] GetCameraPosition(int x, int y) {
			// The same array is returned on every call, so the next call overwrites it and callers
			// must copy the values they keep.
			int[] result = getCameraPosition_result;
			int[] view = apdat_.field_.view_;
			int view_x2 = view[0] + view[2];
			int view_y2 = view[1] + view[3];
			// The target is first clamped inside the view rectangle with margins of 6 and 12. The
			// camera is then centered on it and clamped so the window stays inside the view. With
			// a view at x 0 of width 400 and a VIEW_W of 200, x 350 centers to 250 and clamps to
			// 200.
			x = main.AppData.Clamp(x, view[0], view_x2 - 6);
			y = main.AppData.Clamp(y, view[1], view_y2 - 12);
			result[0] = main.AppData.Clamp(x - VIEW_W / 2, view[0], view_x2 - VIEW_W);
			result[1] = main.AppData.Clamp(y - VIEW_H / 2, view[1], view_y2 - VIEW_H);
			return result;
		}

		public void SetCameraPosition(int x, int y) {
			int[] view = apdat_.field_.view_;
			// Unlike GetCameraPosition, this takes the camera corner directly, with no centering
			// or margins.
			camX_ = main.AppData.Clamp(x, view[0], view[0] + view[2] - VIEW_W);
			camY_ = main.AppData.Clamp(y, view[1], view[1] + view[3] - VIEW_H);
		}

		/// <summary>
		/// 画面下部の通告用メッセージを表示する(SE演奏あり)。 </summary>
		/// <param name="text"> </param>
		private void SetNoticeMessage(string text) {
			// The shorter overloads default se to 42 and dataNum to 1.
			SetNoticeMessage(text, false, null, 42);
		}

		private void SetNoticeMessage(string text, bool warn) {
			SetNoticeMessage(text, warn, null, 42);
		}

		private void SetNoticeMessage(string text, bool warn, int se) {
			SetNoticeMessage(text, warn, null, se);
		}

		private void SetNoticeMessage(string text, bool warn, game.DataPack data, int se) {
			SetNoticeMessage(text, warn, data, se, 1);
		}

		private void SetNoticeMessage(string text, bool warn, game.DataPack data, int se, int dataNum) {
			// The notice counter restarts at 0 for each new notice. A sound effect of -1 plays
			// nothing. Sound 32 also sets bgm_ to -1 and passes it to PlayBgm before the sound
			// plays.
			noticeFrame_ = 0;
			noticeText_ = text;
			noticeWarn_ = warn;
			noticeData_ = data;
			noticeDataNum_ = dataNum;
			if (se != -1) {
				if (se == 32) {
					bgm_ = -1;
					apdat_.PlayBgm(bgm_);
					apdat_.PlaySe(se);
				} else {
					apdat_.PlaySe(se);
				}
			}
		}
		
		private void ChangeEventMode(int mode) {
			// eventState_ and frame_ restart at 0 for each mode. Dice mode prepares both the event
			// dice and the dice, while rolling prepares only the dice.
			eventMode_ = mode;
			eventState_ = 0;
			frame_ = 0;
			if (mode == EVTMODE_DICE) {
				InitEventDice();
				InitDice();
			}
			if (mode == EVTMODE_DICE_ROLLING) {
				InitDice();
			}
			// ターゲットの初期化
			if (mode == EVTMODE_TARGET) {
				InitEventTarget();
				eventTarget_ = 0;
				// Target mode resets the selection to 0 and dates its start time 100 ms before
				// now.
				eventTargetBeginTime_ = java.lang.JSystem.CurrentTimeMillis()-100;
			}
		}

	}

}
