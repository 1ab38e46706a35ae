/*
 * Draws one fighter's status panel in a row of 60-pixel-wide slots and animates its numbers,
 * flashes and popups. SetUnit or Skip copy the fighter's HP, FP, stealth and airplane durability
 * into status_, and each layer-1 Draw eases those shown values toward the live ones. Draw is meant
 * to be called with layers 0, 1 and 2 in turn: layer 0 advances the shake and the draw counter,
 * and layer 2 advances the effect started by Effect and ends it at GetEffectLength. Update
 * separately raises one of two game events while neither has been recorded yet.
 */
using game.field;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.m3d4.util3d;
using java.lang;
using java.util;
using main;
using surface;
namespace game
{
	using Character = data.Character;
	using ItemData = data.ItemData;
	using SkillData = data.SkillData;
	using Effect = game.field.Effect;
	using FieldUnit = game.field.FieldUnit;
	using Viewport = game.field.Viewport;
	using Form = kairo.unity.form.FormBase;
	using TouchOption = kairo.unity.surface.TouchOption;
	using GameView = surface.GameView;
	public class StatusBox
	{
		public const int HEIGHT = 54;
		/// <summary>
		/// Maps each status_ slot to the fighter status id it mirrors. The -1 in the durability
		/// slot is never passed to GetStatus, because every loop reads airplane_.durability_ for
		/// that index instead.
		/// </summary>
		public static readonly int[] STATUSTABLE = new int[]{STATUS_HP, STATUS_FP, STATUS_STEALTH, -1};
		/// <summary>
		/// Per displayed row: the sprite index of the row icon (-1 draws none), the normal number
		/// font, and the font used when the value is zero or below (below zero for stealth).
		/// </summary>
		public static readonly int[][] STATUSSEB = new int[][]{new int[]{53, 128, 129}, new int[]{50, 128, 129}
		, new int[]{56, 130, 131}, new int[]{-1, 128, 129}};
		public const int STATUS_HP = 0;
		public const int STATUS_FP = 1;
		public const int STATUS_STEALTH = 2;
		public const int STATUS_DURABILITY = 3;
		public const int STATUS_END = 4;
		public const int EFFTYPE_NONE = - 1;
		public const int EFFTYPE_DAMAGE = 0;
		public const int EFFTYPE_HEAL = 1;
		public const int EFFTYPE_GOOD = 2;
		public const int EFFTYPE_BAD = 3;
		public const int EFFTYPE_CURE = 4;
		public const int EFFTYPE_AURA = 5;
		public const int EFFTYPE_LUNCH = 6;
		public const int EFFTYPE_SKILL = 7;
		/// <summary>
		/// Flash color per EFFTYPE_ value, indexed directly by effType_, so it needs one entry for
		/// each type from 0 to 7.
		/// </summary>
		private static readonly int[][] EFFTYPECOLOR = new int[][]{new int[]{255, 0, 0}, new int[]{0, 255, 255}, 
		new int[]{255, 255, 0}, new int[]{255, 0, 0}, new int[]{0, 255, 0}, new int[]{255, 255, 255}
		, new int[]{255, 164, 0}, new int[]{255, 255, 0}};
		public int no_;
		public FieldUnit unit_;
		/// <summary>
		/// Shown values, one per STATUS_ index up to durability. They lag behind the fighter's real
		/// values and are stepped toward them in layer-1 drawing.
		/// </summary>
		public int[] status_ = new int[STATUS_DURABILITY + 1];
		/// <summary>
		/// Counts layer-0 draws; here it only drives the aura icon blink.
		/// </summary>
		private int draw_;
		public int x_;
		public bool front_;
		public int effType_;
		public int effFrame_;
		public object effArg_;
		public Effect effect_;
		/// <summary>
		/// -1 when no shake is running; otherwise the shake frame, advanced once per layer-0 draw.
		/// </summary>
		public int shockFrame_;
		/// <summary>
		/// 0 gives a half-strength, half-length shake; any other value gives full strength.
		/// </summary>
		public int shockScale_;
		/// <summary>
		/// Shared by all boxes and fetched by the first constructor, so the static DrawStatusBar
		/// needs at least one StatusBox to have been created.
		/// </summary>
		static AppData apdat_;
		public StatusBox(int no)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			no_ = no;
			unit_ = null;
			effType_ = EFFTYPE_NONE;
			shockFrame_ = - 1;
			// Slot 0 starts at x 0 and slot 2 at 120; ResetPosition restores this.
			x_ = no * GetWidth();
		}
		
		public void  SetUnit(FieldUnit unit)
		{
			unit_ = unit;
			effType_ = EFFTYPE_NONE;
			shockFrame_ = - 1;
			// Clearing first leaves all zeros when the unit is null.
			Util.ArrayInit(status_, 0);
			if (unit == null)
			{
				return ;
			}
			Fighter fighter = unit.fighter_;
			for (int i = 0; i < STATUSTABLE.Length; i++)
			{
				status_[i] = i == STATUS_DURABILITY?fighter.airplane_.durability_:fighter.GetStatus(STATUSTABLE[i]);
			}
		}
		
		public void  Update()
		{
			// Acts on only the first non-empty enchant slot, and only while neither event 469 nor
			// 470 has been recorded.
			if (!apdat_.CheckAlreadyEvent(469) && !apdat_.CheckAlreadyEvent(470) && unit_ != null && unit_.fighter_ != null)
			{
				Fighter fighter = unit_.fighter_;
				for (int i = 0; i < fighter.enchantTable_.Length; i++)
				{
					if (fighter.enchantTable_[i] != null && fighter.enchantTable_[i].Size() > 0)
					{
						Fighter.Enchant enchant = (Fighter.Enchant) fighter.enchantTable_[i].FirstElement();
						bool bit = false;
						// bit stays false for an enchant with no skill id or whose skill passes
						// Check(2048); both of those cases lead to event 469.
						if (enchant.skillId_ != - 1)
						{
							SkillData sd = apdat_.skillData_[enchant.skillId_];
							if (!sd.Check(2048))
							{
								bit = true;
							}
						}
						// Any exception from raising the event is swallowed, and the break still
						// ends the scan.
						try
						{
							if (bit)
							{
								apdat_.ExecEvent(470, unit_.GetNameP() + "\t" + enchant.GetName());
							}
							else
							{
								apdat_.ExecEvent(469, unit_.GetNameP() + "\t" + enchant.GetName());
							}
						}
						catch (System.Exception)
						{
						}
						break;
					}
				}
			}
		}
		
		public void  Draw(Graphics g, int x, int y, int layer, bool focus = false, int targetFrame = - 1, bool touchEffect = false)
		{
			int width = GetWidth();
			int height = GetHeight();
			// x_ is this box's slot offset, added to the caller's panel origin.
			x += x_;
			Fighter fighter = null;
			Character pilot = null;
			if (unit_ != null)
			{
				fighter = unit_.fighter_;
				pilot = fighter.pilot_;
			}

			if (!touchEffect)
			{
				if (layer == 0)
				{
					draw_++;
					if (shockFrame_ != - 1)
					{
						// Scale 0 halves both the length (the shake ends after frame 5 instead of
						// 10) and the amplitude.
						float hs = shockScale_ == 0?0.5f:1;
						shockFrame_++;
						if (shockFrame_ > 10.0f * hs)
						{
							shockFrame_ = - 1;
						}
					}
				}
				// The offset applies to every layer so all three shake together, but only layer 0
				// advances the frame.
				if (shockFrame_ != - 1)
				{
					float hs = shockScale_ == 0?0.5f:1;
					y -= (int) (FastMath.Sin(shockFrame_ * 90) * Graph.Easing(5.0f, 0.0f, 10.0f, shockFrame_, 0.0f) * hs);
				}
			}

			if (layer == 0)
			{

				apdat_.resField_.DrawSeb(g, x, y, 7, (focus?1:0));
				
				if (effType_ != EFFTYPE_NONE && !touchEffect)
				{
					int[] colors = EFFTYPECOLOR[effType_];
					// Lunch delays the flash by 31 frames; f stays negative and nothing is drawn
					// until then.
					int f = effFrame_;
					if (effType_ == EFFTYPE_LUNCH)
					{
						f -= 31;
					}
					if (f >= 0 && colors != null)
					{
						int a = 255;
						// Full alpha for the first 10 frames, then an eased fade to 0 over 3
						// frames.
						if (f >= 10)
						{
							a = Graph.Easing(255, 0, 3, f - 10, Graph.LINEAR);
						}
						
						g.SetColor(colors[0], colors[1], colors[2]);
						if (effType_ == EFFTYPE_DAMAGE)
						{
							// Damage and skill use a flat fill at half the fade alpha, so a = 255
							// gives al = 128.
							int al = (128 * a) / 255;
							g.SetRenderMode(1, al, 255 - al);
							g.FillRect(x, y, width, height);
							g.SetRenderMode();
						}
						else if (effType_ == EFFTYPE_SKILL)
						{
							// The skill flash ignores the 10-frame fade and holds full alpha until
							// frame 27, inside its 30-frame length.
							a = 255;
							if (f >= 27)
							{
								a = Graph.Easing(255, 0, 3, f - 27, Graph.LINEAR);
							}
							int al = (128 * a) / 255;
							g.SetRenderMode(1, al, 255 - al);
							g.FillRect(x, y, width, height);
							g.SetRenderMode();
						}
						else
						{
							// Other types draw one-pixel rows whose alpha follows a 30-row band
							// that moves 6 rows per frame; at f = 2, row 0 uses band position 12.
							for (int i = 0; i < height; i++)
							{
								int j = (i + (f * 6)) % 30;
								int al = Util.Easing2(96, 255, 30, j, - 80);
								
								al = (al * a) / 255;
								g.SetRenderMode(1, al, 255 - al);
								g.FillRect(x, y + i, width, 1);
								g.SetRenderMode();
							}
						}
					}
				}

				if (!touchEffect)
				{
					// Dims the box when there is no fighter or the fighter has left or is gone.
					if (fighter == null || fighter.state_ == Fighter.STATE_ESCAPED || fighter.state_ == Fighter.STATE_ESCAPING || fighter.state_ == Fighter.STATE_COMPLETE_DESTRUCTION || fighter.state_ == Fighter.STATE_ABSENCE)
					{
						g.SetRenderMode(1, 128, 128);
						g.SetColor(0, 0, 0);
						g.FillRect(x, y, width, height);
						g.SetRenderMode();
					}
				}
			}
			else if (layer == 1)
			{

				if (pilot != null && !touchEffect)
				{

					if (fighter != null)
					{
						// Steps each shown HP, FP and stealth value toward the live value once per
						// layer-1 draw.
						for (int i = 0; i < 3; i++)
						{
							int n = i;
							int a = fighter.GetStatus(STATUSTABLE[n]) - status_[n];
							// When shown HP has reached zero and matches the real value, the
							// durability slot is animated in its place.
							if (n == STATUS_HP && a == 0 && status_[n] <= 0)
							{
								n = STATUS_DURABILITY;
								a = fighter.airplane_.durability_ - status_[n];
							}
							if (a == 0)
							{
								continue;
							}
							
							// Each step covers a fifth of the gap by integer division (a half once
							// durability is at or below zero), so a gap of 23 moves 4. The clamps
							// keep at least one unit of movement in the gap's direction, as with a
							// gap of 3, where 3/5 is 0.
							int rate = 5;
							if (n == STATUS_DURABILITY && fighter.airplane_.durability_ <= 0)
							{
								rate = 2;
							}
							if (a > 0)
							{
								status_[n] += AppData.ClampMin(a / rate, AppData.ClampMax(1, a));
							}
							else
							{
								status_[n] += AppData.ClampMax(a / rate, AppData.ClampMin(- 1, a));
							}
							// Shakes whenever a step leaves shown HP at or below zero.
							if (n == STATUS_HP && status_[n] <= 0)
							{
								Shock();
							}
						}
					}
					
					// fighter is non-null here because pilot was read from it.
					int badSkillId = fighter.GetBadEnchant();
					if (fighter.state_ == Fighter.STATE_ESCAPED || fighter.state_ == Fighter.STATE_ABSENCE || fighter.state_ == Fighter.STATE_COMPLETE_DESTRUCTION || fighter.state_ == Fighter.STATE_ESCAPING)
					{
						badSkillId = - 1;
					}
					
					int baseX = x + 3, baseY = y + 3;
					
					int w = apdat_.resField_.seb[11].GetBoundingRect()[2];
					int h = apdat_.resField_.seb[11].GetBoundingRect()[3];
					
					apdat_.resField_.DrawSeb(g, baseX, baseY, 11);
					// Clips the portrait to the frame sprite's bounds; the PopClip below must stay
					// paired with this.
					g.ClipRect(baseX, baseY, w, h, true);
					if (badSkillId != - 1)
					{
						// 状態異常アイコン
						apdat_.resCom_.DrawSeb(g, baseX + 1, baseY + 1, 70, apdat_.skillData_[badSkillId].icon_);
					}
					else
					if (fighter.escort_)
					{
						// もこペアの相棒
						apdat_.DrawResident(g, baseX + (w / 2), baseY + h, 1, 3, pilot);
					}
					else
					if (fighter.state_ == Fighter.STATE_ESCAPING || fighter.state_ == Fighter.STATE_ESCAPED)
					{
						// 退避中(脱出用)
						apdat_.DrawHuman(g, baseX + (w / 2), baseY + h + 4, 4, 1, pilot, 0, 0, - 1);
					}
					else
					{
						// 顔
						apdat_.DrawHuman(g, baseX + (w / 2), baseY + h, 1, 2, pilot.id_, 0, 0, - 1);
					}
					g.PopClip();
					
					// Centers the name between the portrait's right edge and the box's right edge.
					int ox = baseX + w + ((x + width - (baseX + w)) / 2);
					int oy = y + 5;
					if (focus)
					{
						g.SetColor(64, 100, 128);
						g.DrawString(pilot.omit_, ox, oy, 2);
					}
					else
					{
						g.SetColor(255, 255, 255);
						g.DrawString(pilot.omit_, ox, oy, 2);
					}

					if (fighter.state_ == Fighter.STATE_ESCAPING)
					{
					}
					else
					if (fighter.state_ == Fighter.STATE_ESCAPED)
					{
						g.SetColor(100, 200, 255);
						g.DrawString("退却", x + (width / 2), oy + 27, 2);
						
					}
					else
					{
						oy = y + 22;
						
						int rowHeight = 10;
						for (int i = 0; i < 3; i++)
						{
							
							int n = i;
							// Without a fighter, the row shows 0 of 100.
							int limit = 100;
							int oLimit = limit;
							int value = 0;
							if (fighter != null)
							{
								limit = fighter.GetStatusLimit(n)[1];
								oLimit = limit;
								value = status_[i];
								// Once shown HP is gone, the HP row becomes the durability row,
								// using the airplane's current and base maximum.
								if (n == STATUS_HP && value <= 0)
								{
									limit = fighter.airplane_.GetDurabilityMax(true);
									oLimit = fighter.airplane_.GetDurabilityMax(false);
									value = fighter.airplane_.durability_;
									n = STATUS_DURABILITY;
								}
							}
							
							int[] seb = STATUSSEB[n];
							if (seb[0] != - 1)
							{
								apdat_.resField_.DrawSeb(g, x + 3, oy, seb[0]);
							}
							
							string numPre = "";
							int fontId = seb[1];
							if (n == STATUS_HP || n == STATUS_FP)
							{
								// The bar is scaled to the base cap oLimit, with the current cap
								// limit drawn behind the value.
								DrawStatusBar(g, x + 16, oy + 1, value, limit, oLimit, STATUSTABLE[n]);
								if (status_[n] <= 0)
								{
									fontId = seb[2];
								}
								apdat_.DrawNumImage(g, fontId, numPre, JMath.Abs(status_[n]), "", x + width - 11, oy, 0, 4);
							}
							else
							if (n == STATUS_DURABILITY)
							{
								apdat_.DrawDurabilityGauge(g, x + width - 11, oy
								                           , x + width - 11 - (x + 3)
								                           , JMath.Abs(status_[n]), fighter.airplane_, true, 4);
								// The durability row is shifted 6 pixels down and leaves only 8
								// pixels below it.
								oy += 6;
								rowHeight = 8;
							}
							else
							if (status_[n] != 0)
							{
								if (status_[n] < 0)
								{
									numPre = "<";
									fontId = seb[2];
								}
								apdat_.DrawNumImage(g, fontId, numPre, JMath.Abs(status_[n]), "", x + width - 11, oy, 0, 4);
							}
							oy += rowHeight;
						}


						// エンチャントアイコン
						oy = y + 22;
						int ox2 = x + width - 10;

						// A faint dark column behind the icons, with one 7-pixel cell per enchant
						// slot.
						g.PushRenderMode(1, 16, 239);
						g.SetColor(0, 0, 0);
						g.FillRect(ox2, oy, 7, 7 * fighter.enchantTable_.Length);
						g.PopRenderMode();
						g.ClipRect(ox2, oy, 7, 240, true);
						for (int i = 0; i < fighter.enchantTable_.Length; i++)
						{
							Vector vec = fighter.enchantTable_[i];
							if (vec.Size() > 0)
							{
								int iconSize = 7;

								int loopCount = 1;
								int cofs = 0;
								// With two or more enchants, the row scrolls left one pixel every
								// two frames and wraps after 7 × count pixels; the extra icon
								// fills the gap on the right. For example, 3 enchants draw 4
								// icons, and cofs cycles from 0 to -20.
								if (vec.Size() >= 2)
								{
									loopCount = vec.Size() + 1;
									cofs = - (((fighter.enchantTableFrame_ / 2) % (iconSize * vec.Size())));
								}

								for (int j = 0; j < loopCount; j++)
								{
									Fighter.Enchant enchant = (Fighter.Enchant) vec.ElementAt(j % vec.Size());
									
									apdat_.DrawEnchantMiniIcon(g, ox2 + cofs + j * iconSize, oy, enchant);
								}
							}
							oy += 7;
						}
						g.PopClip();
						// Advanced once per layer-1 draw, which drives the scroll above.
						fighter.enchantTableFrame_++;
						
					}

					// An aura in use overrides the base aura level; -1 means there is none to
					// show.
					int aura = pilot.auraLevel_;
					if (pilot.useAuraType_ != - 1)
					{
						aura = pilot.useAuraLevel_;
					}
					if (fighter.state_ != 5 && fighter.state_ != 4 && !fighter.IsShootDown())
					{
						if (aura != - 1)
						{
							// Two frames per level, toggling every two draws, so level 3
							// alternates frames 6 and 7.
							int auraFrame = aura * 2 + ((draw_ / 2) % 2);
							apdat_.resField_.DrawSeb(g, x + 19
							                         , y + 22, 55, auraFrame);
						}
					}
				}

				if (targetFrame >= 0)
				{
					// Only whether targetFrame is non-negative matters here.
					apdat_.DrawTargetFrame(g, x, y, GetWidth(), GetHeight(), false, 0, true);
				}
            }
			else if (layer == 2)
			{

				if (pilot != null && !touchEffect)
				{
					if (fighter.state_ == Fighter.STATE_ESCAPING || fighter.state_ == Fighter.STATE_ESCAPED)
					{
						form.FormManager fm = form.FormManager.GetInstance();
						Form front = fm.GetForm(0);
						bool enableChange = false;
						// The revive button is shown only when the front form is the field or the
						// battle and its special button is enabled.
						if (front.GetId() == form.FieldForm.ID)
						{
							enableChange = ((form.FieldForm) front).SpecialButtonEnable;
						}
						if (front.GetId() == form.BattleForm.ID)
						{
							enableChange = ((form.BattleForm) front).SpecialButtonEnable;
						}
						if (enableChange)
						{
							// 復活の魔晶
							int cost = apdat_.GetRecoveryCost();
								
							int ex = x + width / 2;
							int ey = y + height / 2 - 3;
							
							g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
							apdat_.resField_.DrawSeb(g, ex, ey, 60, 0);
							g.PopMatrix();
							
							// The number font switches when the cost exceeds the medals held.
							apdat_.DrawNumImage(g, (cost <= apdat_.GetMedal())?38:41, cost, ex - 11, ey + 5, 0, 4);
							// The touch area is the sprite bounds halved to match the 0.5 scale,
							// and it carries no_ as its argument.
							int[] rect = apdat_.resField_.seb[60].GetBoundingRect();

							surface.GameView.AddTouch(g, 37, ex + rect[0] / 2, ey + rect[1] / 2, rect[2] / 2, rect[3] / 2, no_, TouchOption.Create(2048).Margin(5, 5, 5, 5));
							
						}
					}
				}
					
				// ふきだし
				if (pilot != null)
				{
					// A bubble placed at this box takes priority over the aura bubble; the lunch
					// and skill popups below still draw independently.
					if (unit_.fukidashiNo_ != - 1 && unit_.fukidashiPosition_ == 1)
					{
						int ex = x + 20;
						int ey = y + HEIGHT - 2;
						if (pilot.talk_ != - 1)
						{
							apdat_.DrawResident(g, ex, ey, 1, 3, pilot);
						}
						else
						{
							apdat_.DrawHuman(g, ex, ey, 1, 2, pilot, 0, 0, - 1);
						}

						apdat_.DrawFukidashi(g, ex, ey - 30, unit_.fukidashiNo_, unit_.fukidashiTime_, true);
					}
					else
					if (effType_ == EFFTYPE_AURA)
					{
						int ex = x + 20;
						int ey = y + HEIGHT - 2;
						if (pilot.talk_ != - 1)
						{
							apdat_.DrawResident(g, ex, ey
							                    , 1, 2, pilot);
						}
						else
						{
							apdat_.DrawHuman(g, ex, ey, 18, 0, pilot, 0, 0, - 1);
						}
						apdat_.DrawFukidashi(g, ex, ey - 30, AppData.FUKIDASHI_SB_AURA, effFrame_, true);
					}
					if (effType_ == EFFTYPE_LUNCH)
					{
						ItemData item = (ItemData) effArg_;
						int cx = x + GetWidth() / 2;
						int cy = y + GetHeight() / 2;
						// The item icon fades in and eases up from 100 pixels below until
						// effFrame_ 23. The flash starts at frame 20 and plays for the sprite's
						// frame count.
						int flashFrame = effFrame_ - 20;
						if (flashFrame < 3)
						{
							int alpha = Graph.Easing(0, 255, 5, effFrame_, Graph.LINEAR);
							g.SetRenderMode(1, alpha, 255 - alpha);
							
							apdat_.resCom_.DrawSebAnchor(g, cx, cy + Graph.Easing(100, 0, 18, effFrame_, 80), 9, item.icon_, 34);
							
							g.SetRenderMode();
						}
							
						if (flashFrame >= 0 && flashFrame < apdat_.resCom_.seb[154].GetMaxFrame())
						{
							apdat_.resCom_.DrawSeb(g, cx, cy, 154, flashFrame);
						}
					}
					
					if (effType_ == EFFTYPE_SKILL)
					{
						SkillData skill = (SkillData) effArg_;
						
						int exx = x + 20;
						int exy = y + HEIGHT - 2;
						int sw = g.GetFont().StringWidth(skill.name_);
						
						apdat_.DrawHuman(g, exx, exy, 18, 0, pilot, 0, 0, - 1);
						int baseX = exx;
						// Keeps the bubble between x 10 and 230. With sw 80 and baseX 20, 20 - 40
						// = -20 is raised to 10.
						int ex = AppData.ClampMin(baseX - (sw / 2), 10);
						if (ex + sw > 230)
						{
							ex = 230 - sw;
						}
						int eyy = exy - 30;
						if (effFrame_ < 20)
						{
							// Bobs up one pixel in alternating 3-frame steps during the first 20
							// frames.
							eyy -= (effFrame_ / 3) % 2;
						}
						apdat_.DrawFukidashiWindow2(g, ex, eyy, sw, true, baseX, skill.name_, false);
					}
				}
					
				// Effects advance only here, so a box never drawn with layer 2 never ends its
				// effect.
				if (effType_ != EFFTYPE_NONE)
				{
					effFrame_++;
					if (effFrame_ >= GetEffectLength())
					{
						effType_ = EFFTYPE_NONE;
					}
				}
				// Drops the reference once the effect object has finished.
				if (effect_ != null && !effect_.alive_)
				{
					effect_ = null;
				}
			}
		}
		
		public int GetWidth()
		{
			return 60;
		}
		
		public int GetHeight()
		{
			return HEIGHT;
		}

		public void  Effect(int type, object arg)
		{
			Effect(type, arg, - 1);
		}

		public void  Effect(int type, object arg, int effectId)
		{
			// A new effect replaces any running one and restarts the frame count.
			effType_ = type;
			effFrame_ = 0;
			effArg_ = arg;
			if (effectId != - 1)
			{
				// The previous effect object is marked dead before a new one is created.
				if (effect_ != null)
				{
					effect_.alive_ = false;
				}
				Viewport v = null;
				// In battle, the effect goes into a battle command viewport; otherwise a null
				// viewport is passed. The position is the box's center in slot coordinates.
				if (form.FormManager.GetInstance().GetForm(0).GetId() == form.BattleForm.ID)
				{
					v = apdat_.frmBattle_.commandView_[2];
				}
				effect_ = apdat_.AddEffectObject(v, unit_.fighter_, effectId, x_ + (GetWidth() / 2), GetHeight() / 2, 0, (1000 + no_) * 200, 4);
			}

			if (type == EFFTYPE_DAMAGE)
			{
				Shock();
			}
		}
		
		public void  Shock()
		{
			Shock(1);
		}
		
		public void  Shock(int scale)
		{
			shockFrame_ = 0;
			shockScale_ = scale;
		}
		
		/// <summary>
		/// Lengths in layer-2 frames: aura 35, lunch 50, skill 30, and 15 for every other type.
		/// </summary>
		public int GetEffectLength()
		{
			if (effType_ == EFFTYPE_AURA)
			{
				return 35;
			}
			if (effType_ == EFFTYPE_LUNCH)
			{
				return 50;
			}
			if (effType_ == EFFTYPE_SKILL)
			{
				return 30;
			}
			return 15;
		}

		public void  ResetPosition()
		{
			x_ = no_ * GetWidth();
			front_ = false;
		}

		/// <summary>
		/// Draws the empty bar, then the cap and the value as thousandths of limit; a value of 30
		/// with a limit of 120 gives 250.
		/// </summary>
		public static void  DrawStatusBar(Graphics g, int x, int y, int value, int max, int limit, int statusId)
		{
			apdat_.resField_.DrawSeb(g, x, y, 8, 0);

			// 最大
			apdat_.DrawSeb(g, x + 1, y + 1, apdat_.resField_.seb[8], apdat_.resField_.img, 2, (max * 1000) / limit, 1000);

			// 現在値
			int se = 1;
			if (statusId == - 1)
				se = 3;
			apdat_.DrawSeb(g, x + 1, y + 1, apdat_.resField_.seb[8], apdat_.resField_.img, se, (value * 1000) / limit, 1000);
		}

		/// <summary>
		/// Snaps the shown values to the live ones and cancels the effect and the shake, without
		/// touching unit_ or the effect object.
		/// </summary>
		public void Skip()
		{
			effType_ = EFFTYPE_NONE;
			shockFrame_ = - 1;
			if (unit_ == null)
			{
				return ;
			}
			Fighter fighter = unit_.fighter_;
			for (int i = 0; i < STATUSTABLE.Length; i++)
			{
				status_[i] = i == STATUS_DURABILITY ? fighter.airplane_.durability_ : fighter.GetStatus(STATUSTABLE[i]);
			}
		}
	}
}
