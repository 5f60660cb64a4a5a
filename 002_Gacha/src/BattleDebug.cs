/*
 * Draws a debug overlay for the battle scene and wires battle errors into ErrorReporter.
 * TouchCheck turns taps into a selected camp, enemy or player, and DispDebugInfo shows that
 * target's stats (or the battle manager's state when nothing is selected), the latest error and
 * log-error text, and a red arrow over the target. The button methods draw stacked IMGUI buttons
 * in the left column for pause/resume, zoom and multi-select, and each one sets m_isPushButton
 * when pressed. Start registers OnError, which sends a snapshot of the battle state to the server
 * when an exception is reported. The remaining handlers grow or shrink the player and enemy robot
 * lists, toggle effects, reset the battle or end it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Nearly every method reads the inspector field BattleManager without checking it, so it must be
/// assigned before the battle runs; BattleRoot and FpsCounter are likewise needed by the pause
/// button and the info group.
/// </summary>
public class BattleDebug : MonoBehaviour {
	/// <summary>
	/// Static, so one value is shared by every instance; in this class it is only read, to be
	/// printed in the battle-state panel.
	/// </summary>
	public static BattleItemBox.BoxType AllBoxType = BattleItemBox.BoxType.blank;
	public static bool RegisterLog = true;

	public GameObject BattleRoot = null;
	/// <summary>
	/// Gates only the stats block in DispDebugInfo; the error lines and the target arrow are drawn
	/// whether or not this is set.
	/// </summary>
	public bool DispInfo = false;
	public BattleManager BattleManager = null;
	public BattleCamera BattleCamera = null;
	public SsFpsCounterPlus FpsCounter = null;
	public Color TextColor = Color.white;
	/// <summary>
	/// Base font size for a 320-pixel-wide screen; DispDebugInfo scales it by the real width.
	/// </summary>
	public int TextSize = 21;
	public GameObject HudRoot = null;

	public static bool PlayerNoDamage = false;
	public static bool EnemyNoDamage = false;

	//　バトルのUI関連
	private int m_menuId = 0;
	private int m_hideDebugStep = 0;
	// 前回のTouch対象キャッシュ
	private BattleChara m_touchEnemyCache = null;
	private BattleChara m_touchPlayerCache = null;
	/// <summary>
	/// Typed as BattleChara but filled from GetTouchPlayerCamp, which returns a BattleCamp, so the
	/// assignment compiles only because BattleCamp is a BattleChara.
	/// </summary>
	private BattleChara m_touchPlayerCampCache = null;
	// 有効なタッチ対象
	private BattleChara m_activeCamp = null;
	private BattleChara m_activePlayer = null;
	private BattleChara m_activeEnemy = null;

	// ボタン押下
	private bool m_isPushButton = false;
	// ボタン押下の前回情報
	private bool m_isPushButtonPrev = false;
	// 味方マップ情報
	private List<GameObject> m_defPlayerList = new List<GameObject>();

	//　フォントスタイル
	private GUIStyle m_txt_style = new GUIStyle();
	private bool m_dispDebugAll = true;
	private bool m_cockpitDisp = true;

	// ワーク用領域
	private GUIStyle m_workGuiStyle = new GUIStyle();
	/// <summary>
	/// Reused for the arrow label on each draw rather than created anew each time.
	/// </summary>
	private GUIStyleState m_workStyleState = new GUIStyleState();

	// Use this for initialization
	void Start () {
		// Clearing first means the overlay's error lines start empty for this battle before
		// OnError is hooked up for later exceptions.
		SingletonMonoBehaviour<ErrorReporter>.Instance.Clear();
		SingletonMonoBehaviour<ErrorReporter>.Instance.AddCallBackOnException( OnError );
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// タッチ対象の確認
	/// </summary>
	private void TouchCheck()
	{
		// All three queries run on every call; a miss returns a value that tests false (null or a
		// destroyed object), which leaves the matching cache untouched.
		BattleChara	touchEnemyCache = BattleManager.GetTouchEnemy(1.0f, false, true);
		BattleChara	touchPlayerCache = BattleManager.GetTouchPlayer(true);
		BattleCamp touchPlayerCampCache = BattleManager.GetTouchPlayerCamp(true);

		// タッチされたものがあるかどうか
		if( touchEnemyCache )
		{
			// Only a hit overwrites the cache, so a target passed over earlier in the same gesture
			// is remembered until the gesture ends.
			m_touchEnemyCache = touchEnemyCache;
		}
		
		if( touchPlayerCache )
		{
			m_touchPlayerCache = touchPlayerCache;
		}

		if( touchPlayerCampCache )
		{
			m_touchPlayerCampCache = touchPlayerCampCache;
		}

		// 今回フレーム押されているかどうか
		if( BattleTouch.IsTapTrg() )
		{
			// On a tap each active slot copies its cache or becomes null, so tapping empty ground
			// clears that slot; tapping an enemy, for example, gives m_activeEnemy = that enemy
			// with the player and camp slots null unless they were also hit in this gesture.
			if( m_touchPlayerCache )
			{
				m_activePlayer = m_touchPlayerCache;
			}
			else
			{
				m_activePlayer = null;
			}

			if( m_touchEnemyCache )
			{
				m_activeEnemy = m_touchEnemyCache;
			}
			else
			{
				m_activeEnemy = null;
			}

			if( m_touchPlayerCampCache )
			{
				m_activeCamp = m_touchPlayerCampCache;
			}
			else
			{
				m_activeCamp = null;
			}

		}
		
		// キャッシュ初期化
		if( BattleTouch.IsTapTrg() ||
			BattleTouch.IsDragEndTrg() )
		{
			// Caches are reset after both a tap and a drag end so the next gesture starts empty;
			// this has to come after the copy above, or a tap would copy nulls and always clear
			// the selection.
			m_touchEnemyCache = null;
			m_touchPlayerCache = null;
			m_touchPlayerCampCache = null;
		}
	}

	//　一時停止ボタン
	private void ActivePauseButton()
	{
		// The button is hidden in PVP, outside the in-game state, and while a skill, battle menu,
		// reinforce or tutorial pause is active; ActivePause is not among these checks, so the
		// button stays visible to resume.
		if( BattleManager.IsPVPSystem )
		{
			return;
		}

		if( !BattleManager.IsInGame() )
		{
			return;
		}

		if( BattleManager.IsPause(PauseType.Skill) )
		{
			return;
		}

		if( BattleManager.IsPause(PauseType.BattleMenu) )
		{
			return;
		}

		if( BattleManager.IsPause(PauseType.Reinforce) )
		{
			return;
		}

		if( BattleManager.IsPause(PauseType.Tutorial) )
		{
			return;
		}
		
		// The column is about a quarter of the screen width; on a 1080-wide screen 1080 / 4.2 =
		// 257.1, truncated to 257, and the font becomes 257 / 4 = 64.
		int width = (int)(Screen.width / 4.2f);
		
		// GetStyle returns the skin's shared Button style, so this font size carries over to later
		// buttons; each button method therefore sets it again.
		GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
		buttonStyle.fontSize = width / 4;
		
		// The area runs from the top down to Screen.height - topSpace, and FlexibleSpace pushes
		// the button to the area's bottom, so the buttons stack upward at 1, 2, 3 and 4
		// fourteenths of the height: pause, zoom-out, zoom-in, multi-select. Integer division
		// comes first, so a 1920-high screen gives 1920 / 14 = 137 and an area 1783 high.
		int topSpace = Screen.height / 14 * 1;
		
		GUILayout.BeginArea(new Rect(
			0f,
			0f,
			width,
			Screen.height - topSpace));
		
		GUILayout.FlexibleSpace();

		// Tests the ActivePause bit in the global pause flag set; it chooses both the label and
		// whether a resume or a pause is broadcast.
		bool isActivePause = ((Pauser.CurPauseTypeGrobal & PauseType.ActivePause) == PauseType.ActivePause);
		if( GUILayout.Button(isActivePause ? "Play" : "Pause") )
		{
			if( isActivePause )
			{
				// BroadcastMessage reaches BattleRoot and all its children; DontRequireReceiver
				// lets objects without an OnResume method skip the call without an error.
				BattleRoot.BroadcastMessage("OnResume" ,PauseType.ActivePause, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				BattleRoot.BroadcastMessage("OnPause", PauseType.ActivePause ,SendMessageOptions.DontRequireReceiver);
			}

			m_isPushButton = true;
		}

		GUILayout.EndArea();
	}

	//　ズームアウトボタン
	private void ZoomOutButton()
	{
		// Unlike the pause button there is no PVP check, so the zoom and multi-select buttons also
		// show in PVP battles.
		if( !BattleManager.IsInGame() )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Skill) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.BattleMenu) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Reinforce) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Tutorial) )
		{
			return;
		}
		
		int width = (int)(Screen.width / 4.2f);
		
		GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
		buttonStyle.fontSize = width / 4;
		
		int topSpace = Screen.height / 14 * 2;
		
		GUILayout.BeginArea(new Rect(
			0f,
			0f,
			width,
			Screen.height - topSpace));
		
		GUILayout.FlexibleSpace();
		
		bool isActivePause = ((Pauser.CurPauseTypeGrobal & PauseType.ActivePause) == PauseType.ActivePause);
		// RepeatButton returns true on repeated calls while held, so the zoom keeps changing by 3
		// per true call for as long as the button is pressed.
		if( GUILayout.RepeatButton("-") )
		{
			BattleManager.BattleCamera.AddZoom(-3.0f);
			m_isPushButton = true;
		}

		GUILayout.EndArea();
	}

	//　ズームインボタン
	private void ZoomInButton()
	{
		if( !BattleManager.IsInGame() )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Skill) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.BattleMenu) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Reinforce) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Tutorial) )
		{
			return;
		}
		
		int width = (int)(Screen.width / 4.2f);
		
		GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
		buttonStyle.fontSize = width / 4;
		
		int topSpace = Screen.height / 14 * 3;
		
		GUILayout.BeginArea(new Rect(
			0f,
			0f,
			width,
			Screen.height - topSpace));
		
		GUILayout.FlexibleSpace();
		
		bool isActivePause = ((Pauser.CurPauseTypeGrobal & PauseType.ActivePause) == PauseType.ActivePause);
		if( GUILayout.RepeatButton("+") )
		{
			// The positive step is the mirror of the zoom-out button's -3.0f.
			BattleManager.BattleCamera.AddZoom(3.0f);
			m_isPushButton = true;
		}
		
		GUILayout.EndArea();
	}

	//　複数選択ボタン
	private void MultiSelectButton()
	{
		if( !BattleManager.IsInGame() )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Skill) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.BattleMenu) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Reinforce) )
		{
			return;
		}
		
		if( BattleManager.IsPause(PauseType.Tutorial) )
		{
			return;
		}
		
		int width = (int)(Screen.width / 4.2f);
		
		GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
		// Uses width / 5 instead of width / 4, giving a smaller font for this button's longer
		// ON/OFF label.
		buttonStyle.fontSize = width / 5;
		
		int topSpace = Screen.height / 14 * 4;
		
		GUILayout.BeginArea(new Rect(
			0f,
			0f,
			width,
			Screen.height - topSpace));
		
		GUILayout.FlexibleSpace();
		
		bool isActivePause = ((Pauser.CurPauseTypeGrobal & PauseType.ActivePause) == PauseType.ActivePause);
		// The label shows the current multi-select state, and a click flips it by calling
		// EndMultiSelect or StartMultiSelect.
		if( GUILayout.Button(BattleManager.IsOnMultiSelect() ? "複数:ON" : "複数:OFF") )
		{
			if( BattleManager.IsOnMultiSelect() )
			{
				BattleManager.EndMultiSelect();
			}
			else
			{
				BattleManager.StartMultiSelect();
			}
			
			m_isPushButton = true;
		}
		
		GUILayout.EndArea();
	}

	/// <summary>
	/// デバック情報の表示
	/// </summary>
	private void DispDebugInfo()
	{
		// 画面サイズによるスケールの調整
		float scale = Screen.height / ((float)(480));

		m_txt_style.normal.textColor = TextColor;
		// Font size scales with width against a 320-pixel reference: TextSize 21 on a 640-wide
		// screen gives 21 * 2 = 42.
		m_txt_style.fontSize = (int)(TextSize * (Screen.width / ((float)(320))));	// 横幅が320で21.0f

		// The group origin (2, 110) is given for a 480-high reference and scaled by height: on a
		// 960-high screen scale is 2 and the group starts at (4, 220). Its height is reduced by
		// the FPS counter's font size.
		GUI.BeginGroup (new Rect ( 2.0f * scale,110.0f * scale, Screen.width, Screen.height - FpsCounter.GetFontSize()));

		if( DispInfo )
		{
			//　見つかったものには簡易情報をつける
			if( m_activeCamp )
			{
				// m_activeCamp is only filled from GetTouchPlayerCamp, so the cast to BattleCamp
				// holds for it.
				BattleCamp camp = (BattleCamp)m_activeCamp;

				GUILayout.Label("PlayerCamp",m_txt_style);
				GUILayout.Label("->Layer : " + LayerMask.LayerToName(camp.gameObject.layer),m_txt_style);
				GUILayout.Label("->HP : " + camp.HP + " / " + camp.MAXHP + " (" + camp.BaseHP + ")",m_txt_style);
				GUILayout.Label("->HealStock : " + camp.HealStock + " / " + camp.MaxHealStock + " (" + camp.BaseHealStock + ")",m_txt_style);
			}
			else if( m_activeEnemy )
			{
				// GetType() == typeof matches only the exact class, so a subclass of
				// BattleEnemyRobo skips this branch; the raid branch below uses `is` and matches
				// subclasses. An enemy matching no branch prints nothing.
				if( m_activeEnemy.GetType() == typeof(BattleEnemyRobo) )
				{
					BattleEnemyRobo enemy = (BattleEnemyRobo)m_activeEnemy;
					GUILayout.Label( "Enemy_ID : " + enemy.EnemyId ,m_txt_style);
					GUILayout.Label("->Layer : " + LayerMask.LayerToName(enemy.gameObject.layer),m_txt_style);
					GUILayout.Label("->AttackType : " + enemy.AttackType ,m_txt_style);
					GUILayout.Label("->WeaponType : " + enemy.WeaponType ,m_txt_style);
					GUILayout.Label("->HP : " + enemy.HP + " / " + enemy.MAXHP + " (" + enemy.BaseHP + ")" ,m_txt_style);
					GUILayout.Label("->Attack : " + enemy.AttackValue,m_txt_style);
					GUILayout.Label("->Speed : " + enemy.MoveSpeed,m_txt_style);
					GUILayout.Label("->Defence : " + enemy.DefenceValue,m_txt_style);
					GUILayout.Label("->ShotRange : " + enemy.ShotRange,m_txt_style);
					GUILayout.Label("->ShotAngle : " + enemy.ShotAngle,m_txt_style);
					GUILayout.Label("->AttackInterval : " + enemy.AttackInterval.ToString("f2"),m_txt_style);
					GUILayout.Label("->AttackMotionTime : " + enemy.AttackMotionTime.ToString("f2"),m_txt_style);
					GUILayout.Label("->AttackNumOnOneShot : " + enemy.AttackMotionNumOfOneShot,m_txt_style);
					GUILayout.Label("->HitNumOnOneMotion : " + enemy.HitNumOfOneMotion,m_txt_style);
					GUILayout.Label("->IsBoss : " + enemy.IsBoss,m_txt_style);
					GUILayout.Label("->DropItemCatId : " + enemy.DropItemCatId,m_txt_style);
					GUILayout.Label("->PlayerExp : " + enemy.PlayerExp,m_txt_style);
					GUILayout.Label("->PilotExp : " + enemy.PilotExp,m_txt_style);
					GUILayout.Label("->Money : " + enemy.Money,m_txt_style);

					//　スキル関連
					GUILayout.Label("->RoboSkillId : " + enemy.RoboSkillId.ToString() ,m_txt_style);
					GUILayout.Label("->RoboSkillLevel : " + enemy.RoboSkillLevel.ToString() ,m_txt_style);
					GUILayout.Label("->RoboSkillTime : " + enemy.RoboSkillTime.ToString() ,m_txt_style);
					GUILayout.Label("->SkillChargeRate : " + enemy.SkillChargeRate.ToString() ,m_txt_style);

					// AI
					GUILayout.Label("->CurAI : " + enemy.CurrentAI ,m_txt_style);

					// Each bonus line appears only when its value is non-zero; > 0 || < 0 is false
					// for 0.0f (and for NaN), so inactive bonuses stay hidden.
					if( enemy.AddDamageOnLeaderSkill > 0.0f || enemy.AddDamageOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>AddDamageOnLeaderSkill : " + enemy.AddDamageOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageOnLeaderSkill > 0.0f || enemy.DownDamageOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>DownDamageOnLeaderSkill : " + enemy.DownDamageOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageKinsetuOnLeaderSkill > 0.0f || enemy.DownDamageKinsetuOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageKinsetuOnLeaderSkill : " + enemy.DownDamageKinsetuOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageJyuugekiOnLeaderSkill > 0.0f || enemy.DownDamageJyuugekiOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageJyuugekiOnLeaderSkill : " + enemy.DownDamageJyuugekiOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageSyahouOnLeaderSkill > 0.0f || enemy.DownDamageSyahouOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageSyahouOnLeaderSkill : " + enemy.DownDamageSyahouOnLeaderSkill,m_txt_style);
					}
					if( enemy.AddSpeedOnLeaderSkill > 0.0f || enemy.AddSpeedOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>AddSpeedOnLeaderSkill : " + enemy.AddSpeedOnLeaderSkill,m_txt_style);
					}
					if( enemy.AddDamageOnPinch > 0.0f || enemy.AddDamageOnPinch < 0.0f)
					{
						GUILayout.Label("=>AddDamageOnPinch : " + enemy.AddDamageOnPinch,m_txt_style);
					}
					if( enemy.AddSpeedOnPinch > 0.0f || enemy.AddSpeedOnPinch < 0.0f )
					{
						GUILayout.Label("=>AddSpeedOnPinch : " + enemy.AddSpeedOnPinch,m_txt_style);
					}
					// This field is tested against 1.0f rather than 0, so it is shown only when it
					// differs from 1.
					if( enemy.AddDamageOnRoboSkill > 1.0f || enemy.AddDamageOnRoboSkill < 1.0f )
					{
						GUILayout.Label("=>AddDamageOnRoboSkill : " + enemy.AddDamageOnRoboSkill,m_txt_style);
					}
					if( enemy.AddDefenceOnRoboSkill > 0.0f || enemy.AddDefenceOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>AddDefenceOnRoboSkill : " + enemy.AddDefenceOnRoboSkill,m_txt_style);
					}
					if( enemy.AddSpeedOnRoboSkill > 0.0f || enemy.AddSpeedOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>AddSpeedOnRoboSkill : " + enemy.AddSpeedOnRoboSkill,m_txt_style);
					}
					if( enemy.DownSpeedOnRoboSkill > 0.0f || enemy.DownSpeedOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>DownSpeedOnRoboSkill : " + enemy.DownSpeedOnRoboSkill,m_txt_style);
					}
					if( enemy.DeathCarnivalValue > 0.0f || enemy.DeathCarnivalValue < 0.0f )
					{
						GUILayout.Label("=>DeathCarnivalValue : " + enemy.DeathCarnivalValue,m_txt_style);
					}
					if( enemy.DeathCarnivalSpiritNum > 0|| enemy.DeathCarnivalSpiritNum < 0 )
					{
						GUILayout.Label("=>DeathCarnivalSpiritNum : " + enemy.DeathCarnivalSpiritNum,m_txt_style);
					}
				}
				else if( m_activeEnemy.GetType() == typeof(BattlePVPEnemyRobo))
				{
					BattlePVPEnemyRobo enemy = (BattlePVPEnemyRobo)m_activeEnemy;
					GUILayout.Label( "Enemy",m_txt_style);
					GUILayout.Label("->Layer : " + LayerMask.LayerToName(enemy.gameObject.layer),m_txt_style);
					GUILayout.Label("->AttackType : " + enemy.AttackType ,m_txt_style);
					GUILayout.Label("->WeaponType : " + enemy.WeaponType ,m_txt_style);
					GUILayout.Label("->HP : " + enemy.HP + " / " + enemy.MAXHP + " (" + enemy.BaseHP + ")" ,m_txt_style);
					GUILayout.Label("->Attack : " + enemy.AttackValue,m_txt_style);
					GUILayout.Label("->Speed : " + enemy.MoveSpeed,m_txt_style);
					GUILayout.Label("->Defence : " + enemy.DefenceValue,m_txt_style);
					GUILayout.Label("->ShotRange : " + enemy.ShotRange,m_txt_style);
					GUILayout.Label("->ShotAngle : " + enemy.ShotAngle,m_txt_style);
					GUILayout.Label("->AttackInterval : " + enemy.AttackInterval.ToString("f2"),m_txt_style);
					GUILayout.Label("->AttackMotionTime : " + enemy.AttackMotionTime.ToString("f2"),m_txt_style);
					GUILayout.Label("->AttackNumOnOneShot : " + enemy.AttackMotionNumOfOneShot,m_txt_style);
					GUILayout.Label("->HitNumOnOneMotion : " + enemy.HitNumOfOneMotion,m_txt_style);
				

					//　スキル関連
					if( enemy.AddDamageOnLeaderSkill > 0.0f || enemy.AddDamageOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>AddDamageOnLeaderSkill : " + enemy.AddDamageOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageOnLeaderSkill > 0.0f || enemy.DownDamageOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>DownDamageOnLeaderSkill : " + enemy.DownDamageOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageKinsetuOnLeaderSkill > 0.0f || enemy.DownDamageKinsetuOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageKinsetuOnLeaderSkill : " + enemy.DownDamageKinsetuOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageJyuugekiOnLeaderSkill > 0.0f || enemy.DownDamageJyuugekiOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageJyuugekiOnLeaderSkill : " + enemy.DownDamageJyuugekiOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageSyahouOnLeaderSkill > 0.0f || enemy.DownDamageSyahouOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageSyahouOnLeaderSkill : " + enemy.DownDamageSyahouOnLeaderSkill,m_txt_style);
					}
					if( enemy.AddSpeedOnLeaderSkill > 0.0f || enemy.AddSpeedOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>AddSpeedOnLeaderSkill : " + enemy.AddSpeedOnLeaderSkill,m_txt_style);
					}
					if( enemy.AddDamageOnPinch > 0.0f || enemy.AddDamageOnPinch < 0.0f)
					{
						GUILayout.Label("=>AddDamageOnPinch : " + enemy.AddDamageOnPinch,m_txt_style);
					}
					if( enemy.AddSpeedOnPinch > 0.0f || enemy.AddSpeedOnPinch < 0.0f )
					{
						GUILayout.Label("=>AddSpeedOnPinch : " + enemy.AddSpeedOnPinch,m_txt_style);
					}
					if( enemy.AddDamageOnRoboSkill > 1.0f || enemy.AddDamageOnRoboSkill < 1.0f )
					{
						GUILayout.Label("=>AddDamageOnRoboSkill : " + enemy.AddDamageOnRoboSkill,m_txt_style);
					}
					if( enemy.AddDefenceOnRoboSkill > 0.0f || enemy.AddDefenceOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>AddDefenceOnRoboSkill : " + enemy.AddDefenceOnRoboSkill,m_txt_style);
					}
					if( enemy.AddSpeedOnRoboSkill > 0.0f || enemy.AddSpeedOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>AddSpeedOnRoboSkill : " + enemy.AddSpeedOnRoboSkill,m_txt_style);
					}
					if( enemy.DownSpeedOnRoboSkill > 0.0f || enemy.DownSpeedOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>DownSpeedOnRoboSkill : " + enemy.DownSpeedOnRoboSkill,m_txt_style);
					}
					if( enemy.DeathCarnivalValue > 0.0f || enemy.DeathCarnivalValue < 0.0f )
					{
						GUILayout.Label("=>DeathCarnivalValue : " + enemy.DeathCarnivalValue,m_txt_style);
					}
					if( enemy.DeathCarnivalSpiritNum > 0|| enemy.DeathCarnivalSpiritNum < 0 )
					{
						GUILayout.Label("=>DeathCarnivalSpiritNum : " + enemy.DeathCarnivalSpiritNum,m_txt_style);
					}
				}
				else if( m_activeEnemy.GetType() == typeof(BattleCamp) )
				{
					// A camp can also be the touched enemy; for it only the camp id, HP and heal
					// stock are printed.
					BattleCamp enemy = (BattleCamp)m_activeEnemy;
					GUILayout.Label( "EnemyCamp_ID : " + enemy.CampId ,m_txt_style);
					GUILayout.Label("->HP : " + enemy.HP + " / " + enemy.MAXHP + " (" + enemy.BaseHP + ")" ,m_txt_style);
					GUILayout.Label("->HealStock : " + enemy.HealStock + " / " + enemy.MaxHealStock + " (" + enemy.BaseHealStock + ")" ,m_txt_style);
				}
				else if( m_activeEnemy is BattleRaidRobo )
				{
					// `is` makes this branch catch BattleRaidRobo and any subclass; it adds the
					// state and stun gauge but no shot or skill-id lines.
					BattleRaidRobo enemy = (BattleRaidRobo)m_activeEnemy;
					GUILayout.Label( "Enemy_ID : " + enemy.EnemyId,m_txt_style);
					GUILayout.Label( "->State : " + enemy.GetState(),m_txt_style);
					GUILayout.Label("->Layer : " + LayerMask.LayerToName(enemy.gameObject.layer),m_txt_style);
					GUILayout.Label("->AttackType : " + enemy.AttackType ,m_txt_style);
					GUILayout.Label("->HP : " + enemy.HP + " / " + enemy.MAXHP + " (" + enemy.BaseHP + ")" ,m_txt_style);
					GUILayout.Label("->Attack : " + enemy.AttackValue,m_txt_style);
					GUILayout.Label("->Speed : " + enemy.MoveSpeed,m_txt_style);
					GUILayout.Label("->Defence : " + enemy.DefenceValue,m_txt_style);
					GUILayout.Label("->IsBoss : " + enemy.IsBoss,m_txt_style);
					GUILayout.Label("->DropItemCatId : " + enemy.DropItemCatId,m_txt_style);
					GUILayout.Label("->PlayerExp : " + enemy.PlayerExp,m_txt_style);
					GUILayout.Label("->PilotExp : " + enemy.PilotExp,m_txt_style);
					GUILayout.Label("->Money : " + enemy.Money,m_txt_style);
					GUILayout.Label("->StunGauge : " + enemy.GetStunGauge(),m_txt_style);


					if( enemy.AddDamageOnLeaderSkill > 0.0f || enemy.AddDamageOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>AddDamageOnLeaderSkill : " + enemy.AddDamageOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageOnLeaderSkill > 0.0f || enemy.DownDamageOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>DownDamageOnLeaderSkill : " + enemy.DownDamageOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageKinsetuOnLeaderSkill > 0.0f || enemy.DownDamageKinsetuOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageKinsetuOnLeaderSkill : " + enemy.DownDamageKinsetuOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageJyuugekiOnLeaderSkill > 0.0f || enemy.DownDamageJyuugekiOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageJyuugekiOnLeaderSkill : " + enemy.DownDamageJyuugekiOnLeaderSkill,m_txt_style);
					}
					if( enemy.DownDamageSyahouOnLeaderSkill > 0.0f || enemy.DownDamageSyahouOnLeaderSkill < 0.0f )
					{
						GUILayout.Label("=>DownDamageSyahouOnLeaderSkill : " + enemy.DownDamageSyahouOnLeaderSkill,m_txt_style);
					}
					if( enemy.AddSpeedOnLeaderSkill > 0.0f || enemy.AddSpeedOnLeaderSkill < 0.0f)
					{
						GUILayout.Label("=>AddSpeedOnLeaderSkill : " + enemy.AddSpeedOnLeaderSkill,m_txt_style);
					}
					if( enemy.AddDamageOnPinch > 0.0f || enemy.AddDamageOnPinch < 0.0f)
					{
						GUILayout.Label("=>AddDamageOnPinch : " + enemy.AddDamageOnPinch,m_txt_style);
					}
					if( enemy.AddSpeedOnPinch > 0.0f || enemy.AddSpeedOnPinch < 0.0f )
					{
						GUILayout.Label("=>AddSpeedOnPinch : " + enemy.AddSpeedOnPinch,m_txt_style);
					}
					if( enemy.AddDamageOnRoboSkill > 1.0f || enemy.AddDamageOnRoboSkill < 1.0f )
					{
						GUILayout.Label("=>AddDamageOnRoboSkill : " + enemy.AddDamageOnRoboSkill,m_txt_style);
					}
					if( enemy.AddDefenceOnRoboSkill > 0.0f || enemy.AddDefenceOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>AddDefenceOnRoboSkill : " + enemy.AddDefenceOnRoboSkill,m_txt_style);
					}
					if( enemy.AddSpeedOnRoboSkill > 0.0f || enemy.AddSpeedOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>AddSpeedOnRoboSkill : " + enemy.AddSpeedOnRoboSkill,m_txt_style);
					}
					if( enemy.DownSpeedOnRoboSkill > 0.0f || enemy.DownSpeedOnRoboSkill < 0.0f )
					{
						GUILayout.Label("=>DownSpeedOnRoboSkill : " + enemy.DownSpeedOnRoboSkill,m_txt_style);
					}
					if( enemy.DeathCarnivalValue > 0.0f || enemy.DeathCarnivalValue < 0.0f )
					{
						GUILayout.Label("=>DeathCarnivalValue : " + enemy.DeathCarnivalValue,m_txt_style);
					}
					if( enemy.DeathCarnivalSpiritNum > 0|| enemy.DeathCarnivalSpiritNum < 0 )
					{
						GUILayout.Label("=>DeathCarnivalSpiritNum : " + enemy.DeathCarnivalSpiritNum,m_txt_style);
					}
				}
			}
			else if( m_activePlayer )
			{
				// A direct cast: a selected player that is not a BattlePlayerRobo throws
				// InvalidCastException here.
				BattlePlayerRobo player = (BattlePlayerRobo)m_activePlayer;
				GUILayout.Label( "Player",m_txt_style);
				GUILayout.Label("->Layer : " + LayerMask.LayerToName(player.gameObject.layer),m_txt_style);
				GUILayout.Label("->AttackType : " + player.AttackType ,m_txt_style);
				GUILayout.Label("->WeaponType : " + player.WeaponType ,m_txt_style);
				GUILayout.Label("->HP : " + player.HP + " / " + player.MAXHP + " (" + player.BaseHP + ")" ,m_txt_style);
				GUILayout.Label("->Attack : " + player.AttackValue,m_txt_style);
				GUILayout.Label("->Speed : " + player.MoveSpeed,m_txt_style);
				GUILayout.Label("->Defence : " + player.DefenceValue,m_txt_style);
				GUILayout.Label("->ShotRange : " + player.ShotRange,m_txt_style);
				GUILayout.Label("->ShotAngle : " + player.ShotAngle,m_txt_style);
				GUILayout.Label("->AttackInterval : " + player.AttackInterval.ToString("f2"),m_txt_style);
				GUILayout.Label("->AttackMotionTime : " + player.AttackMotionTime.ToString("f2"),m_txt_style);
				GUILayout.Label("->AttackNumOnOneShot : " + player.AttackMotionNumOfOneShot,m_txt_style);
				GUILayout.Label("->HitNumOnOneMotion : " + player.HitNumOfOneMotion,m_txt_style);
				
				//　スキル関連
				if( player.AddDamageOnLeaderSkill > 0.0f || player.AddDamageOnLeaderSkill < 0.0f)
				{
					GUILayout.Label("=>AddDamageOnLeaderSkill : " + player.AddDamageOnLeaderSkill,m_txt_style);
				}
				if( player.DownDamageOnLeaderSkill > 0.0f || player.DownDamageOnLeaderSkill < 0.0f)
				{
					GUILayout.Label("=>DownDamageOnLeaderSkill : " + player.DownDamageOnLeaderSkill,m_txt_style);
				}
				if( player.DownDamageKinsetuOnLeaderSkill > 0.0f || player.DownDamageKinsetuOnLeaderSkill < 0.0f )
				{
					GUILayout.Label("=>DownDamageKinsetuOnLeaderSkill : " + player.DownDamageKinsetuOnLeaderSkill,m_txt_style);
				}
				if( player.DownDamageJyuugekiOnLeaderSkill > 0.0f || player.DownDamageJyuugekiOnLeaderSkill < 0.0f )
				{
					GUILayout.Label("=>DownDamageJyuugekiOnLeaderSkill : " + player.DownDamageJyuugekiOnLeaderSkill,m_txt_style);
				}
				if( player.DownDamageSyahouOnLeaderSkill > 0.0f || player.DownDamageSyahouOnLeaderSkill < 0.0f )
				{
					GUILayout.Label("=>DownDamageSyahouOnLeaderSkill : " + player.DownDamageSyahouOnLeaderSkill,m_txt_style);
				}
				if( player.AddSpeedOnLeaderSkill > 0.0f || player.AddSpeedOnLeaderSkill < 0.0f)
				{
					GUILayout.Label("=>AddSpeedOnLeaderSkill : " + player.AddSpeedOnLeaderSkill,m_txt_style);
				}
				if( player.AddDamageOnPinch > 0.0f || player.AddDamageOnPinch < 0.0f)
				{
					GUILayout.Label("=>AddDamageOnPinch : " + player.AddDamageOnPinch,m_txt_style);
				}
				if( player.AddSpeedOnPinch > 0.0f || player.AddSpeedOnPinch < 0.0f )
				{
					GUILayout.Label("=>AddSpeedOnPinch : " + player.AddSpeedOnPinch,m_txt_style);
				}
				if( player.AddDamageOnRoboSkill > 1.0f || player.AddDamageOnRoboSkill < 1.0f )
				{
					GUILayout.Label("=>AddDamageOnRoboSkill : " + player.AddDamageOnRoboSkill,m_txt_style);
				}
				if( player.AddDefenceOnRoboSkill > 0.0f || player.AddDefenceOnRoboSkill < 0.0f )
				{
					GUILayout.Label("=>AddDefenceOnRoboSkill : " + player.AddDefenceOnRoboSkill,m_txt_style);
				}
				if( player.AddSpeedOnRoboSkill > 0.0f || player.AddSpeedOnRoboSkill < 0.0f )
				{
					GUILayout.Label("=>AddSpeedOnRoboSkill : " + player.AddSpeedOnRoboSkill,m_txt_style);
				}
				if( player.DownSpeedOnRoboSkill > 0.0f || player.DownSpeedOnRoboSkill < 0.0f )
				{
					GUILayout.Label("=>DownSpeedOnRoboSkill : " + player.DownSpeedOnRoboSkill,m_txt_style);
				}
				if( player.DeathCarnivalValue > 0.0f || player.DeathCarnivalValue < 0.0f )
				{
					GUILayout.Label("=>DeathCarnivalValue : " + player.DeathCarnivalValue,m_txt_style);
				}
				if( player.DeathCarnivalSpiritNum > 0|| player.DeathCarnivalSpiritNum < 0 )
				{
					GUILayout.Label("=>DeathCarnivalSpiritNum : " + player.DeathCarnivalSpiritNum,m_txt_style);
				}
				GUILayout.Label("->OnSkillRange : " + player.ExistTargetOnSkillRange().ToString(),m_txt_style);
			}
			else
			{
				// With no selection the panel shows the battle manager's global state instead of a
				// target's stats.
				GUILayout.Label("GameState : " + BattleManager.GetGameState(),m_txt_style);
				GUILayout.Label("StageId : " + BattleManager.StageId,m_txt_style);
				GUILayout.Label("ScreenEffectState : " + BattleManager.GetScreenEffectState(),m_txt_style);
				GUILayout.Label("GameEndStep : " + BattleManager.GetGameEndStepDebug(),m_txt_style);
				GUILayout.Label("Phase(AllEnemyDeadCnt) : " + BattleManager.GetPhase(),m_txt_style);
				GUILayout.Label("CreateStep : " + BattleManager.StageCreater.GetCreateStep(),m_txt_style);
				GUILayout.Label("SkillStep : " + BattleManager.RoboSkillManager.GetStep(),m_txt_style);
				if(BattleManager.RoboSkillManager.GetCurSkill())
				{
					BattleSkillBase curSkill = BattleManager.RoboSkillManager.GetCurSkill();
					GUILayout.Label("CurSkill_Name : " + curSkill.GetType().ToString(),m_txt_style);
					GUILayout.Label("CurSkill_IsWait : " + curSkill.IsWait(),m_txt_style);
					GUILayout.Label("CurSkill_IsExec : " + curSkill.IsExecButtonPush(),m_txt_style);
					GUILayout.Label("CurSkill_IsCancel : " + curSkill.IsCancelButtonPush(),m_txt_style);
					GUILayout.Label("CurSkill_IsOther : " + curSkill.IsOtherButtonPush(),m_txt_style);
					GUILayout.Label("CurSkill_IsTrigger : " + curSkill.IsTrigger(),m_txt_style);
				}

				PauseType pauseType = BattleManager.GetCurPauseType();
				int iPauseType = (int)pauseType;
				
				// Printing the pause flags in base 2 shows each active flag as a set bit, e.g. a
				// value of 5 prints as "101".
				GUILayout.Label("Pause : " + Convert.ToString( iPauseType,2 ),m_txt_style);
				GUILayout.Label("TouchEnable : " + BattleTouch.GetTouchEnable(),m_txt_style);
				GUILayout.Label("GetItemMoney : " + BattleManager.GetItemMoney,m_txt_style);
				GUILayout.Label("AllBoxType : " + AllBoxType,m_txt_style);

				// Only raid battles add one line per entry of DamageToRaidList, labelled by index.
				if (BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID)
				{
					for (int i = 0; i < BattleManager.DamageToRaidList.Length; ++i)
					{
						GUILayout.Label("DamageToRaid[" + i + "] : " + BattleManager.DamageToRaidList[i], m_txt_style);
					}
				}
			}
		}

		// Prints a header and then the text in lines of at most 60 characters, also breaking at
		// each newline. For "abc\ndef": IndexOf gives 3, so "abc" is printed and "\ndef" remains;
		// IndexOf then gives 0, which falls back to 60, capped to the length 4, and "\ndef" prints
		// as "def" once the newline is stripped, ending the loop. A 130-character line with no
		// newline prints as 60, 60 and 10.
		System.Action<string, string>	DispError = (_head, _errorStr) =>
		{
			// The callers always join two parts with "\n", so with no error the text is just "\n";
			// stripping newlines first keeps the header from printing for it.
			if (!string.IsNullOrEmpty(_errorStr.Replace("\n", string.Empty)))
			{
				GUILayout.Label(_head + " : ", m_txt_style);
				while (!string.IsNullOrEmpty(_errorStr))
				{
					int	dispLength = _errorStr.IndexOf("\n");
					// A result of -1 (no newline) or 0 (newline at the start) falls back to 60; a
					// leading newline then stays in the chunk and is removed by the Replace below.
					if (dispLength <= 0)
					{
						dispLength = 60;
					}
					else
					{
						dispLength = Mathf.Min(dispLength,60);
					}

					dispLength = Mathf.Min(dispLength, _errorStr.Length);
					GUILayout.Label(_errorStr.Substring(0, dispLength ).Replace("\n",string.Empty), m_txt_style);
					// Stops once the last chunk has been printed; otherwise the rest of the text,
					// starting at the break point, goes round the loop again.
					if (dispLength >= _errorStr.Length)
					{
						break;
					}
					else
					{
						_errorStr = _errorStr.Substring(dispLength);
					}
				}
			}
		};

		// Condition and stack trace are joined by a newline, so each is broken into its own run of
		// lines.
		DispError("Error", SingletonMonoBehaviour<ErrorReporter>.Instance.ErrorCondtion + "\n" + SingletonMonoBehaviour<ErrorReporter>.Instance.ErrorStackTrace);
		DispError("LogError", SingletonMonoBehaviour<ErrorReporter>.Instance.LogErrorCondtion + "\n" + SingletonMonoBehaviour<ErrorReporter>.Instance.LogErrorStackTrace);
		
		// Closes the group opened above; the error lines are inside it whether or not DispInfo is
		// set.
		GUI.EndGroup();

		// The arrow needs Camera.main to project the target's position, so nothing is drawn
		// without a main camera.
		if( Camera.main )
		{
			//　見つかったものの上に矢印をおく
			if( m_activeEnemy || m_activeCamp || m_activePlayer)
			{
				// Same priority as the text panel: camp first, then enemy, then player.
				BattleChara chara = (m_activeCamp) ? m_activeCamp : ((m_activeEnemy) ? m_activeEnemy : m_activePlayer);
				float width = 20.0f * scale;
				float height = 20.0f * scale;
				Vector3 touchPos = chara.CenterTrans.gameObject.transform.position;
				Vector3 screenPos = Camera.main.WorldToScreenPoint(touchPos);
				// WorldToScreenPoint measures y from the bottom while IMGUI measures from the top,
				// so y is flipped and then raised by 30 * scale to sit above the target.
				screenPos.y = Screen.height - screenPos.y;
				screenPos.y -= 30.0f * scale;
				
				// The style is reused; its font size and red text colour are set again on every
				// draw.
				m_workGuiStyle.fontSize = (int)(21.0f * scale);
				m_workStyleState.textColor = Color.red;
				m_workGuiStyle.normal = m_workStyleState;
				GUI.Label(
					new Rect(screenPos.x - width / 2.0f, screenPos.y - height / 2.0f, width, height),
					"▼"
					,m_workGuiStyle );
			}
		}
	}

	/// <summary>
	/// プレイヤー兵の増減
	/// </summary>
	void OnPlayerAdd( int add )
	{
		// The snapshot is taken once, when the pool is empty; if PlayerRoboList is itself empty at
		// that moment, the pool stays empty and the next call tries again.
		if( m_defPlayerList.Count <= 0 )
		{
			for(int i = 0; i < BattleManager.PlayerRoboList.Count;i ++)
			{
				m_defPlayerList.Add(BattleManager.PlayerRoboList[i]);
			}
		}

		// Runs |add| times: a positive value adds, a negative value removes, and zero does
		// nothing.
		for(int i = 0; i < Mathf.Abs(add);i ++)
		{
			if( add > 0)
			{
				//　増加
				if( BattleManager.PlayerRoboList.Count > 0 )
				{
					// Restores the pool entry at index Count, which is the next one missing
					// because removal always takes the last entry; players can be added back only
					// up to the snapshot's size and only while at least one remains.
					if( BattleManager.PlayerRoboList.Count < m_defPlayerList.Count)
					{
						int idx = BattleManager.PlayerRoboList.Count;

						// Enables the parent, matching removal, which disabled the parent rather
						// than destroying it so the same object can return.
						m_defPlayerList[idx].transform.parent.gameObject.SetActive(true);

						BattleManager.PlayerRoboList.Add( m_defPlayerList[idx] );
					}
				}
			}
			else
			{
				//　減少
				if( BattleManager.PlayerRoboList.Count > 1)
				{
					//　消す
					int foundIdx = BattleManager.PlayerRoboList.Count - 1;
					
					// The Count > 1 check keeps at least one player robot; the removed one is
					// disabled and dropped from the list but kept in the pool.
					BattleManager.PlayerRoboList[foundIdx].transform.parent.gameObject.SetActive(false);
					BattleManager.PlayerRoboList.RemoveAt(foundIdx);
				}
			}
		}
	}
	
	/// <summary>
	/// 敵兵の増減
	/// </summary>
	private void OnEnemyAdd( int add )
	{
		// Positive add clones the first enemy robot's parent; negative add destroys the last enemy
		// robot's parent and removes that same index from both EnemyRoboList and EnemyList, so the
		// two lists must line up at the end. At least one enemy always remains.
		for(int i = 0; i < Mathf.Abs(add);i ++)
		{
			if( add > 0 )
			{
				//　増加
				if( BattleManager.EnemyRoboList.Count > 0 )
				{
					// The first enemy is the template, which requires EnemyRoboList to be
					// non-empty; the clone copies the whole parent object, not just the robot.
					GameObject enemyRoboRootObj = BattleManager.EnemyRoboList[0];
					GameObject roboPrefabObj = enemyRoboRootObj.transform.parent.gameObject;
					Pauser pauser = roboPrefabObj.GetComponentInChildren<Pauser>();
					//　プレハブ作成
					Vector3 createPos = new Vector3(UnityEngine.Random.Range( -20.0f , 20.0f ),0.0f,UnityEngine.Random.Range( -50.0f , 50.0f ));
					GameObject newEnemyObj = null;
					// When the template is paused, the clone is taken while the template is
					// resumed; both then get OnPause with the template's own pause type, so the
					// original and the clone end up paused the same way.
					if( pauser && pauser.IsPause() )
					{
						PauseType currentPauseType = pauser.GetCurPauseType();
						roboPrefabObj.BroadcastMessage( "OnResume" , currentPauseType, SendMessageOptions.DontRequireReceiver );
						newEnemyObj = Instantiate(roboPrefabObj , Vector3.zero , Quaternion.identity) as GameObject;
						roboPrefabObj.BroadcastMessage( "OnPause" , currentPauseType, SendMessageOptions.DontRequireReceiver );
						newEnemyObj.BroadcastMessage( "OnPause" , currentPauseType, SendMessageOptions.DontRequireReceiver );
					}
					else
					{
						newEnemyObj = Instantiate(roboPrefabObj , Vector3.zero , Quaternion.identity) as GameObject;
					}

					BattleChara battleChara = newEnemyObj.GetComponentInChildren< BattleChara >();
					// The clone is parented beside the template, and its BattleChara object is
					// placed at a random x in [-20, 20] and z in [-50, 50] with y at 0.
					newEnemyObj.transform.parent = roboPrefabObj.transform.parent;
					battleChara.gameObject.transform.position = createPos;

					// The new robot goes into both lists, keeping their ends aligned for the
					// removal branch.
					BattleManager.EnemyRoboList.Add( battleChara.gameObject );
					BattleManager.EnemyList.Add( battleChara.gameObject );
				}
			}
			else
			{
				//　減少
				if( BattleManager.EnemyRoboList.Count > 1 )
				{
					//　消す
					int foundIdx = BattleManager.EnemyRoboList.Count - 1;
					
					//　プレハブ削除
					Destroy(BattleManager.EnemyRoboList[foundIdx].transform.parent.gameObject);
					
					//　リストも削除
					BattleManager.EnemyRoboList.RemoveAt(foundIdx);
					//　発見リストも削除
					BattleManager.EnemyList.RemoveAt(foundIdx);
				}
			}
		}
	}

	// エフェクトON/OFF
	void OnEffectOnOff()
	{
		// Flips the shared effect display flag in BattleConfig; each call toggles it once.
		SingletonMonoBehaviour<BattleConfig>.Instance.DispEffect = !SingletonMonoBehaviour<BattleConfig>.Instance.DispEffect;
	}

	/// <summary>
	/// リセット
	/// </summary>
	void OnResetBattle()
	{
		BattleManager.ResetBattle();
	}

	/// <summary>
	/// バトル終了
	/// </summary>
	void OnEndBattle()
	{
		// The result screen is chosen by battle type: RAID goes to Raid_Result, PVP to Pvp_Result,
		// and every other type to Result.
		MenuSceneMain.MenuState	nextState;
		if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID )
		{
			nextState = MenuSceneMain.MenuState.Raid_Result;
		}
		else if( BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.PVP )
		{
			nextState = MenuSceneMain.MenuState.Pvp_Result;
		}
		else
		{
			nextState = MenuSceneMain.MenuState.Result;
		}

		BattleManager.EndBattle( false, nextState );
	}

	/// <summary>
	/// エラー発生時のレポート
	/// </summary>
	void OnError()
	{
		// Called by ErrorReporter through the callback registered in Start; it builds one line per
		// battle-state value, in the same order as the on-screen panel.
		string	reportStr = string.Empty;
		PauseType pauseType = BattleManager.GetCurPauseType();
		int iPauseType = (int)pauseType;

		reportStr += "StageId:" + BattleManager.StageId;
		reportStr += "\nGameSt:" + BattleManager.GetGameState();
		reportStr += "\nScrEffSt:" + BattleManager.GetScreenEffectState();
		reportStr += "\nGameEndSt:" + BattleManager.GetGameEndStepDebug();
		reportStr += "\nCreateSt:"+ BattleManager.StageCreater.GetCreateStep();
		reportStr += "\nSkillSt:"+ BattleManager.RoboSkillManager.GetStep();
		// The pause flags are written in base 2, as in the panel, so each set flag is visible as a
		// bit.
		reportStr += "\nPause:" + Convert.ToString( iPauseType,2 ) ;
		reportStr += "\nBeatEnemy:";
		// Each id is followed by a comma, so ids 3 and 7 give "3,7,", and an empty list leaves the
		// label with nothing after it.
		foreach( int enemyId in BattleManager.BeatEnemyIdList)
		{
			reportStr += enemyId + ",";
		}
		reportStr += "\nGetItem:";
		foreach( int itemId in BattleManager.GetItemGroupIdList )
		{
			reportStr += itemId + ",";
		}
		reportStr += "\nTime:" +  BattleManager.GetStageTimer();

		// The finished string is handed to ErrorReporter, which sends it to the server.
		SingletonMonoBehaviour<ErrorReporter>.Instance.AddReportToServer(reportStr);
	}
}
