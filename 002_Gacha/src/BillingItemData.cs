/*
 * Holds two static lists. One is a table of M_product rows for the current platform, filled when
 * the class is first touched. The other is a list of purchasable items, rebuilt from a JSON array
 * by ParseJson. The index-based getters read only the second list, which the static constructor
 * leaves empty. Until ParseJson runs, those getters therefore return their out-of-range values:
 * null, -1 or a default struct.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class BillingItemData
{
    public const string CONSUME = "consumable";
    public const string NO_CONSUME = "noconsumable";

    /// <summary>
    /// Holds only the rows whose platform equals ConnectDefine.PLATFORM; nothing else in this class
    /// reads it.
    /// </summary>
    public static List<M_product> BillingDataTable;

    /// <summary>
    /// Sorted ascending by order. ParseJson replaces this list with a new one, so a reference taken
    /// earlier points at the old, emptied list.
    /// </summary>
    public static List<BillingItemInfo> BillingDataList;

    static BillingItemData()
    {
        BillingDataTable = new List<M_product>();
        BillingDataList = new List<BillingItemInfo>();
        BillingItemData.InitBillingDataList();
    }

    /// <summary>
    /// Clears the table and refills it by exact string comparison of each row's platform. Calling
    /// it again does not duplicate rows.
    /// </summary>
    public static void InitBillingDataList()
    {
        string pLATFORM = ConnectDefine.PLATFORM;
        M_product[] mArrayValues = ParameterM_product.Get();
        BillingItemData.BillingDataTable.Clear();
        int num = mArrayValues.Length;
        for (int i = 0; i < num; i++)
        {
            M_product item = mArrayValues[i];
            if (item.platform == pLATFORM)
            {
                BillingItemData.BillingDataTable.Add(item);
            }
        }
    }

    public static int GetListLength()
    {
        return BillingItemData.BillingDataList.Count;
    }

    public static string GetProductId(int id)
    {
        if (0 <= id && id < BillingItemData.GetListLength())
        {
            return BillingItemData.BillingDataList[id].productId;
        }
        return null;
    }

    public static int GetPrice(int id)
    {
        if (0 <= id && id < BillingItemData.GetListLength())
        {
            return BillingItemData.BillingDataList[id].price;
        }
        return -1;
    }

    /// <summary>
    /// Linear scan that returns the price of the first entry with a matching productId. It returns
    /// -1 when nothing matches, a value no stored entry can have because ParseJson drops prices of
    /// zero or less.
    /// </summary>
    public static int GetPriceFromProductId(string ProductId)
    {
        foreach (BillingItemInfo list in BillingDataList)
        {
            if (list.productId == ProductId)
            {
                return list.price;
            }
        }
        return -1;
    }

    public static int GetNum(int id)
    {
        if (0 <= id && id < BillingItemData.GetListLength())
        {
            return BillingItemData.BillingDataList[id].num;
        }
        return -1;
    }

    /// <summary>
    /// An out-of-range index yields a struct with null strings and zero numbers.
    /// </summary>
    public static BillingItemInfo Get(int idx)
    {
        if (0 <= idx && idx < BillingItemData.GetListLength())
        {
            return BillingItemData.BillingDataList[idx];
        }
        return default(BillingItemInfo);
    }

    public static void ParseJson(JsonData json)
    {
        // The old list is emptied first. If parsing throws partway, the getters see no items
        // rather than stale ones.
        BillingItemData.BillingDataList.Clear();
        List<BillingItemInfo> list = new List<BillingItemInfo>();
        for (int i = 0; i < json.Count; i++)
        {
            JsonData jsonData = json[i];
            // Entries whose JSON type is None are skipped entirely.
            if (jsonData.GetJsonType() != JsonType.None)
            {
                string text = null;
                int price = 0;
                int basePrice = 0;
                int num = 0;
                int num2 = 0;
                long startAt = -1L;
                long endAt = -1L;
                int num3 = 0;
                string imageName = "-1";
                string dialogText = string.Empty;
                JsonData field = jsonData.GetField("platform_product_id");
                if (field != null)
                {
                    text = field.ToString();
                }
                field = jsonData.GetField("price");
                if (field != null)
                {
                    // Convert.ToInt32 and long.Parse throw on non-numeric text, which aborts the
                    // whole parse and leaves the list empty.
                    price = System.Convert.ToInt32(field.ToString());
                }
                field = jsonData.GetField("base_price");
                if (field != null)
                {
                    basePrice = System.Convert.ToInt32(field.ToString());
                }
                field = jsonData.GetField("jewel");
                if (field != null)
                {
                    num = System.Convert.ToInt32(field.ToString());
                }
                field = jsonData.GetField("base_jewel");
                if (field != null)
                {
                    num2 = System.Convert.ToInt32(field.ToString());
                }
                field = jsonData.GetField("start_at");
                if (field != null)
                {
                    startAt = long.Parse(field.ToString());
                }
                field = jsonData.GetField("end_at");
                if (field != null)
                {
                    endAt = long.Parse(field.ToString());
                }
                field = jsonData.GetField("list_order");
                if (field != null)
                {
                    num3 = System.Convert.ToInt32(field.ToString());
                }
                field = jsonData.GetField("banner_image_id");
                if (field != null)
                {
                    imageName = field.ToString();
                }
                field = jsonData.GetField("confirm_text");
                if (field != null)
                {
                    dialogText = field.ToString();
                }
                // An entry is kept only when platform_product_id is present and price, jewel and
                // list_order are all positive. For example, price 120 with jewel 0 is dropped.
                // base_price and base_jewel may stay 0.
                if (text == null)
                {
                    continue;
                }
                if (price <= 0)
                {
                    continue;
                }
                if (num <= 0)
                {
                    continue;
                }
                if (num3 <= 0)
                {
                    continue;
                }
                // product_id becomes billingId and platform_product_id becomes productId, so
                // GetProductId returns the platform id. Every kept entry is typed CONSUME.
                list.Add(new BillingItemInfo(
                    jsonData.GetField("product_id").ToString(), 
                    text, 
                    price, 
                    basePrice, 
                    num, 
                    num2, 
                    BillingItemInfo.TYPE.CONSUME, 
                    startAt, 
                    endAt, num3, 
                    imageName, 
                    dialogText));
            }
        }
        // Ascending by list_order, so orders 3, 1, 2 become 1, 2, 3. List.Sort is not stable, so
        // entries with equal orders may land in any order. The subtraction cannot overflow because
        // kept orders are positive.
        list.Sort((BillingItemInfo a, BillingItemInfo b) => a.order - b.order);
        BillingItemData.BillingDataList = list;
    }

    /// <summary>
    /// Returns false for an index outside the list; otherwise the answer comes from
    /// UtilityFunc.InTime with the item's startAt and endAt.
    /// </summary>
    public static bool CheckItemEnable(int idx, DateTime now)
    {
        if (idx < 0 || idx >= BillingItemData.BillingDataList.Count)
        {
            return false;
        }
        BillingItemInfo billingItemInfo = BillingItemData.BillingDataList[idx];
        return UtilityFunc.InTime(now, billingItemInfo.startAt, billingItemInfo.endAt);
    }
}
