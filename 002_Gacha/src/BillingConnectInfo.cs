/*
 * Packs a purchase's product id, receipt and signature into one string joined by "^^^", and splits
 * such a string back into the three fields. Parse puts "-1" in any field the input does not
 * supply.
 */
using System;

public struct BillingConnectInfo
{
    public string buyProductId;

    public string buyReceipt;

    public string buySignature;

    public BillingConnectInfo(string _pro, string _rece, string _sign)
    {
        this.buyProductId = _pro;
        this.buyReceipt = _rece;
        this.buySignature = _sign;
    }

    /// <summary>
    /// Joins the fields in the order product id, receipt, signature, so Parse can read them back by
    /// position.
    /// </summary>
    public string ToString()
    {
        string text = string.Empty;
        string[] separator = new string[] {
            "^^^"
        };
        text = text + this.buyProductId + separator[0];
        text = text + this.buyReceipt + separator[0];
        return text + this.buySignature;
    }

    public static BillingConnectInfo Parse(string str)
    {
        BillingConnectInfo result;
        result.buyProductId = "-1";
        result.buyReceipt = "-1";
        result.buySignature = "-1";
        if (str == null || str == string.Empty)
        {
            return result;
        }
        string[] separator = new string[] {
            "^^^"
        };
        // Empty pieces are dropped before fields are assigned by position, so "p^^^^^^s" splits to
        // ["p","s"]. That gives a receipt of "s" and a signature of "-1".
        string[] array = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        if (array.Length > 0)
        {
            result.buyProductId = array[0];
        }
        if (array.Length > 1)
        {
            result.buyReceipt = array[1];
        }
        if (array.Length > 2)
        {
            result.buySignature = array[2];
        }
        return result;
    }
}
