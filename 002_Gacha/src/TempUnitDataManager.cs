/*
 * Keeps an editable list of unit slots for one party, each slot pairing a user pilot id with a
 * user trail krieger id, where -1 marks an empty side. CopyBaseData loads the slots from
 * PartyUnitManager.tmp_data. The setters and finders then edit and search this working list,
 * IsUnitChanged compares it against tmp_data, and PasteBaseData writes the non-blank slots back.
 * Auto formation scores every owned pilot paired with every owned robot, sorts the pairs by score
 * and greedily fills five slots so that no pilot or robot is used twice.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TempUnitDataManager
{
	/// <summary>
	/// LIFE, ATTACK and SPEED score a pairing by that one ParamCalc stat, while ALL scores it by
	/// the sum of life, attack and speed.
	/// </summary>
	public enum AutoPattern:int {
		LIFE,
		ATTACK,
		SPEED,
		ALL,
	}
	/// <summary>
	/// One candidate pilot and robot pairing built by CreateAutoData, with value as its score for
	/// sorting.
	/// </summary>
	private class Unit {
		public int user_pilot_id;
		public int user_trail_id;
		public int value;
		public Unit() {
		}
	}
	private int m_PartyId;
	private List<PartyUnitData> m_UnitData;
	/// <summary>
	/// Matches ParamCalc.GetUnitLife, GetUnitAttack and GetUnitSpeed, so CreateAutoData picks the
	/// scoring function once before the pairing loops.
	/// </summary>
	private delegate int GetUnitParamProc(T_user_has_pilot user_pilot, M_pilot_rarity pilot_data, T_user_has_robot user_trail, M_robot trail_data);
	/// <summary>
	/// Created on the first auto formation, then cleared and refilled on each later one.
	/// </summary>
	private List<Unit> m_AutoData;

	public	TempUnitDataManager(int party_id)
	{
		m_PartyId = party_id;
		m_UnitData = new List<PartyUnitData>();
	}
	public	PartyUnitData[] GetPartyUnitArray()
	{
		return	m_UnitData.ToArray();
	}

	public	PartyUnitData GetPartyUnit(int unit_id)
	{
		for (int i = m_UnitData.Count, j = 0; j < i; j++) {
			if (m_UnitData[j].m_UnitId == unit_id) {
				return	m_UnitData[j];
			}
		}
		Debug.Log("NotFound!! unit_id:"+unit_id);

		// A miss returns a fresh blank slot that is not added to the list, so changes made to it
		// are not kept.
		return	new PartyUnitData(m_PartyId, unit_id, -1, -1);
	}

	// tmpデータからunit情報を作る
	public	void	CopyBaseData()
	{
		Clear();
		// The working list becomes the list returned by Get itself, not a new list.
		m_UnitData = PartyUnitManager.tmp_data.Get(m_PartyId);
	}
	// 作ったunit情報をtmpデータにセットする
	public	void	PasteBaseData()
	{
		// The whole party is deleted before writing so that slots emptied here do not linger in
		// tmp_data, and blank slots are not written back.
		PartyUnitManager.tmp_data.DeleteParty(m_PartyId);
		for (int i = 0; i < m_UnitData.Count; i++) {
			if (m_UnitData[i].IsBlank() == false) {
				PartyUnitManager.tmp_data.SetUnit(m_PartyId, m_UnitData[i].m_UnitId, m_UnitData[i].m_UserPilotId, m_UnitData[i].m_UserTrailKriegerId);
			}
		}
	}

	// パーティを空にする
	private void	Clear()
	{
		m_UnitData.Clear();
	}

	// setのデータを検索して、無ければ、TempDataに追加する
	public	void	SetUnitData(PartyUnitData set_unit)
	{
		foreach (PartyUnitData data in m_UnitData) {
			// A match needs both party id and unit id. When nothing matches, a new PartyUnitData
			// built from set_unit's fields is appended instead of set_unit itself.
			if (set_unit.m_PartyId == data.m_PartyId && set_unit.m_UnitId == data.m_UnitId) {
				data.SetUnit(set_unit);
				return;
			}
		}
		m_UnitData.Add(new PartyUnitData(set_unit.m_PartyId, set_unit.m_UnitId, set_unit.m_UserPilotId, set_unit.m_UserTrailKriegerId));
	}

	public	void	SetPilot(int unit_id, int pilot_id)
	{
		foreach (PartyUnitData data in m_UnitData) {
			if (data.m_UnitId == unit_id) {
				data.m_UserPilotId = pilot_id;
				return;
			}
		}
		// An unknown unit id appends a slot with only the pilot set and the robot side at -1;
		// SetTrailKrieger does the reverse.
		m_UnitData.Add(new PartyUnitData(m_PartyId, unit_id, pilot_id, -1));
	}

	public	void	SetTrailKrieger(int unit_id, int user_trailkrieger_id)
	{
		foreach (PartyUnitData data in m_UnitData) {
			if (data.m_UnitId == unit_id) {
				data.m_UserTrailKriegerId = user_trailkrieger_id;
				return;
			}
		}
		m_UnitData.Add(new PartyUnitData(m_PartyId, unit_id, -1, user_trailkrieger_id));
	}

	public	bool	IsInPartyPilot(int pilot_id)
	{
		return	(FindPartyPilot(pilot_id) != null);
	}

	public	bool	IsInPartyTrailKrieger(int user_trailkrieger_id)
	{
		return	(FindPartyTrail(user_trailkrieger_id) != null);
	}

	/// <summary>
	/// Returns the unit id of the first slot holding the pilot, or -1 when no slot holds it.
	/// </summary>
	public	int	IsInPartyUnitIdPilot(int pilot_id)
	{
		PartyUnitData data = FindPartyPilot(pilot_id);
		if (data != null) {
			return	data.m_UnitId;
		}
		return -1;
	}

	public	int	IsInPartyUnitIdTrail(int user_trail_id)
	{
		PartyUnitData data = FindPartyTrail(user_trail_id);
		if (data != null) {
			return data.m_UnitId;
		}
		return -1;
	}


	public	PartyUnitData FindPartyPilot(int pilot_id)
	{
		foreach (PartyUnitData data in m_UnitData) {
			// Only the first matching slot is returned, and searching for -1 matches the first
			// slot whose pilot side is empty.
			if (data.m_UserPilotId == pilot_id) {
				return data;
			}
		}
		return null;
	}

	//ユーザーの持つ機体がパーティーに存在するか
	public	PartyUnitData FindPartyTrail(int user_trailkrieger_id)
	{
		foreach (PartyUnitData data in m_UnitData) {
			if (data.m_UserTrailKriegerId == user_trailkrieger_id) {
				return data;
			}
		}
		return null;
	}

	// 編成情報が変更されたか判定する
	public	bool	IsUnitChanged()
	{
		List<PartyUnitData> tmp_data = PartyUnitManager.tmp_data.Get(m_PartyId);

		// Slots are compared by position, so the same units in a different order also count as a
		// change.
		if (tmp_data.Count != m_UnitData.Count) {
			return	true;
		}
		for (int i = tmp_data.Count, j = 0; j < i; j++) {
			// Both lists hold the same number of slots here, so each slot is compared with
			// the one at the same index.
			if (tmp_data[j].IsSame(m_UnitData[j]) == false) {
				return	true;
			}
		}
		return	false;
	}

	//未編成になっているユニットを取得
	public	List<PartyUnitData>	GetUnfinished()
	{
		List<PartyUnitData> ret = new List<PartyUnitData>();
		for (int i = m_UnitData.Count, j = 0; j < i; j++) {
			Debug.Log("i:" + j + " pilot" + m_UnitData[j].m_UserPilotId + " trail:"+m_UnitData[j].m_UserTrailKriegerId);
			// A slot is unfinished when exactly one of pilot and robot is set; fully empty and
			// fully filled slots are left out.
			if (((m_UnitData[j].m_UserPilotId != -1) && (m_UnitData[j].m_UserTrailKriegerId == -1)) ||
				((m_UnitData[j].m_UserTrailKriegerId != -1) && (m_UnitData[j].m_UserPilotId == -1))) {
				ret.Add(m_UnitData[j].Clone());
			}
		}
		return	ret;
	}

	//未編成で作っているユニットを、記憶から消す
	public	void	ClearUnfinished()
	{
		for (int i = m_UnitData.Count, j = 0; j < i; j++) {
			if (((m_UnitData[j].m_UserPilotId != -1) && (m_UnitData[j].m_UserTrailKriegerId == -1)) ||
				((m_UnitData[j].m_UserTrailKriegerId != -1) && (m_UnitData[j].m_UserPilotId == -1))) {
				// Both sides are reset to -1 rather than removing the slot, so the list keeps its
				// length and its unit ids.
				m_UnitData[j].m_UserPilotId = -1;
				m_UnitData[j].m_UserTrailKriegerId = -1;
			}
		}
	}

	//自動編成処理
	public	void	SetAutoParty(TempUnitDataManager.AutoPattern ptn)
	{
		CreateAutoData(ptn);
		// Highest score first, which the greedy choice in SetAutoParty depends on.
		m_AutoData = m_AutoData.OrderByDescending(p => p.value).ToList();

		SetAutoParty();
	}
	/*
		マッチング処理後のAutoDataから編成情報の作成
	 */
	private void	SetAutoParty()
	{
		List<PartyUnitData>	tmp = new List<PartyUnitData>();

		int	unit_count = 0;
		Unit unit;
		foreach (var p in m_AutoData) {
			unit = p;
			// A pair is taken only if neither its pilot nor its robot is used yet. Example: scores
			// AX 10, BX 9, AY 8, BY 3 give A with X as unit 0 and B with Y as unit 1, because BX
			// reuses X and AY reuses A.
			if (tmp.Find(p0 => p0.m_UserPilotId == unit.user_pilot_id) == null &&
				tmp.Find(p0 => p0.m_UserTrailKriegerId == unit.user_trail_id) == null) {
				PartyUnitData plv = new PartyUnitData();
				
				plv.m_PartyId = m_PartyId;
				plv.m_UnitId = unit_count;
				plv.m_UserPilotId = unit.user_pilot_id;
				plv.m_UserTrailKriegerId = unit.user_trail_id;

				tmp.Add(plv);

				unit_count++;
			}
		}

		//5ユニットの編成が埋まらない時の処理（t_user_has_pilotとか、t_user_has_robotの件数が少ない）
		if (unit_count < 5) {
			// Blank slots pad the list to five so the copy loop below always finds tmp[0] through
			// tmp[4]; picks past the fifth are dropped.
			for (int i = unit_count; i < 5; i++) {
				tmp.Add(new PartyUnitData(m_PartyId, i, -1, -1));
			}
		}
		
		// Emptying the list first makes each SetUnitData call below append a new slot.
		Clear();
		for (int i = 0; i < 5; i++) {
			SetUnitData(tmp[i]);
		}

	}

	private void	CreateAutoData(TempUnitDataManager.AutoPattern ptn)
	{
		if (m_AutoData == null) {
			m_AutoData = new List<Unit>();
		}
		m_AutoData.Clear();

		GetUnitParamProc get_param_proc = null;

		switch (ptn) {
			case AutoPattern.LIFE :
				get_param_proc = new GetUnitParamProc(ParamCalc.GetUnitLife); break;
			case AutoPattern.ATTACK :
				get_param_proc = new GetUnitParamProc(ParamCalc.GetUnitAttack); break;
			case AutoPattern.SPEED :
				get_param_proc = new GetUnitParamProc(ParamCalc.GetUnitSpeed); break;
		}

		//ユーザーの持っているパイロットを取得
		List<T_user_has_pilot> user_pilots = UserHasPilotManager.Get();
		//ユーザーの持っている機体を取得
		List<T_user_has_robot> user_trails = UserHasTrailKriegerManager.Get();

		//あらかじめリストのサイズを拡張しておく
		m_AutoData.Capacity = user_pilots.Count * user_trails.Count;

		if (ptn == AutoPattern.LIFE || ptn == AutoPattern.ATTACK || ptn == AutoPattern.SPEED) {

			if (get_param_proc != null) { 
				foreach (T_user_has_pilot	user_pilot in user_pilots) {
					foreach (T_user_has_robot	user_trail in user_trails) {
						TempUnitDataManager.Unit add = new TempUnitDataManager.Unit();
						// The pairing stores pilot_id and trail_id parsed from their string
						// fields, and int.Parse throws if either field is not a number.
						add.user_pilot_id = int.Parse(user_pilot.pilot_id);
						add.user_trail_id = int.Parse(user_trail.trail_id);
						add.value  = get_param_proc(user_pilot, PilotTable.Get((user_pilot.pilot_id), (user_pilot.rarity)), user_trail, RobotTable.Get(user_trail.trail_id));
						m_AutoData.Add(add);
					}
				}
			}
			else {
				Debug.Log("Failed AutoPartySet !!!!!! get_param_proc is null");
			}
		}
		else if (ptn == AutoPattern.ALL) {
			foreach (T_user_has_pilot	user_pilot in user_pilots) {
				foreach (T_user_has_robot	user_trail in user_trails) {
					TempUnitDataManager.Unit add = new TempUnitDataManager.Unit();
					add.user_pilot_id = int.Parse(user_pilot.pilot_id);
					add.user_trail_id = int.Parse(user_trail.trail_id);
					var param_list = ParamCalc.GetUnitParam(user_pilot, PilotTable.Get((user_pilot.pilot_id), (user_pilot.rarity)), user_trail, RobotTable.Get(user_trail.trail_id));
					// The three stats are summed and then truncated to int.
					add.value = (int)(param_list.life + param_list.attack + param_list.speed);
					m_AutoData.Add(add);
				}
			}
		}
		else {
			// An unknown pattern leaves m_AutoData empty, so SetAutoParty then produces five blank
			// slots.
			Debug.Log("Failed AutoPartySet !!!!! AutoPattern:"+ptn);
		}
	}
}
