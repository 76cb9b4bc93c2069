/*
 * Declares store rows read from the reference tables: plain store items, mystery boxes, item
 * packs, in-app purchase links and categories. Each Get_x accessor passes its field together with
 * the field's own name to Patched, and that name is the key Reference.RefreshEntities stores an
 * active override under, so code that needs overrides reads through the Get_x accessors. String
 * fields that hold ids are not resolved or checked when the tables load, unlike fields typed as
 * Ref rows.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A store row selling the entity item_id. A price of zero or less means "not sold for this
	/// currency"; a positive new_price is a sale. Each Get_x gives the override-patched field x.
	/// </summary>
	public class StoreItemRef : EntityRef
	{
		/// <summary>
		/// Holds an id as a plain string, so the loader's id converter does not resolve it to a
		/// row.
		/// </summary>
		public string item_id;
		public string category_id;
		public string pack_id;
		public string icon_large_path;
		public string lid_amounts;
		public string lid_badge_text;
		public string lid_category_badge_text;
		public string lid_store_badge_text;
		public string lid_box_badge_text;
		public string category_badge_color;
		public string category_badge_text_color;
		public string hidden_after_mission;
		public string hidden_before_mission;
		public int sale_order;
		public int sale_percent;
		public int order;
		public int amount;
		public int price_SC;
		public int price_HC;
		public int price_TC;
		public int new_price_SC;
		public int new_price_HC;
		public int new_price_TC;
		public int level_lock_SC;
		public int level_lock_HC;
		public int level_lock_TC;
		public bool hidden;
		public bool redirect_enabled;
		/// <summary>Seconds an upgrade takes when not paid in HC.</summary>
		public int timer;

		/// <summary>
		/// The name string must equal the field name: patches are matched by field name, and a
		/// patch naming a field the type lacks makes RefreshEntities throw, so renaming a field
		/// also means changing this string and the patching schedule.
		/// </summary>
		public string Get_item_id() { return Patched("item_id", item_id); }
		public string Get_category_id() { return Patched("category_id", category_id); }
		public string Get_pack_id() { return Patched("pack_id", pack_id); }
		public string Get_icon_large_path() { return Patched("icon_large_path", icon_large_path); }
		public string Get_lid_amounts() { return Patched("lid_amounts", lid_amounts); }
		public string Get_lid_badge_text() { return Patched("lid_badge_text", lid_badge_text); }
		public string Get_lid_category_badge_text() { return Patched("lid_category_badge_text", lid_category_badge_text); }
		public string Get_lid_store_badge_text() { return Patched("lid_store_badge_text", lid_store_badge_text); }
		public string Get_lid_box_badge_text() { return Patched("lid_box_badge_text", lid_box_badge_text); }
		public string Get_category_badge_color() { return Patched("category_badge_color", category_badge_color); }
		public string Get_category_badge_text_color() { return Patched("category_badge_text_color", category_badge_text_color); }
		public string Get_hidden_after_mission() { return Patched("hidden_after_mission", hidden_after_mission); }
		public string Get_hidden_before_mission() { return Patched("hidden_before_mission", hidden_before_mission); }
		public int Get_sale_order() { return Patched("sale_order", sale_order); }
		public int Get_sale_percent() { return Patched("sale_percent", sale_percent); }
		public int Get_order() { return Patched("order", order); }
		public int Get_amount() { return Patched("amount", amount); }
		public int Get_price_SC() { return Patched("price_SC", price_SC); }
		public int Get_price_HC() { return Patched("price_HC", price_HC); }
		public int Get_price_TC() { return Patched("price_TC", price_TC); }
		public int Get_new_price_SC() { return Patched("new_price_SC", new_price_SC); }
		public int Get_new_price_HC() { return Patched("new_price_HC", new_price_HC); }
		public int Get_new_price_TC() { return Patched("new_price_TC", new_price_TC); }
		public int Get_level_lock_SC() { return Patched("level_lock_SC", level_lock_SC); }
		public int Get_level_lock_HC() { return Patched("level_lock_HC", level_lock_HC); }
		public int Get_level_lock_TC() { return Patched("level_lock_TC", level_lock_TC); }
		public bool Get_hidden() { return Patched("hidden", hidden); }
		public bool Get_redirect_enabled() { return Patched("redirect_enabled", redirect_enabled); }
		public int Get_timer() { return Patched("timer", timer); }
	}

	/// <summary>
	/// A store row that drops one of its items when opened.
	/// </summary>
	public class MysteryBoxRef : StoreItemRef
	{
		/// <summary>
		/// One weighted entry of the box; storeItemId, like the other id strings here, is not
		/// checked against the tables at load.
		/// </summary>
		public class Item
		{
			public string storeItemId;
			public int weight;
		}

		public List<Item> items = new List<Item>();
	}

	/// <summary>
	/// A store row that grants several store items at once.
	/// </summary>
	public class ItemPackRef : StoreItemRef
	{
		/// <summary>
		/// Store item ids kept as strings, in the order the JSON lists them.
		/// </summary>
		public List<string> store_item_ids = new List<string>();
	}

	public class IAPRef : EntityRef
	{
		public string product_id;
		public string store_item_id;
		/// <summary>
		/// A float price, read through Get_default_price so that an active override takes its
		/// place.
		/// </summary>
		public float default_price;

		public string Get_product_id() { return Patched("product_id", product_id); }
		public string Get_store_item_id() { return Patched("store_item_id", store_item_id); }
		public float Get_default_price() { return Patched("default_price", default_price); }
	}

	public class CategoryRef : EntityRef
	{
		/// <summary>
		/// Set straight from the JSON; CategoryRef has no patched accessors, so overrides of its
		/// fields are stored by RefreshEntities but not read here.
		/// </summary>
		public bool in_store;
		public string icon_path;
	}
}
