/*
 * RewardData holds one reward, with every value kept as a string, and starts with defaults of type
 * NULL, id "-1" and "1" for all other fields. ParseJson checks the reward keys of a JSON object in
 * a fixed order. Each key that is present and not its empty marker overwrites itemType, id and
 * num, so the last match wins. For example, money "500" together with item_id "3" yields type
 * OTHER, id "3" and num taken from item_quantity.
 */
using static GameDefine;
using LitJson;

namespace MenuCommon{
	public class RewardData{
		public ItemType itemType;
		public string num;
		public string id;
		public string rarity;
		public string level;
		public string slot;
		// コンストラクタ
		public RewardData(){
			itemType = ItemType.NULL;
			id = "-1";
			level = "1";
			rarity = "1";
			slot = "1";
			num = "1";
		}
		public static RewardData ParseJson(JsonData obj)
		{
			string s = string.Empty;
			JsonData js;
			RewardData d = new RewardData();

			js = obj.GetField("money");
			// Money and jewel have no id and count as absent when "0"; every key after them counts
			// as absent when "-1".
			if(js != null){
				s = js.ToString();
				if(s != "0"){
					d.itemType = ItemType.MONEY;
					d.num = s;
				}
			}
			js = obj.GetField("jewel");
			if(js != null){
				s = js.ToString();
				if(s != "0"){
					d.itemType = ItemType.CUBE;
					d.num = s;
				}
			}
			js = obj.GetField("pilot_id");
			if(js != null){
				s = js.ToString();
				if(s != "-1"){
					d.itemType = ItemType.PILOT;
					d.id = s;
					d.num = "1";
					// Rarity and level are set only for a pilot; other types keep the
					// constructor's "1".
					d.rarity = obj.GetField("pilot_rarity").ToString();
					d.level = obj.GetField("pilot_level").ToString();
				}
			}
			js = obj.GetField("robot_id");
			if(js != null){
				s = js.ToString();
				if(s != "-1"){
					d.itemType = ItemType.ROBO;
					d.id = s;
					// A robot also reads its level and chip slot, and its count comes from
					// robot_quantity rather than a fixed 1.
					d.num = obj.GetField("robot_quantity").ToString();
					d.level = obj.GetField("robot_level").ToString();
					d.slot = obj.GetField("robot_custom_tip_slot").ToString();
				}
			}
			js = obj.GetField("design_robot_id");
			if(js != null){
				s = js.ToString();
				if(s != "-1"){
					// A design robot has a fixed count of "1".
					d.itemType = ItemType.ROBOPLAN;
					d.id = s;
					d.num = "1";
				}
			}
			js = obj.GetField("robot_parts_id");
			if(js != null){
				s = js.ToString();
				if(s != "-1"){
					d.itemType = ItemType.ROBOPARTS;
					d.id = s;
					d.num = obj.GetField("robot_parts_quantity").ToString();
				}
			}
			js = obj.GetField("custom_tip_id");
			if(js != null){
				s = js.ToString();
				if(s != "-1"){
					d.itemType = ItemType.CUSTOMCHIP;
					d.id = s;
					d.num = obj.GetField("custom_tip_quantity").ToString();
				}
			}
			js = obj.GetField("dog_tag_id");
			if(js != null){
				s = js.ToString();
				if(s != "-1"){
					d.itemType = ItemType.DOGTAG;
					d.id = s;
					d.num = obj.GetField("dog_tag_quantity").ToString();
				}
			}
			js = obj.GetField("item_id");
			if(js != null){
				s = js.ToString();
				if(s != "-1"){
					d.itemType = ItemType.OTHER;
					d.id = s;
					d.num = obj.GetField("item_quantity").ToString();
				}
			}
			return d;
		}
	}
}
